/*
 * Declares the store of power plans: the current list, full enumeration, lookup by id, creating a
 * named plan from a personality GUID, and removing a plan.
 */
using System;
using System.Collections.Generic;

namespace GarriVel.ZenroRo.Domain
{
    public interface IPowerPlanRepository
    {
        List<IPowerPlan> Plans { get; }
        IPowerPlan byPowerPlanId(Guid id);
        List<IPowerPlan> allPlans();
        IPowerPlan create(Guid personality, String name);
        void remove(IPowerPlan plan);
    }
}
