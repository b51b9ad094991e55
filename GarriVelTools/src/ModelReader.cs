namespace GarriVel.Tools
{
    /// <summary>
    /// Reads the system model name; implementations read WMI or the registry.
    /// </summary>
    public interface ModelReader
    {
        string Read();
    }
}
