/*
 * Wraps the master IO board's API and connection controller behind the thermal device interface.
 * Most members pass a call straight to the API. The venting setters first turn a settings object
 * into the board's VentsPosition, VentsReference and rpm values. Both properties must be set
 * before any member is used, as the factory does when it builds the object. Only Model and
 * ThermalConfiguration, and SupportsVenting through it, connect to the board first; the other
 * members call the API as it stands. Sleep hooks and disposal go to the connection controller.
 */
using System;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.ThermalControls.Communication.ActiveVenting;
using GarriVel.ThermalControls.Tools;

namespace GarriVel.ThermalControls.Communication
{
    /// <summary>
    /// The master IO board (PID 0x513) through its API and connection controller.
    /// </summary>
    public class ThermalControlsCapableDeviceClass : ThermalControlsCapableDevice
    {
        public API API { get; set; }
        public ConnectionController ConnectionController { get; set; }

        /// <summary>
        /// The chassis name the board reports; empty when it reports none.
        /// </summary>
        public string Model
        {
            get
            {
                string model;
                ConnectIfNeeded();
                return API.ReadModel(out model) ? model : "";
            }
        }

        public ThermalConfiguration ThermalConfiguration
        {
            get
            {
                ConnectIfNeeded();
                return API.ReadThermalConfiguration();
            }
        }

        public bool SupportsVenting
        {
            // Reads the configuration from the board on each call, connecting if needed, and tests
            // only the ACTIVE_VENTING flag.
            get { return (ThermalConfiguration & ThermalConfiguration.ACTIVE_VENTING) != 0; }
        }

        public bool SupportAutomaticDoor
        {
            get { return API.SupportAutomaticDoor; }
        }

        public bool ConnectIfNeeded()
        {
            return ConnectionController.ConnectIfNeeded();
        }

        public bool OpenDoor()
        {
            return API.OpenDoor();
        }

        public ThermalElement GetSensorTemperature(SensorID sensorID)
        {
            return API.ReadSensorTemperature(sensorID);
        }

        public ThermalElement GetRPMFan(FanID fanID)
        {
            return API.ReadRPMFan(fanID);
        }

        public void SetFanControlMode(FanMode fanMode)
        {
            API.SetFanControlMode(fanMode);
        }

        public void SetFixedFanSpeed(FanID fanID, int perc)
        {
            API.SetFixedFanSpeed(fanID, perc);
        }

        /// <summary>
        /// A fixed position is stored as the vents' default and applied; otherwise none is kept.
        /// </summary>
        public void SetActiveVentingFixedPosition(ActiveVentingFixedPosition activeVentingFixedPosition)
        {
            // Position reaches the board through a plain cast to VentsPosition; with ShouldBeFixed
            // false, Position is ignored and NONE is sent.
            API.SetActiveVentingFixedPositionPersistent(activeVentingFixedPosition.ShouldBeFixed ? (VentsPosition)activeVentingFixedPosition.Position : VentsPosition.NONE);
        }

        /// <summary>
        /// Flaring up opens the vents at power on.
        /// </summary>
        public void SetActiveVentingPowerOnBehavior(ActiveVentingPowerOnBehavior activeVentingPowerOnBehavior)
        {
            API.SetActiveVentingPowerOnBehavior(activeVentingPowerOnBehavior.ShouldFlareUpVentsAndFans ? VentsPosition.OPEN : VentsPosition.NONE);
        }

        /// <summary>
        /// The trigger is the fan's rpm at the percentage of its range; 0xFFFF on no element
        /// disables it.
        /// </summary>
        public void SetActiveVentingUseFanSpeed(ActiveVentingUseFanSpeed activeVentingUseFanSpeed)
        {
            if (!activeVentingUseFanSpeed.ShouldMonitorFanSpeed)
            {
                API.SetActiveVentsTrigger(VentsReference.NONE, 0xFFFF);
                return;
            }
            // Fan must name a FanID member, in any letter case, or Enum.Parse throws.
            var fanID = (FanID)Enum.Parse(typeof(FanID), activeVentingUseFanSpeed.Fan, true);
            // For example, MinimumRPM 1000, MaximumRPM 5000 and trigger point 75 give 1000 + 4000
            // * 75 / 100 = 4000 rpm.
            ushort rpm = FanSpeedConvert.PercentageToRPM(activeVentingUseFanSpeed.MinimumRPM, activeVentingUseFanSpeed.MaximumRPM, activeVentingUseFanSpeed.PercentageTriggerPoint);
            // The fan's FanID number is sent as the VentsReference.
            API.SetActiveVentsTrigger((VentsReference)fanID, rpm);
        }

        public void CloseVents()
        {
            // Calls the API's SetActiveVentingFixedPosition, not the Persistent call that the
            // fixed-position setting uses.
            API.SetActiveVentingFixedPosition(VentsPosition.CLOSED);
        }

        public void EnteringIntoS3()
        {
            ConnectionController.EnteringIntoS3();
        }

        public void ResumingFromS3()
        {
            ConnectionController.ResumingFromS3();
        }

        /// <summary>
        /// Only the connection controller is disposed; the API object is not.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)ConnectionController).Dispose();
        }
    }
}
