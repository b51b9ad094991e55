using System.Collections.Generic;

namespace GarriVel.ZenroRo.Domain.impl
{
    /// <summary>
    /// Composition root of the domain: builds the objects the ZenroRo plug-in and controller use.
    /// </summary>
    public class ClassFactory
    {
        static IWmiAPI wmiAPI;
        /// <summary>
        /// The WMI queries behind hardware requirements and display dimming; WmiAPI unless one is
        /// handed in.
        /// </summary>
        public static IWmiAPI WmiAPI
        {
            get { return wmiAPI ?? (wmiAPI = new WmiAPI()); }
            set { wmiAPI = value; }
        }

        public static IPowerPlanManager newPowerPlanManager()
        {
            var api = new PowerProf();
            var subGroups = readSubGroups(new DSSettingsReader(), new WmiHardwareRequirement(WmiAPI), new SettingsLocalizer());
            var manager = new PowerPlanManager {
                API = api,
                SubGroups = subGroups,
                Repository = new PowerPlanRepository { API = api, Reader = new PowerPlanReader { API = api, SubGroups = subGroups } },
                Activator = new PowerPlanActivator { API = api },
                Preferred = new PreferredRepository { API = new PreferredAPI() },
                Uac = new UacAPI { API = api },
                BatteryChargingDisable = GarriVel.CommandCenter.Tools.Classes.ObjectFactory.NewBatteryChargingDisableService()
            };
            manager.load();
            return manager;
        }

        /// <summary>
        /// The catalogue's subgroups and settings whose hardware requirements are met, localized,
        /// each setting knowing its subgroup.
        /// </summary>
        static IList<ISubGroup> readSubGroups(ISettingsReader reader, IRequirementVerifier verifier, ISettingsLocalizer localizer)
        {
            var subGroups = new List<ISubGroup>();
            foreach (ISubGroup subGroup in reader.readSubGroups())
            {
                if (!verifier.IsRequirementMetFor(subGroup))
                    continue;
                subGroup.Settings = subGroup.Settings.FindAll(verifier.IsRequirementMetFor);
                foreach (ISetting setting in subGroup.Settings)
                {
                    setting.SubGroup = subGroup;
                    localizer.parsed(setting);
                }
                subGroups.Add(localizer.parsed(subGroup));
            }
            return subGroups;
        }

        public static ISettingsWatcher newSettingsWatcher(IWindow window)
        {
            return new SettingsWatcherWindow { Client = window, API = new SettingsWatcherAPI() };
        }

        /// <summary>
        /// Dims the display to dimValue after timeExpected idle seconds, checking every second.
        /// </summary>
        public static IDimController newDimController(int timeExpected, int dimValue)
        {
            var controller = new DimController { IO = new InputController(), Api = new DimAPI { WmiAPI = WmiAPI } };
            controller.Timer = new TimerService(controller.onTime, 1000);
            controller.TimeExpected = timeExpected;
            controller.DimValue = dimValue;
            return controller;
        }

        public static ILog newLog()
        {
            return new EventLog();
        }
    }
}
