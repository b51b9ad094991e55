/*
 * Sets up application-wide error and startup handling. The constructor subscribes a dispatcher
 * handler, so an exception that reaches the UI thread unhandled is shown in a message box and then
 * ends the application. The startup handler shuts down when StartUpChecker reports that the app
 * cannot start.
 */
using System;
using System.Windows;
using GarriVel.Tools;
using GarriVel.ZenroRo.App.Properties;
using System.Windows.Threading;
using GarriVel.CommandCenter.Tools.Classes;
using System.Windows.Controls;

namespace GarriVel.ZenroRo.App {
    public partial class App : Application {

        public App() {
            this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(onUnhandledException);

        }

        /// <summary>
        /// Global exception handler.
        /// </summary>
        private void onUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e) {
            // Marking the exception handled stops WPF's default crash, and the handler ends the
            // application itself after the message.
            e.Handled = true;
            MsgBox.Show(GarriVel.ZenroRo.App.Properties.Resources.Error, e.Exception.Message);
            Shutdown();
        }


        /// <summary>
        /// Handle Start event
        /// </summary>
        private void start(object sender, StartupEventArgs args) {
            if (StartUpChecker.CannotStart()) {
                Shutdown();
            }

        }

    }
 

}
