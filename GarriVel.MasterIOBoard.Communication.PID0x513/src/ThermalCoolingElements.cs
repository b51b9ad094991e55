namespace GarriVel.MasterIOBoard.Communication.PID0x513
{
	/// <summary>
	/// Immutable temperature reading. Derives from MarshalByRefObject so callers in another
	/// AppDomain reach it by reference.
	/// </summary>
	public class SensorElement : System.MarshalByRefObject, ThermalElement
	{
		private readonly double value;

		private readonly bool valid;

		public SensorElement(double Temp, bool Valid)
		{
			value = Temp;
			valid = Valid;
		}

		public double GetValue()
		{
			return value;
		}

		public bool IsValid => valid;
	}

	/// <summary>
	/// Immutable fan reading. GetValue returns the rpm and GetPercentage the percentage given at
	/// construction.
	/// </summary>
	public class FanElement : System.MarshalByRefObject, ThermalElement
	{
		private readonly double value;

		private readonly int percentage;

		private readonly bool valid;

		public FanElement(double rpm, int Percentage, bool Valid)
		{
			value = rpm;
			percentage = Percentage;
			valid = Valid;
		}

		public double GetValue()
		{
			return value;
		}

		public bool IsValid => valid;

		public int GetPercentage()
		{
			return percentage;
		}
	}
}
