/*
 * Sets or reverts monitor brightness by invoking WMI methods on a wrapped management object, which
 * must not be null.
 */
using System;
using System.Management;

namespace GarriVel.ZenroRo.Domain.impl {
	public class WmiMonitorBrightness : IWmiMonitorBrightness {
		readonly ManagementObject core;

		public WmiMonitorBrightness(ManagementObject core) {
			if (core == null)
				throw new System.ArgumentNullException("core", "can not wrap empty core");
			this.core = core;
		}

		/// <summary>
		/// The parameters come from the method's own signature, so only Brightness and Timeout need
		/// filling in.
		/// </summary>
		ManagementBaseObject inParams(int level) {
			ManagementBaseObject parameters = core.GetMethodParameters("WmiSetBrightness");
			parameters["Brightness"] = level;
			parameters["Timeout"] = 0;
			return parameters;
		}

		public void setBrightness(int level) {
			core.InvokeMethod("WmiSetBrightness", this.inParams(level), null);
		}

		public void restoreBrightness() {
			// Passes no input parameters and no invoke options.
			core.InvokeMethod("WmiRevertToPolicyBrightness", null, null);
		}
	}
}
