/*
 * Command that, when executed, writes the fan-speed venting trigger (monitor flag, fan id,
 * percentage) into a profile service, and reports itself redundant when the profile already holds
 * those three values.
 */
using GarriVel.ThermalControls.Domain.Profiles;

namespace GarriVel.ThermalControls.Domain.Classes
{
    public class ActiveVentingUseFanSpeedCommand : EquatableCommand
    {
        #region EquatableCommand Member
        public SettingType CommandName
        {
            get { return SettingType.UseFanSpeed; }
        }
        public bool ShouldMonitorFanSpeed { get; set; }
        public string Fan { get; set; }
        public int PercentageTriggerPoint { get; set; }
        public ProfileService ProfileService { get; set; }
        public void Execute()
        {
            ProfileService.SetActiveVentingUseFanSpeed(ShouldMonitorFanSpeed, Fan, PercentageTriggerPoint);
        }
        public bool IsRedundant
        {
            get
            {
                // True only when all three values already match the profile's settings, so Execute
                // would change nothing; ProfileService must be assigned before this is read.
                return ShouldMonitorFanSpeed == ProfileService.ActiveVentingUseFanSpeed.ShouldMonitorFanSpeed
                    && Fan == ProfileService.ActiveVentingUseFanSpeed.Fan 
                    && PercentageTriggerPoint == ProfileService.ActiveVentingUseFanSpeed.PercentageTriggerPoint;
            }
        }

        public virtual bool Equals(EquatableCommand other)
        {
            if (other == null || GetType() != other.GetType()) return false;
            if (ReferenceEquals(this, other)) return true;
            // CommandName is the same constant for every instance of this type, so any two such
            // commands count as equal whatever their fan or percentage values.
            return CommandName == (other as ActiveVentingUseFanSpeedCommand).CommandName;
        }
        #endregion
    }
}
