/*
 * Reads a power-setting notification from unmanaged memory. The constructor first copies the fixed
 * header, which holds the setting GUID and the data length, and then reads the payload that
 * follows it. Because DataLength decides whether the payload is read as an int or as a Guid,
 * extractCore must run before extractData.
 */
using System;
using System.Runtime.InteropServices;

namespace GarriVel.ZenroRo.Domain.impl {
	public class PowerBroadcastSetting : IPowerBroadcastSetting {
		SettingsWatcherAPIMap.POWERBROADCAST_SETTING core;

		int currentIndex;
		bool hasCurrentIndex { get { return core.DataLength == Marshal.SizeOf(typeof(int)); } }

		Guid id;
		bool hasId { get { return core.DataLength == Marshal.SizeOf(typeof(Guid)); } }

		public Guid Setting { get { return core.PowerSetting; } }
		public int CurrentIndex { get { return this.currentIndex; } }
		public Guid Id { get { return this.id; } }

		void extractCore(IntPtr lParam) {
			core = (SettingsWatcherAPIMap.POWERBROADCAST_SETTING) Marshal.PtrToStructure(lParam, typeof(SettingsWatcherAPIMap.POWERBROADCAST_SETTING));
		}

		void extractData(IntPtr lParam) {
			// The payload starts right after the header, at lParam plus the header's marshalled
			// size. Any length other than an int's or a Guid's leaves CurrentIndex at 0 and Id at
			// Guid.Empty.
			IntPtr dataLocation = new IntPtr(lParam.ToInt64() + Marshal.SizeOf(core));
			if (hasCurrentIndex)
				this.currentIndex = (int) Marshal.PtrToStructure(dataLocation, typeof(int));
			else if (hasId)
				this.id = (Guid) Marshal.PtrToStructure(dataLocation, typeof(Guid));
		}

		public PowerBroadcastSetting(IntPtr lParam) {
			extractCore(lParam);
			extractData(lParam);
		}
	}
}
