/*
 * Maps the jobrelease element of a response body: id, totalpages and etc come from XML attributes,
 * while job, documents, repeated support entries and report come from child elements.
 */
using System.Xml.Serialization;

namespace GaldeNix.data.jobrelease
{
    /// <summary>
    /// Job release element
    /// </summary>
    public class JobRelease
    {

        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlAttribute("totalpages")]
        public long Totalpages { get; set; }

        [XmlAttribute("etc")]
        public long Etc { get; set; }

        [XmlElement("job")]
        public JobReleaseJob Job { get; set; }

        [XmlElement("documents")]
        public JobReleaseDocuments Documents { get; set; }

        [XmlElement("support")]
        public JobReleaseSupportNote[] Support { get; set; }
        [XmlElement("report")]
        public string Report { get; set; }
    }
}
