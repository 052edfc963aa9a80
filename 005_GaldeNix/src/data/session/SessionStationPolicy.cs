namespace GaldeNix.data.session
{
    /// <summary>
    /// Station policy: &lt;policies name="PriceBW"&gt;&lt;value&gt;0.05&lt;/value&gt;&lt;/policies&gt;
    /// (PriceBW and PriceColor are read from the raw reply by ReleaseAction.ParseOutPartner)
    /// </summary>
    public class SessionStationPolicy
    {
    }
}
