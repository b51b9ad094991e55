/*
 * Sits between callers and a ZoneControl, forwarding zone loading, selection and coloring to the
 * control. It keeps its own reference to the loaded Zones so it can call SetDataModified after
 * edits. InitData must run before FirstActionTypeChangedInSelectedZones.
 */
using System.Collections.Generic;
using System.Windows.Media;
using GarriVel.GalraLix.Tools;

namespace GarriVel.GalraLix.Editor
{
    public class BasicZoneController
    {
        private readonly ZoneControl control;
        /// <summary>
        /// Null until InitData is called, and set back to null by Clear.
        /// </summary>
        private Zones zones;

        public BasicZoneController(ZoneControl control)
        {
            this.control = control;
        }

        public void Clear()
        {
            zones = null;
            // Clear resets the control with no zones and an empty model name.
            control.InitData(null, "");
        }

        public void InitData(Zones newZones, string model)
        {
            zones = newZones;
            control.InitData(zones, model);
        }

        public void SetColorToSelectedZones(Color primaryColor, Color secondaryColor)
        {
            control.SetColorToSelectedZones(primaryColor, secondaryColor);

            // The color is applied to the control even when no zones are loaded. Only the
            // SetDataModified call is skipped.
            if (zones == null)
                return;

            zones.SetDataModified(false);
        }

        public List<string> GetSelectedZones()
        {
            return control.GetSelectedZones();
        }

        public void SelectZone(Zone zone)
        {
            control.SelectZone(zone);
        }

        public void FirstActionTypeChangedInSelectedZones(ActionEnum newActionType)
        {
            control.FirstActionTypeChangedInSelectedZones(newActionType);
            // Zones is dereferenced with no null check, so this requires InitData to have been
            // called with non-null zones.
            zones.SetDataModified(false);
        }
    }
}
