/*
 * Contract for a collection of equatable commands that can be added, queried for membership,
 * counted and cleared.
 */
using System.Collections.Generic;

namespace GarriVel.ThermalControls.Domain
{
    public interface CommandContainer
    {
        bool IsEmpty { get; }
        int Count { get; }
        IEnumerable<EquatableCommand> Commands { get; }
        void Add(EquatableCommand equatableCommand);
        bool Has(EquatableCommand equatableCommand);
        void Clear();
    }
}
