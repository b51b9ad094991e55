/*
 * Declares the dual COM interface that lets clients set, for a given power scheme, the
 * password-on-wake value separately for AC and DC power.
 */
using System;  
using System.Runtime.InteropServices;  
  
namespace GarriVel.ZenroRo.COM  
{  
	[GuidAttribute(Settings.IIDPowerProf)]  
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]  
	public interface IPowerProf
	{
        void setACPasswordOnWake(Guid scheme, bool value);
        void setDCPasswordOnWake(Guid scheme, bool value);
	}
}  
