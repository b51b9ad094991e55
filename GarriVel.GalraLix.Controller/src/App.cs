using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Globalization;
using System.Windows;
using System.Windows.Threading;

using GarriVel.Tools;
using GarriVel.GalraLix.Tools;

namespace GarriVel.GalraLix.Controller
{
    /// <summary>
    ///  Application class.
    /// </summary>
    public class App : Application
    {
        //  Program mutex.
        private Mutex _mutex;

        /// <summary>
        ///  Default constructor.
        /// </summary>        
        private App()         
        {
            // The handler is attached in the constructor so it covers exceptions raised during
            // startup as well.
            DispatcherUnhandledException += onUnhandledException;
        }

        /// <summary>
        ///  On UnhandledException event.
        /// </summary> 
        private void onUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled stops the dispatcher from tearing the process down
            // before the message box is shown; Shutdown then closes the program.
            e.Handled = true;

            MsgBox.Show(GarriVel.GalraLix.Controller.Properties.Resources.ControllerName.ToUpper(), e.Exception.ToString());
            Shutdown();
        }      

        /// <summary>
        ///  Startup event.
        /// </summary> 
        private void AppStartup(object sender, StartupEventArgs args)
        {      
            // A failure before the main window is shown is reported and ends the program, which
            // would otherwise keep running with no window in the explicit shutdown mode.
            try
            {   
                //  Set "manual" shutdown mode.
                ShutdownMode = ShutdownMode.OnExplicitShutdown;

                //  Set resources culture.
                GarriVel.GalraLix.Controller.Properties.Resources.Culture = CultureInfo.CurrentUICulture;

                //  Create program mutex.
                bool createNew;                                
                // A named mutex is shared by every process that opens the same name, so createNew
                // is false when another copy already holds it. The "Local\\" prefix limits the
                // name to the current session, so copies in other sessions are not blocked.
                _mutex = new Mutex(false, "Local\\" + Assembly.GetExecutingAssembly().GetName().Name, out createNew);                  
                                                
                //  Check existing instance.
                if (!createNew)
                {  
                    MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), GarriVel.GalraLix.Controller.Properties.Resources.ControllerRunningError, MsgBoxIcon.None, MsgBoxButtons.OK);

                    // With explicit shutdown mode set above, returning without Shutdown would
                    // leave the process running with no window.
                    Shutdown();
                    return;
                }
                 
                //  Determine visualization startup action.
                Properties["StartWritingDefaultVisualization"] = false;

                foreach (string arg in args.Args)
                {
                    // Switches are matched case-insensitively and unknown ones are ignored.
                    // Repeating "/logging" runs the initialization again.
                    switch (arg.ToLower())
                    {
                        //  Enable logging.
                        case "/logging":
                        {
                            LogManager.Initialize("Cyberel GalraLix Controller");                            
                            LogManager.EnableLog();                            
                            break;
                        }

                        //  Start writing default visualization.
                        case "/writedefault":
                        {
                            // The flag is only read elsewhere through Application.Properties, so
                            // the key string must match the reader's key exactly.
                            Properties["StartWritingDefaultVisualization"] = true;
                            break;
                        }
                    }
                }         
            
                //  Show main window.
                ControllerMainForm mainForm = new ControllerMainForm();
                mainForm.Show();                              
            } 
            catch (Exception e)
            {
                MsgBox.Show(GarriVel.GalraLix.Controller.Properties.Resources.ControllerName.ToUpper(), e.ToString());
                Shutdown();
            }  
        }

        /// <summary>
        ///  Exit event.
        /// </summary> 
        private void AppExit(object sender, ExitEventArgs args)
        {                        
            try
            { 
                //  Close mutex.
                if (_mutex != null)
                    _mutex.Close();    
            }
            catch {}  
        }
        
        /// <summary>
        ///  Initialize iner form's components.
        /// </summary>
        [DebuggerNonUserCode()]
        public void InitializeComponent() 
        {      
            Startup += AppStartup;    
            Exit += AppExit;
        }

        /// <summary>
        ///  Application entry point.
        /// </summary>
        [STAThread()]
        [DebuggerNonUserCode()]
        public static void Main()
        {
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
