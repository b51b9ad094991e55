namespace GarriVel.Tools
{
    /// <summary>
    /// Reads the system manufacturer name.
    /// </summary>
    public interface ManufacturerReader
    {
        string Read();
    }
}
