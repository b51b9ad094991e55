/*
 * Builds a theme dataset row by row and saves it as an XML file with its schema, for tests that
 * load themes or send their zones to a board. Zones reach LEDs only through groups. Each zone is
 * linked to one group, and that group's LED rows carry the LED numbers.
 */
using System.Data;
using System.IO;
using GarriVel.GalraLix.Tools;

namespace GarriVel.Tests.GalraLix
{
    /// <summary>
    /// A small theme for the board 0514 (M11x): a keyboard zone (LEDs 0, 1) and a logo zone (LED
    /// 5) by default, a pulsing keyboard for game.exe, and the logo as fixed power-status zone.
    /// </summary>
    public static class ThemeFiles
    {
        /// <summary>
        /// Product ID written into the theme's device row; tests pass it when sending a
        /// visualization to that board.
        /// </summary>
        public const string Pid = "0514";

        public static string Write(string folder)
        {
            var ds = new ThemeDataset();
            // Tempo 200 is the value the tests later read back with GetThemeTempo.
            ds.Theme.AddThemeRow(1, "Test", ThemeManager.ThemeVersion, (int)WorkingMode.Advanced, 200);
            ds.DeviceTypes.AddDeviceTypesRow(0, "BusGift");
            ds.VisualizationTypes.AddVisualizationTypesRow((int)VisualizationType.Idle, "AreaLighting", 0);
            ds.VisualizationTypes.AddVisualizationTypesRow((int)VisualizationType.Application, "Application", 0);
            ds.VisualizationTypes.AddVisualizationTypesRow((int)VisualizationType.PowerStatus, "PowerStatus", 2);
            var device = ds.Devices.AddDevicesRow(1, 1, 0, Pid, "M11x", "M11x BusGift", 4);
            var keyboard = ds.Groups.AddGroupsRow(1, 0, "Keyboard");
            var logo = ds.Groups.AddGroupsRow(2, 0, "Logo");
            ds.Leds.AddLedsRow(keyboard, 0, "K1", "Keyboard left");
            ds.Leds.AddLedsRow(keyboard, 1, "K2", "Keyboard right");
            ds.Leds.AddLedsRow(logo, 5, "L", "Logo");

            // FindByVisualizationTypeID(1), (2) and (3) find the rows added above only while Idle,
            // Application and PowerStatus cast to 1, 2 and 3.
            var idle = ds.Visualizations.AddVisualizationsRow(1, 1, device, ds.VisualizationTypes.FindByVisualizationTypeID(1), "Default", "");
            zone(ds, idle, 10, 1, keyboard, false, true, (int)ActionEnum.Color, "#FFFF0000", "#FFFF0000");
            zone(ds, idle, 11, 2, logo, false, false, (int)ActionEnum.Morph, "#FF0000FF", "#FF00FF00");
            var game = ds.Visualizations.AddVisualizationsRow(2, 1, device, ds.VisualizationTypes.FindByVisualizationTypeID(2), "game", @"C:\Games\game.exe");
            zone(ds, game, 20, 1, keyboard, false, true, (int)ActionEnum.Pulse, "#FFFFFFFF", "#FF000000");
            var power = ds.Visualizations.AddVisualizationsRow(3, 1, device, ds.VisualizationTypes.FindByVisualizationTypeID(3), "Power", "");
            // Only this zone is marked fixed, so the power-status logo is the theme's fixed zone.
            zone(ds, power, 30, 2, logo, true, true, (int)ActionEnum.Color, "#FF00FF00", "#FF00FF00");

            // Writing the schema as well lets a reader rebuild the typed tables from the file.
            var file = Path.Combine(folder, "Test.ath");
            ds.WriteXml(file, XmlWriteMode.WriteSchema);
            return file;
        }

        private static void zone(ThemeDataset ds, ThemeDataset.VisualizationsRow visualization, int zoneId, int id,
            ThemeDataset.GroupsRow group, bool fixedZone, bool loop, int actionType, string color1, string color2)
        {
            var zone = ds.Zones.AddZonesRow(zoneId, visualization, id, "Zone" + id, "0", fixedZone, loop);
            ds.ZonesGroups.AddZonesGroupsRow(zone, group);
            var action = ds.Actions.NewActionsRow();
            // Setting ZonesRow ties the action to its zone through the dataset relation before the
            // row is added.
            action.ZonesRow = zone;
            action.ActionTypeID = actionType;
            action.Duration = 1;
            action.Color1 = color1;
            action.Color2 = color2;
            ds.Actions.AddActionsRow(action);
        }
    }
}
