/*
 * A displayed thermal value as text with its unit, raising change notifications.
 */
using System.ComponentModel;

namespace GarriVel.ThermalControls.Domain
{
    public interface ThermalValue : INotifyPropertyChanged
    {
        string Value { get; set; }
        MeasurementUnit MeasurementUnit { get; set; }
    }
}
