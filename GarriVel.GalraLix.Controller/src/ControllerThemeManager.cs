/*
 * Manages the active lighting theme for the controller and reacts to its contents. The constructor
 * loads the active theme through the base class, and RefreshActiveTheme reloads it from its file
 * on demand. After the base class reads the theme XML into the shared dataset, ReadXML switches
 * the application hook and email monitoring on or off, depending on whether the theme has
 * visualizations with actions of the matching type. LookUpVisualization and
 * GetDefaultVisualization query that dataset's visualization rows and wrap each match in a
 * VisualizationItem carrying its device's PID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GarriVel.GalraLix.Communication;
using GarriVel.GalraLix.Tools;
using System.IO;

namespace GarriVel.GalraLix.Controller
{
    public class ControllerThemeManager : ThemeManager
    {
        

        #region Public Interfaces

        public ControllerThemeManager(GalraLixDeviceRepository devices): base(devices)
        {
            LoadActiveTheme();
        }

        #endregion

        #region Overriden Methods

        protected override void ReadXML()
        {
            base.ReadXML();

            // The hook notifications are sent in mirrored order, start then enable or disable then
            // stop, with a one-second pause between the two.
            if (HasVisualizationWithActions(VisualizationType.Application))
            {
                LogManager.Log(LogLevel.NORMAL, "Loading Theme", "There are applications in the theme. Enabling hook.");
                HookNamedEvents.SendStartHookNotification();
                System.Threading.Thread.Sleep(1000);
                HookNamedEvents.SendEnableHookNotification();
            }
            else
            {
                LogManager.Log(LogLevel.NORMAL, "Loading Theme", "There aren't applications in the theme. Disabling hook.");
                HookNamedEvents.SendDisableHookNotification();
                System.Threading.Thread.Sleep(1000);
                HookNamedEvents.SendStopHookNotification();
            }

            // Email monitoring follows the same rule: it runs only while an action-mode theme has
            // a new-email visualization whose zones hold actions.
            if (HasVisualizationWithActions(VisualizationType.EmailNew))
            {
                LogManager.Log(LogLevel.NORMAL, "Loading Theme", "There is new email visualization in the theme. Enabling Email monitoring.");
                EventManager.StartMonitoringEMail();
            }
            else
            {
                LogManager.Log(LogLevel.NORMAL, "Loading Theme", "There isn't new email visualization in the theme. Disabling Email monitoring.");
                EventManager.StopMonitoringEMail();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reloads the active theme from its file, if the file exists.
        /// </summary>
        public void RefreshActiveTheme()
        {
            theme = GetActiveTheme();

            // With no active theme path, this only logs, and any dataset already loaded stays in
            // place.
            if (this.Theme.Length == 0)
            {
                LogManager.Log(LogLevel.NORMAL, "RefreshActiveTheme", "Empty");
            return;
            }

            if (File.Exists(this.Theme))
            {
                // The dataset is created only on the first successful refresh, so ReadXML always
                // has a target to fill.
                if(themeDS == null)
                    CreateThemeDataset();
                ReadXML();
                return;
            }
            else
            {
                // A missing file clears the stored path, but the previously read dataset is not
                // cleared.
                theme = "";
            LogManager.Log(LogLevel.ERROR, "RefreshActiveTheme", "File does not exist.");
            return;
        }
        }

        public List<VisualizationItem> GetDefaultVisualization()
        {
            // An empty application name makes the lookup filter on the visualization type alone.
            return LookUpVisualization(VisualizationType.Idle, "");
        }

        /// <summary>
        /// Called by the hook to know if it has to perform some kind of lightning.
        /// </summary>
        /// <param name="eventType"></param>
        /// <param name="applicationName"></param>
        /// <returns></returns>
        public List<VisualizationItem> LookUpVisualization(VisualizationType eventType, string applicationName)
        {
            List<VisualizationItem> visualItems = new List<VisualizationItem>();

            try
            {
                string filter;
                ThemeDataset.VisualizationsRow[] visualizationItems;

                if (this.themeDS != null)
                {
                    // Single quotes are doubled to escape the DataTable expression literal, so
                    // type value 3 with "o'k.exe" gives VisualizationTypeID=3 AND
                    // ApplicationName='o''k.exe'.
                    filter = string.Format("VisualizationTypeID={0}{1}", (int)eventType,
                        (applicationName.Length > 0 ? string.Format(" AND ApplicationName='{0}' ", applicationName.Replace("'", "''")) : ""));

                    visualizationItems = (ThemeDataset.VisualizationsRow[])this.themeDS.Visualizations.Select(filter);
                    // The fallback matches Name against the file name without its extension, so
                    // "C:\apps\game.exe" is tried as Name='game'.
                    if (visualizationItems.Length == 0)
                    {
                        filter = string.Format("VisualizationTypeID={0}{1}",
                        (int)eventType, (applicationName.Length > 0 ?
                        string.Format(" AND Name='{0}' ", Path.GetFileNameWithoutExtension(applicationName).Replace("'", "''")) : ""));

                        visualizationItems = (ThemeDataset.VisualizationsRow[])this.themeDS.Visualizations.Select(filter);
                    }

                    if (visualizationItems != null && visualizationItems.Length > 0)
                    {
                        visualizationItems.ToList().ForEach(visualization =>
                        {
                            addItemToResultList(visualItems, visualization);
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a bad filter or a missing device row, is logged, and
                // whatever was collected before it is returned.
                LogManager.LogException(ex);
            }

            // Callers get null, not an empty list, when nothing matches or no theme is loaded.
            return (visualItems.Count > 0 ? visualItems : null);
        }

        private void addItemToResultList(List<VisualizationItem> items, GarriVel.GalraLix.Tools.ThemeDataset.VisualizationsRow visualization)
        {
            items.Add(new VisualizationItem(visualization, visualization.DevicesRow.PID));
        }

        public ThemeDataset.LedsDataTable GetLedsInfo()
        {
            return themeDS != null ? themeDS.Leds : null;
        }

        public bool HasVisualizationWithActions(VisualizationType eventType)
        {
            // Actions only count when exactly one theme row exists and that theme is in Action
            // mode.
            if (themeDS == null || themeDS.Theme.Count != 1)
                return false;

            if (themeDS.Theme[0].Mode != (int)ThemeMode.Action)
                return false;

            bool hasActions = false;
            // The filter is set on the table's shared DefaultView and stays set after this method
            // returns.
            DataView tmpVisualizations = themeDS.Visualizations.DefaultView;

            tmpVisualizations.RowFilter = String.Format("VisualizationTypeID = {0}", (int)eventType);
            foreach (DataRowView drView in tmpVisualizations)
            {
                hasActions = HasActions((ThemeDataset.VisualizationsRow)drView.Row);
                if (hasActions)
                    break;
            }

            return hasActions;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// True as soon as any zone of the visualization has at least one action row, and false for
        /// a visualization with no zones.
        /// </summary>
        private bool HasActions(ThemeDataset.VisualizationsRow visualizationRow)
        {
            bool hasActions = false;
            foreach (ThemeDataset.ZonesRow zonesRow in visualizationRow.GetZonesRows())
            {
                if (zonesRow.GetActionsRows().Length > 0)
                {
                    hasActions = true;
                    break;
                }
            }
            return hasActions;
        }

        #endregion
    }
}
