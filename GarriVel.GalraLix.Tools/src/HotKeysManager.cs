using System;
using System.Runtime.InteropServices;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// A system-wide hotkey registered on a window, which then receives WM_HOTKEY; its id comes
    /// from the window's name (application ids lie in 0x0000-0xBFFF).
    /// </summary>
    public class HotKeysManager
    {
        private readonly IntPtr handle;
        private readonly int id;
        private bool registered;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        public HotKeysManager(IntPtr windowHandle, string name)
        {
            handle = windowHandle;
            id = (name ?? "").GetHashCode() & 0xBFFF;
        }

        /// <summary>
        /// Registers virtual key keyCode with the modifiers; key code 0 (a model without a
        /// shortcut) registers nothing.
        /// </summary>
        public bool RegisterGlobalHotKey(int keyCode, int modifiers)
        {
            if (keyCode == 0)
                return false;
            registered = RegisterHotKey(handle, id, (uint)modifiers, (uint)keyCode);
            return registered;
        }

        public void UnregisterGlobalHotKey()
        {
            if (registered)
                UnregisterHotKey(handle, id);
            registered = false;
        }
    }
}
