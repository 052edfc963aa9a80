using System.Xml.Serialization;

namespace GaldeNix.data.session
{
    /// <summary>
    /// SessionStation element
    /// </summary>
    public class SessionStation
    {
        /// <summary>
        /// Station name
        /// </summary>
        [XmlElement("name")]
        public string Name { get; set; }
        /// <summary>
        /// Station tag
        /// </summary>
        [XmlElement("tag")]
        public string Tag { get; set; }
        /// <summary>
        /// SessionStationService node
        /// </summary>
        [XmlElement("service")]
        public SessionStationService Service { get; set; }
        /// <summary>
        /// Policy(ies) element(s) 
        /// </summary>
        [XmlElement("policies")]
        public SessionStationPolicy[] Policies { get; set; }
    }
}
