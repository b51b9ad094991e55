/*
 * Holds the Win32 constants, P/Invoke declarations and structures that the watcher classes use for
 * service control and power-setting notifications.
 */
using System;
using System.Runtime.InteropServices;

namespace GarriVel.ZenroRo.Domain.impl {
	public class SettingsWatcherAPIMap {
		public const int VISTA_OS_VERSION = 6;

		public const int WM_POWERBROADCAST = 0x0218;
		/// <summary>
		/// Event types that are compared with wParam in a window or with the event type in a
		/// service handler.
		/// </summary>
		public const int PBT_POWERSETTINGCHANGE = 0x8013;
		public const int PBT_APMPOWERSTATUSCHANGE = 0xA;

		/// <summary>
		/// Tell RegisterPowerSettingNotification whether the recipient handle belongs to a window
		/// or to a service status.
		/// </summary>
		public const int DEVICE_NOTIFY_WINDOW_HANDLE = 0x00000000;
		public const int DEVICE_NOTIFY_SERVICE_HANDLE = 0x00000001;

		public const int SERVICE_WIN32_OWN_PROCESS = 0x00000010;

		[DllImport("advapi32.dll", SetLastError = true)]
		public static extern IntPtr RegisterServiceCtrlHandlerEx(string lpServiceName, ServiceEventHandler cbex, IntPtr context);

		[DllImport("advapi32.dll")]
		public static extern int SetServiceStatus(IntPtr hServiceStatus, ref SERVICE_STATUS lpServiceStatus);

		[DllImport(@"User32", CallingConvention = CallingConvention.StdCall)]
		public static extern IntPtr RegisterPowerSettingNotification(IntPtr hRecipient, ref Guid PowerSettingGuid, Int32 Flags);

		[DllImport(@"User32", CallingConvention = CallingConvention.StdCall)]
		public static extern bool UnregisterPowerSettingNotification(IntPtr handle);

		/// <summary>
		/// Header of the notification data; its marshalled size marks where PowerBroadcastSetting
		/// starts reading the payload.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		public struct POWERBROADCAST_SETTING {
			public Guid PowerSetting;
			public uint DataLength;
		}

		/// <summary>
		/// Field order matters, because the struct is laid out sequentially and passed by ref to
		/// SetServiceStatus.
		/// </summary>
		public struct SERVICE_STATUS {
			public int serviceType;
			public int currentState;
			public int controlsAccepted;
			public int win32ExitCode;
			public int serviceSpecificExitCode;
			public int checkPoint;
			public int waitHint;
		}
	}
}
