/*
 * Lets the user choose how many days to wait before being offered an upgrade again, or turn
 * automatic upgrades off. When OK is pressed, the choice is stored through
 * CommandCenterUpdateTimeFrame. PairCaptionValue supplies the combo box entries.
 */
using System.Windows;
using System.Windows.Controls;

using GarriVel.CommandCenter.Tools;

namespace GarriVel.CommandCenter
{
    /// <summary>
    /// Interaction logic for UpgradeOptionsDlg.xaml
    /// </summary>
    public partial class UpgradeOptionsDlg : Window
    {
        #region Members
        /// <summary>
        /// Day count passed on OK; it is -1 when automatic upgrades are disabled.
        /// </summary>
        private int DaysToNotify = -1;
        #endregion

        /// <summary>
        /// Reports 0 for the disable choice, otherwise the combo box's selected value.
        /// </summary>
        public int NotifyAgainIn
        {
            get
            {
                if (radioButtonDisableAutoUpgrade.IsChecked.Value)
                {
                    return 0;
                }
                return (int)comboBoxTimeBetweenUpgrades.SelectedValue;
            }
        }

        public UpgradeOptionsDlg()
        {
            InitializeComponent();
            // Each entry pairs a caption with a day count, from 1 for one day up to 365 for one
            // year, with a month counted as 31 days.
            comboBoxTimeBetweenUpgrades.Items.Add(new PairCaptionValue("One Day", 1));
            comboBoxTimeBetweenUpgrades.Items.Add(new PairCaptionValue("One Week", 7));
            comboBoxTimeBetweenUpgrades.Items.Add(new PairCaptionValue("Two Weeks", 14));
            comboBoxTimeBetweenUpgrades.Items.Add(new PairCaptionValue("One Month", 31));
            comboBoxTimeBetweenUpgrades.Items.Add(new PairCaptionValue("Two Months", 62));
            comboBoxTimeBetweenUpgrades.Items.Add(new PairCaptionValue("Six Months", 186));
            comboBoxTimeBetweenUpgrades.Items.Add(new PairCaptionValue("One Year", 365));
            // The dialog opens with one day selected and the notify-again option checked.
            comboBoxTimeBetweenUpgrades.SelectedIndex = 0;
            radioButtonNotifyAgain.IsChecked = true;
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            if (radioButtonDisableAutoUpgrade.IsChecked.Value)
            {
                // Disabling is stored as -1, whereas NotifyAgainIn reports 0 for the same choice.
                DaysToNotify = -1;
            }
            else
            {
                DaysToNotify = (int)comboBoxTimeBetweenUpgrades.SelectedValue;
            }

            IDaysToNotifyUpdatesSetter timeFrameSetter = new CommandCenterUpdateTimeFrame();
            timeFrameSetter.SetNotificationDays(DaysToNotify);
            // Setting DialogResult on the modal window closes it and makes ShowDialog return true.
            DialogResult = true;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the window without storing any choice.
            DialogResult = false;
        }

        private void radioButtonNotifyAgain_Checked(object sender, RoutedEventArgs e)
        {
            comboBoxTimeBetweenUpgrades.Focus();
        }
    }

    /// <summary>
    /// Combo box item that pairs a display caption with an integer, which here is a day count.
    /// </summary>
    public class PairCaptionValue
    {
        #region Members
        int _value;
        string _caption;
        #endregion

        public int Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }

        public PairCaptionValue(string caption, int value)
        {
            _caption = caption;
            _value = value;
        }
    }
}
