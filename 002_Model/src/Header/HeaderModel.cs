namespace Model.Header
{
    /// <summary>
    /// Class that represents the header model for response
    /// </summary>
    public class HeaderModel
    {
        /// <summary>
        /// Gets or sets the status of the response
        /// </summary>
        public HeaderStatusModel Status { get; set; }

        /// <summary>
        /// Gets or sets the info type
        /// </summary>
        public int InfoType { get; set; }

        /// <summary>
        /// Gets or sets the info data
        /// </summary>
        public string InfoData { get; set; }
    }
}
