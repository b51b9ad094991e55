using Microsoft.Win32;

namespace GarriVel.Tools.Classes
{
    /// <summary>
    /// Reads and writes values under the root key at rootKeyPath joined with customKeyPath, which
    /// is left out when it is an empty string.
    /// </summary>
    public class RegistryServiceClass : RegistryService
    {
        private readonly bool forceCreation;
        private readonly RegistryKey registryRootKey;
        private readonly string rootKeyPath;
        private readonly string customKeyPath;

        /// <summary>
        /// forceCreation decides whether a write to a missing key first creates that key.
        /// </summary>
        public RegistryServiceClass(bool paramforceCreation, RegistryKey paramregistryRoot,
            string paramrootPath, string paramkeyPath)
        {
            forceCreation = paramforceCreation;
            registryRootKey = paramregistryRoot;
            rootKeyPath = paramrootPath;
            customKeyPath = paramkeyPath;
        }

        private string KeyPath
        {
            get { return rootKeyPath + (customKeyPath == "" ? "" : "\\" + customKeyPath); }
        }

        public object GetRegistryValue(string valueName)
        {
            return GetRegistryValue(valueName, null);
        }

        /// <summary>
        /// A missing key or value gives defaultValue.
        /// </summary>
        public object GetRegistryValue(string valueName, object defaultValue)
        {
            using (RegistryKey rK = registryRootKey.OpenSubKey(KeyPath, false))
            {
                return rK == null ? defaultValue : rK.GetValue(valueName, defaultValue);
            }
        }

        /// <summary>
        /// Without forceCreation a missing key is not created and the write reports false.
        /// </summary>
        public bool SetRegistryValue(string valueName, object value)
        {
            using (RegistryKey rK = forceCreation ? registryRootKey.CreateSubKey(KeyPath) : registryRootKey.OpenSubKey(KeyPath, true))
            {
                if (rK == null)
                    return false;
                rK.SetValue(valueName, value);
                return true;
            }
        }
    }
}
