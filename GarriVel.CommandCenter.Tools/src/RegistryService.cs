/*
 * Reads and writes named values under a registry location built from a root key, a root path and
 * an optional custom subkey. An instance fixes that location when it is constructed. The static
 * GetRegistryValue builds a throwaway instance to read one value and turns any exception into
 * null. Writes go through SetRegistryValue, which opens the key for writing. If that key cannot be
 * opened and forceCreation is set, it falls back to CreateRegistryValue to make the subkey.
 */
using Microsoft.Win32;
using System;

namespace GarriVel.CommandCenter.Tools
{
    public class RegistryService
    {
        private RegistryKey registryRootKey;
        private string rootKeyPath;
        private string customKeyPath;
        /// <summary>
        /// Decides whether a write to a missing key creates it or simply fails.
        /// </summary>
        private bool forceCreation;

        private RegistryKey RegistryRootKey
        {
            get { return registryRootKey; }
            set { registryRootKey = value; }
        }

        private string CustomKeyPath
        {
            get { return customKeyPath; }
            set { customKeyPath = value; }
        }

        private string RootKeyPath
        {
            get { return rootKeyPath; }
            set { rootKeyPath = value; }
        }

        public RegistryService(bool paramforceCreation, RegistryKey paramregistryRoot,
            string paramrootPath, string paramkeyPath)
        {
            forceCreation = paramforceCreation;
            rootKeyPath = paramrootPath;
            CustomKeyPath = paramkeyPath;
            registryRootKey = paramregistryRoot;
        }

        /// <summary>
        /// Any exception, such as lacking write access, is swallowed and leaves the result false.
        /// </summary>
        private bool CreateRegistryValue(string ValueName, object val)
        {
            bool result = false;
            try
            {
                RegistryKey rK = registryRootKey.OpenSubKey(
                    rootKeyPath + (customKeyPath == "" ? "" : "\\" + customKeyPath), false);
                if (rK == null)
                {
                    // The root path is opened writable so the custom subkey can be created under
                    // it, then the full path is reopened writable to store the value.
                    rK = registryRootKey.OpenSubKey(rootKeyPath, true);
                    rK.CreateSubKey(customKeyPath);
                    rK = registryRootKey.OpenSubKey(
                        rootKeyPath + (customKeyPath == "" ? "" : "\\" + customKeyPath), true);
                    if (rK == null) return false;
                    rK.SetValue(ValueName, val);
                }

                result = true;
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Returns null for a missing root key, an empty value name, a missing key or a missing
        /// value. Exceptions from opening the key propagate to the caller.
        /// </summary>
        private object GetRegistryValue(string valueName)
        {
            if (registryRootKey != null && valueName != "")
            {
                // With root path "System" and custom path "PowerStatus\" this gives
                // "System\PowerStatus\"; an empty custom path leaves the root path on its own.
                string path = rootKeyPath + (customKeyPath == "" ? "" : "\\"
                    + customKeyPath);
                RegistryKey rK = registryRootKey.OpenSubKey(path, false);
                if (rK != null)
                    using (rK)
                        return rK.GetValue(valueName);
            }
            return null;
        }

        /// <summary>
        /// The success flag is discarded, and the int is boxed to object, so the registry stores it
        /// as a DWORD.
        /// </summary>
        public void WriteRegistryValue(string KeyName, int KeyValue)
        {
            SetRegistryValue(KeyName, KeyValue);
        }

        private bool SetRegistryValue(string ValueName, object currentValue)
        {
            bool result = false;
            // A null value, an empty name or a missing root key writes nothing and returns false.
            if (registryRootKey != null && currentValue != null && ValueName != "")
            {
                RegistryKey rK = registryRootKey.OpenSubKey(rootKeyPath +
                    (customKeyPath == "" ? "" : "\\\\" + customKeyPath), true);
                // A missing key is created only when forceCreation was set; otherwise the method
                // returns false.
                if (rK == null && forceCreation)
                {
                    result = CreateRegistryValue(ValueName, currentValue);
                }
                else if (rK != null)
                {
                    rK.SetValue(ValueName, currentValue);
                    rK.Close();
                    result = true;
                }
            }
            return result;
        }


        /// <summary>
        /// Uses forceCreation false because reads never create keys. Exceptions such as a security
        /// error are caught here and give null.
        /// </summary>
        public static object GetRegistryValue(RegistryKey rootKey, string rootPath, string customKeyPath, string keyNameValue)
        {
            object valueFound = null;
            try
            {
                RegistryService registryService = new RegistryService(false, rootKey, rootPath, customKeyPath);
                valueFound = registryService.GetRegistryValue(keyNameValue);
            }
            catch (Exception)
            {
            }
            return valueFound;
        }
    }
}
