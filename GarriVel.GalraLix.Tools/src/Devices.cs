/*
 * Keeps the theme's devices in a bindable list with one marked current, looked up by model or
 * product ID. LoadFromDataset appends one device per dataset row and, if none is current yet,
 * picks the one with the lowest device type. CopyToDataset writes every device back under the
 * dataset's theme. Clearing the list also forgets the current device.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// The boards of the theme being edited (or of the editor's device list); one is current.
    /// </summary>
    public class Devices : ObservableCollection<Device>
    {
        public Device CurrentDevice { get; set; }

        /// <summary>
        /// The device of that model or product ID; null if none.
        /// </summary>
        public Device this[string modelOrPid]
        {
            // Matches either field and returns the first hit in list order, so a model string
            // equal to another device's PID finds that device.
            get { return this.FirstOrDefault(x => x.Model == modelOrPid || x.PID == modelOrPid); }
        }

        public void SetCurrentDevice(string model)
        {
            // With no match this becomes null, leaving no current device.
            CurrentDevice = this[model];
        }

        public bool LoadFromDataset(ThemeDataset themeDataset)
        {
            try
            {
                foreach (ThemeDataset.DevicesRow row in themeDataset.Devices)
                {
                    // Rows are appended to whatever the list already holds. A row without a
                    // description uses its model as both description and name.
                    Add(new Device(row.IsDescriptionNull() ? row.Model : row.Description, (DeviceType)row.DeviceTypeID, row.PID, row.Model,
                        row.Model, row.DeviceID, DevicesPresenceStatus.Native) { ActionsPerZone = row.ActionsPerZone });
                }
                if (CurrentDevice == null)
                    CurrentDevice = this.OrderBy(x => x.DeviceTypeID).FirstOrDefault();
                return true;
            }
            catch (Exception ex)
            {
                // Devices added before the failing row stay in the list.
                LogManager.LogException(ex);
                return false;
            }
        }

        public bool CopyToDataset(ThemeDataset themeDataset)
        {
            // Theme ID 1 is used when the dataset holds no theme row yet.
            var themeID = themeDataset.Theme.Count > 0 ? themeDataset.Theme[0].ThemeID : 1;
            foreach (var device in this)
            {
                themeDataset.Devices.AddDevicesRow(device.DeviceID, themeID, (int)device.DeviceTypeID, device.PID, device.Model,
                    device.Description, device.ActionsPerZone);
            }
            return true;
        }

        protected override void ClearItems()
        {
            CurrentDevice = null;
            base.ClearItems();
        }
    }
}
