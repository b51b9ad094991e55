/*
 * Keeps one thermal profile in memory and applies setting changes to it. Active-venting changes
 * are forwarded to the board only when that profile is the repository's active one. The profile is
 * loaded lazily from the repository's current profile on first access. Init wires the monitor
 * holder, communication service, profile processor and repository, subscribes to the repository's
 * venting event, then loads the current profile. Sensor and fan reads go through the thermal
 * monitor holder, one entry per id the profile lists.
 */
using System;
using System.Collections.Generic;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.ThermalControls.Communication.Core;
using GarriVel.ThermalControls.Communication.ActiveVenting;
using GarriVel.ThermalControls.Domain.Classes;
using GarriVel.ThermalControls.ModelResources;

namespace GarriVel.ThermalControls.Domain.Profiles.Classes
{
    public class ProfileServiceClass : ProfileService
    {
        #region Fields
        /// <summary>
        /// Null until loaded; the Profile getter fills it from ProfileRepository on first read.
        /// </summary>
        private Profile profile;
        private bool holdsActiveProfile = false;
        #endregion
        #region ProfileService Members
        #region Properties
        public CommunicationService CommunicationService { get; set; }
        public Domain.Classes.ThermalMonitorHolder ThermalMonitorHolder { get; set; }
        public ProfileProcessor ProfileProcessor { get; set; }
        public ProfileRepository ProfileRepository { get; set; }

        public Profile Profile
        {
            get
            {
                // The lazy load needs ProfileRepository set; if the repository's current profile
                // is null, callers still get null.
                if (profile == null)
                {
                    RefreshCurrentProfile();
                }
                return profile;
            }
            set { profile = value; }
        }

        public string Model
        {
            get
            {
                // Reading Profile here triggers the lazy load when nothing is held yet.
                return Profile.Model;
            }
        }

        public string Configuration
        {
            get
            {
                return Profile.Configuration;
            }
        }
        #endregion

        public void HookupExecuteEvent()
        {
            ProfileRepository.ExecuteVentingNeeded += ExecuteVenting;
        }

        public void Init()
        {
            ThermalMonitorHolder = ObjectFactory.NewThermalMonitorHolder();
            CommunicationService = ObjectFactory.NewCommunicationService();
            ProfileProcessor = ObjectFactory.NewProfileProcessor();
            
            // The repository must be assigned before HookupExecuteEvent, which subscribes to its
            // event.
            ProfileRepository = ProfileRepositoryFactory.ProfileRepositoryforAPP;

            HookupExecuteEvent();

            // Read straight from the factory's app repository, the same object assigned to
            // ProfileRepository above.
            Profile = ProfileRepositoryFactory.ProfileRepositoryforAPP.CurrentProfile;
            HoldsActiveProfile = true;
        }

        private void ExecuteVenting(object sender, EventArgs e)
        {
            // The sender must be a ProfileRepositoryClass; venting runs for that repository's
            // current profile, not necessarily this service's Profile.
            ProfileProcessor.ExecuteVenting(((ProfileRepositoryClass)sender).CurrentProfile);
        }

        public ActiveVentingFixedPosition ActiveVentingFixedPosition {
            get { return Profile.ActiveVentingFixedPosition; }
            set { Profile.ActiveVentingFixedPosition = value; }
        }

        public ActiveVentingPowerOnBehavior ActiveVentingPowerOnBehavior {
            get { return Profile.ActiveVentingPowerOnBehavior; }
            set { Profile.ActiveVentingPowerOnBehavior = value; }
        }

        public ActiveVentingUseFanSpeed ActiveVentingUseFanSpeed {
            get { return Profile.ActiveVentingUseFanSpeed; }
            set { Profile.ActiveVentingUseFanSpeed = value; }
        }

        /// <summary>
        /// Fills in any missing active-venting settings with new defaults and leaves existing ones
        /// untouched.
        /// </summary>
        public void CheckedActiveVenting()
        {
            // Any exception is swallowed, so a failure part way through can leave later settings
            // still null.
            try
            {
                if (Profile.ActiveVentingFixedPosition == null)
                    Profile.ActiveVentingFixedPosition = Communication.Core.ObjectFactory.NewActiveVentingFixedPosition();
                if (Profile.ActiveVentingPowerOnBehavior == null)
                    Profile.ActiveVentingPowerOnBehavior = Communication.Core.ObjectFactory.NewActiveVentingPowerOnBehavior();
                if (Profile.ActiveVentingUseFanSpeed == null)
                {
                    Profile.ActiveVentingUseFanSpeed = Communication.Core.ObjectFactory.NewActiveVentingUseFanSpeed();
                    // The profile's trigger-point fan supplies the fan id and RPM limits; without
                    // one, 4500 max and 800 min RPM are used and Fan keeps its created value.
                    FanData fan = Profile.GetFanTriggerPoint();
                    if (fan != null)
                        Profile.ActiveVentingUseFanSpeed.Fan = fan.FanID.ToString();
                    Profile.ActiveVentingUseFanSpeed.MaximumRPM = fan != null ? fan.MaximumRPM : (ushort)4500;
                    Profile.ActiveVentingUseFanSpeed.MinimumRPM = fan != null ? fan.MinimumRPM : (ushort)800;                    
                }
            }
            catch
            {
            }
        }

