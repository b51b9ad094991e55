/*
 * Keeps an in-memory list of power plans backed by IPowerProf calls. The list is built on first
 * access by enumerating scheme guids from index 0 until an empty guid comes back, reading each one
 * through the IPowerPlanReader. API and Reader must therefore be set before any use. create and
 * remove change the system first, then the cached list.
 */
using System;
using System.Collections.Generic;

namespace GarriVel.ZenroRo.Domain.impl
{
    /// <summary>
    /// This is a power plan repository.  It is an API that allows the caller
    /// to create, delete, and query power plans in the system
    /// </summary>
    public class PowerPlanRepository : IPowerPlanRepository
    {
        private IPowerProf api;
        private IPowerPlanReader powerPlanReader;
        private List<IPowerPlan> plans = null;

        public IPowerProf API { set { api = value; } }

        public IPowerPlanReader Reader { set { powerPlanReader = value; } }

        public List<IPowerPlan> Plans
        {
            get { return plans ?? allPlans(); }
        }

        public IPowerPlan byPowerPlanId(Guid id)
        {
            foreach (IPowerPlan plan in Plans)
                if (plan.Id == id)
                    return plan;
            return null;
        }

        /// <summary>
        /// Plans calls this only while the cache is null; calling it directly enumerates again and
        /// replaces the cache.
        /// </summary>
        public List<IPowerPlan> allPlans()
        {
            var index = 0;

            plans = new List<IPowerPlan>();

            Guid guid;
            while ((guid = api.PowerEnumerate(index++)) != Guid.Empty)
                plans.Add(powerPlanReader.read(guid));

            return plans;
        }

        public IPowerPlan create(Guid personality, String name)
        {
            var guid = api.PowerDuplicateScheme(personality);

            api.PowerWriteFriendlyName(guid, name);

            var plan = powerPlanReader.read(guid);

            Plans.Add(plan);

            return plan;
        }

        public void remove(IPowerPlan plan)
        {
            api.PowerDeleteScheme(plan.Id);

            Plans.Remove(plan);
        }
    }
}
