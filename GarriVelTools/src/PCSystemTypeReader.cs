namespace GarriVel.Tools
{
    /// <summary>
    /// The WMI PC system type: 1 desktop, 2 mobile, other values as WMI defines them.
    /// </summary>
    public interface PCSystemTypeReader
    {
        int PCSystemType { get; }
    }
}
