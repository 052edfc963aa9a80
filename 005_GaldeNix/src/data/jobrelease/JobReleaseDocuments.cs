using System.Xml.Serialization;

namespace GaldeNix.data.jobrelease
{
    /// <summary>
    /// Job Release documents element
    /// </summary>
    public class JobReleaseDocuments
    {
        /// <summary>
        /// List of documents
        /// </summary>
        [XmlElement("document")]
        public JobReleaseDocument[] Document { get; set; }
    }
}
