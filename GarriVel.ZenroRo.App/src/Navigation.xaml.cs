/*
 * Code-behind for the navigation bar. Its button handlers ask the presenter to swap the main
 * content panel, and refresh rebinds to the presenter's model and updates the battery percentage,
 * the charging-disabled warning and the computer image. The model is reached through the
 * presenter, so Presenter must be set first; without it Model is null and the members that read it
 * throw.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using GarriVel.ZenroRo.Domain;
using GarriVel.Tools;
using GarriVel.ZenroRo.App.Controls;
using GarriVel.ZenroRo.App.Resources;
using GarriVel.ZenroRo.App.helpers;
using GarriVel.ZenroRo.App.Properties;

namespace GarriVel.ZenroRo.App {
    public partial class Navigation : UserControl, IPowerPlanManagerView, ITranslate {
        private ZenroRoPlugin presenter;
        public IPowerPlanManager Model { get { return presenter == null ? null : presenter.Model; } }
        protected string PCModel() { return Model.PCModel; }
        public ZenroRoPlugin Presenter { set { presenter = value; } }

        public Navigation() {
            InitializeComponent();
        }



        /// <summary>
        /// Show the plans content when the plans button is clicked.
        /// </summary>
        public void showPlans(object sender, RoutedEventArgs e) {
            presenter.activateContent(presenter.ContentPNL);
        }

        /// <summary>
        /// Show the quick settings content when the settings button is clicked.
        /// </summary>
        public void showSettings(object sender, RoutedEventArgs e) {
            // Before quick settings are shown, the selected plan is reset to the active one, so
            // the panel opens on the plan currently in effect rather than one picked earlier.
            Model.SelectedPlan = Model.ActivePlan;
            presenter.activateContent(presenter.QuickSettingsPNL);
        }

        public void refresh() {
            // Clearing DataContext first forces every binding to re-evaluate even when Model is
            // the same instance as before.
            DataContext = null;
            DataContext = Model;
            batterypercent.Visibility = shouldShowBatteryRemaining ? Visibility.Visible : Visibility.Hidden;
            RefreshBatteryChargingDisabled();
            setSystemImg();
        }

        private void setSystemImg() {
            try {
                // Any failure to find or decode the image is swallowed, leaving the previous image
                // in place.
                SystemImg.Source = getImgSource(Model.PCModel);
            } catch { }

        }

        private void RefreshBatteryChargingDisabled() {
            batteryChargingDisabledBackground.Visibility = shouldShowBatteryChargingDisabled ? Visibility.Visible : Visibility.Hidden;
            batteryChargingDisabledWarning.Visibility = batteryChargingDisabledBackground.Visibility;
            CreateToolTipSkinForBatteryChargingDisabledWarning();
        }

        private void CreateToolTipSkinForBatteryChargingDisabledWarning() {
            ToolTipControl tooltipControl = new ToolTipControl() {
                Text = GarriVel.ZenroRo.App.Properties.Resources.BatteryChargingDisableMessage
            };

            ToolTip toolTip = new System.Windows.Controls.ToolTip() {
                Content = tooltipControl,
                Placement = System.Windows.Controls.Primitives.PlacementMode.Relative,
                Padding = new Thickness(0, 0, 0, 0),
                Background = null,
                BorderBrush = null
            };

            // This runs on every refresh, so removing the handler before adding it keeps exactly
            // one subscription.
            batteryChargingDisabledWarning.ToolTipOpening -= new ToolTipEventHandler(toolTipOpening);
            batteryChargingDisabledWarning.ToolTipOpening += new ToolTipEventHandler(toolTipOpening);
            batteryChargingDisabledWarning.ToolTip = toolTip;
        }

        /// <summary>
        /// Places the relative tooltip just below the warning icon; an icon 20 pixels tall gives an
        /// offset of 25.
        /// </summary>
        private void toolTipOpening(object sender, ToolTipEventArgs e) {
            ((System.Windows.Controls.ToolTip)batteryChargingDisabledWarning.ToolTip).VerticalOffset = batteryChargingDisabledWarning.RenderSize.Height + 5;
        }

        /// <summary>
        /// Obtains the image for a given model of a computer.
        /// </summary>
        /// <returns>Because of the image, an exception may be thrown. Caller must handle it.</returns>
        private ImageSource getImgSource(string model) {
            string path = ModelSystemImageRepository.Instance.GetModelSystemImagePath(model);
            // A path that is not an absolute URI makes the Uri constructor throw, which
            // setSystemImg swallows.
            Uri imageUri = new Uri(path);
            BitmapDecoder decoder = new PngBitmapDecoder(imageUri,
                          BitmapCreateOptions.PreservePixelFormat,
                          BitmapCacheOption.Default);
            return decoder.Frames[0];
        }

        private bool shouldShowBatteryRemaining {
            get {
                // The percentage shows only strictly between 0 and 99: 50 shows, while 0, 99 and
                // 100 stay hidden.
                return Model.BatteryRemaining > 0 && Model.BatteryRemaining < 99;
            }
        }

        private bool shouldShowBatteryChargingDisabled {
            get {
                // The warning shows only while plugged in with charging disabled; on battery it
                // stays hidden.
                return Model.IsPlugged && Model.IsBatteryChargingDisabled;
            }
        }

        public void translate() {
            PlansBTT.Content = Properties.Resources.NavPlansBtt;
            SettingsBTT.Content = Properties.Resources.NavSettingsBtt;
            ActivePlanSign.ToolTip = ActivePlanSign.Content = Properties.Resources.ActivePlan;
        }
    }
}
