using GaldeNix.data.header;
using System.Xml.Serialization;

namespace GaldeNix.data
{
    /// <summary>
    /// Response
    /// </summary>
    [XmlRoot("response")]
    public class Response
    {
        /// <summary>
        /// HttpCode
        /// </summary>
        [XmlElement("httpcode")]
        public int HttpCode { get; set; }
        /// <summary>
        /// Response header element
        /// </summary>
        [XmlElement("header")]
        public Header Header { get; set; }
        /// <summary>
        /// Response body element
        /// </summary>
        [XmlElement("body")]
        public ResponseBody Body { get; set; }

        /// <summary>
        /// Response constructor
        /// </summary>
        public Response()
        {
            // Header is created eagerly, so a deserialized or new Response is never missing a
            // header object. Body has no default and can be null.
            Header = new Header();
        }
    }
}
