using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using GarriVel.CommandCenter.Tools.Classes;
using GarriVel.GalraLix.Controller;
using GarriVel.GalraLix.Tools;
using GarriVel.Stubs.UsbWatcher;
using Microsoft.Win32;
using PID0x511 = GarriVel.GalraLix.Communication.PID0x511.Classes;
using PID0x514 = GarriVel.GalraLix.Communication.PID0x514.Classes;
using PID0x516 = GarriVel.GalraLix.Communication.PID0x516.Classes;

namespace GarriVel.Tests.GalraLixController
{
    /// <summary>
    /// The controller's main form started on the board stand-in with the test theme (Theme.ath):
    /// 0511 idles green, 0514 blue, 0516 yellow, each with a white status zone; game.exe is red.
    /// Settings start from their defaults; the form is closed (its exit) at the end.
    /// </summary>
    public sealed class Controller : IDisposable
    {
        public const int WM_COPYDATA = 74, WM_HOTKEY = 786, WM_POWERBROADCAST = 536;

        public readonly string StubDir = TestPaths.NewStubDir();
        public ControllerMainForm Form;

        public Controller(string boards = "511,514,516", int pcSystemType = 2, bool start = true)
        {
            Environment.SetEnvironmentVariable("GARRIVEL_STUB_DIR", StubDir);
            Plug(boards);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");   // full UI mode
            Environment.SetEnvironmentVariable("WMI_Win32_ComputerSystem_Model", "M17x");
            Environment.SetEnvironmentVariable("WMI_Win32_ComputerSystem_PCSystemType", pcSystemType.ToString());
            GarriVel.Tools.Classes.ObjectFactory.PCSystemTypeReader = new GarriVel.Stubs.Wmi.PCSystemTypeReader();
            if (PID0x511.ObjectFactory.Watcher == null) PID0x511.ObjectFactory.Watcher = new UsbBoardWatcher(0x511);
            if (PID0x514.ObjectFactory.Watcher == null) PID0x514.ObjectFactory.Watcher = new UsbBoardWatcher(0x514);
            var chassis = (PID0x511.GalraLixCapableDeviceClass)PID0x511.GalraLixCapableDeviceRepository.Instance;
            ((ModelProviderClass)chassis.ModelProvider).WMIModelReader = new GarriVel.Stubs.Wmi.ModelReader();
            OpenBoards();
            ClearSettings();
            using (var key = Registry.CurrentUser.CreateSubKey(ThemeManager.ActiveThemeKey))
                key.SetValue("Theme", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../GalraLixController/Theme.ath")));
            if (start) Start();
        }

        /// <summary>
        /// The boards as a new process finds them: opened afresh (a new stub folder powers them on
        /// again), their USB watchers started (an exit stops them).
        /// </summary>
        private static void OpenBoards()
        {
            foreach (var device in new[] { PID0x511.GalraLixCapableDeviceRepository.Instance,
                PID0x514.GalraLixCapableDeviceRepository.Instance, PID0x516.GalraLixCapableDeviceRepository.Instance })
                device.IsPresent = device.ForceConnection();
            foreach (var watcher in new[] { PID0x511.ObjectFactory.Watcher, PID0x514.ObjectFactory.Watcher })
            {
                watcher.Stop();
                watcher.Start();
            }
        }

        public void Start()
        {
            Form = new ControllerMainForm();
            Form.Show();
        }

        public void Plug(string boards)
        {
            Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", boards);
        }

        public void Close()
        {
            // The theme manager's device repository is left to the process's end: released here,
            // so it follows no board events after this controller.
            var zones = field(typeof(ControllerMainForm), Form, "lightZoneController");
            var themes = field(typeof(VisualizationManager), field(typeof(LightsZoneController), zones, "_visualizationManager"), "_themeManager");
            var repository = (IDisposable)field(typeof(ThemeManager), themes, "deviceRepository");
            Form.Close();
            Form.Dispose();
            Form = null;
            repository.Dispose();
        }

        private static object field(Type type, object owner, string name)
        {
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public MenuItem Item(string field)
        {
            return (MenuItem)typeof(ControllerMainForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        public bool Monitoring
        {
            get { return (bool)typeof(ControllerMainForm).GetField("monitoringEnabled", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form); }
        }

        public void Send(int msg, long wParam, IntPtr lParam)
        {
            var m = Message.Create(Form.Handle, msg, new IntPtr(wParam), lParam);
            var args = new object[] { m };
            typeof(ControllerMainForm).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, args);
        }

        /// <summary>WM_COPYDATA from the application hook: dwData, then the application's path.</summary>
        public void SendFocus(long dwData, string path)
        {
            var text = Marshal.StringToHGlobalAnsi(path);
            var cds = Marshal.AllocHGlobal(3 * IntPtr.Size);
            Marshal.WriteIntPtr(cds, 0, new IntPtr(dwData));
            Marshal.WriteInt32(cds, IntPtr.Size, Encoding.ASCII.GetByteCount(path));
            Marshal.WriteIntPtr(cds, 2 * IntPtr.Size, text);
            Send(WM_COPYDATA, 0, cds);
            Marshal.FreeHGlobal(cds);
            Marshal.FreeHGlobal(text);
        }

        /// <summary>What the board shows: its light commands (after tempo, override and dim lines).</summary>
        public string Lights(string pid)
        {
            var file = Path.Combine(StubDir, "hid-0" + pid + ".lights");
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        public string[] Record(string name)
        {
            var file = Path.Combine(StubDir, name);
            return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        }

        public static object Setting(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(ApplicationSettings.ProductKey))
                return key == null ? null : key.GetValue(name);
        }

        /// <summary>
        /// Waits up to ten seconds for what the focus thread or the watchdog does, handling the
        /// form's messages meanwhile as the program's message loop does.
        /// </summary>
        public static bool Eventually(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            return condition();
        }

        public void Dispose()
        {
            if (Form != null) Close();
            Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", null);
            OpenBoards();
            Environment.SetEnvironmentVariable("WMI_Win32_ComputerSystem_Model", null);
            Environment.SetEnvironmentVariable("WMI_Win32_ComputerSystem_PCSystemType", null);
            GarriVel.Tools.Classes.ObjectFactory.PCSystemTypeReader = null;
            ClearSettings();
            using (var key = Registry.CurrentUser.CreateSubKey(ThemeManager.ActiveThemeKey))
                key.DeleteValue("Theme", false);
        }

        /// <summary>Settings back to their defaults (values removed; Mono rewrites removed keys).</summary>
        private static void ClearSettings()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(ApplicationSettings.ProductKey))
                foreach (var name in key.GetValueNames())
                    key.DeleteValue(name);
        }
    }
}
