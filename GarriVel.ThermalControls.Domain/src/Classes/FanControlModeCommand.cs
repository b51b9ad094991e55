/*
 * Command that sets a profile's fan control mode through the profile service and is redundant when
 * the mode already matches.
 */
using GarriVel.ThermalControls.Domain.Profiles;
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.ThermalControls.Domain.Classes
{
    public class FanControlModeCommand : EquatableCommand
    {
        #region EquatableCommand Member
        public SettingType CommandName
        {
            get { return SettingType.FanControlMode; }
        }

        public FanMode FanControlMode { get; set; }

        public ProfileService ProfileService { get; set; }

        public void Execute()
        {
            ProfileService.SetFanControlMode(FanControlMode);
        }

        public bool IsRedundant
        {
            // ProfileService must be assigned before this is read.
            get { return FanControlMode == ProfileService.FanControlMode; }
        }

        public virtual bool Equals(EquatableCommand other)
        {
            if (other == null || GetType() != other.GetType()) return false;
            if (ReferenceEquals(this, other)) return true;
            // CommandName is fixed per type, so every FanControlModeCommand equals every other
            // one, whatever its FanControlMode.
            return CommandName == (other as FanControlModeCommand).CommandName;
        }
        #endregion
    }
}
