/*
 * Singleton factory that wraps a raw reading in a ThermalStatusInformationClass, using the id as
 * both Id and display Name.
 */
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.ThermalControls.Domain.Classes
{
    public class ThermalStatusInformationFactory
    {
        public static ThermalStatusInformationFactory Instance = new ThermalStatusInformationFactory();

        public ThermalStatusInformation NewThermalStatusInformationClass(string id, ThermalType type, double value, MeasurementUnit unit)
        {
            // The double is turned into text with ToString, so it follows the current culture's
            // number format.
            return new ThermalStatusInformationClass { Name = id, Id = id, ThermalType = type, ThermalValue = new ThermalValueClass {Value = value.ToString(), MeasurementUnit = unit} };
        }
    }
}
