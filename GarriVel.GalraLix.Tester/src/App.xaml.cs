/*
 * Runs the tester as a single instance per session and turns its command-line switches into
 * application Properties before showing the main window. The constructor subscribes a
 * dispatcher-level handler, so an exception escaping UI code is shown in a message box and ends
 * the app. AppStartup wraps its own work in the same show-and-shutdown pattern. The mutex created
 * at startup stays in a field for the whole run and is closed in AppExit.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Reflection;
using GarriVel.GalraLix.Tester.Properties;
using GarriVel.Tools;

namespace GarriVel.GalraLix.Tester {
    public partial class App : Application {
        /// <summary>
        /// Kept in a field for the life of the process, since a collected mutex would close its
        /// handle and free the name for a second instance.
        /// </summary>
        private Mutex _mutex;

        private App() {
            DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(onUnhandledException);
        }

        private void onUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e){
            // We process it ourselves from here on, otherwise debugger would break on global exception
            e.Handled = true;
            // Show error message box
            MsgBox.Show(GarriVel.GalraLix.Tester.Properties.Resources.TesterName.ToUpper(),e.Exception.ToString());
            // Close all windows
            Shutdown();
        }

        private void AppStartup(object sender, StartupEventArgs args){
            try{
                // Is tester currently running in the background
                bool createdNew;
                // The Local\ prefix scopes the mutex name to the current Windows session, so
                // instances in other user sessions do not block this one.
                string appName = @"Local\" + Assembly.GetExecutingAssembly().GetName().Name;
                _mutex = new Mutex(false,appName, out createdNew);
                // createdNew is false when a mutex of this name already exists, which is taken to
                // mean a tester is already open.
                if(!createdNew){
                    // If app is already open inform user about it
                    string message = GarriVel.GalraLix.Tester.Properties.Resources.TesterRunningError;
                    string caption = GarriVel.GalraLix.Tester.Properties.Resources.TesterName.ToUpper();
                    MessageBox.Show(message,caption,MessageBoxButton.OK,MessageBoxImage.Error);
                    Shutdown();
                    return;
                }
                // We pass variables via Properties on WPF app
                Properties["EnableUpgrade"] = false;
                Properties["Factory"] = false;
                Properties["Force"] = false;
                Properties["NoCheck"] = false;
                // Model starts empty, and the loop below uses the empty string to tell that no
                // model was given yet.
                Properties["Model"] = "";
                Properties["WriteRegistryModel"] = false;
                // Process all command line arguments
                foreach(string arg in args.Args){
                    // These flags match regardless of case, and each match continues to the next
                    // argument, so the model checks below run only for other arguments.
                    switch(arg.ToLower()) {
                        case "/enableupgrade":
                            Properties["EnableUpgrade"] = true;
                            continue;
                        case "/factory":
                            Properties["Factory"] = true;
                            continue;
                        case "/force":
                            Properties["Force"] = true;
                            continue;
                        case "/nocheck":
                            Properties["NoCheck"] = true;
                            continue;
                        case "/writeregistrymodel":
                            Properties["WriteRegistryModel"] = true;
                            continue;
                    }
                    // This prefix test is case-sensitive, unlike the switch, and the value is
                    // everything after the first colon, so /model:a:b gives a:b.
                    if (arg.StartsWith("/model:")){
                        Properties["Model"] = arg.Substring(arg.IndexOf(':') + 1);
                    }
                    // An unrecognised argument, or /model: with nothing after it, sets Unsupported
                    // only if no model was set yet; with no arguments Model stays empty.
                    if ((string)Properties["Model"] == ""){
                        Properties["Model"] = "Unsupported";
                    }
                }
                TesterMainForm mainForm = new TesterMainForm();
                mainForm.Show();
            }
            catch(Exception e){
                // Show error message box
                MsgBox.Show(GarriVel.GalraLix.Tester.Properties.Resources.TesterName.ToUpper(),e.ToString());
                // Close all windows
                Shutdown();
            }
        }

        private void AppExit(object sender, ExitEventArgs args){
            try{
                // _mutex is still null if startup failed before the mutex was created.
                if(_mutex != null) {
                    // Close mutex handle
                    _mutex.Close();
                }
            }
            catch(Exception e){
                // Show error message box
                MsgBox.Show(GarriVel.GalraLix.Tester.Properties.Resources.TesterName.ToUpper(),e.ToString());
                // Close all windows
                Shutdown();
            }
        }
    }
}
