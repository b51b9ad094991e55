/*
 * Holds one status row, a sensor or a fan, for a bound view. It raises PropertyChanged when
 * ThermalValue or IsGadget changes, and also whenever the held ThermalValue raises its own
 * PropertyChanged, so a change inside the value reaches listeners as a ThermalValue change.
 */
using System.ComponentModel;
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.ThermalControls.Domain.Classes
{
    public class ThermalStatusInformationClass : ThermalStatusInformation, INotifyPropertyChanged
	{
        private ThermalValue thermalValue;
        private bool isGadget;

        public string Id { get; set; }
		public ThermalType ThermalType { get; set; }
        public string Name { get; set; }
		public ThermalValue ThermalValue
		{
			get { return thermalValue; }
			set
			{
				// An assignment that compares equal to the held value returns early, so the
				// handler is not attached twice.
				if (thermalValue == value)
					return;

				// The handler moves from the old value to the new one, so only the value held
				// raises ThermalValue here.
				if (thermalValue != null)
					thermalValue.PropertyChanged -= thermalValue_PropertyChanged;
				thermalValue = value;
				onPropertyChanged("ThermalValue");
				if (thermalValue != null)
					thermalValue.PropertyChanged += thermalValue_PropertyChanged;
			}
		}
		public bool IsGadget
		{
			get { return isGadget; }
			set
			{
				if (isGadget == value)
					return;

				isGadget = value;
				onPropertyChanged("IsGadget");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// With no subscribers the event is null and nothing is raised.
		/// </summary>
		private void onPropertyChanged(string propertyName)
		{
			if (null == PropertyChanged)
				return;

			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		private void thermalValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			onPropertyChanged("ThermalValue");
		}
    }
}
