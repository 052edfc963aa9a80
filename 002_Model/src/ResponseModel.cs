using System.Collections.Generic;
using Model.Header;

namespace Model {
    /// <summary>
    /// Class that represents a message model for responses
    /// </summary>
    public class ResponseModel {
        /// <summary>
        /// Get or sets the system url address
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Get or sets the parameters for the request
        /// </summary>
        public IDictionary<string, string> Parameters { get; set; }

        /// <summary>
        /// Gets or sets the header data
        /// </summary>
        public HeaderModel Header { get; set; }

        /// <summary>
        /// Gets or sets the body contains the model of the response
        /// </summary>
        public ResponseBodyModel Body { get; set; }
    }
}
