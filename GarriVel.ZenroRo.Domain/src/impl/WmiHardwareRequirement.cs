/*
 * Checks hardware requirements by running each requirement's WMI query in root\cimv2.
 */
using System.Collections.Generic;
using System.Management;

namespace GarriVel.ZenroRo.Domain.impl {
	public class WmiHardwareRequirement : IRequirementVerifier {
		const string WmiRoot = "root\\cimv2";
		readonly IWmiAPI api;

		public WmiHardwareRequirement() {
			// The parameterless constructor creates a WmiAPI, and the other takes any IWmiAPI.
			this.api = new WmiAPI {};
		}

		public WmiHardwareRequirement(IWmiAPI api) {
			this.api = api;
		}

		public bool IsRequirementMetFor(ISubGroup subGroup) {
			return AreMet(subGroup.HardwareRequirements);
		}

		public bool IsRequirementMetFor(ISetting setting) {
			return AreMet(setting.HardwareRequirements);
		}
		/// <summary>
		/// Stops at the first query with no instances; an empty list counts as met.
		/// </summary>
		public virtual bool AreMet(List<IHardwareRequirement> hardwareRequirements) {
			foreach (IHardwareRequirement requirement in hardwareRequirements)
				if( !api.HasInstances(requirement.WmiQuery, WmiRoot))
					return false;
			return true;
		}
	}
}
