namespace GarriVel.Tools
{
    /// <summary>
    /// Values under one registry key, the root key's path joined with a custom path.
    /// </summary>
    public interface RegistryService
    {
        object GetRegistryValue(string valueName);

        object GetRegistryValue(string valueName, object defaultValue);

        bool SetRegistryValue(string valueName, object value);
    }
}
