/*
 * Owns one shared tray icon, built by the static constructor the first time the class is touched:
 * its double-click is hooked, its balloon text, title and tooltip come from resource strings, and
 * its image is read from an embedded PNG. The static methods pass straight through to that icon,
 * and its double-click is relayed to subscribers of this class's own DoubleClick event.
 */
using System;
using GarriVel.CommandCenter.Tools.Classes;
using GarriVel.ThermalControls.Controller.Properties;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace GarriVel.ThermalControls.Controller.Classes
{
    public class ThermalControlsTrayIcon
    {
        public static readonly TrayIcon Icon;
        /// <summary>
        /// Holds the subscribers added through DoubleClick; it is null while there are none, which
        /// is why the relay checks it before invoking.
        /// </summary>
        private static EventHandler DoubleClickEvent;

        static ThermalControlsTrayIcon()
        {
            Icon = new TrayIcon();
            Icon.DoubleClick += new EventHandler(Icon_DoubleClick);
            Icon.BallonClickedText = Resources.ControllerCommunicationErrorInfo;
            Icon.ChangeIcon(readIconFromResources("ThermalControls"));
            Icon.BalloonTipTitle = Resources.ControllerName;
            Icon.ChangeToolTip(Resources.ControllerName);
        }

        public static void ChangeIcon(System.Drawing.Icon icon)
        {
            Icon.ChangeIcon(icon);
        }

        public static void ChangeToolTip(string message)
        {
            Icon.ChangeToolTip(message);
        }

        public static void Show()
        {
            Icon.Show();
        }

        public static void Release()
        {
            Icon.Release();
        }

        private static System.Drawing.Icon readIconFromResources(string imageName)
        {
            var assembly = Assembly.GetExecutingAssembly();
            // "ThermalControls" becomes
            // "GarriVel.ThermalControls.Controller.Images.ThermalControls.png", so the PNG must be
            // embedded under exactly that name.
            string resourceName = string.Format("GarriVel.ThermalControls.Controller.Images.{0}.png", imageName);
            // If no embedded resource has that name, the stream is null and this line throws,
            // which makes the static constructor fail.
            var bitmap = new Bitmap(assembly.GetManifestResourceStream(resourceName));
            return System.Drawing.Icon.FromHandle(bitmap.GetHicon());
        }

        private static void Icon_DoubleClick(object sender, EventArgs e)
        {
            if (DoubleClickEvent != null) DoubleClickEvent(sender, e);
        }

        public static event EventHandler DoubleClick
        {
            // On a static accessor, Synchronized locks on the type, so concurrent adds and removes
            // cannot lose a subscriber.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { DoubleClickEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { DoubleClickEvent -= value; }
        }
    }
}
