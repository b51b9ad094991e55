/*
 * Builds a new profile from the model data of the machine it runs on. New asks a fresh
 * communication service for the model and its thermal configuration, then reads the matching
 * template. It copies the template's configuration, fans and sensors into a profile with a new
 * Guid and BIOS-controlled fan mode. Venting settings are added only when the chassis reports
 * venting support; otherwise the three venting properties are left as ProfileClass creates them.
 */
using GarriVel.MasterIOBoard.Communication;
using GarriVel.ThermalControls.Communication;
using GarriVel.ThermalControls.ModelResources;
using GarriVel.ThermalControls.Tools;
using GarriVel.ThermalControls.Communication.Core;
using System;
using GarriVel.ThermalControls.Communication.ActiveVenting;

namespace GarriVel.ThermalControls.Domain.Profiles.Classes
{
    class ProfileCreatorClass : ProfileCreator
    {
        public Profile New(string Name)
        {
            CommunicationService communicationService = ObjectFactory.NewCommunicationService();
            // The template is looked up by both the model and the thermal configuration that the
            // device reports.
            ThermalConfigurationData thermalTemplate = new ThermalConfigurationDataReader().ReadModelData(communicationService.Model, communicationService.ThermalConfiguration);
            ProfileClass profile = new ProfileClass()
                                         {
                                             Id = Guid.NewGuid(),
                                             Name = Name,
                                             Model = communicationService.Model,
                                             Configuration = thermalTemplate.Configuration,
                                             FanControlMode = FanMode.BIOSControlled,
                                             Fans = thermalTemplate.Fans,
                                             Sensors = thermalTemplate.Sensors
                                         };

            if (communicationService.IsChassisSupportingVenting)
                SetupProfileActiveVenting(thermalTemplate, profile);

            return profile;
        }

        /// <summary>
        /// Defaults for a venting-capable chassis: vents not fixed, with Position 1 stored; the
        /// fan-speed trigger taken from the template; and flare-up of vents and fans on power on
        /// enabled.
        /// </summary>
        private void SetupProfileActiveVenting(ThermalConfigurationData ThermalTemplate, ProfileClass profile)
        {

            //change the default values for active venting
            profile.ActiveVentingFixedPosition = new ActiveVentingFixedPositionClass()
                                                     {
                                                         ShouldBeFixed = false,
                                                         Position = 1
                                                     };

            profile.ActiveVentingUseFanSpeed = ActiveVentingUseFanSpeedFromTemplate(ThermalTemplate);

            profile.ActiveVentingPowerOnBehavior = new ActiveVentingPowerOnBehaviorClass()
                                                       {
                                                           ShouldFlareUpVentsAndFans = true
                                                       };

        }

        private ActiveVentingUseFanSpeed ActiveVentingUseFanSpeedFromTemplate(ThermalConfigurationData thermalTemplate)
        {
            // Picks the first template fan whose attributes carry the ActiveVentingTriggerPoint
            // flag; the bitwise test is true when that bit is set, whatever other flags the fan
            // has.
            FanData triggerPointFan = thermalTemplate.Fans.Find((fan) => (fan.FanAttributes & FanAttribute.ActiveVentingTriggerPoint) > 0);
            // The trigger starts at 50 percent. RPMTriggerPoint is that percentage converted by
            // FanSpeedConvert between the fan's minimum and maximum RPM, and both ends of the
            // range are stored alongside it.
            int percentageSetByDefault = 50;
            return new ActiveVentingUseFanSpeedClass()
                                                              {
                                                                  Fan = triggerPointFan.FanID.ToString(),
                                                                  PercentageTriggerPoint = percentageSetByDefault,
                                                                  ShouldMonitorFanSpeed = true,
                                                                  MinimumRPM = triggerPointFan.MinimumRPM,
                                                                  MaximumRPM = triggerPointFan.MaximumRPM,
                                                                  RPMTriggerPoint = FanSpeedConvert.PercentageToRPM(triggerPointFan.MinimumRPM,triggerPointFan.MaximumRPM, percentageSetByDefault)
                                                              };
        }
    }
}
