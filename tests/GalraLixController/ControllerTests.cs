/*
 * Exercises the controller's tray program end to end. Each test builds a Controller helper that
 * brings up the main form. It then acts on the form through menu clicks, window messages and focus
 * notices. It checks the outcome in the stub folder's records of what each board was sent, in the
 * registry settings and in the menu's state. The tests share the "native state" collection, so
 * xUnit never runs them in parallel with others that touch the same registry keys, mutex, hotkeys
 * and boards. Colours are compared as the command strings the boards record.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GarriVel.GalraLix.Controller;
using GarriVel.GalraLix.Tools;
using Microsoft.Win32;
using Xunit;

namespace GarriVel.Tests.GalraLixController
{
    /// <summary>
    /// The controller's jobs through its main form, as Program starts it, on the board stand-in.
    /// Light commands as the boards record them: command, block, LED mask, two colours in nibbles.
    /// </summary>
    [Collection("native state")]
    public class ControllerTests
    {
        /// <summary>
        /// Expected idle commands of the active theme: 0511 is lit green and 0514 blue, and a
        /// focused game.exe turns 0514 red. Each string is one recorded command in the layout the
        /// class summary gives.
        /// </summary>
        private const string Blue = "030100000700F00F", Green = "03010000070F00F0", Red = "0301000007F00F00";
        /// <summary>
        /// Black has the go-dark all-zero colours on block 01. StatusWhite is block 02 with mask
        /// 40, the status zones that going dark leaves lit by default.
        /// </summary>
        private const string Black = "0301000007000000", StatusWhite = "0302000040FFFFFF";

        [Fact]
        public void StartLaunchesHelpersRegistersTheHotkeyAndLightsEveryBoard()
        {
            using (var c = new Controller())
            {
                // The hook helper gets the form's window handle as its argument, so the record
                // line must carry that exact number. It is checked through Eventually rather than
                // at once.
                Assert.True(Controller.Eventually(() => c.Record("helper-programs").Contains("GalraLixHook32Mngr.exe " + c.Form.Handle.ToInt32())));
                // Exactly one hotkey is registered. Its last two fields are modifier 0 and key
                // 123, the Windows virtual-key code of F12, which matches the Fn+F12 go-dark item.
                Assert.EndsWith(" 0 123", c.Record("user32-hotkeys").Single());
                Assert.True(c.Monitoring);
                Assert.Contains(Green, c.Lights("511"));
                Assert.Contains(Blue, c.Lights("514"));
                // 0516 takes both colours folded into one report instead of the command list, so
                // it is checked by its colours line.
                Assert.Contains("colours 020F0F00640F0F0064", c.Lights("516"));
                // The whole menu is read from enableMenuItem's parent, so order and separators are
                // checked too. A notebook gets ten items, the two dim items included.
                var menu = c.Item("enableMenuItem").Parent.MenuItems.Cast<MenuItem>().Select(item => item.Text);
                Assert.Equal(new[] { "GalraLix Editor", "Disable GalraLix", "Go dark (Fn+F12)", "-", "Keep status zones on",
                    "Enable API access", "Keep lights dim always", "Dim lights on battery", "-", "Exit" }, menu);
            }
        }

        [Fact]
        public void ASecondCopyExitsAfterStartingTheHelpers()
        {
            // With start: false, no form is brought up, so Program.Main can run on its own.
            // Holding the named mutex makes Main find another copy already running.
            using (var c = new Controller(start: false))
            using (new Mutex(false, "Local\\GarriVel.GalraLix.Controller"))
            {
                // Main is non-public, so it is reached by reflection and given the /logging switch
                // as a command line would pass it.
                var main = typeof(ControllerMainForm).Assembly.GetType("GarriVel.GalraLix.Controller.Program")
                    .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
                main.Invoke(null, new object[] { new[] { "/logging" } });
                // Two helper launches are recorded, one of them RemotingServiceController.exe, and
                // no form is left open: the second copy starts its helpers and returns without a
                // main form.
                Assert.True(Controller.Eventually(() => c.Record("helper-programs").Length == 2));
                Assert.Contains("RemotingServiceController.exe ", c.Record("helper-programs"));
                Assert.Empty(Application.OpenForms.Cast<Form>());
            }
        }

        [Fact]
        public void WatchdogEnablesTheLightsOnceTheBoardsAnswer()
        {
            // With no boards present the lights cannot be enabled at start. Plugging 0514 later
            // must be picked up by the watchdog with no user action.
            using (var c = new Controller(boards: "none"))
            {
                Assert.False(c.Monitoring);
                c.Plug("514");
                Assert.True(Controller.Eventually(() => c.Monitoring));
                Assert.Contains(Blue, c.Lights("514"));
            }
        }

        [Fact]
        public void WithAMissingThemeFileTheWatchdogRetriesOnTheFormsThreadUntilAThemeIsSet()
        {
            using (var c = new Controller(start: false))
            using (var key = Registry.CurrentUser.CreateSubKey(ThemeManager.ActiveThemeKey))
            {
                // The user's theme value is kept so it can be put back later in the test, which is
                // what lets the watchdog succeed. The missing file keeps it failing until then.
                var theme = key.GetValue("Theme");
                key.SetValue("Theme", Path.Combine(c.StubDir, "Missing.ath"));
                // A new process's tray icon (an earlier exit released it), with the cross-thread
                // check on: a tray change off the form's thread fails.
                var tray = new NotifyIcon();
                // The fresh NotifyIcon is placed in the shared tray icon's private icon field by
                // reflection, so the tooltip check at the end reads this object.
                typeof(GarriVel.CommandCenter.Tools.Classes.TrayIcon).GetField("icon", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(GalraLixTrayIcon.Icon, tray);
                Control.CheckForIllegalCrossThreadCalls = true;
                try
                {
                    c.Start();
                    // Starting on the missing file must not throw: monitoring stays off and 0514
                    // records nothing.
                    Assert.False(c.Monitoring);
                    Assert.Equal("", c.Lights("514"));
                    key.SetValue("Theme", theme);
                    Assert.True(Controller.Eventually(() => c.Monitoring));
                    Assert.Contains(Blue, c.Lights("514"));
                    // The tooltip names the theme file that finally loaded, showing the tray was
                    // updated with the cross-thread check on.
                    Assert.Equal("Cyberel GalraLix: Theme.ath", tray.Text);
                }
                finally
                {
                    // CheckForIllegalCrossThreadCalls is process-wide, so it is turned off again
                    // even when an assertion fails.
                    Control.CheckForIllegalCrossThreadCalls = false;
                }
            }
        }

        [Fact]
        public void APluggedBoardGetsTheTheme()
        {
            using (var c = new Controller(boards: "514,516"))
            {
                // 0511 is absent at start, so it has no record until it is plugged in alongside
                // the other two.
                Assert.Equal("", c.Lights("511"));
                c.Plug("511,514,516");
                Assert.True(Controller.Eventually(() => c.Lights("511").Contains(Green)));
            }
        }

        [Fact]
        public void DisablingIsKeptAcrossARestart()
        {
            using (var c = new Controller())
            {
                // One click disables: monitoring stops, Disabled is stored as 1 and the item
                // changes to offer enabling.
                c.Item("enableMenuItem").PerformClick();
                Assert.False(c.Monitoring);
                Assert.Equal(1, Controller.Setting("Disabled"));
                Assert.Equal("Enable GalraLix", c.Item("enableMenuItem").Text);
                // Close and then Start on the same helper act as a restart, so only the stored
                // Disabled value can keep the lights off.
                c.Close();
                c.Start();
                Assert.False(c.Monitoring);
                c.Item("enableMenuItem").PerformClick();
                Assert.True(c.Monitoring);
                Assert.Equal(0, Controller.Setting("Disabled"));
            }
        }

        [Fact]
        public void GoDarkFromTheMenuKeepsTheStatusZonesAndTheHotkeyTurnsTheLightsBackOn()
        {
            using (var c = new Controller())
            {
                // Going dark stores GoDarkModeActive and sends 0514 black, while the status zones
                // keep StatusWhite because keeping them is the default.
                c.Item("goDarkMenuItem").PerformClick();
                Assert.Equal(1, Controller.Setting("GoDarkModeActive"));
                Assert.Contains(Black, c.Lights("514"));
                Assert.Contains(StatusWhite, c.Lights("514"));
                // Each WM_HOTKEY toggles: the first brings the theme back, the second goes dark
                // again.
                c.Send(Controller.WM_HOTKEY, 0, IntPtr.Zero);
                Assert.True(c.Monitoring);
                Assert.Contains(Blue, c.Lights("514"));
                c.Send(Controller.WM_HOTKEY, 0, IntPtr.Zero);
                Assert.False(c.Monitoring);
                Assert.Contains(Black, c.Lights("514"));
            }
        }

        [Fact]
        public void GoDarkWithoutKeepingStatusZonesDarkensThemToo()
        {
            using (var c = new Controller())
            {
                // Clicking the keep item turns keeping off, stored as IncludeFixedZonesInGoDark =
                // 1. Going dark then no longer sends the status zones their white.
                c.Item("keepFixedZonesOnMenuItem").PerformClick();
                Assert.Equal(1, Controller.Setting("IncludeFixedZonesInGoDark"));
                c.Item("goDarkMenuItem").PerformClick();
                Assert.DoesNotContain(StatusWhite, c.Lights("514"));
                Assert.Contains("override 1", c.Lights("514"));
            }
        }

        [Fact]
        public void TheFocusedApplicationGetsItsVisualization()
        {
            using (var c = new Controller())
            {
                // game.exe switches 0514 to the game's red visualization, and notepad.exe brings
                // back the default blue. Both sender values 6268 and 410779648 are accepted as
                // focus notices.
                c.SendFocus(6268, "C:\\Games\\game.exe");
                Assert.True(Controller.Eventually(() => c.Lights("514").Contains(Red)));
                c.SendFocus(410779648, "C:\\Windows\\notepad.exe");
                Assert.True(Controller.Eventually(() => c.Lights("514").Contains(Blue)));
                // Another sender's data is not a focus change.
                c.SendFocus(1, "C:\\Games\\game.exe");
                // The pause gives a wrongly accepted notice time to change the lights before the
                // check that 0514 is still blue.
                Thread.Sleep(1000);
                Assert.Contains(Blue, c.Lights("514"));
            }
        }

        [Fact]
        public void ResumeSendsTheLightsAgain()
        {
            using (var c = new Controller())
            {
                // 4 and 18 are the PBT_APMSUSPEND and PBT_APMRESUMEAUTOMATIC power events.
                // Deleting 0514's record between them shows that the resume alone writes the
                // lights again.
                c.Send(Controller.WM_POWERBROADCAST, 4, IntPtr.Zero);
                System.IO.File.Delete(System.IO.Path.Combine(c.StubDir, "hid-0514.lights"));
                c.Send(Controller.WM_POWERBROADCAST, 18, IntPtr.Zero);
                Assert.Contains(Blue, c.Lights("514"));
            }
        }

        [Fact]
        public void DimLightsOnANotebook()
        {
            // The chassis board 0514 (M11x) can dim.
            using (var c = new Controller(boards: "514,516"))
            {
                // Choosing Always stores DimLigths.Always and greys out the on-battery item while
                // it is checked.
                c.Item("keepDimLigthsAlways").PerformClick();
                Assert.Equal((int)DimLigths.Always, Controller.Setting("DimLigths"));
                Assert.False(c.Item("dimLigthsOnBattery").Enabled);
                // The board's record shows its dim setting with the next lights it is sent.
                c.SendFocus(6268, "C:\\Games\\game.exe");
                Assert.True(Controller.Eventually(() => c.Lights("514").Contains("dim 20 ")));
                // A second click clears Always, which enables the on-battery item so it can be
                // chosen and stored.
                c.Item("keepDimLigthsAlways").PerformClick();
                c.Item("dimLigthsOnBattery").PerformClick();
                Assert.Equal((int)DimLigths.OnBattery, Controller.Setting("DimLigths"));
            }
        }

        [Fact]
        public void ADesktopHasNoDimItems()
        {
            // pcSystemType 1 is the WMI Win32_ComputerSystem value for a desktop. The two dim
            // items are then left out, giving 8 menu items instead of 10.
            using (var c = new Controller(pcSystemType: 1))
            {
                Assert.Null(c.Item("keepDimLigthsAlways"));
                Assert.Equal(8, c.Item("enableMenuItem").Parent.MenuItems.Count);
            }
        }

        [Fact]
        public void ApiAccessIsStored()
        {
            using (var c = new Controller())
            {
                // API access starts on, so one click stores EnableAPIAccess as 0 and unchecks the
                // item.
                c.Item("apiMenuItem").PerformClick();
                Assert.Equal(0, Controller.Setting("EnableAPIAccess"));
                Assert.False(c.Item("apiMenuItem").Checked);
            }
        }

        [Fact]
        public void ExitReleasesTheHotkeyAndTellsTheHook()
        {
            using (var c = new Controller())
            using (var shutdown = new EventWaitHandle(false, EventResetMode.AutoReset, HookNamedEvents.ShutdownHook))
            {
                var form = c.Form;
                c.Close();
                // Close must stop the watchdog thread and release the shared tray icon; both are
                // seen through private fields.
                Assert.Null(typeof(ControllerMainForm).GetField("watchDogEnableControllerThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                Assert.Null(typeof(GarriVel.CommandCenter.Tools.Classes.TrayIcon).GetField("icon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GalraLixTrayIcon.Icon));
                Assert.True(shutdown.WaitOne(0));
                Assert.Empty(c.Record("user32-hotkeys"));
                // Exit removes the Disabled value instead of storing 0, and it leaves the boards
                // lit blue rather than darkening them.
                Assert.Null(Controller.Setting("Disabled"));
                Assert.Contains(Blue, c.Lights("514"));
            }
        }
    }
}
