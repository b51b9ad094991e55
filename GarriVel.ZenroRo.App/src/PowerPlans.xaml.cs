/*
 * Shows the power plans in two lists bound through DataContext to the presenter's model, and keeps
 * a single selected plan across both lists. The buttons are enabled from that selection. Each
 * action calls the model, then refreshes this view, the presenter's navigation panel and the
 * presenter itself. Presenter must be set before any refresh or action runs, since Model is null
 * without it and the handlers call it directly.
 */
using System.Windows;
using System.Windows.Controls;
using GarriVel.Tools;
using GarriVel.ZenroRo.Domain;

namespace GarriVel.ZenroRo.App
{
    /// <summary>
    /// The plans: preferred and additional ones; activate, prefer, delete a plan, create one from
    /// a personality, restore the default plans.
    /// </summary>
    public partial class PowerPlans : UserControl, IPowerPlanManagerView, ITranslate
    {
        ZenroRoPlugin presenter;
        public ZenroRoPlugin Presenter { set { presenter = value; } }
        public IPowerPlanManager Model { get { return presenter == null ? null : presenter.Model; } }

        IPowerPlan selectedPlan;

        public PowerPlans()
        {
            InitializeComponent();
        }

        public void refresh()
        {
            // Clearing DataContext first makes the bindings re-read even when Model is the same
            // object as before.
            DataContext = null;
            DataContext = Model;
            // The selection is dropped on every refresh, so all three action buttons stay disabled
            // until a plan is picked again.
            selectedPlan = null;
            refreshButtons();
        }

        void refreshButtons()
        {
            // Activate is offered only for an inactive plan, Prefer only for a plan not already
            // preferred, and Delete only for a plan marked Disposable.
            activateBTT.IsEnabled = selectedPlan != null && !selectedPlan.Active;
            preferBTT.IsEnabled = selectedPlan != null && !Model.PreferredPlans.Contains(selectedPlan);
            deleteBTT.IsEnabled = selectedPlan != null && selectedPlan.Disposable;
        }

        /// <summary>
        /// A plan picked in one list clears the pick in the other.
        /// </summary>
        void selectPlan(object sender, SelectionChangedEventArgs e)
        {
            var list = (ListBox)sender;
            // Clearing the other list's pick fires this handler for that list with no selected
            // item; returning here keeps the plan just picked.
            if (list.SelectedItem == null)
                return;
            (list == preferredPlans ? additionalPlans : preferredPlans).SelectedItem = null;
            // Becomes null if the item is not a plan, which disables the buttons.
            selectedPlan = list.SelectedItem as IPowerPlan;
            refreshButtons();
        }

        /// <summary>
        /// After a change of plans every view shows the new state.
        /// </summary>
        void changed()
        {
            // This view is refreshed first, then the other views that show the same plans.
            refresh();
            presenter.NavPNL.refresh();
            presenter.refresh();
        }

        void activate(object sender, RoutedEventArgs e)
        {
            Model.activate(selectedPlan);
            changed();
        }

        void prefer(object sender, RoutedEventArgs e)
        {
            Model.prefer(selectedPlan);
            changed();
        }

        void delete(object sender, RoutedEventArgs e)
        {
            Model.delete(selectedPlan);
            changed();
        }

        void create(object sender, RoutedEventArgs e)
        {
            // Names of only whitespace count as missing; the plan gets the trimmed name.
            if (planName.Text.Trim().Length == 0)
            {
                MsgBox.Show(Properties.Resources.Error, Properties.Resources.ErrorMissingPlanName);
                return;
            }
            Model.create((Personality)personalities.SelectedItem, planName.Text.Trim());
            planName.Text = string.Empty;
            changed();
        }

        void restoreDefaults(object sender, RoutedEventArgs e)
        {
            // Anything but a Yes answer leaves the plans untouched.
            if (MsgBox.Show("Zenroro", Properties.Resources.RestoreDefaults, MsgBoxIcon.Question, MsgBoxButtons.YesNo) != MsgBoxResult.Yes)
                return;
            Model.restoreDefaultPlans();
            changed();
        }

        public void translate()
        {
            captionLBL.Text = Properties.Resources.PowerPlansCaption;
            // The resource marks line breaks as "<br>", which are turned into newlines for the
            // text block.
            descriptionLBL.Text = Properties.Resources.PowerPlansDescription.Replace("<br>", "\n");
            preferredLBL.Content = Properties.Resources.PreferredPlansCaption;
            additionalLBL.Content = Properties.Resources.AdditionalPlansCaption;
            activateBTT.Content = Properties.Resources.ActivePlan;
            preferBTT.Content = Properties.Resources.PreferredPlansCaption;
            deleteBTT.Content = Properties.Resources.Delete;
            restoreBTT.Content = Properties.Resources.RestoreDefaults;
            createLBL.Content = Properties.Resources.PowerPlansCreate;
            createDescriptionLBL.Text = Properties.Resources.PowerPlansCreateDescription;
            selectLBL.Content = Properties.Resources.PowerPlansSelect;
            createBTT.Content = Properties.Resources.Create;
        }
    }
}
