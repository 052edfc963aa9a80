using System.Xml.Serialization;

namespace GaldeNix.data.jobrelease
{
    /// <summary>
    /// Job release job element
    /// </summary>
    public class JobReleaseJob
    {
        /// <summary>
        /// Job created time
        /// </summary>
        [XmlElement("created")]
        public long Created { get; set; }
        /// <summary>
        /// Job release service extensions element
        /// </summary>
        [XmlElement("service")]
        public JobReleaseJobService Service { get; set; }

    }
}
