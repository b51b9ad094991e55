/*
 * Contract for starting the applications the program requires.
 */
namespace GarriVel.CommandCenter.Tools
{
    public interface RequiredApplicationsLauncher
    {
        void LaunchApplications();
    }
}
