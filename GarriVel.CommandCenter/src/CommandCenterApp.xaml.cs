/*
 * Starts the application as a single instance per session, offers an automatic update before
 * anything else runs, parses the launch switches and then announces the opening.
 * ApplicationStartup first claims a named mutex, then calls AcceptedAutomaticUpdateAvailable,
 * which asks UpdateVersionService for a newer version, lets the user accept it, downloads the
 * installer and starts it. Either a second instance or a started installer ends startup with
 * Shutdown. Otherwise ProcessParams walks the command line and fills Mode, PlugInNameToLaunch and
 * Params. Because the shutdown mode is explicit, every exit path, including the global exception
 * handler, must call Shutdown itself.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Threading;
using System.Collections;
using GarriVel.CC_PlugIn;
using GarriVel.CommandCenter.Tools;
using Microsoft.Win32;
using GarriVel.Tools;
using GarriVel.CommandCenter.helpers;
using GarriVel.CommandCenter.Properties;


namespace GarriVel.CommandCenter
{
    public partial class CommandCenterApp : Application, Domain.Views.CommandCenterAppView
    {
        internal LaunchingMode Mode = LaunchingMode.None;
        internal ClosingButtonMode ClosingMode = ClosingButtonMode.AllApp;
        internal string PlugInNameToLaunch = "";

        /// <summary>
        /// parameters read from command line.
        /// </summary>
        public Hashtable Params = null;

        public Hashtable Parameters { get { return Params; } }

        /// <summary>
        /// The name the hotkey driver and the BIOS are told, when the app opens and closes.
        /// </summary>
        internal static readonly string AppTitle = Assembly.GetExecutingAssembly().GetName().Name;

        private System.Threading.Mutex _mutex;

        private CommandCenterApp()
            : base()
        {
            //Set the global exception handler
            DispatcherUnhandledException += onUnhandledException;
        }

        private static void onUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled stops WPF's default crash, and the explicit Shutdown
            // is then required because the shutdown mode is OnExplicitShutdown.
            e.Handled = true;
            MsgBox.Show(GarriVel.CommandCenter.Properties.Resources.Error, e.Exception.Message);
            Application.Current.Shutdown();
        }

        public void ApplicationStartup(object sender, System.Windows.StartupEventArgs e)
        {
            GarriVel.CommandCenter.Properties.Resources.Culture = Thread.CurrentThread.CurrentUICulture;
           
            //The application will be closed only by an explicit shutdown.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            bool createOK;
            // The Local\ prefix scopes the mutex to the current logon session, so createOK is
            // false only when a mutex of this name already exists in that session; this instance
            // then quits.
            string mutexName = "Local\\" + Assembly.GetExecutingAssembly().GetName().Name;
            _mutex = new System.Threading.Mutex(false, mutexName, out createOK);
          
            if (!createOK)
            {
                Shutdown();
                return; 
            }


            // A true result means the installer has been started, so this instance exits before it
            // parses arguments or announces itself.
            if (AcceptedAutomaticUpdateAvailable())
            {
                Shutdown();
                return;
            }

        

            Mode = LaunchingMode.None;
            ClosingMode = ClosingButtonMode.AllApp;

            Params = new Hashtable();
            for (int I = e.Args.Length - 1, Ix = 0; Ix != -1 && Ix < I; Ix = ProcessParams(Ix, I, e.Args)) ;

            AppEventsCommunicationService.Instance.SendAppOpenedMessage(AppTitle);

        }

      
        /// <summary>
        /// Handles the switch at currentIx and the values it takes, then returns the index after
        /// them, or -1 once MaxIx is reached. /O takes a plug-in name and one value and stores them
        /// in Params under that name; a second /O for the same name makes Hashtable.Add throw, and
        /// the global handler reports that and shuts down.
        /// </summary>
        private int ProcessParams(int currentIx, int MaxIx, string[] Args)
        {
            int Ix = currentIx;
            if (Args[Ix] == "/L" || Args[Ix] == "/l")
            {
                if (Ix + 1 <= MaxIx && Args[Ix + 1].Length > 0)
                {
                    Mode = LaunchingMode.LaunchingPlugIn;
                    Ix++;
                    PlugInNameToLaunch = Args[Ix];
                }
            }
            //"/O" : Open the PlugIn, providing one parameter.
            if (Args[Ix] == "/O" || Args[Ix] == "/o")
            {
                if (Ix + 2 <= MaxIx)
                {
                    Mode = LaunchingMode.LaunchingPlugInWithParam;
                    Ix= Ix+1;
                    PlugInNameToLaunch = Args[Ix];
                    Params.Add(Args[Ix], new PlugInParameter("/O", Args[++Ix]));
                }
            }
            if (Ix >= MaxIx) return -1;
            return ++Ix;
        }


        private bool AcceptedAutomaticUpdateAvailable()
        {
            bool hasnewversion = false;
           
            try
            {
                UpdateVersionService svc = new UpdateVersionService();

                Assembly me = Assembly.GetExecutingAssembly();
                var elements = me.FullName.Split( ',');
                
                if (elements != null && elements.Length >= 1)
                {
                    var objModel = GarriVel.CommandCenter.Tools.RegistryService.GetRegistryValue(Registry.LocalMachine,
                             "Software", "Cyberel\\Cyberel GalraLix\\", "Model");

                    var model = objModel != null ? objModel.ToString() : "All";
                
                    svc.CheckForNewVersion(elements[0], elements[1].Split('=')[1], model);
                    
                    if (svc.UpdateAvailable && AutomaticServiceDlg.Show(svc.LatestVersionInfo, GarriVel.CommandCenter.Properties.Resources.AutomaticUpdateTitle, GarriVel.CommandCenter.Properties.Resources.UpdateAvailable,
                                                    MsgBoxIcon.Question, MsgBoxButtons.YesNo) == MsgBoxResult.Yes)
                    {                                           
                        hasnewversion = true;
                    }
                }
                
                // After acceptance, hasnewversion is set again from the download window's result
                // and then from the installer launch, so it normally ends true only once the
                // installer is running.
                if (hasnewversion)
                {
                    var upgrade = new Downloading_UpgradeWindow(svc.LatestVersionInfo.HttpVersionLocation, "CommandCenterSetup.exe");                   
                    upgrade.ShowDialog();

                    hasnewversion = upgrade.IsitDownloaded;
                    if (hasnewversion)
                    {
                        hasnewversion=StartUpgradingProcess(upgrade.DownloadedFile);                                               
                    }

                }
             }
            catch (Exception ex)
            {
                // Errors are shown here and not passed on, so startup goes on with whatever value
                // hasnewversion held at that moment.
                MsgBox.Show("Error", ex.Message, MsgBoxIcon.Error);
            }


            return hasnewversion;
        }

        private bool StartUpgradingProcess(string installerFile)
        {         
            bool isstarted = false;
            try
            {
                Process.Start(installerFile);
                isstarted = true;
            }
            catch (Exception e)
            {
                MsgBox.Show(GarriVel.CommandCenter.Properties.Resources.Error, GarriVel.CommandCenter.Properties.Resources.ErrorLaunchingInstaller, MsgBoxIcon.Error);
            }
            return isstarted;
        }

        
        public void ExitingApplication(object sender, System.Windows.ExitEventArgs e)
        {
        }

        #region LowHigPartsOLD NOT USED NOW, BUT IF IT NECESSARY
        /// <summary>
        /// Packs two 16-bit halves into one int. For example, a lowPart of -1 becomes 0xFFFF
        /// through ushort, a highPart of 1 shifted left gives 0x10000, and the result is 0x1FFFF
        /// (131071).
        /// </summary>
        public int MakeLong(short lowPart, short highPart)
        {
            return (int)(((ushort)lowPart) | (uint)(highPart << 16));
        }

        /// <summary>
        /// The arithmetic shift keeps the sign: 0x00020003 gives 2 here and 3 from LoWord.
        /// </summary>
        public static short HiWord(int dword)
        {
            return (short) (dword >> 16);
        }

        public static short LoWord(int dword)
        {
            return (short) dword;
        }
        #endregion

    }
}
