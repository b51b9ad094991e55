/*
 * Shared machinery for watching power settings. Callers add a setting GUID with a callback. start
 * then hooks the subclass's event handler and registers one notification per watched setting
 * against ClientHandle. Incoming events are filtered and sent to the matching callbacks.
 * Subclasses supply the handle, the registration flag, the control code that marks a power event
 * and the way the handler is hooked. API must be set before start.
 */
using System;
using System.Collections.Generic;

namespace GarriVel.ZenroRo.Domain.impl {
	public abstract class SettingsWatcher : ISettingsWatcher, IService {
		const int PowerSettingEventTypeFlag		= SettingsWatcherAPIMap.PBT_POWERSETTINGCHANGE;
		const int PowerStatusChangeEventTypeFlag = SettingsWatcherAPIMap.PBT_APMPOWERSTATUSCHANGE;

		protected ISettingsWatcherAPI api;
		public ISettingsWatcherAPI API { set { this.api = value; } }

		public abstract IntPtr ClientHandle { get; }

		public abstract Int32 RegisterSettingFlag { get; }

		protected List<WatchedSetting> settings = new List<WatchedSetting> { };

		protected bool running = false;
		public bool isRunning { get { return this.running; } }

		/// <summary>
		/// A setting added after start gets no notification registration until start runs again.
		/// </summary>
		public void add(Guid setting, SettingChanged callback) {
			this.settings.Add(new WatchedSetting(setting, callback));
		}

		protected abstract bool registerEventHandler();

		void registerSettings() {
			foreach (WatchedSetting setting in this.settings)
				setting.Handle = api.registerSettingChange(ClientHandle, setting.Setting, RegisterSettingFlag);
		}

		public void start() {
			// The handler is hooked before settings are registered, so notifications have a
			// receiver from the start.
			registerEventHandler();
			registerSettings();
			this.running = true;
		}

		void unregisterSettings() {
			foreach (WatchedSetting setting in this.settings)
				api.unregisterSettingChange(setting.Handle);
		}

		public virtual void stop() {
			unregisterSettings();
			this.running = false;
		}

		public abstract Int32 ControlFlag { get; }

		public bool IsSettingChangeEvent(int control, IntPtr eventType) {
			// Both the control code and the event type must match; the event-type constant is
			// wrapped in an IntPtr for the comparison.
			return control == this.ControlFlag && eventType == new IntPtr(PowerSettingEventTypeFlag);
		}

		public bool IsPowerStatusChangeEvent(int control, IntPtr eventType) {
			return control == this.ControlFlag && eventType == new IntPtr(PowerStatusChangeEventTypeFlag);
		}

		/// <summary>
		/// Every watched entry with the same GUID is called, so adding one GUID twice runs its
		/// callbacks twice.
		/// </summary>
		void trigger(IPowerBroadcastSetting setting) {
			foreach (WatchedSetting watchedSetting in this.settings)
				if (watchedSetting.Setting.Equals(setting.Setting))
					watchedSetting.Callback(setting);
		}

		protected void handlePowerSettingChangeEvent(int control, IntPtr eventType, IntPtr eventData) {
			if (IsSettingChangeEvent(control, eventType))
				trigger(api.getPowerBroadcastSetting(eventData));
			// These two checks are independent, so each event type builds its own broadcast
			// setting before it is dispatched.
			if (IsPowerStatusChangeEvent(control, eventType))
				trigger(api.getPowerStatusChangeBroadcastSetting(eventData));
		}
	}
}
