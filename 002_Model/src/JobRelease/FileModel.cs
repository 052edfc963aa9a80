using System.Collections.Generic;
using Model.Enums;

namespace Model.JobRelease {
    /// <summary>
    /// Class that represents the output file populate by integration component
    /// </summary>
    public class FileModel {
        /// <summary>
        /// Gets or sets the file id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Gets or sets the file size
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// Gets or sets the page count
        /// </summary>
        public long Pages { get; set; }

        /// <summary>
        /// Gets or sets the file status
        /// </summary>
        public FileStatusEnum Status { get; set; }

        /// <summary>
        /// Gets or sets the file status description
        /// </summary>
        public string StatusDescription { get; set; }

        /// <summary>
        /// Gets or sets the downloads
        /// </summary>
        public int Downloads { get; set; }

        /// <summary>
        /// Gets or sets the name of the file
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the mime type of the file
        /// </summary>
        public string Mime { get; set; }

        /// <summary>
        /// Url address to download the file
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets the custom attributes
        /// </summary>
        public IDictionary<string, string> Attributes { get; set; }

        /// <summary>
        /// Gets or sets the info list
        /// </summary>
        public IDictionary<string, string> Info { get; set; }
    }
}
