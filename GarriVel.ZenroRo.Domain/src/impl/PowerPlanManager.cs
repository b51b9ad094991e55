using System;
using System.Collections.Generic;

namespace GarriVel.ZenroRo.Domain.impl
{
    public class PowerPlanManager : IPowerPlanManager, IUacAware
    {
        IPowerProf api;
        public IPowerProf API { set { api = value; } }

        IPowerPlanRepository repository;
        public IPowerPlanRepository Repository { set { repository = value; } }

        IPowerPlanActivator activator;
        public IPowerPlanActivator Activator { set { activator = value; } }

        IPreferredRepository preferred;
        public IPreferredRepository Preferred { set { preferred = value; } }

        IUacAPI uac;
        public IUacAPI Uac { set { uac = value; } }

        /// <summary>The elevated COM writer, once elevated.</summary>
        GarriVel.ZenroRo.COM.IPowerProf com;

        GarriVel.CommandCenter.Tools.BatteryChargingDisableService batteryChargingDisable;
        public GarriVel.CommandCenter.Tools.BatteryChargingDisableService BatteryChargingDisable { set { batteryChargingDisable = value; } }

        IList<ISubGroup> subGroups = new List<ISubGroup>();
        public IList<ISubGroup> SubGroups
        {
            get { loadValues(); return subGroups; }
            set { subGroups = value; }
        }

        public List<ISetting> QuickSettings
        {
            get
            {
                var quickSettings = new List<ISetting>();
                foreach (ISetting setting in settings)
                    if (setting.Visible)
                        quickSettings.Add(setting);
                loadValues();
                return quickSettings;
            }
        }

        public string PCModel { get; set; }

        public List<IPowerPlan> Plans { get { return repository.Plans; } }
        public List<IPowerPlan> PreferredPlans { get { return preferred.PreferredPlans; } }
        public List<IPowerPlan> AdditionalPlans { get { return preferred.AdditionalPlans; } }

        IPowerPlan allPlans;
        List<IPowerPlan> editablePlans;
        public List<IPowerPlan> EditablePlans { get { return editablePlans; } }

        public IPowerPlan ActivePlan { get { return activator.ActivePlan; } }

        IPowerPlan selectedPlan;
        public IPowerPlan SelectedPlan
        {
            get { return selectedPlan; }
            set { selectedPlan = value; loadValues(); }
        }

        IEnumerable<ISetting> settings
        {
            get
            {
                foreach (ISubGroup subGroup in subGroups)
                    foreach (ISetting setting in subGroup.Settings)
                        yield return setting;
            }
        }

        /// <summary>
        /// Reads the plans, the active and the preferred ones, and unlocks the admin-only
        /// settings when they can be written without elevation.
        /// </summary>
        public void load()
        {
            loadPlans();
            RefreshBatteryChargingDisabled();
            if (!uac.IsUACEnabled)
                enableUacControlled();
        }

        void loadPlans()
        {
            repository.allPlans();
            foreach (IPowerPlan plan in Plans)
                plan.Com = com;
            activator.selectActiveFrom(Plans);
            preferred.addAll(Plans);
            // "All plans" reads its values from the active plan; it holds the repository's list,
            // so created and deleted plans join and leave it.
            allPlans = new PowerPlanComposite(Plans, ActivePlan);
            plansChanged();
        }

        void plansChanged()
        {
            editablePlans = new List<IPowerPlan> { allPlans };
            editablePlans.AddRange(Plans);
            if (selectedPlan == null || !Plans.Contains(selectedPlan))
                SelectedPlan = ActivePlan;
        }

        void loadValues()
        {
            if (selectedPlan == null)
                return;
            foreach (ISetting setting in settings)
            {
                setting.CurrentACIndex = selectedPlan.ACValues[setting.Id];
                setting.CurrentDCIndex = selectedPlan.DCValues[setting.Id];
            }
        }

        void enableUacControlled()
        {
            foreach (ISetting setting in settings)
                if (setting.isUacControlled)
                    setting.Enabled = true;
        }

        public bool IsDirty
        {
            get
            {
                foreach (IPowerPlan plan in Plans)
                    if (plan.IsDirty)
                        return true;
                return false;
            }
        }

        public void update()
        {
            foreach (IPowerPlan plan in Plans)
                plan.update();
        }

        public void cancel()
        {
            foreach (IPowerPlan plan in Plans)
                plan.cancel();
            loadValues();
        }

        /// <summary>
        /// Takes the setting's values into the selected plan (or every plan for "All plans").
        /// </summary>
        public void updateSetting(ISetting setting)
        {
            selectedPlan.updateACValue(setting.Id, setting.CurrentACIndex);
            selectedPlan.updateDCValue(setting.Id, setting.CurrentDCIndex);
        }

        /// <summary>
        /// A new plan copies the default plan of the personality and joins the additional plans.
        /// </summary>
        public IPowerPlan create(Personality personality, string name)
        {
            var plan = repository.create(personality.Id, name);
            plan.Com = com;
            preferred.addAll(Plans);
            plansChanged();
            return plan;
        }

        public void delete(IPowerPlan plan)
        {
            repository.remove(plan);
            preferred.remove(plan);
            plansChanged();
        }

        public void prefer(IPowerPlan plan)
        {
            preferred.add(plan);
        }

        public void activate(IPowerPlan plan)
        {
            activator.activate(plan);
        }

        /// <summary>
        /// The system switched plans: the active one is read again.
        /// </summary>
        public void activeChanged()
        {
            activator.selectActiveFrom(Plans);
        }

        /// <summary>
        /// The system's plans go back to the defaults, each default plan preferred for its
        /// personality.
        /// </summary>
        public void restoreDefaultPlans()
        {
            api.PowerRestoreDefaultPowerSchemes();
            selectedPlan = null;
            loadPlans();
            foreach (IPowerPlan plan in Plans)
                if (plan.Default)
                    preferred.add(plan);
        }

        public bool IsUACEnabled { get { return uac.IsUACEnabled; } }

        /// <summary>
        /// Hands every plan, and the plans made or read later, the elevated COM writer and
        /// unlocks the admin-only settings.
        /// </summary>
        public void elevateUAC()
        {
            com = uac.getCom<GarriVel.ZenroRo.COM.IPowerProf>(new Guid(GarriVel.ZenroRo.COM.Settings.CLASSIDPowerProf), new Guid(GarriVel.ZenroRo.COM.Settings.IIDPowerProf));
            foreach (IPowerPlan plan in Plans)
                plan.Com = com;
            enableUacControlled();
        }

        public bool IsOnStealth { get; set; }
        public bool IsOnBatteries { get; set; }
        public bool IsPlugged { get { return !IsOnBatteries; } }
        public int BatteryRemaining { get; set; }

        /// <summary>
        /// Whether the BIOS holds battery charging off, as last read.
        /// </summary>
        public bool IsBatteryChargingDisabled { get; private set; }

        public void RefreshBatteryChargingDisabled()
        {
            IsBatteryChargingDisabled = batteryChargingDisable.IsBatteryChargingDisabled;
        }
    }
}
