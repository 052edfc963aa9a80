namespace Model.Enums {
    /// <summary>
    /// Defines all the operation modes of client certificate authentication
    /// </summary>
    public enum AuthenticationModeEnum
    {
        /// <summary>
        /// No authentication will be used
        /// </summary>
        None,

        /// <summary>
        /// Authentication by user credentials is enabled
        /// </summary>
        Login,

        /// <summary>
        /// Authentication by station tag is enabled
        /// </summary>
        StationTag,

        /// <summary>
        /// Authentication by client certificate is enabled
        /// </summary>
        ClientCertificate
    }

    /// <summary>
    /// Defines the status on document level
    /// </summary>
    public enum DocumentStatusEnum {
        /// <summary>
        /// None
        /// </summary>
        None,

        /// <summary>
        /// Accepted
        /// </summary>
        Accepted,

        /// <summary>
        /// Denied
        /// </summary>
        Denied
    }

    /// <summary>
    /// Defines the status of the file
    /// </summary>
    public enum FileStatusEnum {
        /// <summary>
        /// Status none
        /// </summary>
        None,

        /// <summary>
        /// Processing job, file is being processed
        /// </summary>
        PRC,

        /// <summary>
        /// Ready file processed and ready to be at the release queue
        /// </summary>
        RDY,

        /// <summary>
        /// Faileed, can not be printed
        /// </summary>
        FLT,

        /// <summary>
        /// Not supported
        /// </summary>
        INV
    }

    /// <summary>
    /// Class that represents the enum of status of messages
    /// </summary>
    public enum StatusCodeEnum {
        /// <summary>
        /// on success
        /// </summary>
        OK,

        /// <summary>
        /// On authentication failure
        /// </summary>
        AUTH_FAIL,

        /// <summary>
        /// On unatuhorized opreation
        /// </summary>
        UNAUTHORIZED,

        /// <summary>
        /// On server error, exception or unexpected
        /// </summary>
        SERVER_ERROR,

        /// <summary>
        /// Suspende operation
        /// </summary>
        SUSPENDED,

        /// <summary>
        /// Discontinue operation
        /// </summary>
        DISCONTINUED,

        /// <summary>
        /// Backend timeout
        /// </summary>
        BACKEND_TIMEOUT,

        /// <summary>
        /// Invalid request
        /// </summary>
        INVALID_REQUEST,

        /// <summary>
        /// Redirect operation code
        /// </summary>
        REDIRECT,

        /// <summary>
        /// Operation not allowed, the user can not access on the resource
        /// </summary>
        OPERATION_NOT_ALLOWED,

        /// <summary>
        /// Session for release operation expired
        /// </summary>
        RELEASE_SESSION_EXPIRED,

        /// <summary>
        /// Session for operator session expired
        /// </summary>
        OPERATOR_SESSION_EXPIRED,

        /// <summary>
        /// Station requires activation
        /// </summary>
        STATION_REQUIRES_ACTIVATION,

        /// <summary>
        /// Operator reuqires activation
        /// </summary>
        OPERATOR_REQUIRES_ACTIVATION,

        /// <summary>
        /// Forces to display station requires activation confirmatino dialog
        /// </summary>
        STATION_REQUIRES_ACTIVATION_CONFIRMATION,

        /// <summary>
        /// Station need to provide certificate for activation
        /// </summary>
        STATION_REQUIRES_CERTIFICATE
    }
}
