namespace GarriVel.ZenroRo.App
{
    /// <summary>
    /// Stealth mode (reduced fan noise) as the host sets it.
    /// </summary>
    public interface IStealth
    {
        bool IsOnStealth { get; set; }
    }
}
