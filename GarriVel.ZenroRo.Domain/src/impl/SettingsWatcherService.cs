/*
 * Watcher hosted by a service. It registers a service control handler under the client's name and
 * reports the service as running. Its handler both dispatches power events and stops the watcher
 * on stop or shutdown codes. Stopping unregisters the notifications and then reports the service
 * as stopped.
 */
using System;

namespace GarriVel.ZenroRo.Domain.impl {
	public class SettingsWatcherService : SettingsWatcher {
		IServiceBase client;
		public IServiceBase Client { set { this.client = value; } }
		public override IntPtr ClientHandle { get { return this.client.Handle; } }

		IntPtr eventHandlerHandle = IntPtr.Zero;

		public int eventHandler(int control, IntPtr eventType, IntPtr eventData, IntPtr context) {
			handlePowerSettingChangeEvent(control, eventType, eventData);
			// Runs for every control code, after the power events have been dispatched.
			handleServiceEvent(control);
			return 0;
		}

		void handleServiceEvent(int control) {
			if (isStopOrShutDownEvent(control))
				this.stop();
		}

		public override void stop() {
			base.stop();
			this.api.requestStop(this.eventHandlerHandle);
		}

		bool isStopOrShutDownEvent(int control) {
			return control == 1 || control == 5;
		}

		protected override bool registerEventHandler() {
			// Storing the delegate on the client keeps a managed reference to it while the native
			// handler is registered.
			this.client.EventHandler = eventHandler;
			eventHandlerHandle = api.registerEventHandler(client.Name, eventHandler);
			return api.watchPowerEvents(eventHandlerHandle);
		}

		public override int RegisterSettingFlag {
			get { return SettingsWatcherAPIMap.DEVICE_NOTIFY_SERVICE_HANDLE; }
		}

		public override int ControlFlag {
			get {
				return 13;
			}
		}
	}
}
