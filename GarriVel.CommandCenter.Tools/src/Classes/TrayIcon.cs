/*
 * Wraps a Windows Forms NotifyIcon that is created with the object; the constructor subscribes to
 * balloon clicks, and the other methods set visibility, tooltip, menu, icon and balloons. Release
 * unsubscribes, disposes and nulls the icon; after that the guarded methods return without acting,
 * so Release can run more than once. Clicking a balloon opens a message box only when the last
 * balloon was an error, the UI is in full mode and BallonClickedText is set. DoubleClick
 * subscribers hear nothing until ChangeContextMenu has hooked the icon's double-click.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GarriVel.Tools;

namespace GarriVel.CommandCenter.Tools.Classes
{
    public class TrayIcon
    {
        /// <summary>
        /// Balloon display time in milliseconds, passed to ShowBalloonTip.
        /// </summary>
        private const int timeOut = 1000;
        /// <summary>
        /// Lets the click handler tell whether the clicked balloon was an error balloon.
        /// </summary>
        private ToolTipIcon lastBallonShown;
        /// <summary>
        /// Text for the message box opened by clicking an error balloon; null or empty suppresses
        /// the box.
        /// </summary>
        public string BallonClickedText { private get; set; }

        public string BalloonTipTitle
        {
            get { return this.icon.BalloonTipTitle; }
            set { this.icon.BalloonTipTitle = value; }
        }

        public event EventHandler DoubleClick;

        private NotifyIcon icon = new NotifyIcon();

        public TrayIcon()
        {
            this.Initialize();
        }

        private void Initialize()
        {
            this.icon.BalloonTipIcon = ToolTipIcon.None;
            this.icon.BalloonTipClicked += new EventHandler(this.icon_BalloonTipClicked);
        }

        public void Release()
        {
            if (this.icon == null)
            {
                return;
            }

            this.icon.BalloonTipClicked -= new EventHandler(this.icon_BalloonTipClicked);
            this.icon.Dispose();
            this.icon = null;
        }

        public void Show()
        {
            if (this.icon == null)
            {
                return;
            }

            this.icon.Visible = true;
        }

        public void Hide()
        {
            if (this.icon == null)
            {
                return;
            }

            this.icon.Visible = false;
        }

        public void ChangeToolTip(string toolTipText)
        {
            if (this.icon == null)
            {
                return;
            }
            
            // Max Length accepted by Windows Forms for tooltip : 64
            if (toolTipText.Length >= 64)
            {
                // building a tooltip composed by it's beginning and its end content
                string tooltip1 = toolTipText.Substring(0, 29);
                // Keeps 29 characters from each end plus the 5-character separator, so a
                // 100-character text becomes 63 characters, just under the limit. A text of
                // exactly 64 characters is cut the same way.
                string tooltip2 = toolTipText.Substring(toolTipText.Length - 29);
                toolTipText = string.Format("{0} ... {1}", tooltip1, tooltip2);
            }

            this.icon.Text = toolTipText;
        }

        public void ChangeContextMenu(ContextMenu menu)
        {
            if (this.icon == null)
            {
                return;
            }

            this.icon.ContextMenu = menu;
            // Removing before adding keeps a single subscription however often the menu changes;
            // removing a handler that is not attached does nothing.
            this.icon.DoubleClick -= new EventHandler(this.icon_DoubleClick);
            this.icon.DoubleClick += new EventHandler(this.icon_DoubleClick);
        }
 
        public void ShowBalloon(string text, ToolTipIcon iconType)
        {
            if (this.icon == null)
            {
                return;
            }

            this.icon.BalloonTipIcon = iconType;
            // Recorded for icon_BalloonTipClicked, which reacts only to error balloons.
            this.lastBallonShown = iconType;
            this.icon.BalloonTipText = text;
            this.icon.ShowBalloonTip(timeOut);
        }

        public void ChangeIcon(Icon img)
        {
            if (this.icon == null)
            {
                return;
            }

            this.icon.Icon = img;
        }

        private void icon_BalloonTipClicked(object sender, EventArgs e)
        {
            if (this.lastBallonShown != ToolTipIcon.Error)
            {
                return;
            }

            if (!UIModeServiceProvider.IsFullMode)
            {
                return;
            }

            string msg = BallonClickedText;
            if (string.IsNullOrEmpty(msg))
            {
                return;
            }

            // A missing title becomes empty so ToUpper cannot fail.
            string title = this.icon.BalloonTipTitle ?? string.Empty;

            GarriVel.Tools.MsgBox.Show(title.ToUpper(), msg);
        }

        private void OnDoubleClick()
        {
            if (this.DoubleClick != null)
            {
                // Raised with a null sender and null arguments, so handlers must not use them.
                this.DoubleClick(null, null);
            }
        }

        private void icon_DoubleClick(object sender, EventArgs e)
        {
            this.OnDoubleClick();
        }
    }
}
