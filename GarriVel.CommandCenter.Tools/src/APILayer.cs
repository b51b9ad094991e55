/*
 * Declares Win32 bindings through P/Invoke. PostMessage and FindWindow come from user32, and
 * GetVersionEx comes from kernel32. GetVersionEx fills a sequentially laid-out class whose fields
 * mirror the native OSVERSIONINFO in order, and its service pack text is marshalled as an inline
 * 128-character buffer.
 */
using System;
using System.Runtime.InteropServices;

namespace GarriVel.CommandCenter.Tools
{
    internal class APILayer
    {
        [StructLayout(LayoutKind.Sequential)]
        public class OSVERSIONINFO
        {
            /// <summary>
            /// The caller must set this to the marshalled size of the class before calling
            /// GetVersionEx, as the Win32 contract requires.
            /// </summary>
            public UInt32 dwOSVersionInfoSize;
            public UInt32 dwMajorVersion;
            public UInt32 dwMinorVersion;
            public UInt32 dwBuildNumber;
            public UInt32 dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
        }

        [DllImport("User32.DLL", SetLastError = true)]
        public static extern bool PostMessage(IntPtr hWnd, UInt32 Msg, Int32 wParam, Int32 lParam);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GetVersionEx([In, Out] OSVERSIONINFO osvi);

    }
}
