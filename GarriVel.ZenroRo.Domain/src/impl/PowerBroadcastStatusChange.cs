using System;

namespace GarriVel.ZenroRo.Domain.impl
{
    /// <summary>
    /// A power status change carries no data: only the id its watchers are added under.
    /// </summary>
    public class PowerBroadcastStatusChange : IPowerBroadcastSetting
    {
        readonly Guid setting;

        public PowerBroadcastStatusChange(Guid setting)
        {
            this.setting = setting;
        }

        public Guid Setting { get { return setting; } }
        public int CurrentIndex { get { return 0; } }
        public Guid Id { get { return Guid.Empty; } }
    }
}
