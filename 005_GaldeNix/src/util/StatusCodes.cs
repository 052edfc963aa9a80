/*
 * Models request status. Each StatusCodes object holds a StatusCode, a SeverityCode and two
 * message strings. StatusCode and SeverityCode are fixed sets of named values, each with a number,
 * a string Id and a description, created once in static constructors. ServiceStatus is a plain
 * enum with its own numbering.
 */
namespace GaldeNix.util
{
    public class StatusCodes
    {
        public StatusCode Code { get; set; }
        public SeverityCode Severity { get; set; }
        public string Message { get; set; }
        public string OptionalMessage { get; set; }

        /// <summary>
        /// Starts from success with INFO severity rather than SeverityCode.OK, so an untouched
        /// instance has code Value 0 and severity Value 1.
        /// </summary>
        public StatusCodes()
        {
            Code = StatusCode.OK;
            Severity = SeverityCode.INFO;
            Message = null;//unneeded - just to show what it is not used in the request's headers
            OptionalMessage = null;//idem
        }

        public class StatusCode
        {
            /// <summary>
            /// Not unique: OK and OK_INFO share 0, and INVALID_REQUEST and REQUIRED_DATA_MISSING
            /// share 7. Id separates every instance except OK from OK_INFO.
            /// </summary>
            public int Value { get; private set; }
            public string Description { get; private set; }
            public string Id { get; private set; }

            /// <summary>
            /// Private, so the static properties below are the only StatusCode objects; with no
            /// Equals override, equality is by reference.
            /// </summary>
            private StatusCode(int intvalue, string id, string description)
            {
                Value = intvalue;
                Description = description;
                Id = id;
            }

            public static StatusCode OK { get; private set; }
            public static StatusCode OK_INFO { get; private set; }
            public static StatusCode AUTH_FAIL { get; private set; }
            public static StatusCode UNAUTHORIZED { get; private set; }
            public static StatusCode SERVER_ERROR { get; private set; }
            public static StatusCode SUSPENDED { get; private set; }
            public static StatusCode DISCONTINUED { get; private set; }
            public static StatusCode BACKEND_TIMEOUT { get; private set; }
            public static StatusCode INVALID_REQUEST { get; private set; }
            public static StatusCode REQUIRED_DATA_MISSING { get; private set; }
            public static StatusCode REDIRECT { get; private set; }
            public static StatusCode OPERATION_NOT_ALLOWED { get; private set; }
            public static StatusCode RELEASE_SESSION_EXPIRED { get; private set; }
            public static StatusCode OPERATOR_SESSION_EXPIRED { get; private set; }
            public static StatusCode STATION_REQUIRES_ACTIVATION { get; private set; }
            public static StatusCode OPERATOR_REQUIRES_ACTIVATION { get; private set; }
            public static StatusCode STATION_REQUIRES_ACTIVATION_CONFIRMATION { get; private set; }
            public static StatusCode STATION_REQUIRES_CERTIFICATE { get; private set; }

            /// <summary>
            /// C# runs this once, before any static member is first read, so callers never see
            /// these properties unset, and the private setters keep them from being replaced.
            /// </summary>
            static StatusCode()
            {
                OK = new StatusCode(0, "R_OK", "Request OK");
                // A separate object with the same Value, Id and Description as OK, so only a
                // reference comparison tells the two apart.
                OK_INFO = new StatusCode(0, "R_OK", "Request OK");
                AUTH_FAIL = new StatusCode(1, "R_AUTH_FAIL", "Request was blocked due to authorization failure");
                UNAUTHORIZED = new StatusCode(2, "R_UNAUTHORIZED", "Request was blocked because it was unauthorized");
                SERVER_ERROR = new StatusCode(3, "R_SERVER_ERROR", "Request was not performed due to a backend error");
                SUSPENDED = new StatusCode(4, "R_SUSPENDED", "Request was blocked because service was suspended");
                DISCONTINUED = new StatusCode(5, "R_DISCONTINUED", "Request was blocked because service was discontinued");
                BACKEND_TIMEOUT = new StatusCode(6, "R_BACKEND_TIMEOUT", "Request was blocked due to timeout on backend service");
                INVALID_REQUEST = new StatusCode(7, "R_INVALID_REQUEST", "Request was blocked due to timeout");
                // Shares Value 7 with INVALID_REQUEST, so code that maps a number back to a
                // StatusCode must use Id to choose between them.
                REQUIRED_DATA_MISSING = new StatusCode(7, "R_REQUIRED_DATA_MISSING", "Required data is missing");
                REDIRECT = new StatusCode(8, "R_REDIRECT", "Request was blocked due to URL change");
                OPERATION_NOT_ALLOWED = new StatusCode(9, "R_OPERATION_NOT_ALLOWED", "Operation is not allowed");
                RELEASE_SESSION_EXPIRED = new StatusCode(10, "R_RELEASE_SESSION_EXPIRED", "The session has expired");
                OPERATOR_SESSION_EXPIRED = new StatusCode(11, "R_OPERATOR_SESSION_EXPIRED", "The operator session has expired - please login again");
                STATION_REQUIRES_ACTIVATION = new StatusCode(12, "R_STATION_REQUIRES_ACTIVATION", "This station requires activation");
                OPERATOR_REQUIRES_ACTIVATION = new StatusCode(13, "R_OPERATOR_REQUIRES_ACTIVATION", "This operator requires activation");
                STATION_REQUIRES_ACTIVATION_CONFIRMATION = new StatusCode(14, "R_STATION_REQUIRES_ACTIVATION_CONFIRMATION", "This station requires activation confirmation");
                STATION_REQUIRES_CERTIFICATE = new StatusCode(15, "R_STATION_REQUIRES_CERTIFICATE", "This station requires activation");
            }
        }

