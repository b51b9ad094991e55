/*
 * Replaces a placeholder macro in user-visible text with a resource path, for both sub-groups and
 * settings. The macro defaults to %ResourcesPath% and the path to the assembly path, and either
 * can be overridden through its setter before parsing. Objects are changed in place and then
 * returned.
 */
using System.Resources;

namespace GarriVel.ZenroRo.Domain.impl {
	public class SettingsLocalizer : ISettingsLocalizer {
		/// <summary>
		/// Read once when the object is created; a later ResourcesPath assignment replaces it.
		/// </summary>
		string resourcesPath = SysInfoAPI.AssemblyPath;
		public string ResourcesPath { set { this.resourcesPath = value; } }
		string resourcesMacro = @"%ResourcesPath%";
		public string ResourcesMacro { set { this.resourcesMacro = value; } }

        public ISubGroup parsed(ISubGroup subGroup) {
			subGroup.Name = parsed(subGroup.Name);
			subGroup.Description = parsed(subGroup.Description);
			return subGroup;
		}

		string parsed(string s) {
			// Every occurrence is replaced, and a null s throws from Replace.
			return s.Replace(resourcesMacro, resourcesPath);
		}

        public ISetting parsed(ISetting setting) {
			setting.Name = parsed(setting.Name);
			setting.Description = parsed(setting.Description);
			// Discrete settings get their possible value names rewritten, range settings their
			// units; a plain setting has neither.
			if (setting.isDiscrete)
				parse(setting.asDiscrete);
			else if (setting.isRange)
				parse(setting.asRange);
			return setting;
		}

		void parse(IDiscrete setting) {
			// Only the names of the possible values are rewritten.
			foreach (var possibleValue in setting.PossibleValues)
				possibleValue.Name = parsed(possibleValue.Name);
		}

		void parse(IRange setting) {
			setting.Units = parsed(setting.Units);
		}
	}
}
