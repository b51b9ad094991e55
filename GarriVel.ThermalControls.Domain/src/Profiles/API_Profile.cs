/*
 * Declares the profile layer's contracts. A Profile holds the model, venting settings, sensors,
 * fans and fan mode. A creator, reader, writer and repository build, load, save and track
 * profiles. A processor joins thermal and venting execution with a Verified check, and a
 * ProfileService exposes venting setters, sensor and fan reads, and fan mode.
 */
using GarriVel.MasterIOBoard.Communication;
using GarriVel.ThermalControls.Communication;
using GarriVel.ThermalControls.Communication.ActiveVenting;
using GarriVel.ThermalControls.ModelResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;

namespace GarriVel.ThermalControls.Domain.Profiles
{
    public interface Profile
    {
        /// <summary>
        /// Id is read-only through this interface, unlike Name, so callers cannot reassign it.
        /// ProfileReader.ActiveProfileId uses the same Guid type.
        /// </summary>
        Guid Id { get; }
        String Name { get; set; }

        String Model { get; set; }
        String Configuration { get; set; }
        Boolean ThermalControlSettingChange { get; set; }

        ActiveVentingFixedPosition ActiveVentingFixedPosition { get; set; }
        ActiveVentingPowerOnBehavior ActiveVentingPowerOnBehavior { get; set; }
        ActiveVentingUseFanSpeed ActiveVentingUseFanSpeed { get; set; }
        List<SensorID> Sensors { get; set; }
        List<FanData> Fans { get; set; }
        Boolean IsDefault { get; }
        FanMode FanControlMode { get; set; }
        Boolean IsManuallyFanMode { get; }

        void SetThermalControlFanSetting(FanData Fan);
        FanData GetFan(String FanID);
        /// <summary>
        /// These return separate FanData lists, while ProfileService's ReadFansReadOnly and
        /// ReadFansWritable return Dictionary&lt;FanID, ThermalElement&gt; instead.
        /// </summary>
        List<FanData> GetFansReadOnly();
        List<FanData> GetFansWritable();
        FanData GetFanTriggerPoint();
    }

    public interface ProfileCreator
    {
        Profile New(String Name);
    }

    /// <summary>
    /// Any ProfileProcessor also carries Init, Release, ExecuteThermals and ExecuteVenting from its
    /// two base interfaces, each using the Profile type that Verified checks.
    /// </summary>
    public interface ProfileProcessor : ThermalProfileProcessor, VentingProfileProcessor
    {
        Boolean Verified(Profile profile);
    }

    public interface ProfileReader
    {
        /// <summary>
        /// ProfileWriter.Write takes the same ObservableCollection type that Read returns, along
        /// with an active profile and a path.
        /// </summary>
        ObservableCollection<Profile> Read();
        Guid ActiveProfileId { get; }
        String FilePath { get; }
    }

    public interface ProfileRepository
    {
        ObservableCollection<Profile> Profiles { get; set; }
        /// <summary>
        /// ActiveProfile and CurrentProfile are separate settable references, so this interface
        /// lets the current profile differ from the active one.
        /// </summary>
        Profile ActiveProfile { get; set; }
        Profile CurrentProfile { get; set; }

        Boolean IsManualFanSetting
        {
            get;
        }

        void NewProfile(String Name);
        Boolean ValidateNewProfileName(String name);
        void SaveProfile();
        void DeleteCurrentProfile();
        void MakeCurrentasActive();
        void RefreshProfiles();
        void ReadProfilesFromDisk();
        /// <summary>
        /// Plain EventHandler, so no Profile travels in the event arguments by type.
        /// </summary>
        event EventHandler ExecuteVentingNeeded;
        void MakeDefaultasActive();
        
    }

    public interface ProfileService
    {
        String Model { get; }
        String Configuration { get; }
        ActiveVentingFixedPosition ActiveVentingFixedPosition { get; set; }
        ActiveVentingPowerOnBehavior ActiveVentingPowerOnBehavior { get; set; }
        ActiveVentingUseFanSpeed ActiveVentingUseFanSpeed { get; set; }
        Boolean HoldsActiveProfile { get; set; }
        Boolean SupportsVenting { get; }

        List<SensorID> Sensors { get; }
        FanMode FanControlMode { get; }
        /// <summary>
        /// Each venting setter takes primitives (a flag with a position, a flag alone, or a flag
        /// with a fan name and a percentage) rather than the ActiveVenting types exposed by the
        /// matching properties.
        /// </summary>
        void SetActiveVentingFixedPosition(Boolean shouldBeFixed, Int32 position);
        void SetActiveVentingPowerOnBehavior(Boolean shouldFlareUpVentsAndFans);
        void SetActiveVentingUseFanSpeed(Boolean shouldMonitorFanSpeed, String fan, Int32 percentageTriggerPoint);

        void RefreshCurrentProfile();
        Dictionary<SensorID, double> ReadSensors();
        Dictionary<FanID, ThermalElement> ReadFansReadOnly();
        Dictionary<FanID, ThermalElement> ReadFansWritable();
        FanData GetFan(String FanID);
        void SetThermalControlFanSetting(FanData Fan);
        void SetFanControlMode(FanMode fanControlMode);
        void CheckedActiveVenting();
        void HookupExecuteEvent();
        void Init();
    }

    public interface ProfileWriter
    {
        void Write(ObservableCollection<Profile> profiles, Profile ActiveProfile, String Path);
    }

    public interface ThermalProfileProcessor
    {
        /// <summary>
        /// Init and Release bracket use of the processor, so ExecuteThermals belongs between them.
        /// </summary>
        void Init();
        void Release();
        void ExecuteThermals(Profile profile);
    }

    public interface VentingProfileProcessor
    {
        void ExecuteVenting(Profile profile);
    }
}

namespace GarriVel.ThermalControls.Domain.Profiles.Classes
{
    public enum ProfileActionType
    {
        RefreshAllView,
        Cancel,
        Apply,
        EnableApply,
        DisableApply
    }
}
