/*
 * Command that stores one fan's settings in the shared profile. Execute writes Fan through
 * ProfileService, IsRedundant checks whether the profile already holds the same setting, and
 * Equals identifies commands by fan.
 */
using GarriVel.ThermalControls.ModelResources;
using GarriVel.ThermalControls.Tools;
using GarriVel.ThermalControls.Domain.Profiles;

namespace GarriVel.ThermalControls.Domain.Classes
{
    class ThermalControlFanSettingCommand : EquatableCommand
    {
        public SettingType CommandName
        {
            get
            {
                return SettingType.ThermalControlFanSetting;
            }
        }

        public FanData Fan { get; set; }
        public ProfileService ProfileService { get; set; }

        public void Execute()
        {
            ProfileService.SetThermalControlFanSetting(Fan);
        }

        public bool IsRedundant
        {
            get
            {
                // Looks up the stored fan by the string form of Fan.FanID and compares the two
                // with EqualFanSetting.
                return Fan.EqualFanSetting(ProfileService.GetFan(Fan.FanID.ToString()));
            }
        }

        public bool Equals(EquatableCommand other)
        {
            if (other == null || GetType() != other.GetType())
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Only the fan ID is compared, so two commands for the same fan are equal even when
            // their speed settings differ.
            return Fan.FanID == (other as ThermalControlFanSettingCommand).Fan.FanID;

        }
    }
}
