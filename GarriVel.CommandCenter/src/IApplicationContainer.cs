/*
 * Declares adding and removing a command center plug-in, each returning a bool.
 */
using GarriVel.CC_PlugIn;

namespace GarriVel.CommandCenter
{
    internal interface IApplicationContainer
    {
        bool AddApplication(ICommandCenterPlugIn plugIn);
        bool RemoveApplication(ICommandCenterPlugIn plugIn);
    }
}
