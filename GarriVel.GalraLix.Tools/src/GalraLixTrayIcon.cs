/*
 * Wraps one process-wide tray icon created by the static constructor, which also sets the starting
 * icon and uses the product name for balloon title and tooltip. The static methods forward to that
 * icon, and its double-clicks are relayed to subscribers of the static DoubleClick event.
 */
using System;
using System.Runtime.CompilerServices;
using GarriVel.CommandCenter.Tools.Classes;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// The controller's tray icon, set up once before any member is used.
    /// </summary>
    public class GalraLixTrayIcon
    {
        public static readonly TrayIcon Icon;
        /// <summary>
        /// Backing field for DoubleClick. The synchronized accessors lock on the type, so
        /// subscriptions from several threads do not overwrite each other.
        /// </summary>
        private static EventHandler DoubleClickEvent;

        static GalraLixTrayIcon()
        {
            Icon = new TrayIcon();
            Icon.DoubleClick += new EventHandler(Icon_DoubleClick);
            // The icon starts in its off image until a caller changes it.
            Icon.ChangeIcon(ImagesLoader.AlienOFFIcon);
            Icon.BalloonTipTitle = ApplicationSettings.ProductName;
            Icon.ChangeToolTip(ApplicationSettings.ProductName);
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

        private static void Icon_DoubleClick(object sender, EventArgs e)
        {
            // With no subscriber, a double-click does nothing.
            if (DoubleClickEvent != null) DoubleClickEvent(sender, e);
        }

        public static event EventHandler DoubleClick
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { DoubleClickEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { DoubleClickEvent -= value; }
        }
    }
}
