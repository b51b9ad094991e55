/*
 * Lite tray behaviour: balloons are dropped, and the assigned Icon always gets a null menu
 * whatever menu is passed. Icon must be set before ChangeContextMenu is called.
 */
using System.Windows.Forms;
namespace GarriVel.CommandCenter.Tools.Classes
{
    public class LiteTrayIconOperations : TrayIconOperations
    {
        public TrayIcon Icon { private get; set; }

        public void ShowBalloon(string msg, ToolTipIcon iconType) { }

        public void ChangeContextMenu(ContextMenu menu)
        {
            this.Icon.ChangeContextMenu(null);
        }
    }
}
