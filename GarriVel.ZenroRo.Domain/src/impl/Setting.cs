/*
 * Base for power settings. It holds the identity, the descriptive text, the default and current AC
 * and DC value indices, and the hardware requirements. It also exposes type checks so callers can
 * branch on discrete or range settings. The validity properties call virtual hooks that accept
 * everything here and are narrowed by subclasses. Enabled is derived until it is set explicitly.
 */
using System;
using System.Collections.Generic;

namespace GarriVel.ZenroRo.Domain.impl {
	public class Setting : ISetting {

		#region type specificity

		/// <summary>
		/// These test the runtime type, so any subclass implementing IDiscrete or IRange reports as
		/// one; asDiscrete and asRange return null otherwise.
		/// </summary>
		public Boolean isDiscrete { get { return this is IDiscrete; } }
		public IDiscrete asDiscrete { get { return this as IDiscrete; } }

		public Boolean isRange { get { return this is IRange; } }
		public IRange asRange { get { return this as IRange; } }

		/// <summary>
		/// Compares the Id against Settings.PasswordOnWake, so this is false until Id holds that
		/// GUID.
		/// </summary>
		public Boolean isUacControlled { get { return guid.Equals(Settings.PasswordOnWake); } }

		#endregion

		#region constructor

		public Setting() {
			// Starts with an empty list, so code that iterates the requirements of a fresh setting
			// does not hit null.
			this.HardwareRequirements = new List<IHardwareRequirement> ();
		}

		#endregion

		#region validity

		public Boolean isValid { get { return validate(); } }
		public Boolean isACValid { get { return validateAC(); } }
		public Boolean isDCValid { get { return validateDC(); } }

		/// <summary>
		/// The defaults accept any value; subclasses override them, as the discrete setting does
		/// with index bounds.
		/// </summary>
		protected virtual Boolean validate() { return true; }
		protected virtual Boolean validateAC() { return true; }
		protected virtual Boolean validateDC() { return true; }

		#endregion

		#region value

		public List<IHardwareRequirement> HardwareRequirements { get; set; }

		int defaultDCIndex;
		public int DefaultDCIndex { get { return defaultDCIndex; } internal set { this.defaultDCIndex = value; } }
		int defaultACIndex;
		public int DefaultACIndex { get { return defaultACIndex; } internal set { this.defaultACIndex = value; } }

		int currentDCIndex;
		public int CurrentDCIndex { get { return currentDCIndex; } set { this.currentDCIndex = value; } }
		int currentACIndex;
		public int CurrentACIndex { get { return currentACIndex; } set { this.currentACIndex = value; } }

		bool visible;
		public Boolean Visible { get { return this.visible; } internal set { this.visible = value; } }

		Boolean? enabled;
		public Boolean Enabled {
			// Until Enabled is assigned, a setting is enabled exactly when it is not the
			// password-on-wake setting; after that, the stored value wins.
			get { return this.enabled == null ? ! isUacControlled : (Boolean) this.enabled; }
			set { this.enabled = value; }
		}

		#endregion

		#region members

		ISubGroup subGroup;
		public ISubGroup SubGroup { get { return subGroup; } set { this.subGroup = value; } }

		Guid guid;
		public Guid Id { get { return guid; } set { this.guid = value; } }

		String name;
		public String Name { get { return name; } set { this.name = value; } }

		String description;
		public String Description { get { return description; } set { this.description = value; } }

		#endregion
	}
}
