using System;
using System.Xml.Serialization;
namespace GaldeNix.data.session
{
    /// <summary>
    /// Number of files in the job for a given profile
    /// </summary>
    public class SessionJobFile
    {
        /// <summary>
        /// Profile name
        /// </summary>
        [XmlAttribute("profile")]
        public string profile { get; set; }
        /// <summary>
        /// Number of files in the job for a given profile
        /// </summary>
        [XmlText]
        public Int32 number { get; set; }
    }
}
