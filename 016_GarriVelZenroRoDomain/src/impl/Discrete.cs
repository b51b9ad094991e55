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

	}
}
