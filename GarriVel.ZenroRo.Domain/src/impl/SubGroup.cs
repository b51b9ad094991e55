/*
 * A plain data holder for a named group with its settings and hardware requirements; ToString
 * gives only the Name, so lists and combo boxes show groups by name.
 */
using System;
using System.Collections.Generic;

namespace GarriVel.ZenroRo.Domain.impl
{
    public class SubGroup : ISubGroup
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<ISetting> Settings { get; set; }
        public List<IHardwareRequirement> HardwareRequirements { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
