/*
 * Declares the contract for a thermal service. It exposes lists of status and control information,
 * the sensor IDs and the fan control mode, and looks up fans by string ID. It offers refresh and
 * update calls for each list, and builds EquatableCommand values from fan data or a fan mode.
 */
using GarriVel.ThermalControls.Communication;
using GarriVel.ThermalControls.Communication.ActiveVenting;
using GarriVel.ThermalControls.ModelResources;
using System;
using System.Collections.Generic;
namespace GarriVel.ThermalControls.Domain.Classes
{
    #region Interface
    public interface ThermalService
    {
        List<ThermalStatusInformation> ThermalStatusInformation { get; }
        List<ThermalControlInformation> ThermalControlInformation { get; }
        void Refresh();
        List<MasterIOBoard.Communication.SensorID> Sensors { get; }
        MasterIOBoard.Communication.FanMode FanControlMode { get; }
        FanData GetFan(String FanId);
        void UpdateThermalStatusInformation();
        void RefreshThermalStatusInformation();
        void RefreshThermalControlInformation();
        void UpdateThermalControlInformation();
        EquatableCommand NewThermalControlSettingCommand(FanData Fan);
        EquatableCommand NewFanControlModeCommand(MasterIOBoard.Communication.FanMode fanControlMode);
    }
    #endregion
}
