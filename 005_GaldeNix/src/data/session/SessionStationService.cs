namespace GaldeNix.data.session
{
    /// <summary>
    /// Station service element
    /// </summary>
    public class SessionStationService
    {
    }
}
