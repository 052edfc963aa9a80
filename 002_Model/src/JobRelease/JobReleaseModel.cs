namespace Model.JobRelease {
    /// <summary>
    /// Class that represents the Job release information
    /// </summary>
    public class JobReleaseModel {
        /// <summary>
        /// Gets or sets the session ID
        /// </summary>
        public string SessionID { get; set; }

        /// <summary>
        /// Gets or sets the total pages that may be printed
        /// </summary>
        public long TotalPages { get; set; }

        /// <summary>
        /// Gets or sets the time to complete job request
        /// </summary>
        public long ETC { get; set; }

        /// <summary>
        /// Gets or sets the job
        /// </summary>
        public JobModel Job { get; set; }
    }
}
