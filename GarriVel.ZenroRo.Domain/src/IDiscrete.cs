using System.Collections.Generic;

namespace GarriVel.ZenroRo.Domain
{
    /// <summary>
    /// A setting whose value index picks one of its possible values.
    /// </summary>
    public interface IDiscrete : ISetting
    {
        IList<PossibleValue> PossibleValues { get; }
    }
}
