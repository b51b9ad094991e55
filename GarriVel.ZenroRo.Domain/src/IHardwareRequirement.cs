using System;

namespace GarriVel.ZenroRo.Domain
{
    /// <summary>
    /// A subgroup or setting (Guid) is shown only when its WMI query finds an instance.
    /// </summary>
    public interface IHardwareRequirement
    {
        Guid Guid { get; set; }
        string WmiQuery { get; set; }
    }
}
