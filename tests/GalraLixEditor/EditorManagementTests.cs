/*
 * Drives EditorManagement the way the editor's control would. The tests create or open a theme,
 * change its visualizations, zones and actions, save, close and open it again, and make it the
 * active theme the controller reads. Each test gets a fresh stub folder and a plugged 0514 board
 * while WMI reports M17x, so new themes are built from the plugged board. Two tests bring in the
 * controller side as well: one lights the boards from a saved theme, and one listens for the
 * notice that the active theme changed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using GarriVel.GalraLix.Editor;
using GarriVel.GalraLix.Tools;
using GarriVel.Tests.GalraLix;
using GarriVel.Tests.GalraLixController;
using Microsoft.Win32;
using Xunit;

namespace GarriVel.Tests.GalraLixEditor
{
    /// <summary>
    /// The editor's theme jobs through EditorManagement, as EditorCustomControl calls it, on the
    /// board stand-in.
    /// </summary>
    [Collection("native state")]
    public class EditorManagementTests : IDisposable
    {
        /// <summary>
        /// xUnit builds the class once per test, so each test gets its own folder and saved themes
        /// and board records do not carry over.
        /// </summary>
        private readonly string stubDir = TestPaths.NewStubDir();
        private readonly EditorManagement editor;

        public EditorManagementTests()
        {
            // These variables must be set before Boards.PlugIn, so the editor sees only board 0514
            // and the M17x model.
            Environment.SetEnvironmentVariable("GARRIVEL_STUB_DIR", stubDir);
            Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", "514");
            Environment.SetEnvironmentVariable("WMI_Win32_ComputerSystem_Model", "M17x");
            editor = new EditorManagement(Boards.PlugIn());
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", null);
            Environment.SetEnvironmentVariable("WMI_Win32_ComputerSystem_Model", null);
            // PlugIn runs again after the variables are cleared, so the board set no longer
            // follows this test's values. The active theme value is then removed so no later test
            // inherits it.
            Boards.PlugIn();
            using (var key = Registry.CurrentUser.CreateSubKey(ThemeManager.ActiveThemeKey))
                key.DeleteValue("Theme", false);
        }

        [Fact]
        public void NewThemeTakesThePluggedBoardsDataAndIsSavedAndOpenedAgain()
        {
            // The new theme's current device is M11x although WMI says M17x, which shows that the
            // device comes from the plugged 0514 board.
            Assert.True(editor.CreateNewTheme(WorkingMode.Basic, 200));
            Assert.True(editor.IsThemeLoaded);
            Assert.True(editor.IsNewTheme);
            Assert.Equal("M11x", editor.GetDevices().CurrentDevice.Model);
            Assert.True(editor.SetCurrentVisualization("M11x", VisualizationType.Static));
            var keyboard = editor.CurrentVisualization.Zones["Keyboard"];
            // A new zone has a single group, named 1.
            Assert.Equal(new[] { "1" }, keyboard.GetGroupNames());

            // A zone's first action turned into a morph, and an application's visualization.
            keyboard.FirstAction.Type = ActionEnum.Morph;
            Assert.True(editor.AddVisualization("M11x", "game", "game.exe"));
            // Adding the same application to the same device a second time is refused.
            Assert.False(editor.AddVisualization("M11x", "game", "game.exe"));

            var file = Path.Combine(stubDir, "Mine.ath");
            Assert.True(editor.SaveTheme(file, "Mine", false));
            // Saving clears Modified, and the saved file passes IsValidTheme.
            Assert.False(editor.Modified);
            Assert.True(editor.IsValidTheme(file));

            // Closing before reopening means the checks below read what was saved to the file, not
            // what is still in memory.
            Assert.True(editor.CloseTheme());
            Assert.False(editor.IsThemeLoaded);
            Assert.Equal(LoadingThemeResult.Ok, editor.OpenTheme(file, false));
            Assert.Equal("Mine", editor.ThemeName);
            Assert.True(editor.SetCurrentVisualization("M11x", VisualizationType.Static));
            Assert.Equal(ActionEnum.Morph, editor.CurrentVisualization.Zones["Keyboard"].FirstAction.Type);
            // The morph keeps the zone's colour, and the application visualization comes back with
            // the Application type.
            Assert.Equal("#FF0000FF", editor.CurrentVisualization.Zones["Keyboard"].FirstAction.Color1Text);
            Assert.True(editor.SetCurrentVisualization("M11x", "game"));
            Assert.Equal(VisualizationType.Application, editor.CurrentVisualization.Type);
        }

        [Fact]
        public void AnApplicationAddedOnEveryBoardHasItsZonesAndLightsEachBoardOnFocus()
        {
            using (var c = new Controller(start: false))
            {
                // The controller's theme: M17x (device 1, current) idles green, M11x (device 2) blue.
                var synced = new EditorManagement(Boards.PlugIn());
                // The controller helper, though not started, sets up the active theme, and this
                // second editor opens it.
                Assert.Equal(LoadingThemeResult.Ok, synced.OpenActiveTheme(false));
                // With sync on, VisualizationsController adds the application on every board.
                foreach (var device in synced.GetDevices())
                {
                    Assert.True(synced.AddVisualization(device.Model, "race", "race.exe"));
                    synced.SetCurrentVisualization(device.Model, "race");
                    foreach (var zone in synced.CurrentVisualization.Zones)
                        zone.FirstAction.Type = ActionEnum.Pulse;
                }
                var file = Path.Combine(stubDir, "Synced.ath");
                Assert.True(synced.SaveTheme(file, "Synced", false));
                synced.CloseTheme();
                Assert.Equal(LoadingThemeResult.Ok, synced.OpenTheme(file, false));
                foreach (var device in synced.GetDevices())
                {
                    Assert.True(synced.SetCurrentVisualization(device.Model, "race"));
                    Assert.Equal(device.DeviceID, synced.CurrentVisualization.DeviceID);
                    // Each board's application visualization belongs to that device and holds
                    // exactly its default zones, in order, all set to pulse.
                    Assert.Equal(synced.GetDefaultZones(device.Model).Select(zone => zone.Name), synced.CurrentVisualization.Zones.Select(zone => zone.Name));
                    Assert.All(synced.CurrentVisualization.Zones, zone => Assert.Equal(ActionEnum.Pulse, zone.FirstAction.Type));
                }

                // The theme is made active before the controller starts, so the controller loads
                // it. On race.exe each board's idle command then shows 02 in place of 03, the
                // pulse of that board's colour.
                Assert.True(synced.SetThemeAsActive(file, false));
                c.Start();
                c.SendFocus(6268, "C:\\Games\\race.exe");
                Assert.True(Controller.Eventually(() => c.Lights("511").Contains("02010000070F00F0") && c.Lights("514").Contains("020100000700F00F")));
            }
        }

        [Fact]
        public void ApplyMakesTheThemeActiveAndTellsTheController()
        {
            // This EventManager takes the controller's side and is already monitoring before
            // SetThemeAsActive, so the update is heard.
            var controller = new EventManager();
            var told = new AutoResetEvent(false);
            controller.ConfigurationUpdated += () => told.Set();
            controller.StartMonitoringEvents();
            try
            {
                Assert.True(editor.CreateNewTheme(WorkingMode.Basic, 200));
                var file = Path.Combine(stubDir, "Active.ath");
                Assert.True(editor.SaveTheme(file, "Active", false));
                Assert.False(editor.IsActiveTheme(file));

                Assert.True(editor.SetThemeAsActive(file, false));
                // The notice must arrive within two seconds, and OpenActiveTheme afterwards finds
                // the same file.
                Assert.True(told.WaitOne(2000));
                Assert.True(editor.IsActiveTheme(file));
                Assert.Equal(LoadingThemeResult.Ok, editor.OpenActiveTheme(false));
                Assert.Equal(file, editor.ThemeFullName);

                // A file that is no theme is not made active.
                File.WriteAllText(Path.Combine(stubDir, "bad.ath"), "bad");
                Assert.False(editor.SetThemeAsActive(Path.Combine(stubDir, "bad.ath"), false));
                // The refused file leaves the earlier theme active.
                Assert.True(editor.IsActiveTheme(file));
            }
            finally
            {
                controller.StopMonitoring();
            }
        }

        [Fact]
        public void TempoStaysInTheModelsRangeAndActionsAreEditedAndRemoved()
        {
            Assert.True(editor.CreateNewTheme(WorkingMode.Advanced, 200));
            // Tempo is clamped to the model's range of 50 to 1000: 5000 becomes 1000 and 10
            // becomes 50.
            editor.ThemeTempo = 5000;
            Assert.Equal(1000, editor.ThemeTempo);
            editor.ThemeTempo = 10;
            Assert.Equal(50, editor.ThemeTempo);

            Assert.True(editor.SetCurrentVisualization("M11x", VisualizationType.Static));
            var zone = editor.CurrentVisualization.Zones["Speakers"];
            // A copy of the zone's action, pasted after it and made a pulse.
            var pulse = zone.FirstAction.Duplicate();
            pulse.Type = ActionEnum.Pulse;
            pulse.Duration = DurationEnum.Default;
            // FrameTime is derived from the tempo. With the default duration it is two tempo
            // steps, 2 × 50 = 100 here.
            pulse.ReCalculateFrameTime(editor.ThemeTempo);
            zone.Actions.Add(pulse);
            zone.Loop = true;
            Assert.Equal(2 * 50, pulse.FrameTime);
            // Changing the theme tempo recalculates actions already in the zone: 2 × 100 = 200.
            editor.ThemeTempo = 100;
            Assert.Equal(2 * 100, pulse.FrameTime);

            var file = Path.Combine(stubDir, "Edited.ath");
            Assert.True(editor.SaveTheme(file, "Edited", false));
            // The editor closes a theme before it opens one.
            Assert.True(editor.CloseTheme());
            Assert.Equal(LoadingThemeResult.Ok, editor.OpenTheme(file, false));
            editor.SetCurrentVisualization("M11x", VisualizationType.Static);
            zone = editor.CurrentVisualization.Zones["Speakers"];
            // The pasted pulse and the loop flag survive a save and reopen, after the original
            // colour action.
            Assert.Equal(new[] { ActionEnum.Color, ActionEnum.Pulse }, zone.Actions.Select(x => x.Type).ToArray());
            Assert.True(zone.Loop);

            // Lite mode keeps one static action per zone.
            editor.SetThemeMode(WorkingMode.Lite);
            Assert.True(editor.SaveTheme(file, "Edited", false));
            editor.CloseTheme();
            editor.OpenTheme(file, false);
            editor.SetCurrentVisualization("M11x", VisualizationType.Static);
            zone = editor.CurrentVisualization.Zones["Speakers"];
            Assert.Single(zone.Actions);
            // Saving in Lite mode drops the pulse and sets the remaining action's duration to
            // Sec0.
            Assert.Equal(DurationEnum.Sec0, zone.Actions[0].Duration);
        }
    }
}
