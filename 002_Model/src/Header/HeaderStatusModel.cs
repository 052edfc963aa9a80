using Model.Enums;

namespace Model.Header {
    /// <summary>
    /// Class that represents the Header status model for responses
    /// </summary>
    public class HeaderStatusModel {
        /// <summary>
        /// Gets or sets the status code of the response
        /// </summary>
        public StatusCodeEnum Code { get; set; }

        /// <summary>
        /// Gets or sets the severity of the status
        /// </summary>
        public int Severity { get; set; }

        /// <summary>
        /// Gets or sets the message for the code
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the option message
        /// </summary>
        public string OptionalMessage { get; set; }
    }
}
