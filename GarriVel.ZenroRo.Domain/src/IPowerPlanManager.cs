using System.Collections.Generic;

namespace GarriVel.ZenroRo.Domain
{
    /// <summary>
    /// What the ZenroRo views work on: the plans (preferred and additional), the active and the
    /// selected plan, the settings catalogue with the selected plan's values, and the power state.
    /// </summary>
    public interface IPowerPlanManager
    {
        string PCModel { get; set; }

        List<IPowerPlan> Plans { get; }
        List<IPowerPlan> PreferredPlans { get; }
        List<IPowerPlan> AdditionalPlans { get; }
        /// <summary>
        /// "All plans" first, then every plan.
        /// </summary>
        List<IPowerPlan> EditablePlans { get; }

        IPowerPlan ActivePlan { get; }
        IPowerPlan SelectedPlan { get; set; }

        /// <summary>
        /// Subgroups and settings, each setting holding the selected plan's values.
        /// </summary>
        IList<ISubGroup> SubGroups { get; }
        List<ISetting> QuickSettings { get; }

        bool IsDirty { get; }
        void update();
        void cancel();
        void updateSetting(ISetting setting);

        IPowerPlan create(Personality personality, string name);
        void delete(IPowerPlan plan);
        void prefer(IPowerPlan plan);
        void activate(IPowerPlan plan);
        void activeChanged();
        void restoreDefaultPlans();

        bool IsUACEnabled { get; }
        bool IsOnStealth { get; set; }
        bool IsOnBatteries { get; set; }
        bool IsPlugged { get; }
        int BatteryRemaining { get; set; }
        bool IsBatteryChargingDisabled { get; }
        void RefreshBatteryChargingDisabled();
    }
}
