/*
 * Watcher hosted by a window. It hooks a message handler on the client window, registers
 * notifications against the window handle and dispatches WM_POWERBROADCAST messages.
 */
using System;

namespace GarriVel.ZenroRo.Domain.impl {
	public class SettingsWatcherWindow : SettingsWatcher {
		IWindow client;
		public IWindow Client { set { this.client = value; } }

		IntPtr handle = IntPtr.Zero;
		public override IntPtr ClientHandle {
			get {
				// Fetches the window's handle on first use and caches it; while the handle is
				// zero, it is fetched again on each read.
				return handle == IntPtr.Zero ? handle = client.CoreHandle : handle;
			}
		}

		public IntPtr eventHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled) {
			handlePowerSettingChangeEvent(msg, wParam, lParam);
			// The ref handled flag is left unchanged.
			return IntPtr.Zero;
		}

		protected override bool registerEventHandler() {
			client.RegisterEventHandler(ClientHandle, eventHandler);
			return true;
		}

		public override int RegisterSettingFlag {
			get { return SettingsWatcherAPIMap.DEVICE_NOTIFY_WINDOW_HANDLE; }
		}

		public override int ControlFlag {
			get { return SettingsWatcherAPIMap.WM_POWERBROADCAST; }
		}
	}
}
