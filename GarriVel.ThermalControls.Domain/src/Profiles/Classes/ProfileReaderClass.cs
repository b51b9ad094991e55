/*
 * Loads thermal profiles from an XML file under the common application data folder into Profile
 * objects. Read asks GetProfileData for the typed data set, records the active profile id from its
 * settings row, then builds one Profile per profile row. It passes each row's index so the helpers
 * can fetch that row's sensor, fan and venting child rows. Venting settings are read only when a
 * newly created communication service reports venting support. A missing or unreadable file yields
 * an empty collection rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.ThermalControls.Communication.ActiveVenting;
using GarriVel.ThermalControls.Communication.Core;
using GarriVel.ThermalControls.Domain.Profiles.DataSet;
using GarriVel.ThermalControls.ModelResources;
using DataRow = System.Data.DataRow;

namespace GarriVel.ThermalControls.Domain.Profiles.Classes
{
    public class ProfileReaderClass : ProfileReader
    {
        /// <summary>
        /// Resolved once per instance at construction, and public and writable, so ProfilesFolder
        /// and FilePath follow any later change to it.
        /// </summary>
        public string CommonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        private Guid activeProfileId = Guid.Empty;

        public string ProfilesFolder
        {
            get
            {
                // The folder ends with a backslash, so FilePath is a plain concatenation with the
                // file name.
                return string.Format(@"{0}\Alienware\CommandCenter\ThermalControls\", CommonApplicationData);
            }
        }

        public string ProfilesFileName
        {
            get { return "profiles.xml"; }
        }

        public string FilePath
        {
            get { return ProfilesFolder + ProfilesFileName; }
        }

        public Guid ActiveProfileId
        {
            get { return activeProfileId; }
            set {  activeProfileId = value; }
        }

        /// <summary>
        /// Returns an empty collection when no data could be loaded. Otherwise the first
        /// ProfileSetting row must exist, or Rows[0] throws, and ActiveProfileId is overwritten
        /// from it as a side effect.
        /// </summary>
        public ObservableCollection<Profile> Read()
        {
            ProfileData ProfileData = GetProfileData();

            if (ProfileData == null)
            {
                return new ObservableCollection<Profile>();
            }

            ProfileData.ProfileSettingRow ProfileSettingRow = ProfileData.ProfileSetting.Rows[0] as ProfileData.ProfileSettingRow;

            ActiveProfileId = ProfileSettingRow.ActiveProfileId;

            ObservableCollection<Profile> profiles = new ObservableCollection<Profile>();

            // i tracks the row's position in Profile.Rows, and the helpers reindex Rows with it,
            // so the two must stay in step.
            int i = 0;
            foreach (ProfileData.ProfileRow profileRow in ProfileData.Profile.Rows)
            {
                profiles.Add(NewProfileFor(ProfileData, profileRow, i));
                i++;
            }

            return profiles;
        }

        private Profile NewProfileFor(ProfileData ProfileData, ProfileData.ProfileRow profileRow, int position)
        {
            // The fan mode is parsed case-insensitively, unlike the sensor, fan and speed-mode
            // parses below, which throw ArgumentException on a case mismatch.
            FanMode fanControlMode = (FanMode)Enum.Parse(typeof(FanMode), profileRow.FanControlMode, true);
            Profile profile = new ProfileClass { Name = profileRow.Name, Id = profileRow.Id, Configuration = profileRow.Configuration, Model = profileRow.Model, FanControlMode = fanControlMode };

            ReadThermalSettingsFor(ProfileData, profile, position);

            // A new communication service is created for every profile read. When venting is
            // unsupported, the profile's venting properties are not set here.
            CommunicationService communicationService = ObjectFactory.NewCommunicationService();

            if (communicationService.IsChassisSupportingVenting)
            {
                ReadVentingSettingsFor(ProfileData, profile, position);
            }

            return profile;
        }

        private void ReadThermalSettingsFor(ProfileData ProfileData, Profile profile, int i)
        {
            ReadThermalSensorFor(ProfileData, profile, i);
            ReadThermalFansFor(ProfileData, profile, i);
        }

        private void ReadThermalSensorFor(ProfileData ProfileData, Profile profile, int i)
        {
            profile.Sensors = new List<SensorID>();
            foreach (var sensorSettingRow in ((ProfileData.ProfileRow)ProfileData.Profile.Rows[i]).GetSensorSettingRows())
            {
                SensorID sensorID = (SensorID)Enum.Parse(typeof(SensorID), sensorSettingRow.SensorId);
                profile.Sensors.Add(sensorID);
            }
        }

        private void ReadThermalFansFor(ProfileData ProfileData, Profile profile, int i)
        {
            profile.Fans = new List<FanData>();
            foreach (var fanSettingRow in ((ProfileData.ProfileRow)ProfileData.Profile.Rows[i]).GetFanSettingRows())
            {
                FanData fanData = new FanData();

                // AttachedToSensor is set only for rows that carry a sensor id; otherwise FanData
                // keeps its default.
                if (!fanSettingRow.IsAttachedToSensorIdNull())
                {
                    fanData.AttachedToSensor = (SensorID)Enum.Parse(typeof(SensorID), fanSettingRow.AttachedToSensorId);
                }

                // RPM values are narrowed to ushort, so in the default unchecked context a stored
                // value above 65535 wraps.
                fanData.MaximumRPM = ( ushort )fanSettingRow.MaximumRPM;
                fanData.MinimumRPM = (ushort)fanSettingRow.MinimumRPM;
                fanData.FanAttributes = (FanAttribute)Enum.Parse(typeof(FanAttribute), fanSettingRow.FanAttribute);
                fanData.FanID = (FanID)Enum.Parse(typeof(FanID), fanSettingRow.FanID);

                // Without a speed-setting row, FanSpeedSettings is left unset on the FanData.
                if (!fanSettingRow.IsFanSpeedSettingIdNull())
                {
                    FanSpeedSettings fanSpeedSettings = new FanSpeedSettings();

                    ProfileData.FanSpeedSettingRow fanSpeedSettingRow = fanSettingRow.FanSpeedSettingRow;
                    fanSpeedSettings.DefaultFixedRPMPerc = fanSpeedSettingRow.DefaultFixedRPMPerc;
                    fanSpeedSettings.FanSpeedMode = (FanSpeedMode) Enum.Parse(typeof(FanSpeedMode), fanSpeedSettingRow.FanSpeedMode);
                    fanSpeedSettings.FinalRPMPerc = fanSpeedSettingRow.FinalRPMPerc;
                    fanSpeedSettings.FinalTemp = fanSpeedSettingRow.FinalTemp;
                    fanSpeedSettings.InitialRPMPerc = fanSpeedSettingRow.InitialRPMPerc;
                    fanSpeedSettings.InitialTemp = fanSpeedSettingRow.InitialTemp;
                    fanSpeedSettings.MiddleRPMPerc = fanSpeedSettingRow.MiddleRPMPerc;
                    fanSpeedSettings.MiddleTemp = fanSpeedSettingRow.MiddleTemp;

                    fanData.FanSpeedSettings = fanSpeedSettings;
                }

                profile.Fans.Add(fanData);
            }
        }

        private void ReadVentingSettingsFor(ProfileData ProfileData, Profile profile, int i)
        {
            // Default objects are created before the rows are scanned. A setting with no row
            // therefore keeps its default, and a repeated row type overwrites the earlier one.
            profile.ActiveVentingFixedPosition = GarriVel.ThermalControls.Communication.Core.ObjectFactory.NewActiveVentingFixedPosition();
            profile.ActiveVentingPowerOnBehavior = GarriVel.ThermalControls.Communication.Core.ObjectFactory.NewActiveVentingPowerOnBehavior();
            profile.ActiveVentingUseFanSpeed = GarriVel.ThermalControls.Communication.Core.ObjectFactory.NewActiveVentingUseFanSpeed();

            foreach (var ventingSettingRow in ((ProfileData.ProfileRow)ProfileData.Profile.Rows[i]).GetVentingSettingRows())
            {
                // Row type 0 is the fixed position, 1 the fan-speed link and 2 the power-on
                // behavior; any other value is ignored.
                switch (ventingSettingRow.Type)
                {
                    case 0:
                        ReadActiveVentingFixedPosition(profile, ventingSettingRow);
                        break;
                    case 1:
                        ReadActiveVentingUseFanSpeed(profile, ventingSettingRow);
                        break;
                    case 2:
                        ReadActiveVentingPowerOnBehavior(profile, ventingSettingRow);
                        break;
                }
            }
        }

        private void ReadActiveVentingFixedPosition(Profile profile, ProfileData.VentingSettingRow SettingRow)
        {
            profile.ActiveVentingFixedPosition.ShouldBeFixed = SettingRow.On;
            // Setting holds the position as text, which must parse as an integer or
            // Convert.ToInt32 throws.
            profile.ActiveVentingFixedPosition.Position = Convert.ToInt32(SettingRow.Setting);
        }

        private void ReadActiveVentingUseFanSpeed(Profile profile, ProfileData.VentingSettingRow SettingRow)
        {
            profile.ActiveVentingUseFanSpeed.ShouldMonitorFanSpeed = SettingRow.On;
            // Setting is a comma-separated pair of fan name and trigger percentage, so it needs a
            // comma or settingValues[1] throws. For example, ",40" splits into an empty name and
            // "40": the fan comes from the profile's trigger point and PercentageTriggerPoint
            // becomes 40.
            string[] settingValues = SettingRow.Setting.Split(',');
            profile.ActiveVentingUseFanSpeed.Fan = settingValues[0];
            FanData currentFan;
            if (profile.ActiveVentingUseFanSpeed.Fan != "")
            {
                var fanId = (FanID)Enum.Parse(typeof(FanID), profile.ActiveVentingUseFanSpeed.Fan, true);
                // Find returns null when the profile has no fan with this id, and the RPM lines
                // below then fall back to 4500 and 800.
                currentFan = profile.Fans.Find(item => item.FanID == fanId);
            }
            else
            {
                currentFan = profile.GetFanTriggerPoint();
                // The chosen fan's name is written back, so the setting names a concrete fan from
                // then on.
                profile.ActiveVentingUseFanSpeed.Fan = currentFan.FanID.ToString();
            }
            profile.ActiveVentingUseFanSpeed.MaximumRPM = currentFan != null ? currentFan.MaximumRPM : (ushort)4500;
            profile.ActiveVentingUseFanSpeed.MinimumRPM = currentFan != null ? currentFan.MinimumRPM : (ushort)800;
            profile.ActiveVentingUseFanSpeed.PercentageTriggerPoint = Convert.ToInt32(settingValues[1]);
        }

        private void ReadActiveVentingPowerOnBehavior(Profile profile, ProfileData.VentingSettingRow SettingRow)
        {
            profile.ActiveVentingPowerOnBehavior.ShouldFlareUpVentsAndFans = SettingRow.On;
        }

        /// <summary>
        /// Returns null when the file is absent or when opening or parsing throws. The catch
        /// swallows every exception, so callers cannot tell a missing file from an unreadable one.
        /// </summary>
        public ProfileData GetProfileData()
        {
            ProfileData profileData = null;
            try
            {
                if (File.Exists(FilePath))
                {
                    // FileShare.Read lets other readers open the file at the same time but blocks
                    // writers while it is open.
                    profileData = new ProfileData();
                    // The stream is closed on an exception too, so a later write is not blocked.
                    using (FileStream fs = File.Open(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                        profileData.ReadXml(fs);
                    return profileData;
                }
            }
            catch
            {
                profileData = null;
            }
            return profileData;
        }
    }
}
