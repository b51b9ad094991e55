using System;
using System.Windows.Forms;
using GarriVel.CommandCenter.Tools;
using GarriVel.ThermalControls.Controller.Classes;
using GarriVel.ThermalControls.Controller.Properties;
using GarriVel.ThermalControls.Domain;
using GarriVel.ThermalControls.Domain.Profiles.Classes;
using GarriVel.ThermalControls.Tools;
using GarriVel.ThermalControls.Tools.Classes;
using Microsoft.Win32;

namespace GarriVel.ThermalControls.Controller
{
    /// <summary>
    /// The controller's start: applies the active profile, keeps it applied while the monitor
    /// runs, and shows the tray icon until Exit.
    /// </summary>
    public static class Program
    {
        public static ProfileManager ProfileManager { get; private set; }

        [STAThread]
        public static void Main()
        {
            Start();
            Application.Run();
            Stop();
        }

        public static void Start()
        {
            ProfileManager = new ProfileManagerClass
            {
                ProfileRepository = ProfileRepositoryFactory.ProfileRepositoryforController,
                ProfileProcessor = ObjectFactory.NewProfileProcessor()
            };
            ProfileManager.Init();

            TrayIconOperations trayIconOperations = FluxControllerObjectFactory.NewTrayIconOperations(ThermalControlsTrayIcon.Icon);
            trayIconOperations.ChangeContextMenu(new ContextMenu(new[]
            {
                new MenuItem(Resources.Settings, settings_Click),
                new MenuItem(Resources.Exit, (sender, e) => Application.Exit())
            }));
            // Double-clicking the icon opens Command Center.
            ThermalControlsTrayIcon.DoubleClick += (sender, e) => FluxControllerObjectFactory.NewCommandCenterProcess().Start();
            ThermalControlsTrayIcon.Show();
            SystemEvents.PowerModeChanged += PowerModeChanged;
        }

        public static void Stop()
        {
            SystemEvents.PowerModeChanged -= PowerModeChanged;
            ThermalControlsTrayIcon.Release();
            ProfileManager.Release();
        }

        /// <summary>
        /// Monitoring stops and the board is left alone while the system sleeps.
        /// </summary>
        public static void PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == PowerModes.Suspend)
            {
                ObjectFactory.NewThermalMonitorHolder().SuspendMonitoring();
                ObjectFactory.NewCommunicationService().EnteringIntoS3();
            }
            else if (e.Mode == PowerModes.Resume)
            {
                ObjectFactory.NewCommunicationService().ResumingFromS3();
                ObjectFactory.NewThermalMonitorHolder().ResumeMonitoring();
            }
        }

        /// <summary>
        /// Saves the settings the dialog was closed with OK on, and polls at the new interval.
        /// </summary>
        private static void settings_Click(object sender, EventArgs e)
        {
            SettingsRegistryData data = new SettingsRegistryDataReader().Read();
            if (new SettingsWindow(data).ShowDialog() == true)
            {
                new SettingsRegistryDataWriter().Write(data);
                ObjectFactory.NewThermalMonitorHolder().PollingInterval = data.PollingInterval;
            }
        }
    }
}
