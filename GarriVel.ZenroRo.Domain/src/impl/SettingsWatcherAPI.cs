/*
 * Wraps the native service and power-notification calls behind ISettingsWatcherAPI. It registers a
 * service control handler, reports the service as running or stopped through SetServiceStatus, and
 * registers or unregisters power-setting notifications. It also turns event data into
 * IPowerBroadcastSetting objects.
 */
using System;
using System.Runtime.InteropServices;

namespace GarriVel.ZenroRo.Domain.impl {
	public class SettingsWatcherAPI : ISettingsWatcherAPI {
		public IntPtr registerEventHandler(string name, ServiceEventHandler function) {
			return SettingsWatcherAPIMap.RegisterServiceCtrlHandlerEx(name, function, IntPtr.Zero);
		}

		SettingsWatcherAPIMap.SERVICE_STATUS watchPowerEventsStatus {
			get {
				// Each read builds a new status value, which is then passed by ref to
				// SetServiceStatus.
				return new SettingsWatcherAPIMap.SERVICE_STATUS { serviceType = SettingsWatcherAPIMap.SERVICE_WIN32_OWN_PROCESS, currentState = ServiceState.Running, controlsAccepted = 0x45 };
			}
		}

		SettingsWatcherAPIMap.SERVICE_STATUS stopRequested {
			get { return new SettingsWatcherAPIMap.SERVICE_STATUS { serviceType = SettingsWatcherAPIMap.SERVICE_WIN32_OWN_PROCESS, currentState = ServiceState.Stopped }; }
		}

		public bool watchPowerEvents(IntPtr eventHandler) {
			return couldSetServiceStatus(eventHandler, watchPowerEventsStatus);
		}

		public bool requestStop(IntPtr eventHandler) {
			return couldSetServiceStatus(eventHandler, stopRequested);
		}

		bool couldSetServiceStatus(IntPtr eventHandler, SettingsWatcherAPIMap.SERVICE_STATUS status) {
			// The native call returns nonzero on success, so this is true when the status was
			// accepted.
			return SettingsWatcherAPIMap.SetServiceStatus(eventHandler, ref status) != 0;
		}

		public IPowerBroadcastSetting getPowerBroadcastSetting(IntPtr eventData) {
			return new PowerBroadcastSetting(eventData);
		}

		public IPowerBroadcastSetting getPowerStatusChangeBroadcastSetting(IntPtr eventData) {
			// eventData is not read here; the result is always built from
			// Settings.PowerStatusChange.
			return new PowerBroadcastStatusChange(Settings.PowerStatusChange);
		}

		public IntPtr registerSettingChange(IntPtr handle, Guid setting, int flags) {
			// The returned handle is what unregisterSettingChange later needs, so callers keep it
			// per setting.
			return SettingsWatcherAPIMap.RegisterPowerSettingNotification(handle, ref setting, flags);
		}

		public void unregisterSettingChange(IntPtr handle) {
			SettingsWatcherAPIMap.UnregisterPowerSettingNotification(handle);
		}
	}
}
