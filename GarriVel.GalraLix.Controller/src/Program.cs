/*
 * Starts the controller's companion executables, applies the UI culture, and allows only one
 * instance per session through a named mutex. Command-line arguments can switch on logging before
 * the main form runs. An exception that escapes the form is shown in a message box, then the mutex
 * is closed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.Threading;
using System.Security.Principal;
using GarriVel.GalraLix.Tools;
using GarriVel.Tools;
using GarriVel.CommandCenter.Tools.Classes;
using GarriVel.GalraLix.Controller.Properties;

namespace GarriVel.GalraLix.Controller
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(String[] args)
        {
            // This runs before the single-instance check, so a second launch still starts the
            // companion executables before it exits.
            launchRequiredApplication();

            Resources.Culture = ApplicationSettings.CurrentUICulture;
            
            bool createdNew;
            string mutexName = "Local\\" + Assembly.GetExecutingAssembly().GetName().Name;
            // The mutex is named after the assembly, and the Local prefix limits it to this
            // session.
            Mutex applicationMutex = new Mutex(false, mutexName, out createdNew);
            if (!createdNew)
                return;

            foreach (string passedParameter in args)
            {
                // Arguments are matched without regard to case, and unknown ones are ignored.
                switch (passedParameter.ToLower())
                {
                    case "/logging":
                        LogManager.Initialize("Cyberel GalraLix Controller");
                        LogManager.EnableLog();
                        break;
                }
            }

            try
            {
                Application.Run(new ControllerMainForm());
            }
            catch (UnauthorizedAccessException)
            {
                GarriVel.Tools.MsgBox.Show(Resources.ControllerName.ToUpper(), Resources.AccessError);
            }
            catch (Exception ex)
            {
                GarriVel.Tools.MsgBox.Show(Resources.ControllerName.ToUpper(), ex.ToString());
            }

            applicationMutex.Close();
        }

        static void launchRequiredApplication()
        {
            RequiredApplicationsLauncherApp app = new RequiredApplicationsLauncherApp(getRequiredApplications());
            app.LaunchApplications();
        }

        static List<string> getRequiredApplications()
        {
            List<string> requiredApps = new List<string>();
            string path = ApplicationSettings.StartupPath + "\\";
            // Each entry is a full path followed by its own arguments.
            requiredApps.Add(path + "RemotingServiceController.exe /d:2000");
            requiredApps.Add(path + "DoorController.exe");

            return requiredApps;
        }
    }
}
