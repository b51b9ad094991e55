/*
 * Loads the plug-ins listed in configuration, opens and closes their views inside an application
 * container, and keeps them in step with the stealth mode reported by StealthModeService.
 * LoadAvailablePlugIns must run first. It fills the collection that the lookup, launch and mode
 * methods use, raises PlugInsLoaded, and then pushes stealth mode to the plug-ins if it is on.
 * When a plug-in's view is a CommandCenter_UserControl that unloads itself, PlugInClosing is
 * raised with RequestedByPlugIn set to true.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using GarriVel.CommandCenter.Tools;
using GarriVel.CommandCenter.CustomConfigSection;

using GarriVel.CC_PlugIn;


namespace GarriVel.CommandCenter
{
    class CommandCenterManager
    {
        #region Delegates
        public delegate void PlugInsLoadedEventHandler();
        public delegate void PlugInClosingEventHandler(ICommandCenterPlugIn plugIn, bool RequestedByPlugIn);
        #endregion

        #region Events
        public event PlugInsLoadedEventHandler PlugInsLoaded;
        public event PlugInClosingEventHandler PlugInClosing;
        #endregion

        #region Members

        PlugInCollection plugInCollection;
        private bool StealthModeOn=false;
        #endregion

        public CommandCenterManager() 
        {
            plugInCollection = null;
        }

        public bool IsEmptyPlugInList
        {
            // True both before LoadAvailablePlugIns has run and when the reader found no plug-ins.
            get { return ( plugInCollection == null || plugInCollection.Count == 0 ); }
        }

        internal void LoadAvailablePlugIns()
        {
            IPlugInReader plugReader = CreatePlugInReader();
            // A failed read throws and leaves the previously loaded collection unchanged.
            if (!plugReader.ReadPlugIns())
            {
                throw new Exception("There is not PlugIns available");
            }

            // The collection is stored whether or not PlugInsLoaded has a subscriber.
            plugInCollection = plugReader.PlugIns;
            if (PlugInsLoaded != null)
            {
                PlugInsLoaded.Invoke();
            }
            // Mode sync runs after subscribers to PlugInsLoaded have been told about the new
            // collection.
            CheckAndUpdateModes();
        }

        internal ICommandCenterPlugIn FindPlugInbyName(string Name)
        {
            // Requires LoadAvailablePlugIns to have run, since the collection is null until then.
            return plugInCollection.FindbyName(Name);
        }

        private IPlugInReader CreatePlugInReader()
        {
            return new PlugInConfigSectionReader();
        }


        internal PlugInCollection GetPlugInsCollection()
        {
            return plugInCollection;
        }

        public void LaunchApplication(ICommandCenterPlugIn plugIn,IApplicationContainer container)
        {
            try
            {
                // A plug-in that is already running keeps its existing view and is only handed to
                // the container again.
                if (!plugIn.Running)
                {
                    LoadPlugInView(plugIn);
                }

                container.AddApplication(plugIn);

            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
        void LoadPlugInView(ICommandCenterPlugIn plugIn)
        {
            try
            {
                UserControl pluginControl = null;

                // The view is loaded with a KeyData context keyed "Execute".
                IDataContext dataContext = new KeyData("Execute");
                pluginControl = plugIn.LoadView(dataContext);

                CommandCenter_UserControl ccUseCtrl = pluginControl as CommandCenter_UserControl;
                if (ccUseCtrl != null)
                {
                    // Lets a plug-in's own unload reach PlugInClosing with RequestedByPlugIn set
                    // to true.
                    ccUseCtrl.UnloadingControl += new CommandCenter_UserControl.UnloadingEventHandler(UnloadingPlugInControl);
                }

            }
            catch (Exception exc)
            {
                // Load errors are shown to the user and not rethrown, so LaunchApplication still
                // calls AddApplication afterwards.
                MessageBox.Show(exc.Message, "Error");
            }
        }

        private void UnloadingPlugInControl(CommandCenter_UserControl uc)
        {
            if (PlugInClosing != null)
            {
                PlugInClosing(uc.PlugIn, true);
            }
        }

        public void CloseApplication(ICommandCenterPlugIn plugIn,IApplicationContainer container, bool forced, bool RequestedbyPlugIn)
        {
            try
            {
                if (plugIn.Running)
                {
                    // When the plug-in itself asked to close, it is not asked again. Otherwise
                    // CloseActionRequested decides. That method is still called when forced is
                    // true, but a forced close goes ahead whatever it answers.
                    bool CanClose = RequestedbyPlugIn || plugIn.CloseActionRequested(forced);
                    if (forced || CanClose)
                    {
                        // The view leaves the container before it is disposed.
                        container.RemoveApplication(plugIn);
                        plugIn.DisposeView();
                    }
                }

            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        public void SyncStealhModeNotification(Int16 On)
        {
            try
            {
                // Any nonzero value turns the flag on; for example, 1 gives true and 0 gives
                // false.
                StealthModeOn = Convert.ToBoolean(On);
                if (plugInCollection.Count == 0)
                {
                    return;
                }
                // The same mode object, carrying the raw value, goes to every plug-in.
                PlugInMode mode = new PlugInMode("StealthMode", On);
                foreach (ICommandCenterPlugIn plgin in plugInCollection)
                {
                    try
                    {
                        // A plug-in that throws is skipped, so the remaining plug-ins still
                        // receive the mode.
                        plgin.SetMode(mode);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        public  void CheckAndUpdateModes()
        {
            CheckStealhMode();

            // Only the on state is pushed from here, and Convert.ToInt16(true) sends 1.
            if (StealthModeOn)
            {
                SyncStealhModeNotification(Convert.ToInt16(StealthModeOn));
            }
        }

        private void CheckStealhMode()
        {
            StealthModeService stMode = new StealthModeService();
            Int32 stealthMode = stMode.GetStealthMode();
            // Any nonzero value from the service counts as on.
            StealthModeOn = !(stealthMode == 0);
        }
     }
}
