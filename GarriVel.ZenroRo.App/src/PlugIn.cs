using System.Windows.Controls;
using GarriVel.CC_PlugIn;
using GarriVel.ZenroRo.Domain.impl;
using System.Windows.Media.Imaging;
using System;

namespace GarriVel.ZenroRo.App {

    public class PlugIn : CommandCenterPlugIn {

        /// <summary>
        /// Remembered so that a view loaded after SetMode still receives the current stealth state.
        /// </summary>
        private bool StealthModeOn = false;
        
        /// <summary>
        /// Public constructor
        /// </summary>
        public PlugIn() {
            plugInName = "ZenroRo";
            minOSVersionRequired = APIMap.VISTA_OS_VERSION;

            // Any failure here leaves the icons or the plug-in type unset. The type is found by
            // name, so renaming ZenroRoPlugin makes the lookup return null.
            try {
                IconEnabled = new BitmapImage(new Uri("pack://application:,,,/Zenroro;component/img/FusionPlugInButton.png", UriKind.Absolute));
                IconDisabled = IconEnabled;
                ucPlugInType = Type.GetType("GarriVel.ZenroRo.App.ZenroRoPlugin");
            } catch { }

        }

        /// <summary>
        /// Made so by Command Center when its command line hands the plug-in a parameter (/O).
        /// </summary>
        public PlugIn(IPlugInParameter[] parameters) : this() {
            SetParameters(parameters);
        }

        /// <summary>
        /// Version string presented in CommandCenter menu
        /// </summary>
        public override string Version {
            get { return ""; }
        }

        /// <summary>
        /// Link to plugin download section of related web site
        /// </summary>
        public override string UpdateLink {
            get { return "http:////www.cyberel.com"; }
        }

        public override void SetMode(IPlugInMode mode) {
            if (mode == null) return;
            base.SetMode(mode);
            if (mode.ValueName == "StealthMode") {
                // Only the value 1 turns stealth on; any other value turns it off.
                StealthModeOn = mode.Value == 1;
                // Pushed immediately when the view already exists; otherwise LoadView applies it
                // later.
                if (ucCommandCenterPlugIn != null) ((ZenroRoPlugin)ucCommandCenterPlugIn).IsOnStealth = StealthModeOn;
            }
        }
        public override UserControl LoadView(IDataContext DataContext) {
            // Only the on state is pushed to a freshly loaded view.
            if (base.LoadView(DataContext) != null && StealthModeOn) ((ZenroRoPlugin)ucCommandCenterPlugIn).IsOnStealth = StealthModeOn;
            return base.View;
        }
    }

}
