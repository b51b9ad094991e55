/*
 * Shows a device list sorted by type, with a radio button on each row, and keeps three things in
 * step: the list box selection, the checked radio button and Devices.CurrentDevice. SetData loads
 * the list. Selecting a row or checking a radio ends in the list box's SelectionChanged, which
 * records the current device and raises DeviceSelectedChanged with its model. Row containers exist
 * only after the list box generates them, so the generator's StatusChanged handler applies the
 * first selection to a radio. Other methods mark devices as present in a theme and pick a dominant
 * one, and a checkbox raises SyncChanged in multi-device mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using GarriVel.GalraLix.Tools;
using GarriVel.GalraLix.ModelResources;

namespace GarriVel.GalraLix.Editor
{
    /// <summary>
    /// Represents the control responsible for the devices presentation and selection.
    /// </summary>
    public partial class DevicesControl : UserControl
    {
        #region data

        /// <summary>
        /// The radio button checked most recently. It is unchecked when another one is checked, so
        /// only one row stays on. It is null after SetData until a radio is checked for the new
        /// rows.
        /// </summary>
        private RadioButton lastDeviceChecked;
        private WorkingMode mode = WorkingMode.SingleDevice;

        public event DeviceSelectedChangedEventHandler DeviceSelectedChanged;
        public event SyncChangedEventHandler SyncChanged;
        #endregion //data

        #region ui properties

        public Devices DeviceList { get; private set; }

        public string CurrentDevice
        {
            get
            {
                // Reading this needs DeviceList to have been set by SetData. With no current
                // device, the NoDevicePresent model name is returned instead of null.
                if (DeviceList.CurrentDevice == null)
                {
                    return DeviceModels.NoDevicePresent.ToString();
                }
                else
                {
                    return DeviceList.CurrentDevice.Model;
                }
            }
            set
            {
                if (DeviceList == null) return;

                // Setting the list box selection raises SelectionChanged, which sets CurrentDevice
                // again from the selected row and raises DeviceSelectedChanged. The radio sync
                // below runs either way.
                Device device = DeviceList[value];
                DeviceList.CurrentDevice = device;
                this.listboxDevices.SelectedValue = device;
                selectRadioButtonDeviceFromSelectedIndex();
            }
        }

        public bool Sync
        {
            get { return this.checkBoxSyncDevices.IsChecked.Value; }
            set
            {
                if (this.Sync == value) return;

                this.checkBoxSyncDevices.IsChecked = value;
                onSyncChanged();
            }
        }

        public WorkingMode Mode
        {
            get
            {
                return mode;
            }

            set
            {
                if (mode == value) return;

                mode = value;
                // Only multi-device mode shows the sync checkbox, and Sync is set back to false
                // after every mode change.
                switch (mode)
                {
                    case WorkingMode.SingleDevice:
                        checkBoxSyncDevices.Visibility = Visibility.Hidden;
                        break;
                    case WorkingMode.MultiDevice:
                        checkBoxSyncDevices.Visibility = Visibility.Visible;
                        Sync = false;
                        break;
                    default:
                        this.checkBoxSyncDevices.Visibility = Visibility.Hidden;
                        break;
                }

                Sync = false;
            }
        }

        #endregion //ui properties

        #region constructors

        public DevicesControl()
        {
            this.InitializeComponent();

            // Row containers do not exist until the generator reports ContainersGenerated, so the
            // radio for an initial selection can only be checked from this handler.
            this.listboxDevices.ItemContainerGenerator.StatusChanged += DeviceItemContainerGenerator_StatusChanged;
        }

        #endregion //constructors

        #region public methods

        public void SetLabel(string text)
        {
            this.labelDevices.Content = text;
        }

        public void SetData(Devices devs)
        {
            // Clearing this lets the generator handler check a radio again for the new rows.
            this.lastDeviceChecked = null;
            
            // Rows are copied into a new Devices in DeviceTypeID order, so the list box is bound
            // to that copy and not to the caller's collection.
            var sortedDevs = devs.OrderBy(device => device.DeviceTypeID);

            DeviceList = new Devices();
            sortedDevs.ToList().ForEach(x => DeviceList.Add(x));

            this.listboxDevices.ItemsSource = DeviceList;

            setControlVisibility();
        }

        #endregion //public methods

        #region private methods

        private void onDeviceSelectedChanged()
        {
            // With no subscriber or no selected row, nothing happens, and CurrentDevice is not
            // updated from the list box either.
            if (DeviceSelectedChanged == null || listboxDevices.SelectedIndex == -1) return;

            DeviceList.CurrentDevice = ((Device)listboxDevices.Items[listboxDevices.SelectedIndex]);

            selectRadioButtonDeviceFromSelectedIndex();

            DeviceSelectedChanged(CurrentDevice);
        }
        
        private void onSyncChanged()
        {
            if (SyncChanged == null) return;

            SyncChanged(Sync);
        }

        private void selectRadioButtonDeviceFromSelectedIndex()
        {
            // Scrolling first lets an off-screen row get a container before ContainerFromIndex
            // asks for it. With no selection the index is -1, no container is found and the method
            // returns.
            if (DeviceList != null &&
                listboxDevices.SelectedIndex != -1 &&
                listboxDevices.SelectedIndex < DeviceList.Count)
            {
                this.listboxDevices.ScrollIntoView(DeviceList[listboxDevices.SelectedIndex]);
            }

            ListBoxItem item = this.listboxDevices.ItemContainerGenerator.ContainerFromIndex(listboxDevices.SelectedIndex) as ListBoxItem;
            if (item == null) return;

            RadioButton radio = (RadioButton)Utils.GetDescendantByName(item, "radioButtonDevice");

            if (radio != null)
            {
                // Only an unchecked radio is set, because checking it raises Checked, which sets
                // CurrentDevice and the selection again. An already checked radio ends that cycle
                // here.
                if (!radio.IsChecked.Value)
                {
                    radio.IsChecked = true;
                }
            }

            item.BringIntoView();
        }

        /// <summary>
        /// Call this function just when assure that the devices are initialized.
        /// </summary>
        private void processRadioButtonDeviceChecked(object sender)
        {
            // The previous radio is unchecked here so that only one row stays checked.
            if (this.lastDeviceChecked != null)
            {
                this.lastDeviceChecked.IsChecked = false;
            }

            this.lastDeviceChecked = sender as RadioButton;
            CurrentDevice = ((Device)this.lastDeviceChecked.DataContext).Model;
        }

        public void SetDeviceAsPresentInTheme(Device device)
        {
            // Matching is by Model. A known device gains the Editable flag and keeps its other
            // flags. An unknown one gets a thumbnail and only the Editable flag, and is appended
            // after the sorted rows.
            Device presentDevice = DeviceList.FirstOrDefault(x => x.Model == device.Model);
            if (presentDevice != null)
            {
                presentDevice.PresenceStatus |= DevicesPresenceStatus.Editable;
            }
            else
            {
                device.Thumbnail = ThumbReader.GetThumbImage(device.Model);
                device.PresenceStatus = DevicesPresenceStatus.Editable;

                DeviceList.Add(device);
            }
            
            setControlVisibility();
        }

        public string GetDominantDevicePresentInTheme()
        {
            if (DeviceList.Count == 0)
            {
                return DeviceModels.NoDevicePresent.ToString();
            }

            // Devices flagged both Editable and Native are preferred. Among them the lowest
            // DeviceTypeID wins, and a tie goes to the first in list order. Example: A, type 2,
            // Editable|Native, and B, type 1, Editable only, gives A. If A were only Native, no
            // device qualifies, the else branch runs and B wins by its lower type.
            IEnumerable<Device> presentDevices =
                from x in DeviceList
                where ((x.PresenceStatus & DevicesPresenceStatus.Editable) > 0) &
                      ((x.PresenceStatus & DevicesPresenceStatus.Native) > 0)
                select x;

            if (presentDevices.Count() > 0)
            {
                GarriVel.MasterIOBoard.Communication.DeviceType mainDeviceType = presentDevices.Min(x => x.DeviceTypeID);
                Device mainDevice = presentDevices.FirstOrDefault(x => x.DeviceTypeID == mainDeviceType);

                return mainDevice.Model;
            }
            else
            {
                GarriVel.MasterIOBoard.Communication.DeviceType mainDeviceType = DeviceList.Min(x => x.DeviceTypeID);
                Device mainDevice = DeviceList.FirstOrDefault(x => x.DeviceTypeID == mainDeviceType);

                if (mainDevice != null)
                {
                    return mainDevice.Model;
                }

                return DeviceModels.NoDevicePresent.ToString();
            }
        }

        public bool IsDevicePresentIn(string deviceModel, DevicesPresenceStatus presenceStatus)
        {
            Device device = DeviceList.FirstOrDefault(x => x.Model == deviceModel);
            if (device == null)
            {
                return false;
            }

            // Returns true when any flag in presenceStatus is set on the device, so
            // Editable|Native matches a device that has just one of them. Passing None always
            // gives false.
            return ((device.PresenceStatus & presenceStatus) != DevicesPresenceStatus.None);
        }

        private void setControlVisibility()
        {
            // The whole control is hidden with zero or one device, since there is nothing to
            // choose.
            this.Visibility = DeviceList.Count > 1 ? Visibility.Visible : Visibility.Hidden;
        }

        #endregion //private methods

        #region ui events

        private void listboxDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            onDeviceSelectedChanged();
        }

        private void radioButtonDevice_Checked(object sender, RoutedEventArgs e)
        {
            processRadioButtonDeviceChecked(sender);
        }

        private void DeviceItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            ItemContainerGenerator generator = sender as ItemContainerGenerator;
            if (generator == null || generator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated) return;

            // Once a radio has been checked since the last SetData, regenerated containers are no
            // longer synced from the selection here.
            if (this.lastDeviceChecked != null)
            {
                return;
            }

            selectRadioButtonDeviceFromSelectedIndex();
        }
        
        #endregion //ui events

        private void checkBoxSyncDevices_CheckedChange(object sender, RoutedEventArgs e)
        {
            onSyncChanged();
        }

        private static readonly DependencyProperty UITextVisibilityProperty = DependencyProperty.Register("UITextVisibility", typeof(Visibility), typeof(DevicesControl));
        public Visibility UITextVisibility 
        {
            get { return (Visibility)GetValue(UITextVisibilityProperty); }
            set { SetValue(UITextVisibilityProperty, value); }
        }

        private void radioButtonDevice_ToolTipOpening(object sender, System.Windows.Controls.ToolTipEventArgs e)
        {
            // Marking the event handled keeps the tooltip closed while UITextVisibility is Hidden.
            e.Handled = UITextVisibility == Visibility.Hidden;
        }
    }
}
