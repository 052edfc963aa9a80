using System.Xml.Serialization;

namespace GaldeNix.data
{ /// <summary>
    /// The device certificate
    /// </summary>
    public class CertificateInfo 
    {
        /// <summary>
        /// Directory where device is registered
        /// </summary>
        [XmlAttribute("directory")]
        public string Directory { get; set; }
        /// <summary>
        /// Device identifier
        /// </summary>
        [XmlAttribute("station")]
        public string Station { get; set; }
        /// <summary>
        /// <para>Certificate expiration date</para> 
        /// <para>The date is specified in milliseconds since January 1st 1970</para>
        /// <para>UTC timezone is to be assumed</para>
        /// </summary>
        [XmlAttribute("expires")]
        public long Expires { get; set; }
        /// <summary>
        /// base64 encoded certificate data 
        /// </summary>
        [XmlElement("data")]
        public string Data { get; set; }
    }
}
