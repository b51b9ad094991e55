/*
 * Describes a registry accessor bound to a root key, a root path and a custom subpath, with
 * operations to read, create, write and set named values at that location.
 */
using Microsoft.Win32;

namespace GarriVel.CommandCenter.Tools
{
    public interface IRegistryService
    {
        RegistryKey registryRootKey { get; set;}
        string RootKeyPath { get; set; }
        string CustomKeyPath{ get; set; }
        bool CreateRegistryValue(string ValueName, object val);
        object GetRegistryValue(string KeyName);
        bool WriteRegistryValue(string KeyName, object KeyValue);
        bool SetRegistryValue(string KeyName, int KeyValue);
        bool SetRegistryValue(string KeyName, string KeyValue);
    }   
}
