using System.Xml.Serialization;

namespace GaldeNix.data.session
{
    /// <summary>
    /// Directory element: &lt;directory&gt;&lt;key&gt;partner&lt;/key&gt;&lt;tou&gt;url&lt;/tou&gt;&lt;/directory&gt;
    /// </summary>
    public class SessionDirectory
    {
        /// <summary>
        /// Directory (partner) key, read from the raw reply by ReleaseAction.ParseOutPartner
        /// </summary>
        [XmlElement("key")]
        public string Key { get; set; }
        /// <summary>
        /// Terms of use url
        /// </summary>
        [XmlElement("tou")]
        public string Tou { get; set; }
    }
}
