/*
 * Creates the tool layer's concrete objects and returns them typed as their interfaces or base
 * types. The tray operations class is chosen by the current UI mode, and the Command Center
 * process is only prepared, not started. Each communication-service call builds a new
 * CommunicationServiceClass over a fresh repository, so two services never share devices.
 */
using System.Diagnostics;
using GarriVel.CommandCenter.Tools;
using GarriVel.CommandCenter.Tools.Classes;
using GarriVel.GalraLix.Communication;
using GarriVel.GalraLix.DeviceDiscovery;

namespace GarriVel.GalraLix.Tools.Classes
{
    public class ObjectFactory
    {
        /// <summary>
        /// Name of the editor's plug-in in Command Center's configuration.
        /// </summary>
        public const string EditorPlugInName = "GalraLix";

        public static TrayIconOperations NewTrayIconOperations(TrayIcon icon)
        {
            TrayIconOperations ops;
            // Lite operations unless the UI runs in full mode.
            if (!UIModeServiceProvider.IsFullMode)
                ops = new LiteTrayIconOperations();
            else
                ops = new FullTrayIconOperations();

            // The icon is assigned after the branch, so both kinds of operations receive it.
            ops.Icon = icon;
            return ops;
        }

        /// <summary>
        /// Command Center opening the editor's plug-in; the caller starts it.
        /// </summary>
        public static Process NewGalraLixProcess()
        {
            Process proc = new Process();
            // With shell execution off, the executable is run directly, with the arguments below.
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.FileName = PathProvider.CommandCenterPath + @"\" + "CommandCenter.exe";
            // With the plug-in name above, the arguments are "/L GalraLix".
            proc.StartInfo.Arguments = "/L " + EditorPlugInName;
            return proc;
        }

        public static CommunicationService NewCommunicationService()
        {
            return new CommunicationServiceClass(NewGalraLixDeviceRepository());
        }

        public static CommunicationServiceFirmwareExtended NewCommunicationServiceFirmwareExtended()
        {
            // This builds the same class as NewCommunicationService, but exposes the chassis and
            // firmware calls.
            return new CommunicationServiceClass(NewGalraLixDeviceRepository());
        }

        public static GalraLixDeviceRepository NewGalraLixDeviceRepository()
        {
            return new GalraLixDeviceRepositoryClass();
        }

        public static FirmwareVersionFormatter NewFirmwareVersionFormatter()
        {
            return new FirmwareVersionFormatterClass();
        }
    }
}
