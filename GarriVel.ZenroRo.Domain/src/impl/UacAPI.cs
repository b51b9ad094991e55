/*
 * Detects UAC by testing whether the Balanced plan's password-on-wake AC value can be written, and
 * starts elevated COM objects.
 */
using GarriVel.ZenroRo.COM;
using ICSharpCode.UAC;
using System;

namespace GarriVel.ZenroRo.Domain.impl {
	public class UacAPI : IUacAPI {
		IPowerProf api;
		public IPowerProf API { set { this.api = value; } }

		bool? isUACEnabled = null;
		public bool IsUACEnabled {
			get {
				if (!isUACEnabled.HasValue)
					isUACEnabled = ! canSetPasswordOnWake();
				return (bool) isUACEnabled;
			}
		}

		bool canSetPasswordOnWake() {
			bool prev = passwordOnWake;
			passwordOnWake = ! passwordOnWake;
			// If the read-back still gives the old value, the write had no effect, and this is
			// taken as UAC being enabled.
			if (passwordOnWake == prev)
				return false;
			passwordOnWake = prev;
			return true;
		}

		bool passwordOnWake {
			get {
				return Convert.ToBoolean(api.PowerReadACValueIndex(Personality.Balanced.Id, Settings.Additional, Settings.PasswordOnWake));
			}
			set {
				api.PowerWriteACValueIndex(Personality.Balanced.Id, Settings.Additional, Settings.PasswordOnWake, Convert.ToInt32(value));
			}
		}

		public T getCom<T>(Guid CLASSID, Guid IID) {
			return (T) COMElevation.Start<T>(CLASSID, IID);
		}
	}
}
