/*
 * Builds populated ThermalControlInformation objects through a shared static Instance and wraps
 * each reading in a new ThermalValueClass.
 */
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.ThermalControls.Domain.Classes
{
    public class ThermalControlInformationFactory
    {
        public static ThermalControlInformationFactory Instance = new ThermalControlInformationFactory();

        public ThermalControlInformation NewThermalControlInformationClass(string id,
            double value, MeasurementUnit unit, int percentage, FanSpeedMode fanSpeedMode,
            int defaultFixedRPMPerc, int initialRPMPerc, int middleRPMPerc, int finalRPMPerc,
            int initialTemp, int middleTemp, int finalTemp, SensorID? attachedToSensor)
        {
            // Both Name and Id are set to id. The double reading is stored as text with ToString,
            // which follows the current culture, so 42.5 becomes 42.5 or 42,5 depending on it.
            // Setting ThermalValue in the initializer also subscribes the new object to that
            // value's changes.
            return new ThermalControlInformationClass()
            {
                Name = id,
                Id = id,
                ThermalValue = new ThermalValueClass() {Value = value.ToString(), MeasurementUnit = unit},
                Percentage = percentage,
                FanSpeedMode = fanSpeedMode,
                DefaultFixedRPMPerc = defaultFixedRPMPerc,
                InitialRPMPerc = initialRPMPerc,
                MiddleRPMPerc = middleRPMPerc,
                FinalRPMPerc = finalRPMPerc,
                InitialTemp = initialTemp,
                MiddleTemp = middleTemp,
                FinalTemp = finalTemp,
                AttachedToSensor = attachedToSensor
            };
        }
    }
}
