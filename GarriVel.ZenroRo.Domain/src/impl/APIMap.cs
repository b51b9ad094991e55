/*
 * Declares the User32 imports for reading the time of the last user input and for registering and
 * unregistering power-setting notifications. It also holds the window-message constants and
 * structs those calls and WM_POWERBROADCAST handling use. LASTINPUTINFO.size must hold the
 * struct's size before GetLastInputInfo is called.
 */
using System;
using System.Runtime.InteropServices;

namespace GarriVel.ZenroRo.Domain.impl
{
	public class APIMap
	{
		[DllImport("User32", CallingConvention = CallingConvention.StdCall)]
		public static extern bool GetLastInputInfo(ref LASTINPUTINFO ii);
		
		[DllImport("User32", CallingConvention = CallingConvention.StdCall)]
		public static extern IntPtr RegisterPowerSettingNotification (IntPtr hRecipient, ref Guid PowerSettingGuid, Int32 Flags);
        
		[DllImport("User32", CallingConvention = CallingConvention.StdCall)]
		public static extern bool UnregisterPowerSettingNotification (IntPtr handle);
        
		public const int VISTA_OS_VERSION = 6;
        public const int WM_POWERBROADCAST = 0x0218;
        public const int PBT_POWERSETTINGCHANGE = 0x8013;
        public const int PBT_APMPOWERSTATUSCHANGE = 0xA;
        public const Int32 DEVICE_NOTIFY_WINDOW_HANDLE = 0;
        public const Int32 DEVICE_NOTIFY_SERVICE_HANDLE = 1;
        
        public struct LASTINPUTINFO {
		    public Int32 size;
		    public Int32 time;
		}
        
        /// <summary>
        /// Sequential layout with 4-byte packing keeps the guid and length in the order and
        /// alignment of the native header that comes before the setting data in a power broadcast.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
		public struct POWERBROADCAST_SETTING {
		   public Guid PowerSetting;
		   public UInt32 DataLength;
		}
    }
}
