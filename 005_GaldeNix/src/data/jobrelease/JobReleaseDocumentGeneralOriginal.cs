using System.Xml.Serialization;

namespace GaldeNix.data.jobrelease
{
    /// <summary>
    /// Original (uploaded) document element
    /// </summary>
    public class JobReleaseDocumentGeneralOriginal
    {
        /// <summary>
        /// Mime type
        /// </summary>
        [XmlElement("mime")]
        public string Mime { get; set; }
        /// <summary>
        /// Document name
        /// </summary>
        [XmlElement("name")]
        public string Name { get; set; }
        /// <summary>
        /// Page count
        /// </summary>
        [XmlElement("pages")]
        public long Pages { get; set; }
        /// <summary>
        /// Document status, a DocumentStatusEnum name
        /// </summary>
        [XmlElement("status")]
        public string Status { get; set; }
        /// <summary>
        /// Size in bytes
        /// </summary>
        [XmlElement("size")]
        public long Size { get; set; }
    }
}
