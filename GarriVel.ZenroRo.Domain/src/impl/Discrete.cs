using System.Collections.Generic;

namespace GarriVel.ZenroRo.Domain.impl {
	public class Discrete : Setting, IDiscrete {
		/// <summary>
		/// The list is created once. Values are added to it in place, never by replacing it.
		/// </summary>
		readonly IList<PossibleValue> possibleValues;
		public IList<PossibleValue> PossibleValues { get { return possibleValues; } }

		public Discrete() {
			possibleValues = new List<PossibleValue> {};
		}

		/// <summary>
		/// A value is valid when it is the index of one of the possible values.
		/// </summary>
		bool isPossible(int index) { return index >= 0 && index < possibleValues.Count; }

		protected override bool validate() { return validateAC() && validateDC(); }
		protected override bool validateAC() { return isPossible(CurrentACIndex); }
		protected override bool validateDC() { return isPossible(CurrentDCIndex); }

	}
}