        public class SeverityCode
        {
            public int Value { get; private set; }
            public string Description { get; private set; }
            public string Id { get; private set; }

            private SeverityCode(int intvalue, string id, string description)
            {
                Value = intvalue;
                Description = description;
                Id = id;
            }

            /// <summary>
            /// OK (0) is described as not relevant; the StatusCodes constructor defaults to INFO
            /// instead.
            /// </summary>
            public static SeverityCode OK { get; private set; }
            public static SeverityCode INFO { get; private set; }
            public static SeverityCode WARN { get; private set; }
            public static SeverityCode FATAL { get; private set; }

            /// <summary>
            /// Values rise from 0 to 3 with the seriousness in the descriptions, so comparing Value
            /// orders severities; for example, WARN (2) is below FATAL (3).
            /// </summary>
            static SeverityCode()
            {
                OK = new SeverityCode(0, "S_OK", "Not relevant");
                INFO = new SeverityCode(1, "S_INFO", "Information");
                WARN = new SeverityCode(2, "S_WARN", "Warning, temporary condition");
                FATAL = new SeverityCode(3, "S_FATAL", "Fatal condition");
            }
        }

        /// <summary>
        /// Numbered apart from StatusCode, so the same name can carry another number:
        /// STATION_REQUIRES_ACTIVATION is 16 here and 12 in StatusCode, and OPERATION_NOT_ALLOWED
        /// is 22 here and 9 there. The two therefore cannot be converted by value.
        /// </summary>
        public enum ServiceStatus
        {
            /// <summary>
            /// Values run from 0 to 32 without gaps, so casting any int in that range gives a named
            /// member.
            /// </summary>
            OK = 0,
            OK_INFO = 1,
            BACKEND_ERROR = 2,
            BACKEND_TIMEOUT = 3,
            INVALID_REQUEST = 4,
            INVALID_METHOD = 5,
            NOT_ALLOWED = 6,
            AUTH_RESET = 7,
            INVALID_PASSWORD = 8,
            PRECONDITION_FAILED = 9,
            NOT_FOUND_CHECK_INFO = 10,
            NOT_FOUND_TRY_LATER = 11,
            JOB_NOT_FOUND = 12,
            REQUIRED_DATA_MISSING = 13,
            STATION_NOT_FOUND = 14,
            STATION_NOT_AUTHORIZED = 15,
            STATION_REQUIRES_ACTIVATION = 16,
            STATION_REQUIRES_ACTIVATION_CONFIRMATION = 17,
            STATION_REQUIRES_CERTIFICATE = 18,
            APPLICATION_NOT_AUTHORIZED = 19,
            MALFORMED_DATA = 20,
            STATION_CANNOT_REFER_TO_AN_EXISTING_LOCATION = 21,
            OPERATION_NOT_ALLOWED = 22,
            OPERATOR_NOT_AUTHORIZED = 23,
            OPERATOR_REQUIRES_ACTIVATION = 24,
            NO_OPERATOR_SESSION_FOUND = 25,
            COULD_NOT_PERFORM_LOGOUT = 26,
            REQUEST_NOT_AUTHORIZED = 27,
            REQUEST_ACCEPTED = 28,
            ACTIVATION_KEY_NOT_FOUND = 29,
            RELEASE_SESSION_NOT_ALLOWED = 30,
            RELEASE_SESSION_EXPECTS_PRINT_REPORT = 31,
            RELEASE_SESSION_NO_REEVALUATION = 32
        }
    }

}
