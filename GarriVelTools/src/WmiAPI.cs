using System.Management;

namespace GarriVel.Tools
{
    /// <summary>
    /// WMI queries: the instances a query selects, and whether there are any.
    /// A null root leaves the namespace to the implementation.
    /// </summary>
    public interface WmiAPI
    {
        ManagementObjectCollection GetInstances(string query, string wmiRoot);
        bool HasInstances(string query, string wmiRoot);
    }
}
