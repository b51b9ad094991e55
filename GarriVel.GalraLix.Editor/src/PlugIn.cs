using System;
using System.Windows.Media.Imaging;
using GarriVel.CC_PlugIn;

namespace GarriVel.GalraLix.Editor
{
    /// <summary>
    /// Hands the theme editor to Command Center, whose configuration lists this type.
    /// </summary>
    public class PlugIn : CommandCenterPlugIn
    {
        public PlugIn()
        {
            plugInName = "GalraLix";
            minOSVersionRequired = 6;

            // Any failure here leaves the icons or the plug-in type unset.
            try
            {
                IconEnabled = new BitmapImage(new Uri("pack://application:,,,/GarriVel.GalraLix.Editor;component/img/GalraLixPlugInButton.png", UriKind.Absolute));
                IconDisabled = IconEnabled;
                ucPlugInType = typeof(EditorCustomControl);
            }
            catch { }
        }

        /// <summary>
        /// Made so by Command Center when its command line hands the plug-in a parameter (/O).
        /// </summary>
        public PlugIn(IPlugInParameter[] parameters) : this()
        {
            SetParameters(parameters);
        }

        /// <summary>
        /// The editor has a lite mode of its own (UIModeServiceProvider.IsLiteMode).
        /// </summary>
        public override bool SupportsLiteUIMode
        {
            get { return true; }
        }

        public override string UpdateLink
        {
            get { return "http:////www.cyberel.com"; }
        }
    }
}
