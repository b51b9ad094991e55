/*
 * Implements the COM interface by writing a bool as the AC or DC value index of one fixed setting,
 * named by the Settings GUIDs, in the caller's scheme. Each public method hands off to a private
 * helper, which turns every GUID into its 16-byte array and calls the matching PowerProfMap native
 * function.
 */
using System;
using System.Runtime.InteropServices;  

namespace GarriVel.ZenroRo.COM  
{  
	[GuidAttribute(Settings.CLASSIDPowerProf)]  
	[ComVisible(true)]  
	[ClassInterface(ClassInterfaceType.None)]  
	public class PowerProf :IPowerProf
	{

        public void setACPasswordOnWake(Guid scheme, bool value)
        {
            // Convert.ToInt32 maps true to 1 and false to 0, so the index written is always 0 or
            // 1.
            PowerWriteACValueIndex(scheme, Settings.Additional, Settings.PasswordOnWake, Convert.ToInt32(value));
        }

        public void setDCPasswordOnWake(Guid scheme, bool value)
        {
            PowerWriteDCValueIndex(scheme, Settings.Additional, Settings.PasswordOnWake, Convert.ToInt32(value));
        }

        private void PowerWriteACValueIndex(Guid scheme, Guid subGroup, Guid setting, int value)
        {
            PowerProfMap.PowerWriteACValueIndex(IntPtr.Zero, scheme.ToByteArray(), subGroup.ToByteArray(), setting.ToByteArray(), (uint)value);
        }

        private void PowerWriteDCValueIndex(Guid scheme, Guid subGroup, Guid setting, int value)
        {
            PowerProfMap.PowerWriteDCValueIndex(IntPtr.Zero, scheme.ToByteArray(), subGroup.ToByteArray(), setting.ToByteArray(), (uint)value);
        }
	}
}  
