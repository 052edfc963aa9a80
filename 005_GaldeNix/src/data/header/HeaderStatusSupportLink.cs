using System.Xml.Serialization;

namespace GaldeNix.data.header
{
    /// <summary>
    /// Support link
    /// </summary>
    public class HeaderStatusSupportLink
    {
        /// <summary>
        /// To
        /// </summary>
        [XmlAttribute("to")]
        public string to { get; set; }
        /// <summary>
        /// Link text
        /// </summary>
        [XmlText]
        public string supportLinkText { get; set; }
    }
}
