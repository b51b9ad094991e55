/*
 * Changes a WPF window's extended style through user32 so Windows treats it as a tool window
 * rather than an application window.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace GarriVel.ThermalControls.Tools.Classes
{
    public class WindowsPropertiesSetter
    {
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_TOOLWINDOW = 0x80;
        private const int WS_EX_APPWINDOW = 0x40000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Makes the shown window a tool window, which the task manager and Alt+Tab leave out.
        /// </summary>
        public void SetInvisibleToTaskManager(Window window)
        {
            // The handle is zero until the window's native window exists, so call this after Show
            // or in SourceInitialized.
            IntPtr handle = new WindowInteropHelper(window).Handle;
            int style = GetWindowLong(handle, GWL_EXSTYLE);
            // Sets the tool-window bit and clears the app-window bit. Left set, the app-window bit
            // would still put the window on the taskbar.
            SetWindowLong(handle, GWL_EXSTYLE, (style | WS_EX_TOOLWINDOW) & ~WS_EX_APPWINDOW);
        }
    }
}
