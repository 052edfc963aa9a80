using System.Xml.Serialization;

namespace GaldeNix.data.session
{
    /// <summary>
    /// Directory element: &lt;directory&gt;&lt;key&gt;partner&lt;/key&gt;&lt;tou&gt;url&lt;/tou&gt;&lt;/directory&gt;
    /// (the key is read from the raw reply by ReleaseAction.ParseOutPartner)
    /// </summary>
    public class SessionDirectory
    {
        /// <summary>
        /// Terms of use url
        /// </summary>
        [XmlElement("tou")]
        public string Tou { get; set; }
    }
}
