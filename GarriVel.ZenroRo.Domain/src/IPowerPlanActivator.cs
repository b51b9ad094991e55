/*
 * Declares the active power plan, how a plan is made active, and how the active one is picked from
 * a list.
 */
using System.Collections.Generic;

namespace GarriVel.ZenroRo.Domain
{
    public interface IPowerPlanActivator
    {
        IPowerPlan ActivePlan { get; }
        void activate(IPowerPlan newPlan);
        void selectActiveFrom(List<IPowerPlan> plans);
    }
}
