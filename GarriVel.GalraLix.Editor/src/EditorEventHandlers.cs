/*
 * Declares the editor's event delegate types and the action editor's outcome enum, which its
 * controls share. Each delegate carries what a listener needs, such as a zone name, a list of
 * selected zone names or a pair of colours, and returns nothing.
 */
using System.Collections.Generic;
using System.Windows.Media;
using GarriVel.GalraLix.Tools;
using Action = GarriVel.GalraLix.Tools.Action;

namespace GarriVel.GalraLix.Editor
{
    public delegate void ActionDataChangedEventHandler(Action action);
    public delegate void ButtonPressedEventHandler(bool accepted);
    public delegate void DeviceSelectedChangedEventHandler(string model);
    public delegate void SyncChangedEventHandler(bool sync);
    /// <summary>
    /// The primary colour comes first and the secondary second, the same order as an action's
    /// Color1 and Color2.
    /// </summary>
    public delegate void ColorChangedEventHandler(Color primaryColor, Color secondaryColor);
    public delegate void CurrentVisualizationChangedEventHandler(Visualization currentVisualization);
    public delegate void GroupClickedEventHandler(string groupID);
    public delegate void SelectedZoneActionsChangedEventHandler(string zoneName);
    public delegate void EnabledStateChangeRequestedEventHandler(bool enabled);
    public delegate void PPSColorsChangedEventHandler(Color color1, Color color2);
    public delegate void ZoneColorChangedEventHandler(string zoneName, Color newColor);
    public delegate void ZoneNameChangedEventHandler();
    public delegate void SelectedZoneChangedEventHandler(string zoneName);
    /// <summary>
    /// Passes every selected zone's name at once, for controls that allow multiple selection.
    /// </summary>
    public delegate void SelectedZonesChangedEventHandler(List<string> zoneNames);
    public delegate void PreviewDoneEventHandler();

    /// <summary>
    /// Outcome of the action editor: accepted, rejected, or still open.
    /// </summary>
    public enum ChangesStatus { NoSelectionOrClosed, Accepted, Rejected }
}
