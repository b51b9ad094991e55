/*
 * Timed service settings: the idle threshold, the dim amount and dim availability.
 */
namespace GarriVel.ZenroRo.Domain
{
    public interface IDimController : IService
    {
        int TimeExpected { set; }

        int DimValue { set; }

        bool CanDim { get; }
    }
}
