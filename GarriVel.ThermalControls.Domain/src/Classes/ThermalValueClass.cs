/*
 * Holds one reading as text plus its unit, and raises PropertyChanged, named after the property,
 * only when a value actually changes.
 */
using System.ComponentModel;
namespace GarriVel.ThermalControls.Domain.Classes
{
    public class ThermalValueClass : ThermalValue, INotifyPropertyChanged
    {
        private string value;
        private MeasurementUnit measurementUnit;

        public string Value
        {
            get
            {
                return value;
            }
            set
            {
                // Strings compare by content, so setting equal text raises nothing; null compares
                // like any other value.
                if (this.value == value)
                    return;
                else
                    this.value = value;
                onPropertyChanged("Value");
            }
        }

        public MeasurementUnit MeasurementUnit
        {
            get
            {
                return measurementUnit;
            }
            set
            {
                if (measurementUnit == value)
                {
                    return;
                }
                measurementUnit = value;
                onPropertyChanged("MeasurementUnit");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no listener is subscribed; an owning ThermalControlInformationClass
        /// listens here and reports each change as its own ThermalValue change.
        /// </summary>
        private void onPropertyChanged(string propertyName)
        {
            if (PropertyChanged == null)
                return;
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
