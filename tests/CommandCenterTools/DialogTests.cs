/*
 * UI tests for the MsgBox and TrayIcon helpers. In the MsgBox test, a WinForms timer runs on the
 * test thread. MsgBox.Show blocks in its modal loop, which still delivers the timer's ticks, so
 * the tick handler can find the dialog, record its title and focused button, and click Yes to
 * close it. The tray test reads the wrapper's private NotifyIcon by reflection to check what it
 * set.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GarriVel.CommandCenter.Tools.Classes;
using GarriVel.Tools;
using Xunit;

namespace GarriVel.Tests.CommandCenterTools
{
    public class DialogTests
    {
        [Fact]
        public void MsgBoxShowsAModalDialogAndReturnsTheButtonPressed()
        {
            string title = null, defaultButton = null;
            var timer = new Timer { Interval = 200 };
            timer.Tick += delegate
            {
                // Polls every 200 ms until the dialog exists; only a form shown with ShowDialog
                // reports Modal.
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (box == null)
                    return;
                timer.Stop();
                title = box.Text;
                // The focused control shows which button is the default. "none" stands in for null
                // so a missing focus fails the assertion instead of throwing.
                defaultButton = box.ActiveControl == null ? "none" : box.ActiveControl.Text;
                // Removing & strips mnemonic markers, so "&Yes" matches "Yes".
                Descendants(box).OfType<Button>().First(b => b.Text.Replace("&", "") == "Yes").PerformClick();
            };
            timer.Start();

            MsgBoxResult result = MsgBox.Show("TITLE", "Go on?", MsgBoxIcon.Question, MsgBoxButtons.YesNo, MsgBoxDefaultButton.No);

            Assert.Equal(MsgBoxResult.Yes, result);
            Assert.Equal("TITLE", title);
            Assert.Equal("No", defaultButton.Replace("&", ""));
        }

        [Fact]
        public void TrayIconShowsCutTooltipBalloonAndMenuAndReportsDoubleClick()
        {
            var tray = new TrayIcon();
            NotifyIcon icon = (NotifyIcon)typeof(TrayIcon).GetField("icon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tray);
            int doubleClicks = 0;
            tray.DoubleClick += delegate { doubleClicks++; };
            var menu = new ContextMenu(new[] { new MenuItem("Open") });

            tray.ChangeIcon(SystemIcons.Application);
            tray.Show();
            // The 100-character tip should become its first 29 characters, " ... " and its last
            // 29: 63 characters, the most NotifyIcon.Text accepts.
            tray.ChangeToolTip(new string('a', 40) + new string('b', 60));
            tray.ShowBalloon("Updated", ToolTipIcon.Info);
            tray.ChangeContextMenu(menu);
            // Setting the same menu twice must still leave it attached.
            tray.ChangeContextMenu(menu);
            // Calls the protected OnDoubleClick to raise the event without a mouse; the wrapper
            // must forward it exactly once.
            typeof(NotifyIcon).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(icon, new object[] { EventArgs.Empty });

            Assert.True(icon.Visible);
            Assert.Equal(new string('a', 29) + " ... " + new string('b', 29), icon.Text);
            Assert.Equal("Updated", icon.BalloonTipText);
            Assert.Same(menu, icon.ContextMenu);
            Assert.Equal(1, doubleClicks);
            tray.Release();
        }

        /// <summary>
        /// Depth-first and recursive, so buttons inside nested panels are found too.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control grandChild in Descendants(child))
                    yield return grandChild;
            }
        }
    }
}
