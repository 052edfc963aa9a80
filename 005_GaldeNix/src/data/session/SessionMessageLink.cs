using System.Xml.Serialization;

namespace GaldeNix.data.session
{
    /// <summary>
    /// Message links
    /// <message to="terms">Terms of conditions</message>
    /// </summary>
    public class SessionMessageLink
    {
        /// <summary>
        /// To
        /// </summary>
        [XmlAttribute("to")]
        public string To { get; set; }
        /// <summary>
        /// Link text
        /// </summary>
        [XmlText]
        public string LinkText { get; set; }
    }
}
