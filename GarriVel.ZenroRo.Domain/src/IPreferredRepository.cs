/*
 * Declares the split of plans into preferred and additional ones, with adding all, adding one, and
 * removing a deleted plan.
 */
using System.Collections.Generic;

namespace GarriVel.ZenroRo.Domain
{
    public interface IPreferredRepository
    {
        List<IPowerPlan> PreferredPlans { get; }
        List<IPowerPlan> AdditionalPlans { get; }
        void addAll(List<IPowerPlan> plans);
        void add(IPowerPlan preferred);
        void remove(IPowerPlan deleted);
    }
}
