/*
 * Command comparable to others that can tell whether running it changes nothing.
 */
using System;

namespace GarriVel.ThermalControls.Domain
{
    public interface EquatableCommand : IEquatable<EquatableCommand>, Command
    {
        bool IsRedundant { get; }
    }
}
