using System;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.ThermalControls.Communication.ActiveVenting;

namespace GarriVel.ThermalControls.Communication
{
    /// <summary>
    /// The board the thermal controls drive: its model and cooling configuration, sensors and
    /// fans, active venting, automatic door and sleep hooks.
    /// </summary>
    public interface ThermalControlsCapableDevice : IDisposable
    {
        string Model { get; }
        ThermalConfiguration ThermalConfiguration { get; }
        bool SupportsVenting { get; }
        bool SupportAutomaticDoor { get; }
        bool ConnectIfNeeded();
        bool OpenDoor();
        ThermalElement GetSensorTemperature(SensorID sensorID);
        ThermalElement GetRPMFan(FanID fanID);
        void SetFanControlMode(FanMode fanMode);
        void SetFixedFanSpeed(FanID fanID, int perc);
        void SetActiveVentingFixedPosition(ActiveVentingFixedPosition activeVentingFixedPosition);
        void SetActiveVentingPowerOnBehavior(ActiveVentingPowerOnBehavior activeVentingPowerOnBehavior);
        void SetActiveVentingUseFanSpeed(ActiveVentingUseFanSpeed activeVentingUseFanSpeed);
        void CloseVents();
        void EnteringIntoS3();
        void ResumingFromS3();
    }
}
