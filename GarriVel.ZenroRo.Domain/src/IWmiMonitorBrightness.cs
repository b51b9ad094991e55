/*
 * Declares setting monitor brightness to a level and restoring it.
 */
namespace GarriVel.ZenroRo.Domain
{
    public interface IWmiMonitorBrightness
    {
        void setBrightness(int level);
        void restoreBrightness();
    }
}
