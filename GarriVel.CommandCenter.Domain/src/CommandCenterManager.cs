/*
 * Keeps the loaded plug-in collection and drives each plug-in's lifecycle: loading through a
 * configuration reader, launching into and closing out of an ApplicationContainer, and pushing
 * named modes to every plug-in. LoadAvailablePlugIns must run before FindPlugInbyName, since the
 * collection is null until then. The stealth flag is refreshed on load and by
 * SyncStealhModeNotification. PlugInClosing is raised when a plug-in's own control reports that it
 * is unloading.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GarriVel.Tools;
using GarriVel.CC_PlugIn;
using GarriVel.CommandCenter.Tools;
namespace GarriVel.CommandCenter.Domain
{
    /// <summary>
    /// Manages CommandCenter plug-ins.
    /// </summary>
    public class CommandCenterManager
    {
        public event PlugInsLoadedEventHandler PlugInsLoaded;
        public event PlugInClosingEventHandler PlugInClosing;
        private PlugInCollection plugInCollection;
        public delegate void PlugInsLoadedEventHandler();
        public delegate void PlugInClosingEventHandler(ICommandCenterPlugIn plugIn, bool requestedByPlugIn);
        private bool stealthModeOn;

        #region CTOR & Initializer
        /// <summary>
        /// default ctor
        /// </summary>
        public CommandCenterManager()
        {
            plugInCollection = null;
        }

        public bool IsEmptyPlugInList
        {
            get
            {
                return plugInCollection == null || plugInCollection.Count == 0;
            }
        }

        public void LoadAvailablePlugIns()
        {
            IPlugInReader plugInReader = CreatePlugInReader();
            plugInReader.ReadPlugIns();

            // The reader's collection is kept whether or not a PlugInsLoaded handler is attached.
            plugInCollection = plugInReader.PlugIns;
            // Raised only after the collection has been stored, so handlers can already call
            // GetPlugInsCollection.
            if (PlugInsLoaded != null)
            {
                PlugInsLoaded();
            }
            //Check for StealthMode
            CheckAndUpdateModes();
        }
        #endregion

        #region GetAvailablePInsIn()

        /// <summary>
        /// Throws when called before LoadAvailablePlugIns, because the collection is still null.
        /// </summary>
        public GarriVel.CC_PlugIn.ICommandCenterPlugIn FindPlugInbyName(string name)
        {
            return plugInCollection.FindbyName(name);
        }
        
        IPlugInReader CreatePlugInReader()
        {
            return new PlugInConfigSectionReader();
        }

        public PlugInCollection GetPlugInsCollection()
        {
            return plugInCollection;
        }
        #endregion
        /// <summary>
        ///  Makes a ICommandCenter_PlugIn visible with the help of the UI manager. Creates the UI manager which will contain the ICommandCenter_PlugIn Class
        /// </summary>
        /// <param name="plugIn"> the application to launch</param>
        public void LaunchApplication(ICommandCenterPlugIn plugIn, ApplicationContainer container)
        {
            // A plug-in that is already running keeps its current view; either way it is handed to
            // the container.
            if (!plugIn.Running)
                LoadPlugInView(plugIn);
            container.AddApplication(plugIn);
        }

        private void LoadPlugInView(ICommandCenterPlugIn plugIn)
        {
            try
            {
                // The view is loaded with the key "Execute"; any exception from loading is shown
                // in a message box instead of propagating to the caller.
                KeyData keyData = new KeyData("Execute");
                UserControl userControl = plugIn.LoadView(keyData);
                CommandCenter_UserControl cc_usrControl = userControl as CommandCenter_UserControl;
                // Only views derived from CommandCenter_UserControl can report unloading, so other
                // views never lead to PlugInClosing.
                if (cc_usrControl != null)
                {
                    //register for "unloading" event
                    cc_usrControl.UnloadingControl += new CommandCenter_UserControl.UnloadingEventHandler(UnloadingPlugInControl);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message,"Error");

            }
        }

        private void UnloadingPlugInControl(CommandCenter_UserControl uc)
        {
            if (this.PlugInClosing == null)
                return;
            // True marks the close as coming from the plug-in itself, which CloseApplication
            // treats as already agreed without asking the plug-in.
            this.PlugInClosing(uc.PlugIn, true);
        }

        /// <summary>
        ///  Removes the ICommandCenter_PlugIn when it gets closed out
        /// </summary>
        /// <param name="plugIn">the application to close out</param>
        /// <param name="container">the controlling stackpanel</param>
        public void CloseApplication(ICommandCenterPlugIn plugIn, ApplicationContainer container, bool forced, bool requestedbyPlugIn)
        {
            if (!plugIn.Running)
                return;

            // A close requested by the plug-in is allowed without asking. Otherwise the plug-in is
            // asked; with forced set it is still asked, but it closes whatever it answers.
            bool allowClose = requestedbyPlugIn ? true : plugIn.CloseActionRequested(forced);

            if (forced || allowClose)
            {
                // The plug-in leaves the container before its view is disposed.
                container.RemoveApplication(plugIn);
                plugIn.DisposeView();
            }
        }
        #region Mode notificationHandling
        public void SyncStealhModeNotification(short on)
        {
            // Any nonzero value counts as on, and the raw value, for example 1, is sent on to the
            // plug-ins.
            stealthModeOn = Convert.ToBoolean(on);
            setModeToPlugIns("StealthMode", on);
        }

        public void SyncS3ModeNotification(bool s3Mode)
        {
            // True is sent as 1 and false as 0.
            setModeToPlugIns("S3Mode", Convert.ToInt32(s3Mode));
        }

        void setModeToPlugIns(string modeName, int modeValue)
        {
            try
            {
                // Before LoadAvailablePlugIns the collection is null, so Count throws and the
                // outer catch ends the call without notifying any plug-in.
                if (this.plugInCollection.Count == 0)
                    return;
                PlugInMode mode = new PlugInMode(modeName, modeValue);
                // A plug-in whose SetMode throws does not keep the plug-ins after it from getting
                // the mode.
                foreach (ICommandCenterPlugIn plugIn in this.plugInCollection)
                {
                    try
                    {
                        plugIn.SetMode(mode);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        public void CheckAndUpdateModes()
        {
            CheckStealhMode();
            // Only an active stealth mode is pushed, always as 1; when it is off the plug-ins get
            // no notification.
            if (this.stealthModeOn)
                SyncStealhModeNotification((short)(this.stealthModeOn ? 1 : 0));
        }

        private void CheckStealhMode()
        {
            // Without stealth support the flag is forced off; otherwise any nonzero value from the
            // service means on.
            if (!PCCapabilities.AllowStealthMode)
            {
                stealthModeOn = false;
                return;
            }
            StealthModeService service = new StealthModeService();
            int stealthMode = service.GetStealthMode();
            stealthModeOn = (stealthMode != 0);
        }
        #endregion
    }//eof class
}//eof namespace
