using System.Xml.Serialization;

namespace GaldeNix.data.jobrelease
{
    /// <summary>
    /// Files for document
    /// </summary>
    public class JobReleaseDocumentFiles
    {
        /// <summary>
        /// List of files
        /// </summary>
        [XmlElement("file")]
        public JobReleaseDocumentFile[] File { get; set; }
    }
}