        public virtual bool HoldsActiveProfile
        {
            
            // Recomputed on every read by comparing Profile with the app repository's
            // ActiveProfile, which may trigger the lazy profile load.
            get { return Profile == ProfileRepositoryFactory.ProfileRepositoryforAPP.ActiveProfile; }
            set { holdsActiveProfile = value; }
        }

        public bool SupportsVenting
        {
            // Answered by the communication service set in Init, not by the profile.
            get { return CommunicationService.IsChassisSupportingVenting; }
        }

        public List<SensorID> Sensors
        {
            get { return Profile.Sensors; }
        }

        public FanMode FanControlMode
        {
            get
            {
                // Profile is null only when the repository had no current profile; ThermalControl
                // is the fallback mode then.
                if (Profile == null)
                    return FanMode.ThermalControl;
                else
                    return Profile.FanControlMode;
            }
            set
            {
                Profile.FanControlMode = value;
            }
        }

        public void SetActiveVentingFixedPosition(bool shouldBeFixed, int position)
        {
            ActiveVentingFixedPosition.ShouldBeFixed = shouldBeFixed;
            ActiveVentingFixedPosition.Position = position;
            // The profile is always updated in memory; the board is written only when this profile
            // is the one currently active.
            if (HoldsActiveProfile)
            {
                CommunicationService.SetActiveVentingFixedPosition(ActiveVentingFixedPosition);
            }
        }

        public void SetActiveVentingPowerOnBehavior(bool shouldFlareUpVentsAndFans)
        {
            ActiveVentingPowerOnBehavior.ShouldFlareUpVentsAndFans = shouldFlareUpVentsAndFans;
            if (HoldsActiveProfile)
            {
                CommunicationService.SetActiveVentingPowerOnBehavior(ActiveVentingPowerOnBehavior);
            }
        }

        public void SetActiveVentingUseFanSpeed(bool shouldMonitorFanSpeed, string fan, int percentageTriggerPoint)
        {
            ActiveVentingUseFanSpeed.ShouldMonitorFanSpeed = shouldMonitorFanSpeed;
            ActiveVentingUseFanSpeed.Fan = fan;
            ActiveVentingUseFanSpeed.PercentageTriggerPoint = percentageTriggerPoint;
            if (HoldsActiveProfile)
            {
                CommunicationService.SetActiveVentingUseFanSpeed(ActiveVentingUseFanSpeed);
            }
        }

        public void RefreshCurrentProfile()
        {
            // Replaces the held profile with the repository's current one.
            Profile = ProfileRepository.CurrentProfile;
        }

        public Dictionary<SensorID, double> ReadSensors()
        {
            Dictionary<SensorID, double> returnList = new Dictionary<SensorID, double>();
            if (Profile != null)
            {
                ThermalElement value;

                foreach (SensorID sensorID in Profile.Sensors)
                {
                    // Duplicate sensor ids in the profile are read once; the first occurrence
                    // fixes the entry.
                    if (!returnList.ContainsKey(sensorID))
                    {
                        value = ThermalMonitorHolder.GetSensorTemperature(sensorID);
                        // GetValue turns the element into a plain number for the caller.
                        returnList.Add(sensorID, value.GetValue());
                    }
                }
            }
            return returnList;
        }

        public Dictionary<FanID, ThermalElement> ReadFansReadOnly()
        {
            Dictionary<FanID, ThermalElement> returnList = new Dictionary<FanID, ThermalElement>();

            // No profile gives an empty dictionary rather than null.
            if (Profile == null)
                return returnList;

            List<FanData> fans = Profile.GetFansReadOnly();
            ThermalElement value;

            foreach (FanData fan in fans)
            {
                // A fan listed twice yields one entry keyed by FanID.
                if (!returnList.ContainsKey(fan.FanID))
                {
                    value = ThermalMonitorHolder.GetFanRPM(fan.FanID);
                    returnList.Add(fan.FanID, value);
                }
            }
            return returnList;
        }

        public Dictionary<FanID, ThermalElement> ReadFansWritable()
        {
            Dictionary<FanID, ThermalElement> returnList = new Dictionary<FanID, ThermalElement>();

            if (Profile == null)
                return returnList;

            // Same as ReadFansReadOnly, but over the profile's writable fan list.
            List<FanData> fans = Profile.GetFansWritable();
            ThermalElement value;

            foreach (FanData fan in fans)
            {
                if (!returnList.ContainsKey(fan.FanID))
                {
                    value = ThermalMonitorHolder.GetFanRPM(fan.FanID);

                    returnList.Add(fan.FanID, value);
                }
            }
            return returnList;
        }

        public FanData GetFan(string FanID)
        {
            return Profile.GetFan(FanID);
        }

        public void SetThermalControlFanSetting(FanData Fan)
        {
            Profile.SetThermalControlFanSetting(Fan);
        }

        public void SetFanControlMode(FanMode fanControlMode)
        {
            FanControlMode = fanControlMode;
            // Besides storing the mode, marks the profile's thermal-control settings as changed.
            Profile.ThermalControlSettingChange = true;
        }
        #endregion
    }
}
