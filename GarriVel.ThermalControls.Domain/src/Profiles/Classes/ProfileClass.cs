using System;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.ThermalControls.Communication.ActiveVenting;
using System.Collections.Generic;
using GarriVel.ThermalControls.ModelResources;

namespace GarriVel.ThermalControls.Domain.Profiles.Classes
{
    /// <summary>
    /// Holds one thermal profile: name, model, fan mode, sensor and fan lists, and active venting
    /// settings. Fans are looked up by ID, either as a FanID or by parsing its name, and filtered
    /// by their attribute flags into read-only speed fans, writable fans and the venting trigger
    /// fan. SetThermalControlFanSetting copies new values onto the stored fan and marks the profile
    /// as changed.
    /// </summary>
    public class ProfileClass : Profile
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Model { get; set; }
        public string Configuration { get; set; }
        public bool ThermalControlSettingChange { get; set; }

        public bool IsDefault
        {
            get
            {
                // Upper-casing makes the check case-insensitive, so "default" and "Default" both
                // count; a null Name throws.
                return Name.ToUpper() == "DEFAULT";
            }
        }

        public FanMode FanControlMode { get; set; }

        public bool IsManuallyFanMode
        {
            get
            {
                return FanMode.UserControlled == FanControlMode;
            }
        }
        public List<SensorID> Sensors { get; set; }

        public List<FanData> Fans { get; set; }

        public ActiveVentingFixedPosition ActiveVentingFixedPosition { get; set; }

        public ActiveVentingPowerOnBehavior ActiveVentingPowerOnBehavior { get; set; }

        public ActiveVentingUseFanSpeed ActiveVentingUseFanSpeed { get; set; }

        public void SetThermalControlFanSetting(FanData Fan)
        {
            // A FanID absent from Fans gives null here, and the next line then throws.
            FanData currentFan = GetFan(Fan.FanID);
            currentFan.SetValues(Fan);
            ThermalControlSettingChange = true;
        }

        public FanData GetFan(string FanID)
        {
            // Enum.Parse is case-sensitive and throws ArgumentException for an unknown name;
            // numeric strings are also accepted.
            FanID fId = (FanID)Enum.Parse(typeof(FanID), FanID);
            return GetFan(fId);
        }

        public List<FanData> GetFansReadOnly()
        {
            List<FanData> listFan = new List<FanData>();
            foreach (FanData fanData in Fans)
            {
                // Keeps fans that have the speed-setting flag but lack the Writable flag; the "<=
                // 0" test is true only when that bit is clear.
                if ((fanData.FanAttributes & FanAttribute.SpeedSetting) > 0 && (fanData.FanAttributes & FanAttribute.Writable) <= 0)
                    listFan.Add(fanData);
            }
            return listFan;
        }

        public List<FanData> GetFansWritable()
        {
            List<FanData> listFan = new List<FanData>();
            foreach (FanData fanData in Fans)
            {
                if ((fanData.FanAttributes & FanAttribute.Writable) > 0)
                    listFan.Add(fanData);
            }
            return listFan;

        }

        public FanData GetFanTriggerPoint()
        {
            FanData fanData = null;
            foreach (FanData fan in Fans)
            {
                // Takes the first fan in list order that has the trigger flag; null is returned
                // when none has it.
                if ((fan.FanAttributes & FanAttribute.ActiveVentingTriggerPoint) > 0)
                {
                    fanData = fan;
                    break;
                }
            }
            return fanData;
        }

        public FanData GetFan(FanID FanID)
        {
            // List.Find returns null when no fan has this ID.
            return Fans.Find
            (
                fan => fan.FanID == FanID
            );
        }

    }
}
