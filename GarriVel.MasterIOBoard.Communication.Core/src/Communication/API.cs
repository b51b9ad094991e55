/*
 * Gathers the board's separate capability interfaces into one disposable driver contract. One
 * object then serves lights, thermal, venting, door and USB calls, and callers can still depend on
 * only the part they use.
 */
using System;

namespace GarriVel.MasterIOBoard.Communication
{
    /// <summary>
    /// The master IO board's whole driver: lights plus thermal, venting, door and USB calls.
    /// </summary>
    public interface API : LightsAPI, ThermalAPI, VentingAPI, AutomaticDoorAPI, USBAPI, IDisposable
    {
    }

    public interface ThermalAPI
    {
        ThermalConfiguration ReadThermalConfiguration();
        ThermalElement ReadSensorTemperature(SensorID sensorID);
        ThermalElement ReadRPMFan(FanID fanID);
        void SetFanControlMode(FanMode fanMode);
        void SetFixedFanSpeed(FanID fanID, int perc);
    }

    public interface VentingAPI
    {
        bool SetActiveVentingFixedPosition(VentsPosition position);
        bool SetActiveVentingFixedPositionPersistent(VentsPosition position);
        bool SetActiveVentingPowerOnBehavior(VentsPosition position);
        bool SetActiveVentsTrigger(VentsReference elementID, ushort triggerValue);
    }

    public interface AutomaticDoorAPI
    {
        bool SupportAutomaticDoor { get; }
        bool OpenDoor();
    }

    public interface USBAPI
    {
        bool RebootUSBAndConnect();
    }
}
