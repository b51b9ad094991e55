using System;

namespace GarriVel.ZenroRo.Domain
{
    /// <summary>
    /// The plans kept in the application's data set, with their personality and preferred flag.
    /// </summary>
    public interface IPowerPlanDS
    {
        SettingsDS.PlansRow getPlan(IPowerPlan plan);
        SettingsDS.PlansRow getPlan(Guid guid);
        void addPlan(Guid guid, Guid personality, bool preferred);
        void save(IPowerPlan plan);
        void delete(IPowerPlan plan);
    }
}
