using System.Xml.Serialization;

namespace GaldeNix.data.jobrelease
{
    /// <summary>
    /// Extra info
    /// </summary>
    [XmlRoot("item")]
    public class JobReleaseDocumentFileInfoItem
    {
        /// <summary>
        /// Label of column
        /// </summary>
        [XmlAttribute("label")]
        public string Label { get; set; }
        /// <summary>
        /// value to be displayed
        /// </summary>
        [XmlText]
        public string Value { get; set; }
    }
}
