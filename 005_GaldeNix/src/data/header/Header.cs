using System.Xml.Serialization;

namespace GaldeNix.data.header
{
    /// <summary>
    /// Response header element
    /// </summary>
    public class Header
    {
        /// <summary>
        /// Status element
        /// </summary>
        [XmlElement("status")]
        public HeaderStatus Status { get; set; }
    }
}
