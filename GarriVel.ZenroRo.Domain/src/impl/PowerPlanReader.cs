using System;
using System.Collections.Generic;

namespace GarriVel.ZenroRo.Domain.impl
{
    /// <summary>
    /// Reads a plan of the system with the values of the settings in the catalogue.
    /// </summary>
    public class PowerPlanReader : IPowerPlanReader
    {
        IPowerProf api;
        public IPowerProf API { set { api = value; } }

        IList<ISubGroup> subGroups;
        public IList<ISubGroup> SubGroups { set { subGroups = value; } }

        public IPowerPlan read(Guid guid)
        {
            var plan = new PowerPlan(guid, api, subGroups);
            plan.read();
            return plan;
        }
    }
}
