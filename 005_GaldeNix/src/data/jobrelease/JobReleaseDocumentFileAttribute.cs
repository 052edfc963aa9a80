using System;
using System.Xml.Serialization;

namespace GaldeNix.data.jobrelease
{
    /// <summary>
    /// Type is an enum attribute. A "type" value that is not an enum member name, such as "PAGES",
    /// makes XmlSerializer fail. When the attribute is absent, Type is _UNUSED_, the zero value.
    /// </summary>
    [XmlRoot("attribute")]
    public class JobReleaseDocumentFileAttribute
    {

        /// <summary>
        /// Default = 0
        /// </summary>
        public enum FileAttributeType
        {
            /// <summary>
            /// Unused
            /// </summary>
            _UNUSED_,
            /// <summary>
            /// pages type
            /// </summary>
            PAGES
            
        }

        /// <summary>
        /// Attribute type
        /// </summary>
        [XmlAttribute("type")]
        public FileAttributeType Type { get; set; }

        /// <summary>
        /// Attribute value
        /// </summary>
        [XmlText]
        public String Value { get; set; }


    }
}
