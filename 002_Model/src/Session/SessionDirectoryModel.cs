namespace Model.Session {
    /// <summary>
    /// Class that represents the directory element on session
    /// </summary>
    public class SessionDirectoryModel {
        /// <summary>
        /// Gets or sets the "tou" value
        /// </summary>
        public string Tou { get; set; }
    }
}
