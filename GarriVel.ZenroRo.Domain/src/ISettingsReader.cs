/*
 * Declares reading the subgroups of the settings catalogue.
 */
using System.Collections.Generic;

namespace GarriVel.ZenroRo.Domain
{
    public interface ISettingsReader
    {
        IList<ISubGroup> readSubGroups();
    }
}
