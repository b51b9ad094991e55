using System;
using System.Collections.Generic;

namespace GarriVel.ZenroRo.Domain
{
    /// <summary>
    /// The preferred plan of each personality, kept by the system.
    /// </summary>
    public interface IPreferredAPI
    {
        Dictionary<Guid, Guid> getAll();
        void update(Guid personality, Guid preferredPlan);
    }
}
