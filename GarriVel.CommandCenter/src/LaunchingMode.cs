/*
 * In either launching mode, CommandCenter_Loaded pre-launches the named plug-in.
 */
namespace GarriVel.CommandCenter
{
    public enum LaunchingMode
    {
        LaunchingPlugIn = 0,
        LaunchingPlugInWithParam = 1,
        None = 2,
    }
}
