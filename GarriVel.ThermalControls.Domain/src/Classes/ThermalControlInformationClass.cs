/*
 * Bindable model of one thermal control's state. Each observed setter raises PropertyChanged with
 * the property's name, and assigning a value equal to the current one raises nothing. The curve
 * values (DefaultFixed, Initial, Middle, Final) and Name, Id and AttachedToSensor are plain
 * auto-properties and raise no notification. Changes inside the nested ThermalValue are forwarded
 * as a change of ThermalValue itself, so listeners only need to watch this object.
 */
using GarriVel.MasterIOBoard.Communication;
using System.ComponentModel;

namespace GarriVel.ThermalControls.Domain.Classes
{
    public class ThermalControlInformationClass : ThermalControlInformation, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for ThermalValue; thermalValue_PropertyChanged is attached to whatever
        /// instance it holds.
        /// </summary>
        private ThermalValue thermalValue;
        private int percentage;
        private FanSpeedMode fanSpeedMode;
        private bool isGadget;
        private bool shownGraphButtonEnabled;

        public string Name { get; set; }

        public string Id { get; set; }

        public int DefaultFixedRPMPerc { get; set; }

        public int InitialRPMPerc { get; set; }

        public int MiddleRPMPerc { get; set; }

        public int FinalRPMPerc { get; set; }

        public int InitialTemp { get; set; }

        public int MiddleTemp { get; set; }

        public int FinalTemp { get; set; }

        /// <summary>
        /// Nullable; the factory passes through whatever sensor it is given, including null.
        /// </summary>
        public SensorID? AttachedToSensor { get; set; }

        public ThermalValue ThermalValue
        {
            get
            {
                return thermalValue;
            }
            set
            {
                // Assigning the current instance again is ignored, which also keeps its handler
                // from being attached twice.
                if (thermalValue == value)
                {
                    return;
                }

                // Detaching from the old instance first means it can no longer raise ThermalValue
                // changes on this object once it has been replaced.
                if (thermalValue != null)
                {
                    thermalValue.PropertyChanged -= thermalValue_PropertyChanged;
                }

                thermalValue = value;
                onPropertyChanged("ThermalValue");
                // Subscribing is skipped for null, so ThermalValue can be cleared without error.
                if (thermalValue != null)
                {
                    thermalValue.PropertyChanged += thermalValue_PropertyChanged;
                }
            }
        }

        public int Percentage
        {
            get
            {
                return percentage;
            }
            set
            {
                if (percentage == value)
                {
                    return;
                }

                percentage = value;
                onPropertyChanged("Percentage");
            }
        }

        public FanSpeedMode FanSpeedMode
        {
            get
            {
                return fanSpeedMode;
            }
            set
            {
                if (fanSpeedMode == value)
                {
                    return;
                }

                fanSpeedMode = value;
                onPropertyChanged("FanSpeedMode");
            }
        }

        public bool IsGadget
        {
            get
            {
                return isGadget;
            }
            set
            {
                if (isGadget == value)
                {
                    return;
                }

                isGadget = value;
                onPropertyChanged("IsGadget");
            }
        }

        public bool ShownGraphButtonEnabled
        {
            get
            {
                return shownGraphButtonEnabled;
            }
            set
            {
                if (shownGraphButtonEnabled == value)
                {
                    return;
                }

                shownGraphButtonEnabled = value;
                onPropertyChanged("ShownGraphButtonEnabled");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no listener is subscribed.
        /// </summary>
        private void onPropertyChanged(string propertyName)
        {
            if (PropertyChanged == null)
            {
                return;
            }

            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Any property change inside the nested value, such as Value or MeasurementUnit, is
        /// reported as ThermalValue so bindings on that property refresh.
        /// </summary>
        void thermalValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            onPropertyChanged("ThermalValue");
        }
    }
}
