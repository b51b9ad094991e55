/*
 * A WPF control that lets the user pick one of the model's power plans and browse its subgroups.
 * refresh rebinds the control to the presenter's model and resets the plan and subgroup selections
 * while the refreshed flag is false, so selectPlan ignores the selection events this causes.
 * Hovering a subgroup previews it, leaving brings back the subgroup saved on hover, and clicking
 * keeps it. Presenter must be set before refresh or any handler runs, because Model is null
 * without it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GarriVel.ZenroRo.Domain;
using GarriVel.ZenroRo.App.Properties;
using GarriVel.Tools;

using GarriVel.ZenroRo.App.helpers;
using System.ComponentModel;
using System.Windows.Threading;


namespace GarriVel.ZenroRo.App
{
    /// <summary>
    /// Interaction logic for AdvancedSettings.xaml
    /// </summary>
    public partial class AdvancedSettings : UserControl, IPowerPlanManagerView, ITranslate, INotifyPropertyChanged
    {

        /// <summary>
        /// Write-only; Model reads through this reference.
        /// </summary>
        public ZenroRoPlugin Presenter { set { presenter = value; } }

        #region Model variables
        private ZenroRoPlugin presenter;
        private bool refreshed = false;

        private ISubGroup currentSubgroup;
        public ISubGroup CurrentSubgroup { get { return currentSubgroup; } set { 
            if(currentSubgroup == value)
                return;
            // PropertyChanged is raised only when the value actually changes.
            currentSubgroup = value;
            PropertyChanged(this, new PropertyChangedEventArgs("CurrentSubgroup"));
        } }
        private ISubGroup backedSubgroup;
        #endregion

        public IPowerPlanManager Model { get { return presenter != null ? presenter.Model : null; } }

        #region Event publishers        
        /// <summary>
        /// A no-op handler is subscribed up front, so raising the event never needs a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate(Object d, PropertyChangedEventArgs e) { return; };
        #endregion                

        #region Construction
        /// <summary>
        /// Create a new instance of this.
        /// </summary>        
        public AdvancedSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// refresh presentation
        /// </summary>        
        public void refresh()
        {
            refreshed = false;
            // Clearing first forces every binding to re-evaluate even when Model is the same
            // object as before.
            DataContext = null;
            DataContext = Model;


            // Clearing first makes the list reapply the selection even when the plan is unchanged.
            powerPlans.SelectedItem = null;
            powerPlans.SelectedItem = Model.SelectedPlan;

            // The setter returns early on equal values, so going through null guarantees
            // PropertyChanged fires.
            CurrentSubgroup = null;
            CurrentSubgroup = subGroups.SelectedItem as ISubGroup;
            // Set only at the end, so selection events raised during the reset are ignored.
            refreshed = true;
        }
        #endregion

        #region event handlers

        /// <summary>
        /// select plan for editing to GUI
        /// </summary>        
        public void selectPlan(object sender, RoutedEventArgs e)
        {
            // let's avoid recursion and reject events when refreshing
            if (!refreshed)
                return;

            IPowerPlan plan = powerPlans.SelectedItem as IPowerPlan;

            // let's avoid setting the same plan
            if (plan == null || plan == Model.SelectedPlan)
                return;

            // also, let's refresh the whole interface if the power plan has become selected
            Model.SelectedPlan = plan;
            // refresh clears refreshed while it resets the list, so this handler is not
            // re-entered.
            refresh();
        }
        #endregion

        private void showSubGroup(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Remembers the list selection so restoreSubGroup can return to it when the mouse
            // leaves.
            backedSubgroup = subGroups.SelectedItem as ISubGroup;
            CurrentSubgroup = (sender as FrameworkElement).DataContext as ISubGroup;
        }
        private void restoreSubGroup(object sender, System.Windows.Input.MouseEventArgs e) {
            if(backedSubgroup == null)
                return;

            CurrentSubgroup = backedSubgroup;
            // Cleared so a second leave without a new hover does nothing.
            backedSubgroup = null;
        }

        private void selectSubGroup(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            // Setting both makes the clicked subgroup the one restored when the mouse leaves.
            CurrentSubgroup = backedSubgroup = (sender as FrameworkElement).DataContext as ISubGroup;
        }

        private void elevateUAC(object sender, System.Windows.RoutedEventArgs e) {
            // using the UAC get the lock
            ((IUacAware)Model).elevateUAC();

            // update UI to show up unlocked settings
            refresh();
        }

        #region ITranslate Members

        public void translate()
        {
            mainCaption.Text = Properties.Resources.AdvancedSettings + ": " + Properties.Resources.AdvancedSettingsDescription;
            selectPowerPlan.Content = Properties.Resources.PowerPlansSelect;
            elevateUACBTT.Content = Properties.Resources.EnableAdmin;
            restoreBTT.Content = Properties.Resources.RestoreDefaults;
        }

        #endregion


        private void restoreDefaults(object sender, System.Windows.RoutedEventArgs e)
        {
            if ( !(userConfirmedThatWantsToRestore()))
            {
                return;
            }

            // Restores the selected plan, then refreshes this view and the presenter.
            Model.SelectedPlan.restore();
            refresh();
            presenter.refresh();
        }

        private bool userConfirmedThatWantsToRestore() {
            // Only a Yes answer confirms; any other result cancels the restore.
            return MsgBox.Show("Zenroro", Properties.Resources.RestorePlanDefaultsConfirmMsg, MsgBoxIcon.Question, MsgBoxButtons.YesNo) == MsgBoxResult.Yes;
        }

        #region IPowerPlanManagerView Members

        /// <summary>
        /// Explicit interface implementation that forwards to the control's own Visibility.
        /// </summary>
        Visibility IPowerPlanManagerView.Visibility {
            get {
                return Visibility;
            }
            set {
                Visibility = value;
            }
        }

        #endregion
    }

}
