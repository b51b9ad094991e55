/*
 * Code-behind for the quick-settings panel. Refresh rebinds to the presenter's model, reselects
 * the model's selected plan in the plans combo and sorts the plans by name. Picking a different
 * plan writes it to the model and refreshes again. The refreshed flag is false during refresh, so
 * selection changes caused by the rebinding are ignored rather than taken as user picks. The
 * buttons switch to the advanced panel or ask the model to elevate permissions.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Item = GarriVel.ZenroRo.Domain.IPowerPlan;
using Domain = GarriVel.ZenroRo.Domain;
using GarriVel.ZenroRo.App.Controls;
using GarriVel.ZenroRo.Domain;
using GarriVel.ZenroRo.Domain.impl;
using GarriVel.ZenroRo.App.helpers;
using GarriVel.ZenroRo.App.Properties;
using System.Windows.Data;

namespace GarriVel.ZenroRo.App {
    public partial class QuickSettings : UserControl, IPowerPlanManagerView, ITranslate {
        ZenroRoPlugin presenter;
        private bool refreshed;

        public ZenroRoPlugin Presenter { set { presenter = value; } }
        public Domain.IPowerPlanManager Model { get { return presenter == null ? null : presenter.Model; } }
        private bool samePlanSelected { get { return selectedPlan == Model.SelectedPlan; } }
        private bool noPlanSelected { get { return selectedPlan == null; } }
        /// <summary>
        /// A composite plan stands for several plans at once and switches the title to its plural
        /// suffix.
        /// </summary>
        private bool multiplePlansSelected { get { return selectedPlan is PowerPlanComposite; } }
        private Item selectedPlan { get { return powerPlans.SelectedItem as Item; } }

        public QuickSettings() {
            InitializeComponent();
        }

        public void refresh() {
            refreshed = false;
            refreshDataContext();
            refreshSelectedPlanCombo();
            refreshed = true;
        }

        private void refreshDataContext() {
            DataContext = null;
            DataContext = Model;
        }

        /// <summary>
        /// need there because I'm using twoway bindings at settings. 
        /// it happens when the value of a setting changes, it also changes the value of that combo item.
        /// then the combo is refreshed due binding, deselecting the combo item
        /// </summary>
        private void refreshSelectedPlanCombo() {
            // Clearing first makes the combo take the selection again even when the same plan
            // object is reassigned.
            powerPlans.SelectedItem = null;
            powerPlans.SelectedItem = Model.SelectedPlan;
            if (powerPlans.ItemsSource != null) {
                ICollectionView plansView = CollectionViewSource.GetDefaultView(powerPlans.ItemsSource);
                // This runs on every refresh against the source's shared default view, so clearing
                // before adding keeps a single Name sort.
                plansView.SortDescriptions.Clear();
                plansView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));
            }
            titlePosLBL.Content = multiplePlansSelected ? Properties.Resources.QuickSettingsSuffixPlural : Properties.Resources.QuickSettingsSuffix;
        }

        public void translate() {
            titlePrefixLBL.Content = Properties.Resources.QuickSettingsPrefix;
            advancedBTT.Content = Properties.Resources.AdvancedSettings;
            elevateUACBTT.Content = Properties.Resources.EnableAdmin;
        }

        #region events handler
        private void selectPlan(object sender, SelectionChangedEventArgs e) {
            // Ignores changes made during refresh, a cleared selection and a re-pick of the plan
            // the model already holds, which also stops the refresh below from recursing.
            if (!refreshed || noPlanSelected || samePlanSelected) return;
            Model.SelectedPlan = selectedPlan;
            refresh();
        }

        /// <summary>
        /// Show advanced settings
        /// </summary>
        private void advancedSettings(object sender, RoutedEventArgs e) {
            presenter.activateContent(presenter.AdvancedSettingsPNL);
            // Unchecks the navigation bar's settings button because the quick-settings panel is no
            // longer shown.
            presenter.NavPNL.SettingsBTT.IsChecked = false;
        }

        private void elevateUAC(object sender, RoutedEventArgs e) {
            ((IUacAware)Model).elevateUAC();
            refresh();
        }

        #endregion events handler

    }
}
