/*
 * Builds and refreshes the display lists for the thermal view from a ProfileService: status
 * entries for temperature sensors and read-only fans, and control entries for writable fans. Each
 * Refresh method creates a fresh list and must run before the matching Update method. The Update
 * method rewrites each existing entry's value in place from a new reading. Entries store their
 * enum id as a string, and the updates parse it back to look up the reading.
 */
using System;
using System.Collections.Generic;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.MasterIOBoard.Communication.PID0x513;
using GarriVel.ThermalControls.Domain.Profiles;
using GarriVel.ThermalControls.ModelResources;
using GarriVel.ThermalControls.Tools.Classes;

namespace GarriVel.ThermalControls.Domain.Classes
{
    public class ThermalServiceClass : ThermalService
    {
        public ProfileService ProfileService { get; set; }
        public List<SensorID> Sensors { get { return ProfileService.Sensors; } }
        public FanMode FanControlMode { get { return ProfileService.FanControlMode; } }
        public List<ThermalStatusInformation> ThermalStatusInformation { get; private set; }
        public List<ThermalControlInformation> ThermalControlInformation { get; private set; }

        public FanData GetFan(string FanId)
        {
            return ProfileService.GetFan(FanId);
        }

        public void RefreshThermalStatusInformation()
        {
            // Sensors are added before read-only fans, so temperature entries come first in the
            // list.
            ThermalStatusInformation = new List<ThermalStatusInformation>();

            AddSensorsToList();
            AddReadOnlyFansToList();
        }

        public void RefreshThermalControlInformation()
        {
            ThermalControlInformation = new List<ThermalControlInformation>();

            AddWritableFansToList();
        }

        /// <summary>
        /// RefreshThermalStatusInformation must have run first, or the list is null and the loop
        /// throws. Each entry's id must still appear in the new readings, because the dictionary
        /// lookups throw KeyNotFoundException for a missing key.
        /// </summary>
        public void UpdateThermalStatusInformation()
        {
            Dictionary<FanID, ThermalElement> fansReadOnly = ProfileService.ReadFansReadOnly();
            Dictionary<SensorID, double> sensors = ProfileService.ReadSensors();

            foreach (ThermalStatusInformation thermalInfo in ThermalStatusInformation)
            {
                string value;
                if (thermalInfo.ThermalType == ThermalType.Temperature)
                {
                    // Ids were produced by the enum's ToString, so this case-insensitive parse
                    // maps them back to the same member.
                    SensorID id = (SensorID)Enum.Parse(typeof(SensorID), thermalInfo.Id, true);
                    value = sensors[id].ToString();
                }
                else
                {
                    FanID id = (FanID)Enum.Parse(typeof(FanID), thermalInfo.Id, true);
                    value = fansReadOnly[id].GetValue().ToString();
                }
                // A new ThermalValueClass replaces the old one but copies its unit, so the unit
                // chosen when the list was built stays attached.
                thermalInfo.ThermalValue = new ThermalValueClass() {Value = value, MeasurementUnit = thermalInfo.ThermalValue.MeasurementUnit};
            }
        }

        /// <summary>
        /// RefreshThermalControlInformation must have run first. Every writable reading is cast to
        /// FanElement, so a ThermalElement of another type here throws InvalidCastException.
        /// </summary>
        public void UpdateThermalControlInformation()
        {
            Dictionary<FanID, ThermalElement> fansWritable = ProfileService.ReadFansWritable();

            foreach (ThermalControlInformation thermalInfo in ThermalControlInformation)
            {
                FanID id = (FanID)Enum.Parse(typeof(FanID), thermalInfo.Id, true);
                FanElement fan = (FanElement)fansWritable[id];
                thermalInfo.ThermalValue = new ThermalValueClass() {Value = fan.GetValue().ToString(), MeasurementUnit = thermalInfo.ThermalValue.MeasurementUnit};
                // Percentage is taken from the fan element itself, not computed from the RPM value
                // written above.
                thermalInfo.Percentage = fan.GetPercentage();
            }
        }
        
        private void AddReadOnlyFansToList()
        {
            Dictionary<FanID, ThermalElement> fansReadOnly = ProfileService.ReadFansReadOnly();

            foreach (KeyValuePair<FanID, ThermalElement> fan in fansReadOnly)
            {
                ThermalStatusInformation.Add(ThermalStatusInformationFactory.Instance.NewThermalStatusInformationClass(fan.Key.ToString(), ThermalType.Fan, fan.Value.GetValue(), MeasurementUnit.RPM));
            }
        }

        private void AddSensorsToList()
        {
            Dictionary<SensorID, double> sensors = ProfileService.ReadSensors();
            foreach (KeyValuePair<SensorID, double> sensor in sensors)
            {
                ThermalStatusInformation.Add(ThermalStatusInformationFactory.Instance.NewThermalStatusInformationClass(sensor.Key.ToString(), ThermalType.Temperature, sensor.Value, getMeasurementUnit()));
            }
        }

        /// <summary>
        /// Settings are read on every call, and AddSensorsToList calls this once per sensor, so
        /// each entry reflects the setting at that moment. Fahrenheit is chosen only when
        /// TemperatureInCelsius is false.
        /// </summary>
        private MeasurementUnit getMeasurementUnit()
        {
            SettingsRegistryDataReader reader = new SettingsRegistryDataReader();
            var settings = reader.Read();

            if (!settings.TemperatureInCelsius)
            {
                return MeasurementUnit.F;
            }

            return MeasurementUnit.C;
        }

        public void Refresh()
        {
            ProfileService.RefreshCurrentProfile();
        }

        private void AddWritableFansToList()
        {
            foreach (KeyValuePair<FanID, ThermalElement> fan in ProfileService.ReadFansWritable())
            {
                string fanId = fan.Key.ToString();
                // The fan is looked up by its enum name. The profile must hold a FanData with
                // FanSpeedSettings for each writable fan, since the fields below are read without
                // a null check.
                FanData fanData = ProfileService.GetFan(fanId);

                ThermalControlInformation.Add(ThermalControlInformationFactory.Instance.NewThermalControlInformationClass(
                    fanId, 
                    fan.Value.GetValue(), 
                    MeasurementUnit.RPM, 0,
                    fanData.FanSpeedSettings.FanSpeedMode, 
                    fanData.FanSpeedSettings.DefaultFixedRPMPerc, 
                    fanData.FanSpeedSettings.InitialRPMPerc, 
                    fanData.FanSpeedSettings.MiddleRPMPerc,
                    fanData.FanSpeedSettings.FinalRPMPerc, 
                    fanData.FanSpeedSettings.InitialTemp, 
                    fanData.FanSpeedSettings.MiddleTemp, 
                    fanData.FanSpeedSettings.FinalTemp, 
                    fanData.AttachedToSensor));
            }
        }

        /// <summary>
        /// Both command builders delegate to the static CommandFactory, so this instance's state
        /// plays no part in them.
        /// </summary>
        public EquatableCommand NewThermalControlSettingCommand(FanData Fan)
        {
            return CommandFactory.NewThermalControlSettingCommand(Fan);
        }

        public EquatableCommand NewFanControlModeCommand(FanMode fanControlMode)
        {
            return CommandFactory.NewFanControlModeCommand(fanControlMode);
        }
    }
}
