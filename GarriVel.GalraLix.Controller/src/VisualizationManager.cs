using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GarriVel.GalraLix.Tools;
using GarriVel.GalraLix.Tools.Classes;

namespace GarriVel.GalraLix.Controller
{
    public delegate void RefreshVisualizationEventHandler(VisEventType eventType);

    /// <summary>
    /// The visualizations the controller shows now: the theme's default ones, plus those of the
    /// focused application and of new e-mail while they apply. The active theme is reloaded when
    /// the editor announces a new one.
    /// </summary>
    public class VisualizationManager
    {
        private readonly ControllerThemeManager _themeManager;
        private readonly ArrayList _visualizations = new ArrayList();
        private string _applicationName = "";
        private bool _newEmail;

        public event RefreshVisualizationEventHandler RefreshVisualizationHandler;

        public VisualizationManager(EventManager eventManager)
        {
            _themeManager = new ControllerThemeManager(ObjectFactory.NewGalraLixDeviceRepository());
            eventManager.ConfigurationUpdated += () => RefreshActiveConfiguration(false);
            eventManager.NewEmail += () => setNewEmail(true);
            eventManager.NoEmails += () => setNewEmail(false);
            CleanVisualizations();
        }

        public string ActiveTheme
        {
            get { return _themeManager.Theme; }
        }

        public int GetThemeTempo()
        {
            return _themeManager.GetThemeTempo();
        }

        public WorkingMode GetThemeMode()
        {
            return _themeManager.GetThemeMode();
        }

        public bool HasThemeManagerInitialized()
        {
            return _themeManager.Theme.Length > 0;
        }

        /// <summary>
        /// The list itself, to be locked while it is read.
        /// </summary>
        public ArrayList GetVisualizationList()
        {
            return _visualizations;
        }

        public List<VisualizationItem> LookUpVisualization(VisualizationType eventType, string applicationName)
        {
            return _themeManager.LookUpVisualization(eventType, applicationName);
        }

        /// <summary>
        /// Every visualization of the theme, one per kind and board.
        /// </summary>
        public List<VisualizationItem> GetVisualizationsFromTheme()
        {
            var items = new List<VisualizationItem>();
            foreach (var type in Enum.GetValues(typeof(VisualizationType)).Cast<VisualizationType>().Distinct())
            {
                var found = _themeManager.LookUpVisualization(type, "");
                if (found != null) items.AddRange(found);
            }
            return items;
        }

        /// <summary>
        /// A visualization is defined when one of its zones has an action.
        /// </summary>
        public bool IsVisualizationDefined(VisualizationItem visualization)
        {
            return visualization.Row.GetZonesRows().Any(zone => zone.GetActionsRows().Length > 0);
        }

        public bool HasThemeFixedZones()
        {
            return GetVisualizationsFromTheme().Any(item => item.Row.GetZonesRows().Any(zone => zone.Fixed));
        }

        /// <summary>
        /// Back to the theme's default visualizations, plus those of new e-mail while it applies.
        /// </summary>
        public void CleanVisualizations()
        {
            lock (_visualizations)
            {
                _visualizations.Clear();
                addRange(_themeManager.GetDefaultVisualization());
                if (_newEmail)
                    addRange(_themeManager.LookUpVisualization(VisualizationType.EmailNew, ""));
            }
        }

        /// <summary>
        /// Reloads the active theme and, unless silent, asks for the lights to be set from it.
        /// </summary>
        public void RefreshActiveConfiguration(bool silent)
        {
            _themeManager.RefreshActiveTheme();
            CleanVisualizations();
            addApplicationVisualizations();
            if (!silent && RefreshVisualizationHandler != null)
                RefreshVisualizationHandler(VisEventType.Theme);
        }

        /// <summary>
        /// Swaps the visualizations of the application that lost the focus for those of the one
        /// that got it; true when that changed what is shown.
        /// </summary>
        public bool UpdateApplicationFromVisList(string lostFocus, string gotFocus)
        {
            var hadApplication = !string.IsNullOrEmpty(lostFocus)
                && _themeManager.LookUpVisualization(VisualizationType.Application, lostFocus) != null;
            _applicationName = gotFocus ?? "";
            var hasApplication = _applicationName.Length > 0
                && _themeManager.LookUpVisualization(VisualizationType.Application, _applicationName) != null;
            if (!hadApplication && !hasApplication)
                return false;
            CleanVisualizations();
            addApplicationVisualizations();
            return true;
        }

        private void addApplicationVisualizations()
        {
            if (_applicationName.Length == 0) return;
            lock (_visualizations)
                addRange(_themeManager.LookUpVisualization(VisualizationType.Application, _applicationName));
        }

        private void setNewEmail(bool newEmail)
        {
            _newEmail = newEmail;
            CleanVisualizations();
            addApplicationVisualizations();
            if (RefreshVisualizationHandler != null)
                RefreshVisualizationHandler(VisEventType.Email);
        }

        /// <summary>
        /// A visualization for a board replaces the one already listed for that board, so the
        /// last one added (application over default) is shown.
        /// </summary>
        private void addRange(List<VisualizationItem> items)
        {
            if (items == null) return;
            foreach (var item in items)
            {
                for (var index = _visualizations.Count - 1; index >= 0; index--)
                {
                    if (((VisualizationItem)_visualizations[index]).PID == item.PID)
                        _visualizations.RemoveAt(index);
                }
                _visualizations.Add(item);
            }
        }
    }
}
