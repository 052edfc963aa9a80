namespace GaldeNix.data.session
{
    /// <summary>
    /// Operator element
    /// </summary>
    public class SessionOperator
    {
    }
}
