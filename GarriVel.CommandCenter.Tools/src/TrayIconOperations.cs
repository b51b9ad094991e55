/*
 * Tray actions against a TrayIcon that is injected through a setter-only property; the lite
 * implementation drops balloons and clears the menu.
 */
using GarriVel.CommandCenter.Tools.Classes;
using System.Windows.Forms;

namespace GarriVel.CommandCenter.Tools
{
    public interface TrayIconOperations
    {
        TrayIcon Icon { set; }

        void ShowBalloon(string msg, ToolTipIcon iconType);

        void ChangeContextMenu(ContextMenu menu);
    }
}
