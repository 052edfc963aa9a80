using Model.JobRelease;
using Model.Session;

namespace Model {
    /// <summary>
    /// Class that represents the body element for response
    /// </summary>
    public class ResponseBodyModel {
        /// <summary>
        /// Session data
        /// </summary>
        public SessionModel Session { get; set; }

        /// <summary>
        /// Session data of job release plugin
        /// </summary>
        public JobReleaseModel JobRelease { get; set; }
    }
}
