using System.Xml.Serialization;

namespace GaldeNix.data.jobrelease
{
    /// <summary>
    /// Job release service element
    /// </summary>
    public class JobReleaseJobService
    {
        /// <summary>
        /// Service name
        /// </summary>
        [XmlElement("name")]
        public string Name { get; set; }
        /// <summary>
        /// Service display text
        /// </summary>
        [XmlElement("display")]
        public string Display { get; set; }
    }
}
