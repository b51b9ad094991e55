using System;
using System.Collections.Generic;

namespace GarriVel.ZenroRo.Domain
{
    /// <summary>
    /// One power plan (a PowrProf scheme) with its AC and DC value index per setting id. Edits
    /// stay pending (IsDirty) until update writes them or cancel drops them.
    /// </summary>
    public interface IPowerPlan
    {
        Guid Id { get; }
        Personality Personality { get; set; }
        Dictionary<Guid, int> ACValues { get; }
        Dictionary<Guid, int> DCValues { get; }
        string Name { get; set; }
        string Description { get; set; }
        bool Active { get; set; }
        bool Default { get; }
        bool Disposable { get; }
        bool IsDirty { get; }
        bool updateACValue(Guid key, int value);
        bool updateDCValue(Guid key, int value);
        void update();
        void cancel();
        void restore();
        void restoreSetting(ISetting setting);
        GarriVel.ZenroRo.COM.IPowerProf Com { set; }
        void copyTo(IPowerPlan plan);
        void copyDirtyTo(IPowerPlan plan);
    }
}
