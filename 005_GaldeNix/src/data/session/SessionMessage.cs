namespace GaldeNix.data.session
{
    /// <summary>
    /// Messages element
    /// </summary>
    public class SessionMessage
    {
    }
}
