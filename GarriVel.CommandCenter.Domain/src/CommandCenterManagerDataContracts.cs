using System.Windows;
using System.Windows.Controls;

namespace GarriVel.CommandCenter.Domain
{
    /// <summary>
    ///  interface for UIManager
    /// </summary>
    public interface ApplicationContainer
    {
        /// <summary>
        /// The manager ignores the returned bool from both methods.
        /// </summary>
        bool AddApplication(GarriVel.CC_PlugIn.ICommandCenterPlugIn uc);

        bool RemoveApplication(GarriVel.CC_PlugIn.ICommandCenterPlugIn uc);
    }

    ///<summary>
    /// describes the different types of parameters called when the CommandCenter launches a CommandCenter_PlugIn.
    ///</summary>
    public enum LaunchingMode
    {
        LaunchingPlugIn,
        LaunchingPlugInWithParam,
        None
    }

    /// <summary>
    /// The explicit values fix the numbers seen when the enum is cast to int.
    /// </summary>
    public enum ClosingButtonMode : int
    {
        /// <summary>
        /// the close button closes all PlugIns.
        /// </summary>
        AllApp = 0,
        /// <summary>
        /// the close button closes only the currently selected app.
        /// </summary>
        SApp = 1
    }
}
