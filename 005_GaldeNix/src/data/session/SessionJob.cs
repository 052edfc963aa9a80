using System.Xml.Serialization;

namespace GaldeNix.data.session
{
    /// <summary>
    /// Sessions jobs
    /// </summary>
    public class SessionJob
    {
        /// <summary>
        /// Time when job has reached the printer - millis since jan 1st, 1970 in UTC timezone
        /// </summary>
        [XmlAttribute("at")]
        public long At { get; set; }
        /// <summary>
        /// Time when job will be removed - if it has not been released - millis since jan 1st, 1970 in UTC timezone
        /// </summary>
        [XmlAttribute("expires")]
        public long Expires { get; set; }
        /// <summary>
        /// Files info node
        /// </summary>
        [XmlElement("files")]
        public SessionJobFile[] Files { get; set; }
    }
}
