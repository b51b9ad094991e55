/*
 * Wraps WMI access in three ways. It finds the first instance of a WMI class and binds a
 * ManagementObject to it by InstanceName. It wraps the brightness methods class from root\WMI. It
 * passes general queries on to WmiAPIMap from GarriVel.Tools. Lookup failures of any kind come
 * back as null rather than as exceptions.
 */
using System.Management;
using GarriVel.Tools.Classes;

namespace GarriVel.ZenroRo.Domain.impl
{
	/// <summary>
    /// This is an api for querying the device driver
    /// </summary>
    public class WmiAPI : IWmiAPI, GarriVel.Tools.WmiAPI
    {
    	private readonly GarriVel.Tools.WmiAPI WmiApiMap = new GarriVel.Tools.Classes.WmiAPIMap();

		private static string select(string className)
		{
			return "SELECT * FROM " + className;
		}
		
		private static string pathFor(string className, string instanceName)
		{
			return className + ".InstanceName='" + instanceName + "'";
		}
    	
    	public ManagementObject getInstanceForClassName(string className, string wmiRoot)
		{
			// An empty name means either no instance or a failed query; both give null.
			var name = firstInstanceNameOf(className, wmiRoot);
			
			if (name.Length == 0)
				return null;

			// The object path has the form ClassName.InstanceName='name'.
			try { return new ManagementObject(wmiRoot, pathFor(className, name), null); }
			catch { return null; }
		}

		private string firstInstanceNameOf(string className, string wmiRoot)
		{
			try {
				ManagementObjectSearcher searcher = new ManagementObjectSearcher(wmiRoot, select(className));
                // Returns on the first enumerated instance; any others are ignored.
                foreach (ManagementObject instance in searcher.Get())
                    return instance["InstanceName"].ToString();
			} catch { }

			return string.Empty;
		}

        public IWmiMonitorBrightness getInstanceOfMonitorBrightness()
        {
        	// Null here means no instance of the class was found or it could not be bound.
        	var instance = getInstanceForClassName("WmiMonitorBrightnessMethods", "root\\WMI");
        	
        	if (instance == null)
        		return null;  
        	
        	return new WmiMonitorBrightness(instance);
        }

        public ManagementObjectCollection GetInstances(string query)
        {
        	// A null root is passed through unchanged to WmiAPIMap.
        	return GetInstances(query,null);
        }

    	public ManagementObjectCollection GetInstances(string query, string wmiRoot)
		{
    		return WmiApiMap.GetInstances(query,wmiRoot);		
		}
		
		public bool HasInstances(string query, string wmiRoot)
		{
			return WmiApiMap.HasInstances(query,wmiRoot);
		}
    }
}
