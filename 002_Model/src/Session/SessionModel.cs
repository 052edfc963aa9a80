namespace Model.Session {
    /// <summary>
    /// Class that represents session, currently logged in ePrints
    /// </summary>
    public class SessionModel {
        /// <summary>
        /// Gets or sets the directory element
        /// </summary>
        public SessionDirectoryModel Directory { get; set; }
    }
}
