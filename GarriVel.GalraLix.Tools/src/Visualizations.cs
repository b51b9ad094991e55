/*
 * Holds the theme's visualizations for binding, with lookups by model and name or type, filtered
 * lists of the same objects, and the round trip to the theme dataset. Each visualization added
 * through AddVisualization has its zones' DataModified forwarded to this collection's own event,
 * and ClearItems undoes those subscriptions. LoadFromDataset reads a theme's rows with their zones
 * in zone ID order. CopyToDataset writes them back and expects the device and visualization type
 * rows to be present already.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// The visualizations of the theme being edited, read from and written to its dataset.
    /// </summary>
    public class Visualizations : ObservableCollection<Visualization>
    {
        public event DataModifiedEventHandler DataModified;

        public Visualization CurrentVisualization { get; set; }

        public Visualization this[string model, string name]
        {
            // First match in list order, or null if none.
            get { return this.FirstOrDefault(x => x.Model == model && x.Name == name); }
        }

        public Visualization this[string model, VisualizationType type]
        {
            get { return this.FirstOrDefault(x => x.Model == model && x.Type == type); }
        }

        public void AddVisualization(Visualization visualization)
        {
            // Plain Add skips this subscription, so the lists built by SelectVisualizations and
            // GetVisualizationsCopyForModel do not forward changes.
            visualization.Zones.DataModified += onDataModified;
            Add(visualization);
        }

        public Visualizations SelectVisualizations(VisualizationType type)
        {
            var selected = new Visualizations();
            foreach (var visualization in this.Where(x => x.Type == type))
                selected.Add(visualization);
            return selected;
        }

        /// <summary>
        /// A list of the model's visualizations (the same objects, so edits reach the theme).
        /// </summary>
        public Visualizations GetVisualizationsCopyForModel(string model)
        {
            var list = new Visualizations();
            foreach (var visualization in this.Where(x => x.Model == model))
                list.Add(visualization);
            return list;
        }

        public int GetNextVisualizationID()
        {
            // One past the largest Id, not the count: with Ids 1, 2 and 5 the next is 6. An empty
            // list starts at 1.
            return Count == 0 ? 1 : this.Max(x => x.Id) + 1;
        }

        /// <summary>
        /// Reads the theme's visualizations with their zones and actions.
        /// </summary>
        public bool LoadFromDataset(ThemeDataset themeDataset, int themeID)
        {
            try
            {
                // An unknown theme ID gives a null row here, so reading Tempo throws and the
                // method logs the error and returns false.
                var tempo = themeDataset.Theme.FindByThemeID(themeID).Tempo;
                foreach (var row in themeDataset.Visualizations.Cast<ThemeDataset.VisualizationsRow>().Where(x => x.ThemeID == themeID))
                {
                    // Null names become empty strings; the model comes from the related device
                    // row.
                    var visualization = new Visualization(row.VisualizationID, row.IsNameNull() ? "" : row.Name,
                        (VisualizationType)row.VisualizationTypeID, row.IsApplicationNameNull() ? "" : row.ApplicationName,
                        row.DeviceID, row.DevicesRow.Model);
                    // Zones are taken in ID order, so the list keeps their stored sequence.
                    foreach (var zone in row.GetZonesRows().OrderBy(x => x.ZoneID))
                        visualization.Zones.Add(Zone.FromRow(themeDataset, zone, tempo));
                    AddVisualization(visualization);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Visualizations added before the failure stay in the collection.
                LogManager.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Writes the visualizations to the dataset (its devices, groups and types already in
        /// place); zones are numbered afresh.
        /// </summary>
        public bool CopyToDataset(ThemeDataset themeDataset, int themeID)
        {
            // One counter runs across all visualizations, so zone IDs do not restart. For example,
            // two visualizations with 3 and 2 zones get IDs 1 to 3 and 4 to 5.
            var zoneID = 1;
            foreach (var visualization in this)
            {
                var row = themeDataset.Visualizations.AddVisualizationsRow(visualization.Id, themeID,
                    themeDataset.Devices.FindByDeviceID(visualization.DeviceID),
                    themeDataset.VisualizationTypes.FindByVisualizationTypeID((int)visualization.Type),
                    visualization.Name, visualization.ApplicationName);
                foreach (var zone in visualization.Zones)
                    zone.CopyToDataset(themeDataset, row, zoneID++);
            }
            return true;
        }

        protected override void ClearItems()
        {
            // Unsubscribed before the base clears the list, so removed visualizations stop raising
            // this collection's event.
            foreach (var visualization in this)
                visualization.Zones.DataModified -= onDataModified;
            CurrentVisualization = null;
            base.ClearItems();
        }

        private void onDataModified(bool force)
        {
            // The force flag is passed through unchanged to subscribers.
            if (DataModified != null) DataModified(force);
        }
    }
}
