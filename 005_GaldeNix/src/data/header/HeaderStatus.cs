using System.Xml.Serialization;

namespace GaldeNix.data.header
{
    /// <summary>
    /// Header status
    /// </summary>
    public class HeaderStatus
    {
        /// <summary>
        /// Header status code
        /// </summary>
        public int code { get; set; }
        /// <summary>
        /// Severity code
        /// </summary>
        public int severity { get; set; }
        /// <summary>
        /// Message
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// Optional message
        /// </summary>
        public string optionalmessage { get; set; }
        /// <summary>
        /// Support link
        /// </summary>
        public HeaderStatusSupportLink supportlink { get; set; }
    }
}
