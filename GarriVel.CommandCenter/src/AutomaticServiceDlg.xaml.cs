/*
 * Shows a modal offer to upgrade to a newer version and turns the user's choice into a Yes or No
 * answer. Callers use the static Show overloads, which pass the request to a swappable IUpdateView
 * instance, so tests can Plug in their own implementation and later Unplug it. When that instance
 * is the real dialog, the version data is stored in offered. show then sets the texts, fills the
 * version line and release notes through Init, and blocks in ShowDialog. Upgrade Now records Yes
 * and closes the window, while No Thanks records No and opens the upgrade options dialog instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Input;
using GarriVel.CommandCenter.Tools;
using GarriVel.GalraLix.Editor;
using System.Windows.Media.Effects;
using System.Windows.Documents;
using System.Windows.Threading;
using GarriVel.CommandCenter.CustomConfigSection;

using GarriVel.CC_PlugIn;
using GarriVel.CommandCenter.Properties;

namespace GarriVel.CommandCenter
{
    /// <summary>
    /// Interaction logic for AutomaticServiceDlg.xaml
    /// </summary>
    public partial class AutomaticServiceDlg : Window, IUpdateView, GarriVel.Tools.IMsgBox
    {

        #region Members
        /// <summary>
        /// Shared target of the static Show calls; it starts as a real dialog and is replaced by
        /// Plug or reset by Unplug.
        /// </summary>
        private static IUpdateView instance = new AutomaticServiceDlg();
        #endregion

        #region Constructor
        public AutomaticServiceDlg()
        {
            Initialize();
        }

        ///<summary>
        /// Basic controls initialization.
        /// </summary>
        private void Initialize()
        {
            InitializeComponent();
            labelTitle.Content = Properties.Resources.AutomaticUpdateTitle;
            buttonMiddle.Content = Properties.Resources.UpgradeNow;
            buttonRight.Content = Properties.Resources.NoThanks;
            OptionsLabel.Content = Properties.Resources.SetUpNotifications;
        }
        #endregion

        /// <summary>
        /// method to allow MSG Testing
        /// </summary>
        /// <param name="newInstance"></param>

        public static void Plug(IUpdateView newInstance)
        {
            // Later static Show calls go to newInstance until Unplug is called with this same
            // object.
            instance = newInstance;
        }

        /// <summary>
        /// method to allow MSG Testing
        /// </summary>
        /// <param name="currentInstance"></param>

        public static void Unplug(IUpdateView currentInstance)
        {
            // Only the instance currently plugged in may reset it, so an Unplug with any other
            // object leaves the current one in place.
            if (instance != currentInstance)
            {
                return;
            }
            // A new dialog is created here rather than reusing an earlier one.
            instance = new AutomaticServiceDlg();

        }
        /// <summary>
        /// Asks as Show does, the dialog showing the version on offer and its release notes from
        /// the update service's answer.
        /// </summary>
        public static GarriVel.Tools.MsgBoxResult Show(GarriVel.CommandCenter.AutomaticUpdateService.LatestVersionData dataversion, string title, string message, GarriVel.Tools.MsgBoxIcon icon, GarriVel.Tools.MsgBoxButtons buttons)
        {
            // The version data can only be attached when the plugged instance is the real dialog;
            // any other IUpdateView receives just the title, message, icon and buttons.
            AutomaticServiceDlg dialog = instance as AutomaticServiceDlg;
            if (dialog != null)
                dialog.offered = dataversion;
            return Show(title, message, icon, buttons);
        }

        /// <summary>
        /// The update on offer, handed to Init when the dialog is shown.
        /// </summary>
        private GarriVel.CommandCenter.AutomaticUpdateService.LatestVersionData offered;

        public static GarriVel.Tools.MsgBoxResult Show(string title, string message, GarriVel.Tools.MsgBoxIcon icon, GarriVel.Tools.MsgBoxButtons buttons)
        {
            // Dispatches through IMsgBox, so a plugged test double's show runs in place of the
            // window.
            return ((GarriVel.Tools.IMsgBox)instance).show(title, message, icon, buttons);
        }

        /// <summary>
        /// Set by the button handlers; if the window is closed any other way it keeps its default
        /// value, which show maps to No.
        /// </summary>
        public System.Windows.Forms.DialogResult Result;
       /// <summary>
        /// implement servies to allow some tests
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="icon"></param>
        /// <param name="buttons"></param>
        /// <returns></returns>
        public GarriVel.Tools.MsgBoxResult show(String title, String message, GarriVel.Tools.MsgBoxIcon icon, GarriVel.Tools.MsgBoxButtons buttons)
        {
            // When Init runs for an offered version, it replaces the message set here with the
            // formatted update text.
            labelTitle.Content = title;
            UpdateServicetext.Text = message;
            if (offered != null)
                Init(offered);
            // Blocks until the window closes, so Result is final when it is read below.
            ShowDialog();
            // Only Upgrade Now answers Yes; closing the dialog declines.
            return Result == System.Windows.Forms.DialogResult.Yes ? GarriVel.Tools.MsgBoxResult.Yes : GarriVel.Tools.MsgBoxResult.No;
        }

        /// <summary>
        /// interface implementation
        /// </summary>
        System.Collections.Generic.IList<string> IUpdateView.ReleaseNotes
        {
            set
            {
                refreshReleaseNotes(value);
            }
        }

        /// <summary>
        /// refresh the UI
        /// </summary>
        /// <param name="list"></param>
        private void refreshReleaseNotes(System.Collections.Generic.IList<string> list)
        {
            List<string> listContent = new List<string>(list);
            if (listContent != null)
            {
                listContent.ForEach(s =>
                {
                    // Each note is added after whatever text the box already holds, one note per
                    // line.
                    textboxReleaseNotes.Text += s + Environment.NewLine;
                });
            }
        }

        /// <summary>
        /// Initialize the Dialog box
        /// </summary>
        /// <param name="dataversion"></param>
          internal void Init(GarriVel.CommandCenter.AutomaticUpdateService.LatestVersionData dataversion)
        {
            // A null version closes the dialog; show never passes null here, because it checks
            // offered first.
            if (dataversion != null)
            {
                // The resource string receives the version number as its first format argument.
                UpdateServicetext.Text = string.Format(GarriVel.CommandCenter.Properties.Resources.UpdateAvailableAndReleaseNotes, dataversion.VersionNumber);
                foreach (string t in dataversion.ReleaseNotes)
                {
                    textboxReleaseNotes.Text += t + Environment.NewLine;
                }
            }
            else
            {
                this.Close();
            }
        }

        private void OptionsLabel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowUpgradeOptions();
        }

        private void UpgradeNow_Click(object sender, RoutedEventArgs e)
        {
            // show turns this value into MsgBoxResult.Yes once ShowDialog returns.
            Result = System.Windows.Forms.DialogResult.Yes;
            Close();
        }

        private void NoThanks_Click(object sender, RoutedEventArgs e)
        {
            Result = System.Windows.Forms.DialogResult.No;
            // This dialog stays open, and the options dialog runs modally on top of it.
            ShowUpgradeOptions();
        }

        private static void ShowUpgradeOptions()
        {
            // A fresh options dialog is created for each call and shown modally, so this method
            // returns only after that dialog is closed.
            UpgradeOptionsDlg optionsDialog = new UpgradeOptionsDlg();
            optionsDialog.ShowDialog();
        }

    }
}
