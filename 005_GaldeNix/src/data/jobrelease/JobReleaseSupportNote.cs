using System;
using System.Xml.Serialization;

namespace GaldeNix.data.jobrelease
{
    /// <summary>
    /// JobReleaseSupportNote element
    /// </summary>
    public class JobReleaseSupportNote
    {
        /// <summary>
        /// Support note type
        /// </summary>
        public enum JobReleaseSupportNoteType
        {
            /// <summary>
            /// URL type
            /// </summary>
            URL,
            /// <summary>
            /// Text type
            /// </summary>
            TXT

        }

        /// <summary>
        /// Title
        /// </summary>
        [XmlAttribute("title")]
        public string title { get; set; }

        /// <summary>
        /// Type
        /// </summary>
        [XmlAttribute ("type")]
        public JobReleaseSupportNoteType type { get; set; }

        /// <summary>
        /// Value
        /// </summary>
        [XmlText]
        public string value { get; set; }
    }
}
