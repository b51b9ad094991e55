/*
 * Adapts the shared profile layer to the active-venting service. Its getters read the current
 * profile's venting settings live through ProfileService, and its New...Command methods build
 * commands through CommandFactory. Nothing is cached, so every read reflects whatever profile
 * ProfileService holds at that moment, and Refresh reloads that profile. ProfileService must be
 * assigned before any getter or Refresh runs.
 */
using GarriVel.MasterIOBoard.Communication;
using GarriVel.ThermalControls.Domain.Profiles;
using GarriVel.ThermalControls.Tools;

namespace GarriVel.ThermalControls.Domain.Classes
{
    public class ActiveVentingServiceClass : ActiveVentingService
    {
        public string PCModel
        {
            get
            {
                return ProfileService.Model;
            }
        }
        public ProfileService ProfileService { get; set; }

        /// <summary>
        /// Reads ShouldBeFixed from the profile's fixed-position setting; ActiveVentingPosition
        /// reads Position from the same setting object.
        /// </summary>
        public bool ActiveVentingHasFixedPosition
        {
            get
            {
                return ProfileService.ActiveVentingFixedPosition.ShouldBeFixed;
            }
        }

        public bool ActiveVentingHasFlareUpVentFan
        {
            get
            {
                return ProfileService.ActiveVentingPowerOnBehavior.ShouldFlareUpVentsAndFans;
            }
        }

        /// <summary>
        /// This flag, Percentage and FanId all come from the same ActiveVentingUseFanSpeed object
        /// of the current profile.
        /// </summary>
        public bool ActiveVentingHasTriggerPoint
        {
            get
            {
                return ProfileService.ActiveVentingUseFanSpeed.ShouldMonitorFanSpeed;
            }
        }

        public int Percentage
        {
            get
            {
                return ProfileService.ActiveVentingUseFanSpeed.PercentageTriggerPoint;
            }
        }

        public string FanId
        {
            get
            {
                return ProfileService.ActiveVentingUseFanSpeed.Fan; 
            }
        }

        public int ActiveVentingPosition 
        {
            get
            {
                return ProfileService.ActiveVentingFixedPosition.Position;
            }
        }

        /// <summary>
        /// CommandFactory binds these commands to ProfileServiceFactory.ProfileService, not to this
        /// instance's ProfileService property, so they act on the shared service even if a
        /// different one was assigned here.
        /// </summary>
        public EquatableCommand NewActiveVentingFixedPositionCommand(bool isFixed, int position)
        {
            return CommandFactory.NewActiveVentingFixedPosition(isFixed, position);
        }

        public EquatableCommand NewActiveVentingPowerOnBehaviorCommand(bool isFlareUpVentFan)
        {
            return CommandFactory.NewActiveVentingPowerOnBehaviorCommand(isFlareUpVentFan);
        }

        public EquatableCommand NewActiveVentingUseFanSpeedCommand(bool IsOpenVent, string Fan, int Percentage)
        {
            return CommandFactory.NewActiveVentingUseFanSpeedCommand(IsOpenVent, Fan, Percentage);
        }

        public void Refresh()
        {
            ProfileService.RefreshCurrentProfile();
        }
    }
}
