/*
 * Creates the profile commands used by the domain services. Every command is given
 * ProfileServiceFactory.ProfileService, so all commands work against the same lazily created
 * profile service. The first call to any method here creates and initialises that service. Each
 * method only copies its arguments into a new command object.
 */
using GarriVel.MasterIOBoard.Communication;
using GarriVel.ThermalControls.Domain.Classes;
using GarriVel.ThermalControls.Domain.Profiles;
using GarriVel.ThermalControls.Domain.Profiles.Classes;
using GarriVel.ThermalControls.ModelResources;

namespace GarriVel.ThermalControls.Domain
{
    public class CommandFactory
    {
        public static EquatableCommand NewActiveVentingFixedPosition(bool isFixed, int position)
        {
            return new ActiveVentingFixedPositionCommand()
            {
                ShouldBeFixed = isFixed,
                Position = position,
                ProfileService = ProfileServiceFactory.ProfileService
            };
        }

        public static EquatableCommand NewActiveVentingPowerOnBehaviorCommand(bool isFlareUpVentFan)
        {
            return new ActiveVentingPowerOnBehaviorCommand()
            {
                ShouldFlareUpVentsAndFans = isFlareUpVentFan,
                ProfileService = ProfileServiceFactory.ProfileService
            };
        }

        /// <summary>
        /// isOpenVent becomes ShouldMonitorFanSpeed, and fan and percentage become the trigger
        /// point that ActiveVentingServiceClass later reads back as FanId and Percentage.
        /// </summary>
        public static EquatableCommand NewActiveVentingUseFanSpeedCommand(bool isOpenVent, string fan, int percentage)
        {
            return new ActiveVentingUseFanSpeedCommand()
            {
                ShouldMonitorFanSpeed = isOpenVent,
                Fan = fan,
                PercentageTriggerPoint = percentage,
                ProfileService = ProfileServiceFactory.ProfileService
            };
        }

        /// <summary>
        /// The resulting command's Equals compares only fan IDs, so commands for the same fan are
        /// treated as equal.
        /// </summary>
        public static EquatableCommand NewThermalControlSettingCommand(FanData Fan)
        {
            return new ThermalControlFanSettingCommand()
            {
                Fan = Fan,
                ProfileService = ProfileServiceFactory.ProfileService
            };
        }

        public static EquatableCommand NewFanControlModeCommand(FanMode fanControlMode)
        {
            return new FanControlModeCommand()
            {
                FanControlMode = fanControlMode,
                ProfileService = ProfileServiceFactory.ProfileService
            };
        }
    }
}
