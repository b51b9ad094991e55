/*
 * Wraps System.Management searches behind WmiAPI. GetInstances runs a WQL query in the given
 * namespace or the default one, and HasInstances reports whether that query returns anything.
 */
using System.Management;

namespace GarriVel.Tools.Classes
{
    /// <summary>
    /// WmiAPI over System.Management; a null root queries the default namespace (root\CIMV2).
    /// </summary>
    public class WmiAPIMap : WmiAPI
    {
        public ManagementObjectCollection GetInstances(string query, string wmiRoot)
        {
            ManagementObjectSearcher searcher = wmiRoot == null
                ? new ManagementObjectSearcher(query)
                : new ManagementObjectSearcher(wmiRoot, query);
            return searcher.Get();
        }

        public bool HasInstances(string query, string wmiRoot)
        {
            try
            {
                // Count runs through the results. Any failure, such as a bad query or namespace,
                // gives false instead of an exception.
                return GetInstances(query, wmiRoot).Count > 0;
            }
            catch
            {
                return false;
            }
        }
    }
}
