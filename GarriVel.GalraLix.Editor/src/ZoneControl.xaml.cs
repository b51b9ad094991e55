/*
 * Lists a model's zones for multiple selection and applies colour and action-type changes to the
 * first action of every selected zone. InitData fills the bound collection in zone ID order. Each
 * change is made on the zone's own action, and the zone's view is refreshed afterwards. Selection
 * changes are forwarded as the list of selected zone names.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using GarriVel.GalraLix.Tools;

namespace GarriVel.GalraLix.Editor
{
    /// <summary>
    /// The basic mode's zones: several can be selected and get the colour (and action kind)
    /// picked for them as their first action.
    /// </summary>
    public partial class ZoneControl : UserControl
    {
        private readonly ObservableCollection<ZoneView> views = new ObservableCollection<ZoneView>();

        public event SelectedZonesChangedEventHandler SelectedZoneChanged;
        public event PPSColorsChangedEventHandler PPSColorsChanged;

        public ZoneControl()
        {
            InitializeComponent();
            listBoxZones.ItemsSource = views;
        }

        public string Model { get; private set; }

        public void InitData(Zones zones, string model)
        {
            Model = model;
            views.Clear();
            // A null Zones leaves the list empty, with Model still set.
            if (zones == null) return;
            foreach (var zone in zones.GetSortedZonesByZoneID())
                views.Add(new ZoneView(zone));
        }

        public List<string> GetSelectedZones()
        {
            return selectedViews().Select(view => view.Name).ToList();
        }

        public void SelectZone(Zone zone)
        {
            // Clearing first makes the given zone the only selection, and a zone not in the list
            // leaves nothing selected. Either way, the list box raises SelectionChanged, which
            // forwards the new names.
            listBoxZones.SelectedItems.Clear();
            var view = views.FirstOrDefault(x => x.Zone == zone);
            if (view != null)
                listBoxZones.SelectedItems.Add(view);
        }

        public void SetColorToSelectedZones(Color primaryColor, Color secondaryColor)
        {
            var powerStatus = false;
            foreach (var view in selectedViews())
            {
                var action = view.Zone.FirstAction;
                if (action == null) continue;
                action.Color1 = primaryColor;
                action.Color2 = secondaryColor;
                // PPSColorsChanged fires once, after the loop, and only if some updated zone
                // HasPseudoAction. For example, with two selected zones of which one has a pseudo
                // action, listeners get the new pair once. Zones without a first action are
                // skipped and do not count.
                powerStatus |= view.Zone.HasPseudoAction();
                view.Refresh();
            }
            if (powerStatus && PPSColorsChanged != null)
                PPSColorsChanged(primaryColor, secondaryColor);
        }

        public void FirstActionTypeChangedInSelectedZones(ActionEnum newActionType)
        {
            foreach (var view in selectedViews())
            {
                if (view.Zone.FirstAction == null) continue;
                view.Zone.FirstAction.Type = newActionType;
                view.Refresh();
            }
        }

        private List<ZoneView> selectedViews()
        {
            // ToList takes a copy, so callers loop over the selection as it was when they asked.
            return listBoxZones.SelectedItems.Cast<ZoneView>().ToList();
        }

        private void listBoxZones_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectedZoneChanged != null)
                SelectedZoneChanged(GetSelectedZones());
        }
    }
}
