/*
 * Starts a download; AutoUpgradeProcess calls it once the user accepts an update.
 */
namespace GarriVel.CommandCenter.Tools
{
    public interface IDownloadService
    {
        void start();
    }
}
