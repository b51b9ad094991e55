/*
 * Base class for command-center plug-ins that own a single WPF view. The host gets a token from
 * GetToken and passes an IDataContext to LoadView, which checks the token and then builds the view
 * by reflection from ucPlugInType, handing the plug-in itself to the control's constructor.
 * ShowView and HideView switch the view's Visibility, CloseActionRequested lets the view decide
 * whether it may close, and DisposeView drops it. The running flag is shared by loading, disposing
 * and ActiveImage, and only the Running setter raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows;

namespace GarriVel.CC_PlugIn
{
    public abstract class CommandCenterPlugIn : ICommandCenterPlugIn
    {
        protected string plugInName = "";
        protected bool running = false;
        protected BitmapImage IconDisabled;
        protected BitmapImage IconEnabled;
        /// <summary>
        /// A derived class sets this before LoadView runs; the type needs a public constructor that
        /// accepts this plug-in, as CommandCenter_UserControl(ICommandCenterPlugIn) does.
        /// </summary>
        protected Type ucPlugInType;
        protected IPlugInParameter[] plugInParameters = null;
        protected int minOSVersionRequired = 5;

        // Views
        protected CommandCenter_UserControl ucCommandCenterPlugIn = null;

        public CommandCenterPlugIn()
        {
        }
        public CommandCenterPlugIn(IPlugInParameter[] parameters)
        {
            SetParameters(parameters);
        }
        public void SetParameters(IPlugInParameter[] parameters)
        {
            // Keeps the array reference it is given.
            plugInParameters = parameters;
        }

        public string PlugInName
        {
            get { return plugInName; }
            set { plugInName = value;}
        }

        public string Description
        {
            get {return "";}
        }

        public virtual string Version
        {
            get { return ""; }
        }
        public string Company
        {
            get {return "Sample Vendor Inc";}
        }
        public virtual string UpdateLink
        {
            get {return "http:////www.vendor.example";}
        }
        public virtual bool SupportsLiteUIMode
        {
            get { return false; }
        }

        public bool Running
        {
            get { return running; }
            set 
            {
                running = value;
                // An empty property name tells WPF bindings that every property may have changed,
                // so ActiveImage is read again as well.
                OnPropertyChanged("");
            }
        }

        public System.Windows.Media.Imaging.BitmapImage ActiveImage
        {
            get
            {
                if (running)
                    return IconDisabled;

                return IconEnabled;
            }
        }

        public bool IsViewVisible
        {
            get
            {
                // Both Hidden and Collapsed count as not visible, and with no view loaded the
                // answer is false.
                if(ucCommandCenterPlugIn != null)
                    return ucCommandCenterPlugIn.Visibility == System.Windows.Visibility.Visible;

                return (false);
            }
        }

        public System.Windows.Controls.UserControl View
        {
            get
            { return ucCommandCenterPlugIn; }
        }

        public int MinOSVersionRequired
        {
            get
            {
                return minOSVersionRequired;
            }
            set
            {
                minOSVersionRequired = value;
            }
        }

        // Support INotifyPropertyChange interface.  Subcribe to these events in the plugin class by using an eventhandler.
        // Example: m_PlugIn.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(PlugIn_PropertyChanged);
        // Where the eventhandler is of the form PlugIn_PropertyChange(object src, PropertyChangedEventArgs e)
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        // end INotifyPropertyChange

        public IDataContext GetToken()
        {
            // Wraps the Encripting result of a fixed phrase in a KeyData whose ParentWindow stays
            // null.
            string hash = Encripting("CommandCenter Allowed");

            return new KeyData(hash);
        }

        protected bool LoadView()
        {
            bool bSuccess = true;
            try
            {
                // Set on the field rather than the property, so no PropertyChanged is raised at
                // this point.
                running = true;
                // Passes this plug-in as the only constructor argument; the as-cast gives null
                // when the created object is not a CommandCenter_UserControl.
                ucCommandCenterPlugIn = Activator.CreateInstance(
                            ucPlugInType, new object[] { this }) as CommandCenter_UserControl;
            }
            catch (Exception e)
            {
                // Any failure, such as a null ucPlugInType or no matching constructor, is reported
                // only as a false return.
                bSuccess = false;
                string msg = e.Message;

            }

            return bSuccess;
        }

        public void ShowView()
        {
            if (ucCommandCenterPlugIn != null)
                ucCommandCenterPlugIn.Visibility = System.Windows.Visibility.Visible;
        }
        public void HideView()
        {
            // Hidden keeps the control's layout space, unlike Collapsed.
            if (ucCommandCenterPlugIn != null)
                ucCommandCenterPlugIn.Visibility = System.Windows.Visibility.Hidden;
        }
        public virtual System.Windows.Controls.UserControl LoadView(IDataContext DataContext)
        {
            // A null context, a token that does not come out of Unencripting as "Execute" and a
            // failed load all give null.
            if (DataContext != null && Unencripting(DataContext.Token) == "Execute")
            {
                if (LoadView())
                    return ucCommandCenterPlugIn;
            }
            return null;
        }
        public virtual void DisposeView()
        {
            // Goes through the property, so subscribers see the stop through PropertyChanged.
            Running = false;
            ucCommandCenterPlugIn = null;
        }

        public bool CloseActionRequested(bool forced)
        {
            if (ucCommandCenterPlugIn == null)
                return true;

            // The view decides; the base CommandCenter_UserControl.Close throws, so this returns
            // only when the view type overrides Close.
            return ucCommandCenterPlugIn.Close(forced);
        }
        /// <summary>
        /// Does nothing by default; derived plug-ins override it to react to a mode.
        /// </summary>
        public virtual void SetMode(IPlugInMode mode)
        {
        }
        private string Encripting(string value)
        {
            // Returns its input unchanged, as Unencripting below does, so token strings pass
            // through as plain text.
            return value;
        }
        private string Unencripting(string value)
        {
            return value;
        }
    }
}
