/*
 * Holds one hardware requirement as a GUID paired with a WMI query string.
 */
using System;

namespace GarriVel.ZenroRo.Domain.impl
{
    public class HardwareRequirement : IHardwareRequirement
    {
        public Guid Guid { get; set; }
        public string WmiQuery { get; set; }
    }
}
