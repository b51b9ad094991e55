/*
 * Three readers share one query helper. Each asks WMI for a single Win32_ComputerSystem property
 * and converts the answer: model and manufacturer become strings, and the system type becomes an
 * int.
 */
using System;
using System.Management;

namespace GarriVel.Tools.Classes
{
    /// <summary>
    /// Reads one property of the Win32_ComputerSystem instance through WmiAPI; when WMI gives no
    /// instance or fails, the property reads as null.
    /// </summary>
    public class WMIComputerSystemReader
    {
        public WmiAPI WmiAPI { get; set; }

        protected object ReadProperty(string propertyName)
        {
            try
            {
                // The query text is the property name joined into a WQL string. The loop returns
                // the value from the first instance WMI yields and ignores any others.
                foreach (ManagementBaseObject system in WmiAPI.GetInstances("SELECT " + propertyName + " FROM Win32_ComputerSystem", null))
                    return system[propertyName];
            }
            catch { }
            return null;
        }
    }

    public class WMIModelReader : WMIComputerSystemReader, ModelReader
    {
        public string Read()
        {
            return (string)ReadProperty("Model");
        }
    }

    public class WMIManufacturerReader : WMIComputerSystemReader, ManufacturerReader
    {
        public string Read()
        {
            return (string)ReadProperty("Manufacturer");
        }
    }

    public class WMIPCSystemTypeReader : WMIComputerSystemReader, PCSystemTypeReader
    {
        public int PCSystemType
        {
            // Convert.ToInt32 turns a null into 0, so when the query fails or finds nothing the
            // type reads as 0.
            get { return Convert.ToInt32(ReadProperty("PCSystemType")); }
        }
    }
}
