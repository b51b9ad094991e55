/*
 * Checks for a newer version by app name, version and model, and exposes the latest version data.
 */
namespace GarriVel.CommandCenter.Tools
{
    public interface IUpdateVersionService
    {
        object LatestVersionInfoData { get; }
        bool hasNewVersion(string name, string version, string Model);
    }
}
