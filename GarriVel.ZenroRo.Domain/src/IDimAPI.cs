/*
 * Contract for dimming and restoring a display, plus dim-state queries.
 */
namespace GarriVel.ZenroRo.Domain
{
    public interface IDimAPI
    {
        void dim();

        void shine();

        int DimValue { get; set; }

        bool canDim();

        bool hasDimmed { get; }

        bool isNormal { get; }
    }
}
