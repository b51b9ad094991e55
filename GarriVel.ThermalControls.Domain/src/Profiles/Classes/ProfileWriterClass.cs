/*
 * Saves a set of profiles as XML through the typed ProfileData dataset. Write turns each profile
 * into a Profile row plus venting, sensor and fan child rows that carry the profile's Id. Each
 * fan's speed curve goes into a FanSpeedSetting row that the fan row links to by a new Guid. A
 * single ProfileSetting row records the active profile, the file at Path is then replaced in full,
 * and on Windows a file this call has just created gets an access rule for the machine's users.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.ThermalControls.Domain.Profiles.DataSet;
using GarriVel.ThermalControls.ModelResources;


namespace GarriVel.ThermalControls.Domain.Profiles.Classes
{
    class ProfileWriterClass : ProfileWriter
    {
        /// <summary>
        /// ActiveProfile must not be null, since its Id is written unconditionally; an empty
        /// profiles collection still writes the active-profile row.
        /// </summary>
        public void Write (ObservableCollection<Profile> profiles, Profile ActiveProfile, string Path)
        {
            ProfileData dataset = new ProfileData();

            foreach (Profile profile in profiles)
            {
                // The Profile row is added before its child rows, and every child row points back
                // to it through profile.Id.
                ProfileData.ProfileRow profileRow = dataset.Profile.NewProfileRow();
                profileRow.Name = profile.Name;
                profileRow.Id = profile.Id;
                profileRow.Configuration = profile.Configuration;
                profileRow.Model = profile.Model;
                profileRow.FanControlMode = profile.FanControlMode.ToString();
                dataset.Profile.AddProfileRow(profileRow);

                // Each optional part is written only when set, so a profile without venting
                // support gets no VentingSetting rows.
                if (profile.ActiveVentingFixedPosition != null)
                    CreateActiveVentingSettingFixedPosition(dataset, profile);

                if (profile.ActiveVentingUseFanSpeed != null)
                    CreateActiveVentingSettingUseFanSpeed(dataset, profile);

                if (profile.ActiveVentingPowerOnBehavior != null)
                    CreateActiveVentingPowerOnBehavior(dataset, profile);

                if (profile.Sensors != null)
                    CreateSensorsThermalConfigurationFor(dataset, profile);

                if (profile.Fans != null)
                    CreateFansThermalConfigurationFor(dataset, profile);
            }

            // Exactly one ProfileSetting row is written per file, holding the active profile's Id.
            ProfileData.ProfileSettingRow profileSettingRow = dataset.ProfileSetting.NewProfileSettingRow();
            profileSettingRow.ActiveProfileId = ActiveProfile.Id;
            dataset.ProfileSetting.AddProfileSettingRow(profileSettingRow);


            // The parent directory is created when missing, so File.Open does not fail on the
            // first save.
            string dir = System.IO.Path.GetDirectoryName(Path);
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            // Existence is checked before writing because File.Open with FileMode.Create always
            // leaves the file in place; afterwards this flag is the only record that this call
            // created it.
            bool created = !File.Exists(Path);
            // FileMode.Create truncates an existing file, so the XML replaces the previous content
            // entirely; FileShare.ReadWrite lets other handles on the file stay open during the
            // write.
            using (FileStream DataFile = File.Open(Path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                dataset.WriteXml(DataFile);

            // Windows ACLs only: Mono has none (PlatformNotSupportedException). Every account on the
            // machine shares the file, so its creator, who owns it, lets the machine's users read and
            // write it; they cannot change its rights.
            if (created && Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                var usersSID = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                // The current security descriptor is read and only extended, so existing and
                // inherited rules stay in force.
                var fSecurity = File.GetAccessControl(Path);
                fSecurity.AddAccessRule(new FileSystemAccessRule(usersSID, FileSystemRights.Read | FileSystemRights.Write, AccessControlType.Allow));
                File.SetAccessControl(Path, fSecurity);
            }
        }

        /// <summary>
        /// Writes one FanSetting row per fan, and adds the row only after its optional columns are
        /// filled.
        /// </summary>
        void CreateFansThermalConfigurationFor(ProfileData dataset, Profile profile)
        {
            foreach (FanData fanData in profile.Fans)
            {
                ProfileData.FanSettingRow fanSetting = dataset.FanSetting.NewFanSettingRow();
                fanSetting.ProfilelId = profile.Id;
                fanSetting.MaximumRPM = fanData.MaximumRPM;
                fanSetting.MinimumRPM = fanData.MinimumRPM;
                fanSetting.FanAttribute = fanData.FanAttributes.ToString();
                fanSetting.FanID = fanData.FanID.ToString();
                // AttachedToSensorId stays unset for a fan with no sensor; otherwise it holds the
                // sensor's string form.
                if (fanData.AttachedToSensor != null)
                    fanSetting.AttachedToSensorId = fanData.AttachedToSensor.Value.ToString();
                // The curve lives in its own row, and this fan row keeps only the Guid that
                // CreateFanSpeedSetting returns.
                if (fanData.FanSpeedSettings != null)
                    fanSetting.FanSpeedSettingId = CreateFanSpeedSetting(dataset, fanData.FanSpeedSettings);

                dataset.FanSetting.AddFanSettingRow(fanSetting);
            }
        }

        /// <summary>
        /// Copies the whole curve into a new FanSpeedSetting row and returns its fresh Guid; each
        /// call makes a new row, so fans never share a curve row.
        /// </summary>
        private Guid CreateFanSpeedSetting(ProfileData dataset, FanSpeedSettings fanSpeedSettings)
        {
            Guid id = Guid.NewGuid();
            ProfileData.FanSpeedSettingRow fanSpeedSetting = dataset.FanSpeedSetting.NewFanSpeedSettingRow();
            fanSpeedSetting.Id = id;
            fanSpeedSetting.FinalTemp = fanSpeedSettings.FinalTemp;
            fanSpeedSetting.FinalRPMPerc = fanSpeedSettings.FinalRPMPerc;
            fanSpeedSetting.InitialTemp = fanSpeedSettings.InitialTemp;
            fanSpeedSetting.InitialRPMPerc = fanSpeedSettings.InitialRPMPerc;
            fanSpeedSetting.MiddleRPMPerc = fanSpeedSettings.MiddleRPMPerc;
            fanSpeedSetting.MiddleTemp = fanSpeedSettings.MiddleTemp;
            fanSpeedSetting.DefaultFixedRPMPerc = fanSpeedSettings.DefaultFixedRPMPerc;
            fanSpeedSetting.FanSpeedMode = fanSpeedSettings.FanSpeedMode.ToString();
            dataset.FanSpeedSetting.AddFanSpeedSettingRow(fanSpeedSetting);

            return id;
        }

        /// <summary>
        /// Writes one SensorSetting row per sensor, holding the profile Id and the sensor's string
        /// form.
        /// </summary>
        void CreateSensorsThermalConfigurationFor(ProfileData dataset, Profile profile)
        {
            foreach (SensorID sensorId in profile.Sensors)
            {
                ProfileData.SensorSettingRow sensorSetting = dataset.SensorSetting.NewSensorSettingRow();
                sensorSetting.ProfileId = profile.Id;
                sensorSetting.SensorId = sensorId.ToString();
                dataset.SensorSetting.AddSensorSettingRow(sensorSetting);
            }
        }

        /// <summary>
        /// VentingSetting rows are told apart by Type as written here: 0 for fixed position, 1 for
        /// the fan-speed trigger, 2 for power-on behaviour. This row uses only On and leaves
        /// Setting unset.
        /// </summary>
        void CreateActiveVentingPowerOnBehavior(ProfileData dataset, Profile profile)
        {
            ProfileData.VentingSettingRow ventingSetting = dataset.VentingSetting.NewVentingSettingRow();
            ventingSetting.Id = Guid.NewGuid();
            ventingSetting.ProfileId = profile.Id;
            ventingSetting.Type = 2;
            ventingSetting.On = profile.ActiveVentingPowerOnBehavior.ShouldFlareUpVentsAndFans;
            dataset.VentingSetting.AddVentingSettingRow(ventingSetting);
        }

        void CreateActiveVentingSettingUseFanSpeed(ProfileData dataset, Profile profile)
        {
            ProfileData.VentingSettingRow ventingSetting = dataset.VentingSetting.NewVentingSettingRow();
            ventingSetting.Id = Guid.NewGuid();
            ventingSetting.ProfileId = profile.Id;
            ventingSetting.Type = 1;
            ventingSetting.On = profile.ActiveVentingUseFanSpeed.ShouldMonitorFanSpeed;
            // Setting packs the fan and the percentage separated by a comma, so a trigger fan F at
            // 50 percent is stored as F,50.
            ventingSetting.Setting = profile.ActiveVentingUseFanSpeed.Fan + "," + profile.ActiveVentingUseFanSpeed.PercentageTriggerPoint;

            dataset.VentingSetting.AddVentingSettingRow(ventingSetting);
        }

        void CreateActiveVentingSettingFixedPosition(ProfileData dataset, Profile profile)
        {
            ProfileData.VentingSettingRow ventingSetting = dataset.VentingSetting.NewVentingSettingRow();
            ventingSetting.Id = Guid.NewGuid();
            ventingSetting.ProfileId = profile.Id;
            ventingSetting.Type = 0;
            ventingSetting.On = profile.ActiveVentingFixedPosition.ShouldBeFixed;
            // Setting holds the position as text, such as 1 for the default from
            // ProfileCreatorClass, while On holds whether the position is fixed.
            ventingSetting.Setting = profile.ActiveVentingFixedPosition.Position.ToString();

            dataset.VentingSetting.AddVentingSettingRow(ventingSetting);
        }
    }
}
