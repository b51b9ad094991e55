namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// Shows a firmware number as the boards report versions: the last two digits after a dot
    /// (1234 becomes "12.34").
    /// </summary>
    public interface FirmwareVersionFormatter
    {
        string ToString(int version);
    }
}
