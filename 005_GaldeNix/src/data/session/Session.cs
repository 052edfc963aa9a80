using System.Xml.Serialization;

namespace GaldeNix.data.session
{
    /// <summary>
    /// Session element
    /// </summary>
    public class Session
    {
        /// <summary>
        /// Session id
        /// </summary>
        [XmlAttribute("id")]
        public string Id { get; set; }
        /// <summary>
        /// Time when session begins in millis since jan 1st, 1970 in UTC timezone
        /// </summary>
        [XmlAttribute("since")]
        public long Since { get; set; }
        /// <summary>
        /// Information about current API version in format mayor.minor.internal
        /// </summary>
        [XmlAttribute("apiversion")]
        public string Apiversion { get; set; }
        /// <summary>
        /// Operator node
        /// </summary>
        [XmlElement("operator")]
        public SessionOperator SessionOperator { get; set; }
        /// <summary>
        /// Directory node
        /// </summary>
        [XmlElement("directory")]
        public SessionDirectory Directory { get; set; }
        /// <summary>
        /// Station node
        /// </summary>
        [XmlElement("station")]
        public SessionStation Station { get; set; }
        /// <summary>
        /// Messages node
        /// </summary>
        [XmlElement("messages")]
        public SessionMessage[] Messages { get; set; }
        /// <summary>
        /// Jobs node
        /// </summary>
        [XmlElement("jobs")]
        public SessionJob[] Jobs { get; set; }

    }
}
