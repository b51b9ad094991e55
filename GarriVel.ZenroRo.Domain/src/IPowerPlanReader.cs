/*
 * Declares loading one power plan by its GUID.
 */
using System;

namespace GarriVel.ZenroRo.Domain
{
    public interface IPowerPlanReader
    {
        IPowerPlan read(Guid guid);
    }
}
