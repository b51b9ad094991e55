/*
 * Manufacturers the tools can name; Unknown is first, so it is the default value.
 */
namespace GarriVel.CommandCenter.Tools
{
    public enum Manufacturer
    {
        Unknown,
        Cyberel,
        Dell
    }
}
