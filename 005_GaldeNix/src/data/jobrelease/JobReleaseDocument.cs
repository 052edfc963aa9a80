using System.Xml.Serialization;

namespace GaldeNix.data.jobrelease
{
    /// <summary>
    /// Job release document element
    /// </summary>
    public class JobReleaseDocument
    {
        /// <summary>
        /// General element
        /// </summary>
        [XmlElement("general")]
        public JobReleaseDocumentGeneral General { get; set; }
        /// <summary>
        /// Files element
        /// </summary>
        [XmlElement("files")]
        public JobReleaseDocumentFiles Files { get; set; }
    }
}
