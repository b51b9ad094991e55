/*
 * Adapts a ThermalControlsCapableDevice to the CommunicationService contract by forwarding fan,
 * sensor, sleep-state, door and vent calls to that device. The device must be assigned before any
 * member is used, since every member reads it. The three venting setters check
 * IsChassisSupportingVenting first. The door members call ConnectIfNeeded before touching the
 * device, and the remaining calls forward with no check.
 */
using System;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.MasterIOBoard.Communication.PID0x513;
using GarriVel.ThermalControls.Communication;
using GarriVel.ThermalControls.Communication.ActiveVenting;

namespace GarriVel.ThermalControls.Domain.Classes
{
    public class CommunicationServiceClass : CommunicationService, IDisposable
    {
        public ThermalControlsCapableDevice ThermalControlsCapableDevice { get; set; }

        public string Model {
            get
            {
                // An empty or null device model falls back to the iM_Series chassis name, so
                // callers get a non-empty string either way.
                return string.IsNullOrEmpty(ThermalControlsCapableDevice.Model) ? ChassisType.iM_Series.ToString() : ThermalControlsCapableDevice.Model;
            }
        }

        public ThermalConfiguration ThermalConfiguration
        {
            get
            {
                return ThermalControlsCapableDevice.ThermalConfiguration;
            }
        }

        /// <summary>
        /// On a chassis without venting support, this setter and the next two drop the request
        /// silently, with no exception or return value to signal it.
        /// </summary>
        public void SetActiveVentingFixedPosition(ActiveVentingFixedPosition activeVentingFixedPosition)
        {
            if (IsChassisSupportingVenting)
            {
                ThermalControlsCapableDevice.SetActiveVentingFixedPosition(activeVentingFixedPosition);
            }
        }

        public void SetActiveVentingPowerOnBehavior(ActiveVentingPowerOnBehavior activeVentingPowerOnBehavior)
        {
            if (IsChassisSupportingVenting)
            {
                ThermalControlsCapableDevice.SetActiveVentingPowerOnBehavior(activeVentingPowerOnBehavior);
            }
        }

        public void SetActiveVentingUseFanSpeed(ActiveVentingUseFanSpeed activeVentingUseFanSpeed)
        {
            if (IsChassisSupportingVenting)
            {
                ThermalControlsCapableDevice.SetActiveVentingUseFanSpeed(activeVentingUseFanSpeed);
            }
        }

        public bool SupportAutomaticDoor
        {
            get 
            {
                // The && short-circuits: when ConnectIfNeeded returns false, the device's
                // SupportAutomaticDoor flag is never read and the result is false.
                return ThermalControlsCapableDevice.ConnectIfNeeded() && ThermalControlsCapableDevice.SupportAutomaticDoor;
            }
        }

        public bool IsChassisSupportingVenting
        {
            get
            {
                return ThermalControlsCapableDevice.SupportsVenting;
            }
        }

        public bool OpenDoor()
        {
            // This follows the same connect-first pattern, so OpenDoor is attempted only after
            // ConnectIfNeeded succeeds, and a failed connection reports false.
            return ThermalControlsCapableDevice.ConnectIfNeeded() && ThermalControlsCapableDevice.OpenDoor();
        }

        public ThermalElement GetSensorTemperature(SensorID sensorID)
        {
            return ThermalControlsCapableDevice.GetSensorTemperature(sensorID);
        }

        public ThermalElement GetRPMFan(FanID fanID)
        {
            return ThermalControlsCapableDevice.GetRPMFan(fanID);
        }

        public void SetFanControlMode(FanMode fanMode)
        {
            ThermalControlsCapableDevice.SetFanControlMode(fanMode);
        }

        public void SetFixedFanSpeed(FanID fanID, int perc)
        {
            ThermalControlsCapableDevice.SetFixedFanSpeed(fanID, perc);
        }

        public void EnteringIntoS3()
        {
            ThermalControlsCapableDevice.EnteringIntoS3();
        }

        public void ResumingFromS3()
        {
            ThermalControlsCapableDevice.ResumingFromS3();
        }

        public void CloseVents()
        {
            ThermalControlsCapableDevice.CloseVents();
        }

        /// <summary>
        /// Disposing this wrapper disposes the device it holds, which ends that device's use for
        /// any other holder too.
        /// </summary>
        public void Dispose()
        {
            ThermalControlsCapableDevice.Dispose();
        }
    }
}
