using System.Collections.Generic;

namespace Model.JobRelease {
    /// <summary>
    /// Class that represents the Job model
    /// </summary>
    public class JobModel {
        /// <summary>
        /// Gets or sets the JOB create date
        /// </summary>
        public long Created { get; set; }

        /// <summary>
        /// Gets or sets the name of the plugin service
        /// </summary>
        public string ServiceName { get; set; }

        /// <summary>
        /// Gets or sets the display name of the plugin service
        /// </summary>
        public string ServiceDisplay { get; set; }

        /// <summary>
        /// Gets or sets the documents in the JOB
        /// </summary>
        public IEnumerable<DocumentModel> Documents { get; set; }
    }
}
