using System;
using System.Xml.Serialization;

namespace GaldeNix.data.jobrelease
{
    /// <summary>
    /// General element
    /// </summary>
    public class JobReleaseDocumentGeneral
    {
        /// <summary>
        /// Original element
        /// </summary>
        [XmlElement("original")]
        public JobReleaseDocumentGeneralOriginal Original { get; set; }
        /// <summary>
        /// Preview thumb url
        /// </summary>
        [XmlElement("thumb")]
        public string Thumb { get; set; }
        /// <summary>
        /// Preview document url
        /// </summary>
        [XmlElement("preview")]
        public String Preview { get; set; }
    }
}
