/*
 * A combo box bound to an ISetting through its DataContext that raises the bubbling
 * setting-modified event after every selection change; with a null DataContext nothing is raised.
 */
using System.Windows.Controls;
using Item = GarriVel.ZenroRo.Domain.ISetting;

namespace GarriVel.ZenroRo.App {

    public class ComboBoxSetting : ComboBox {

        protected override void OnSelectionChanged(SelectionChangedEventArgs e) {
            base.OnSelectionChanged(e);
            CustomRoutedEvents.RaiseSettingModifiedEvent(setting, this);
        }

        /// <summary>
        /// Gets the setting associated to this control
        /// </summary>
        private Item setting {
            get { return (Item)DataContext; }
        }
    }
}
