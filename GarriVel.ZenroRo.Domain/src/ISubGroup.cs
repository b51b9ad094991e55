/*
 * Describes a subgroup of power settings: its GUID, its text, the settings it holds and its
 * hardware requirements.
 */
using System;
using System.Collections.Generic;

namespace GarriVel.ZenroRo.Domain
{
    public interface ISubGroup
    {
        Guid Id { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        List<ISetting> Settings { get; set; }
        List<IHardwareRequirement> HardwareRequirements { get; set; }
    }
}
