/*
 * Builds preconfigured objects: a tray-icon operations object whose concrete type depends on
 * whether the UI runs in full mode, and a not-yet-started process for the CommandCenter
 * executable.
 */
using GarriVel.CommandCenter.Tools;
using GarriVel.CommandCenter.Tools.Classes;
using System.Diagnostics;

namespace GarriVel.ThermalControls.Controller.Classes
{
    public class FluxControllerObjectFactory
    {
        public static TrayIconOperations NewTrayIconOperations(TrayIcon icon)
        {
            TrayIconOperations ops;
            // Lite operations are chosen whenever full mode is off; the icon is attached
            // afterwards in either case.
            if (!UIModeServiceProvider.IsFullMode)
                ops = new LiteTrayIconOperations();
            else
                ops = new FullTrayIconOperations();

            ops.Icon = icon;
            return ops;
        }

        public static Process NewCommandCenterProcess()
        {  
            Process proc = new Process();
            proc.StartInfo.UseShellExecute = false;
            // The executable path is the configured folder plus a backslash and the file name, so
            // the folder must not end with a separator.
            proc.StartInfo.FileName = PathProvider.CommandCenterPath + @"\" + "CommandCenter.exe";
            proc.StartInfo.Arguments = "";
            // The process is returned unstarted; the caller must call Start.
            return proc;
        }
    }
}
