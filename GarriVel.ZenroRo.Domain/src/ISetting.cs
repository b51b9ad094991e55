/*
 * Describes one power setting: its identity and text, its subgroup, and whether it is discrete or
 * a range setting with the matching view. It also gives validity per power source, default and
 * current AC and DC indexes, hardware requirements, and visibility.
 */
using System;
using System.Collections.Generic;

namespace GarriVel.ZenroRo.Domain
{
    public interface ISetting
    {
        Boolean isDiscrete { get; }
        IDiscrete asDiscrete { get; }
        Boolean isRange { get; }
        IRange asRange { get; }
        Boolean isUacControlled { get; }
        Boolean isValid { get; }
        Boolean isACValid { get; }
        Boolean isDCValid { get; }
        List<IHardwareRequirement> HardwareRequirements { get; set; }
        int DefaultDCIndex { get; }
        int DefaultACIndex { get; }
        int CurrentDCIndex { get; set; }
        int CurrentACIndex { get; set; }
        Boolean Visible { get; }
        Boolean Enabled { get; set; }
        ISubGroup SubGroup { get; set; }
        Guid Id { get; set; }
        String Name { get; set; }
        String Description { get; set; }
    }
}
