/*
 * Contract exposing a single read-only Manufacturer value.
 */
namespace GarriVel.CommandCenter.Tools
{
    public interface ManufacturerProvider
    {
        Manufacturer Manufacturer { get; }
    }
}
