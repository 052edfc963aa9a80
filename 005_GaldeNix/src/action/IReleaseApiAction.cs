namespace GaldeNix.action
{
    /// <summary>
    /// A request to the release REST API
    /// </summary>
    public interface IReleaseApiAction
    {
        /// <summary>
        /// Sends the request and parses the reply
        /// </summary>
        void DoAction();
    }
}
