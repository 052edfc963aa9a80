using GaldeNix.data.jobrelease;
using GaldeNix.data.session;
using System.Xml.Serialization;

namespace GaldeNix.data
{
    /// <summary>
    /// Response body element
    /// </summary>
    public class ResponseBody 
    {
        /// <summary>
        /// Session element 
        /// </summary>
        [XmlElement("session")]
        public Session Session { get; set; }
        /// <summary>
        /// Job release element
        /// </summary>
        [XmlElement("jobrelease")]
        public JobRelease Jobrelease { get; set; }
        /// <summary>
        /// Certificate element
        /// </summary>
        [XmlElement("certificate")]
        public CertificateInfo Certificate { get; set; }
    }
}
