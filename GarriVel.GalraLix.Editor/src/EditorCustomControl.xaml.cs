/*
 * Runs a lighting theme editor. It creates, opens, saves, applies and closes themes through
 * EditorManagement, and keeps the device list, visualizations, zone actions, LED map and color
 * control in step with the loaded theme. The constructor wires events and loads the first theme.
 * The Loaded handler then runs the tutorial and fills the views. Several paths share
 * mainDeviceModel, noApplyMode and shouldClose, and each state change ends by refreshing menu and
 * button enabled state. Changing theme always goes through closeTheme first, and the device list
 * is rebuilt, synced with the theme, then its main device selected, in that order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using GarriVel.GalraLix.Communication;
using GarriVel.GalraLix.DeviceDiscovery;
using GarriVel.GalraLix.Editor.Classes;
using GarriVel.GalraLix.Editor.Properties;
using GarriVel.GalraLix.ModelResources;
using GarriVel.GalraLix.Tools;
using GarriVel.GalraLix.Tools.Classes;
using GarriVel.CC_PlugIn;
using GarriVel.CommandCenter.Tools.Classes;
using GarriVel.Tools;
using Action = GarriVel.GalraLix.Tools.Action;

namespace GarriVel.GalraLix.Editor
{
    /// <summary>
    /// Interaction logic for EditorCustomControl.xaml
    /// </summary>
    public partial class EditorCustomControl : CommandCenter_UserControl
    {
        /// <summary>
        /// Raises system-update start and end events. Monitoring starts in
        /// customInitializeComponent and stops in closeThemeAndDisposeClasses.
        /// </summary>
        private readonly EditorEventManager updateEventManager = new EditorEventManager();
        private readonly ThemeOperations themeOperations = EditorObjectFactory.NewThemeOperations();
        private readonly TutorialOperations tutorialOperations = EditorObjectFactory.NewTutorialOperations();
        private readonly ControllerOperations controllerOperations = EditorObjectFactory.NewControllerOperations();

        /// <summary>
        /// Cap used by refreshActionButtonsStatus when the theme allows unlimited actions per zone
        /// (ActionsPerZoneAllowed is 0). It is then compared against the total action count across
        /// all zones of the current visualization.
        /// </summary>
        private const int MAXIMUM_ACTIONS_PER_VISUALIZATION = 60;
        private VisualizationsController visualizationsController;
        /// <summary>
        /// Plays the current visualization on zoneLedMap. It is created in initialize with the
        /// theme tempo as its interval, and Escape or a second Preview click aborts it while it is
        /// busy.
        /// </summary>
        private IPreviewManager _previewManager;
        /// <summary>
        /// True when the loaded theme reported DeviceNotPresent or failed IsValidTheme. While set,
        /// Apply stays disabled in both modifiedChanged and
        /// refreshMenuItemsAndButtonsIsEnabledState.
        /// </summary>
        private bool noApplyMode;
        /// <summary>
        /// Both storyboards are replaced by the "openAdvanced" and "openBasic" resources in
        /// initAnimations and started by showModeTabAndButtons.
        /// </summary>
        private Storyboard openAdvanced = new Storyboard();
        private Storyboard openBasic = new Storyboard();
        private UpdateAnimationWindow animationWindow;
        private GalraLixDeviceRepository deviceRepository;
        /// <summary>
        /// Holds either the repository's main device model or the "None" model name.
        /// syncDevicesListWithTheme overwrites it with the dominant device found in the theme.
        /// </summary>
        private string mainDeviceModel;
        private EditorManagement editorManagement;
        private ModelSettings modelSettings;
        /// <summary>
        /// Set by isLiteModeWithAdvancedTheme when lite mode meets an advanced theme that is not
        /// the active one. The Loaded handler then closes the control instead of filling it.
        /// </summary>
        private bool shouldClose;
        private BasicZoneController basicZoneController;
        /// <summary>
        /// Created on Loaded and used only by showPreviewInCurrentDevice. It is disposed together
        /// with the device repository when the control closes.
        /// </summary>
        private PreviewManager previewManager;

        public Visibility UITextVisibility
        {
            // Text shows only in full UI mode. setCorrectLanguage uses this to leave the Apply and
            // Cancel buttons without captions otherwise.
            get { return UIModeServiceProvider.IsFullMode ? Visibility.Visible : Visibility.Hidden; }
        }

        /// <summary>
        /// While true, device add and remove notifications from the repository are ignored by
        /// deviceRepository_DevicesChanged.
        /// </summary>
        public bool S3Mode { get; set; }

        #region Constructors and Destructor
        public EditorCustomControl()
        {
            initialize();
        }

        /// <summary>
        /// Hands the plug-in to the base control. Both constructors then share the same initialize
        /// sequence.
        /// </summary>
        public EditorCustomControl(ICommandCenterPlugIn plugIn)
            : base(plugIn)
        {
            initialize();
        }
        #endregion

        #region Initialize methods
        private void initialize()
        {
            // Must run first, because every later step reads or writes controls declared in the
            // XAML.
            InitializeComponent();
            // The repository has to exist before EditorManagement is built from it on the next
            // line.
            initializeDevices();
            editorManagement = new EditorManagement(deviceRepository);
            // setInitialTheme calls ReadModelDataFor again once mainDeviceModel has been resolved
            // from the devices or the theme.
            modelSettings = new ModelSettings(mainDeviceModel);

            // In the designer, stop after building the core objects, so no theme is loaded, no
            // handlers are attached and the controller is not started.
            if (ApplicationSettings.IsInDesignMode) return;

            editorManagement.ModifiedChanged += modifiedChanged;
            editorManagement.ThemeNameChanged += themeNameChanged;
            // Must precede setInitialTheme, which can reach basicZoneController and
            // visualizationsController through newTheme, initData and showModeTabAndButtons.
            customInitializeComponent();
            setInitialTheme();
            // The menu commands are bound here so the following refresh can set the enabled state
            // of menuApply, menuSave and the other items.
            initializeMenuCommands();
            refreshMenuItemsAndButtonsIsEnabledState();
            setCorrectLanguage();
            runController();
            initAnimations();
            // The preview interval comes from the theme tempo. A tempo of 0 becomes 200 through
            // getTimerInterval.
            _previewManager = new PlayPreviewManager(zoneLedMap, getTimerInterval(editorManagement.ThemeTempo));
            _previewManager.PreviewDone += previewManager_PreviewDone;
            // With ShowOnDisabled, tooltips still open on disabled buttons, so the ToolTipOpening
            // handlers can show the "disabled" wording.
            ToolTipService.SetShowOnDisabled(buttonDeleteApplication, true);
            ToolTipService.SetShowOnDisabled(buttonAddAction, true);
            ToolTipService.SetShowOnDisabled(buttonDeleteAction, true);
            // Focus is queued on the dispatcher at Normal priority, so it runs after the current
            // initialization call has returned.
            checkBoxAdvancedSettings.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Func<bool>)(()=> checkBoxAdvancedSettings.Focus()));
        }

        private void initAnimations()
        {
            // FindResource throws when the key is not found, so both storyboard keys must exist in
            // the XAML resources.
            openAdvanced = (Storyboard) FindResource("openAdvanced");
            openBasic = (Storyboard) FindResource("openBasic");

            actionColorControl.Mode = editorManagement.ThemeMode;
            actionColorControl.Visibility = (editorManagement.ThemeMode == WorkingMode.Advanced)
                ? Visibility.Hidden
                : Visibility.Visible;
            // The tab index is the numeric WorkingMode value, so the tab order in the XAML must
            // match the enum order.
            tabControlMode.SelectedIndex = (int) editorManagement.ThemeMode;
        }

        // if the timer interval is zero we set a default (useful after opening an old intensity theme).
        private int getTimerInterval(int tempo)
        {
            // For example, tempo 0 gives 200 and tempo 350 gives 350. Negative values pass through
            // unchanged.
            return (tempo == 0) ? 200 : tempo;
        }

        private void setInitialTheme()
        {
            // The device list starts in Basic mode, so it has a defined mode even if loading fails
            // below.
            devices.Mode = WorkingMode.Basic;

            if (editorManagement.IsThemeLoaded) return; // Case when we call this method when we come back from the onboarding

            // The theme name comes from application properties. A null or empty name falls back to
            // opening the active theme.
            var themeName = (string) Application.Current.Properties["ThemeNameFromCommandLine"];
            var themeLoadedResult = string.IsNullOrEmpty(themeName)
                ? editorManagement.OpenActiveTheme(themeOperations.ShouldShowMessage())
                : editorManagement.OpenTheme(themeName, themeOperations.ShouldShowMessage());

            // When this returns true, either a new basic theme was already created or shouldClose
            // was set for the Loaded handler.
            if (isLiteModeWithAdvancedTheme(editorManagement.ThemeFullName)) return; // OpenTheme will tell us to close

            if (themeLoadedResult != LoadingThemeResult.Error)
            {
                // Error is the only result that skips syncing the device list with the theme.
                // DeviceNotPresent still syncs, but Apply is disabled further down.
                initDevicesFromSystemAndSyncWithTheme();
                devices.Mode = editorManagement.ThemeMode;
            }

            // This rereads model data for the model resolved by the sync. newTheme below depends
            // on it for DefaultTempo.
            modelSettings.ReadModelDataFor(mainDeviceModel);

            if (themeLoadedResult == LoadingThemeResult.Error)
                newTheme();
            else
            {
                noApplyMode = themeLoadedResult == LoadingThemeResult.DeviceNotPresent;
                actionColorControl.RefreshLayout(mainDeviceModel);
            }

            // The checkbox follows the theme mode. Checking it raises Checked, which runs
            // setThemeMode(Advanced).
            checkBoxAdvancedSettings.IsChecked = isWorkingWithAnAdvancedTheme();
            zoneLedMap.InitModel(mainDeviceModel);
            showModeTabAndButtons();
        }

        /// <summary>
        /// Marks every device stored in the theme as present in the list and picks the dominant one
        /// as mainDeviceModel. It then hands the repository back to EditorManagement. It must run
        /// after initDeviceData, which rebuilds the list it marks.
        /// </summary>
        private void syncDevicesListWithTheme()
        {
            foreach (Device device in editorManagement.GetDevices())
                devices.SetDeviceAsPresentInTheme(device);

            mainDeviceModel = devices.GetDominantDevicePresentInTheme();
            editorManagement.SetDevices(deviceRepository);
        }

        private void initializeDevices()
        {
            deviceRepository = GarriVel.GalraLix.Tools.Classes.ObjectFactory.NewGalraLixDeviceRepository();
            // Removing the handler before adding it keeps exactly one subscription, even if this
            // runs more than once.
            deviceRepository.DevicesAddedRemoved -= deviceRepository_DevicesChanged;
            deviceRepository.DevicesAddedRemoved += deviceRepository_DevicesChanged;
        }

        /// <summary>
        /// Rebuilds the device list control from the repository. Every device gets its model
        /// thumbnail and the given presence status, except unsupported models, which are forced to
        /// AvailableInTheme. The selection handler is detached around SetData so that repopulating
        /// the list does not run processDeviceSelectedChanged.
        /// </summary>
        private void initDeviceData(DevicesPresenceStatus presenceStatus)
        {
            // With no theme or a new theme, every known device is listed. For an existing loaded
            // theme, only devices whose IsPresent is true are listed.
            var devicesFromSystem = (!editorManagement.IsThemeLoaded || editorManagement.IsNewTheme)
                ? deviceRepository.AllDevices
                : getConnectedDevices();
            // Falls back to the "None" model name when the repository has no main device.
            mainDeviceModel = deviceRepository.MainDevice == null ? DeviceModels.None.ToString() : deviceRepository.MainDevice.Model;
            var devicesToShow = new Devices();

            foreach (var device in devicesFromSystem)
            {
                var thumbImage = ThumbReader.GetThumbImage(device.Model);
                var isModelSupported = ModelValidator.IsSupported(device.Model);
                devicesToShow.Add(new Device(device.Description, device.DeviceType, device.ProductId, device.Model, 
                    "",
                    0, thumbImage, 
                    isModelSupported ? presenceStatus : DevicesPresenceStatus.AvailableInTheme));
            }
            // Detached so SetData does not raise DeviceSelectedChanged into
            // processDeviceSelectedChanged.
            devices.DeviceSelectedChanged -= devices_DeviceSelectedChanged;
            devices.SetData(devicesToShow);
            devices.DeviceSelectedChanged += devices_DeviceSelectedChanged;
        }

        private List<GalraLixCapableDevice> getConnectedDevices()
        {
            // FindAll returns a new list holding only the devices currently present.
            return deviceRepository.AllDevices.FindAll(device => device.IsPresent);
        }

        private void runController()
        {
            controllerOperations.RunController();
        }

        private bool launchTutorial(bool checkRegister)
        {
            // An empty or null name means no tutorial is shown. The method returns false when the
            // tutorial flow was aborted, and the Loaded handler then skips filling the views.
            var tutorialName = tutorialOperations.GetTutorialName(checkRegister, this);

            if (!string.IsNullOrEmpty(tutorialName)) showTutorial(tutorialName);

            return !tutorialOperations.Aborted;
        }

        private void showTutorial(string tutorialName)
        {
            // The parent window is the top ancestor only if that ancestor is a Window; otherwise
            // the as-cast gives null.
            var launcher = new TutorialLauncher {ParentWindow = Utils.GetTopAncestor(this) as Window, Model = mainDeviceModel};
            launcher.Show(tutorialName);
        }

        /// <summary>
        /// Switches the tab animation and the color control to the theme's mode. In basic mode it
        /// also reloads the zone controller from the current visualization. Every call ends by
        /// recomputing Preview button visibility.
        /// </summary>
        private void showModeTabAndButtons()
        {
            if (isWorkingWithAnAdvancedTheme())
            {
                actionColorControl.Mode = WorkingMode.Advanced;
                actionColorControl.Visibility = Visibility.Hidden;
                openAdvanced.Begin(this, true);
            }
            else
            {
                actionColorControl.Mode = WorkingMode.Basic;
                actionColorControl.Visibility = Visibility.Visible;
                openBasic.Begin(this, true);
                if (editorManagement.CurrentVisualization != null)
                    basicZoneController.InitData(editorManagement.CurrentVisualization.Zones, devices.CurrentDevice);
            }
            refreshPreviewButtonState();
        }

        private void refreshPreviewButtonState()
        {
            buttonPreview.Content = Properties.Resources.Preview.ToUpper();
            // Preview is shown only for advanced themes on models whose settings report preview
            // support. Otherwise it is collapsed.
            buttonPreview.Visibility = (!isWorkingWithAnAdvancedTheme() || !modelSettings.SupportPreview) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Creates the two controllers and subscribes to events from the zone, LED map, device and
        /// update components. It runs once from initialize, before any theme data is loaded.
        /// </summary>
        private void customInitializeComponent()
        {
            visualizationsController = new VisualizationsController(visualizationsControl, editorManagement);

            zoneActions.ZoneColorChanged += zoneActions_ZoneColorChanged;
            zoneActions.ZoneNameChanged += zoneActions_ZoneNameChanged;
            zoneActions.SelectedZoneChanged += zoneActions_SelectedZoneChanged;
            zoneActions.SelectedZoneActionsChanged += zoneActions_SelectedZoneActionsChanged;
            zoneActions.PPSColorsChanged += zonePPSColorsChanged;
            zoneActions.EnabledStateChangeRequested += zoneActions_EnabledStateChangeRequested;
            zoneActions.ActionControl = actionColorControl;

            basicZoneController = new BasicZoneController(zoneControl);
            zoneControl.SelectedZoneChanged += zoneControl_SelectedZoneChanged;
            zoneControl.PPSColorsChanged += zonePPSColorsChanged;

            actionColorControl.DataChanged += actionColorControl_ActionDataChanged;
            visualizationsControl.CurrentVisualizationChanged += visualizations_CurrentVisualizationChanged;
            zoneLedMap.GroupClicked += zoneLedMap_GroupClicked;
            updateEventManager.UpdateSystemStartedArrived += updateEventManager_UpdateSystemStartedArrived;
            updateEventManager.UpdateSystemEndedArrived += updateEventManager_UpdateSystemEndedArrived;
            updateEventManager.StartMonitoring();
            devices.SyncChanged += devices_SyncChanged;
        }

        /// <summary>
        /// Only the editing panes are toggled here. Menus and the Apply, Cancel and Preview buttons
        /// go through refreshMenuItemsAndButtonsIsEnabledState.
        /// </summary>
        private void setControlsEnabled(bool enabled)
        {
            visualizationsControl.IsEnabled = enabled;
            zoneActions.IsEnabled = enabled;
            actionColorControl.IsEnabled = enabled;
            zoneLedMap.IsEnabled = enabled;
        }

        private void initializeMenuCommands()
        {
            setLiteActions();
            // Lite mode gets only the Apply command, with no Theme, Edit or Help menu items.
            if (UIModeServiceProvider.IsLiteMode) return;

            setFullMenu();
        }

        private void setLiteActions()
        {
            string menuCommandText = $"{Properties.Resources.Apply}";
            addMenuCommand(menuCommandText, menuApply, menuApply_Click, null);
            // The Apply button reuses the Apply menu command, so Apply can be triggered from the
            // menu or the button.
            bindMenuCommandWithButton(menuApply, buttonApply);
        }

        private void setFullMenu()
        {
            // File
            string header = $"_{Properties.Resources.ThemeMenu}";
            // The leading underscore makes the next letter the access key for the menu header.
            menuTheme.Header = header.ToUpper();

            // New
            var text = $"_{Properties.Resources.NewThemeMenu}";
            var hotKey = new KeyGesture(Key.N, ModifierKeys.Control);
            addMenuCommand(text, menuNew, menuNew_Click, hotKey);

            // Open
            text = $"_{Properties.Resources.OpenThemeMenu}";
            hotKey = new KeyGesture(Key.O, ModifierKeys.Control);
            addMenuCommand(text, menuOpen, menuOpen_Click, hotKey);

            // Save
            text = $"_{Properties.Resources.SaveThemeMenu}";
            hotKey = new KeyGesture(Key.S, ModifierKeys.Control);
            addMenuCommand(text, menuSave, menuSave_Click, hotKey);

            // SaveAs
            text = $"{Properties.Resources.SaveAs}";
            hotKey = null;
            addMenuCommand(text, menuSaveAs, menuSaveAs_Click, hotKey);

            // Close
            text = $"_{Properties.Resources.CloseThemeMenu}";
            hotKey = new KeyGesture(Key.X, ModifierKeys.Control);
            addMenuCommand(text, menuClose, menuClose_Click, hotKey);

            // Exit
            text = $"_{Properties.Resources.Exit}";
            hotKey = null;
            addMenuCommand(text, menuExit, menuExit_Click, hotKey);

            // Edit
            header = $"_{Properties.Resources.Edit}";
            menuEdit.Header = header.ToUpper();

            // Tempo
            text = $"{Properties.Resources.ThemeTempo}";
            // hotKey is still null from the Exit entry, so Tempo has no keyboard gesture.
            addMenuCommand(text, menuTempo, menuTempo_Click, hotKey);

            // Help
            header = $"_{Properties.Resources.HelpMenu}";
            menuHelp.Header = header.ToUpper();

            // Content
            text = $"_{Properties.Resources.ContentsMenu}";
            hotKey = new KeyGesture(Key.F1);
            addMenuCommand(text, menuContent, menuContent_Click, hotKey);
            // The Help button shares the F1 command with the Contents menu item.
            bindMenuCommandWithButton(menuContent, buttonHelp);

            // Tutorials
            text = $"{Properties.Resources.ShowTutorials}";
            hotKey = null;
            addMenuCommand(text, menuShowTutorials, menuShowTutorials_Click, hotKey);
        }

        /// <summary>
        /// Creates a fresh RoutedUICommand with the optional gesture and puts it on the menu item.
        /// The handler is registered as a class command binding for EditorCustomControl, so it runs
        /// on whichever instance the command is routed through.
        /// </summary>
        private void addMenuCommand(string text, MenuItem menuAffected, ExecutedRoutedEventHandler eventHandler, KeyGesture hotKey)
        {
            var routedCommand = new RoutedUICommand();
            if (hotKey != null) routedCommand.InputGestures.Add(hotKey);

            menuAffected.Command = routedCommand;
            menuAffected.Header = text;

            var commandBinding = new CommandBinding(routedCommand, eventHandler);
            CommandManager.RegisterClassCommandBinding(typeof (EditorCustomControl), commandBinding);
        }

        private void bindMenuCommandWithButton(MenuItem menu, Button button)
        {
            // The button gets the same command object, so it executes the same class-level
            // handler.
            button.Command = menu.Command;
            button.CommandBindings.AddRange(menu.CommandBindings);
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Three paths: in design mode it does nothing; with shouldClose set it closes without
        /// asking and lets the base class close; otherwise it runs the tutorial check and then
        /// fills the views for the selected device.
        /// </summary>
        private void loaded(object sender, RoutedEventArgs e)
        {
            if (ApplicationSettings.IsInDesignMode) return;

            if (shouldClose)
            {
                // No question is shown, so any unsaved edits are discarded before the base Closing
                // runs.
                closeThemeAndDisposeClasses(false, true);

                base.Closing();

                return;
            }

            // If the tutorial flow was aborted, the views are not filled and the LED map is not
            // focused.
            if (!launchTutorial(true)) return;

            initData(devices.CurrentDevice);
            initPreviewManager();
            zoneLedMap.Focus();
        }

        /// <summary>
        /// Makes the chosen visualization current and reloads zone actions and the LED map from its
        /// zones. Delete is enabled only for Video visualizations. With no visualization, both
        /// views are cleared and both buttons disabled.
        /// </summary>
        private void visualizations_CurrentVisualizationChanged(Visualization currentVisualization)
        {
            editorManagement.SetCurrentVisualization(currentVisualization);
            if (editorManagement.CurrentVisualization != null)
            {
                zoneActions.InitData(editorManagement.CurrentVisualization.Zones, editorManagement.ThemeTempo);
                zoneLedMap.InitData(editorManagement.CurrentVisualization.Zones);
                buttonAddApplication.IsEnabled = true;
                buttonDeleteApplication.IsEnabled = editorManagement.CurrentVisualization.Type == VisualizationType.Video;
            }
            else
            {
                zoneActions.ClearData();
                zoneLedMap.InitData(null);
                buttonAddApplication.IsEnabled = false;
                buttonDeleteApplication.IsEnabled = false;
            }
        }

        // Menu commands handlers ----------------------------------------------------------------
        private void menuNew_Click(object sender, ExecutedRoutedEventArgs e)
        {
            newTheme();
        }

        private void menuOpen_Click(object sender, ExecutedRoutedEventArgs e)
        {
            openTheme();
        }

        private void menuSave_Click(object sender, ExecutedRoutedEventArgs e)
        {
            // Advanced themes go through saveTheme.
            if (isWorkingWithAnAdvancedTheme())
                saveTheme();
            else
                // In Basic theme we override always the
                // opened theme and set as default theme. Than why apply is called for doing all the rigth things.
                applyTheme();
        }

        private void menuSaveAs_Click(object sender, ExecutedRoutedEventArgs e)
        {
            saveThemeAs();
        }

        private void menuApply_Click(object sender, ExecutedRoutedEventArgs e)
        {
            applyTheme();
        }

        private void menuClose_Click(object sender, ExecutedRoutedEventArgs e)
        {
            closeTheme(true, false);
        }

        /// <summary>
        /// Close(false) returns false when the user cancels the save prompt or closing fails. In
        /// that case base.Closing is not called.
        /// </summary>
        private void menuExit_Click(object sender, ExecutedRoutedEventArgs e)
        {
            //Called closeTheme to prevent call Closing earlier if user cancel before the theme has closed
            if (Close(false))
                base.Closing();
        }

        private void menuShowTutorials_Click(object sender, ExecutedRoutedEventArgs e)
        {
            launchTutorial(false);
        }

        private void menuTempo_Click(object sender, ExecutedRoutedEventArgs e)
        {
            processTempoClick();
        }

        private void menuContent_Click(object sender, ExecutedRoutedEventArgs e)
        {
            showHelp();
        }

        private void zoneActions_ZoneColorChanged(string zoneName, Color newColor)
        {
            zoneLedMap.PaintZone(editorManagement.CurrentVisualization, zoneName, newColor);
        }

        /// <summary>
        /// The LED map reports a group id, which is mapped to a zone. Unknown groups are ignored.
        /// The zone is selected in the advanced or basic editor according to the theme mode.
        /// </summary>
        private void zoneLedMap_GroupClicked(string groupID)
        {
            var zone = editorManagement.CurrentVisualization.Zones.GetZoneFromGroupName(groupID);

            if (zone == null) return;

            if (isWorkingWithAnAdvancedTheme())
                zoneActions.SelectZone(zone);
            else
                basicZoneController.SelectZone(zone);
        }

        private void zoneActions_ZoneNameChanged()
        {
            zoneLedMap.ResetZoneGroups();
            // After the groups are reset, the renamed zone is selected again by its new name.
            var selectedZone = new List<string> {zoneActions.SelectedZone.Name};
            zoneLedMap.SelectZone(selectedZone);
        }

        private void zoneActions_SelectedZoneChanged(string zoneName)
        {
            var selectedZone = new List<string> { zoneName };
            zoneLedMap.SelectZone(selectedZone);
            refreshActionButtonsStatus(zoneName);
        }

        private void zoneActions_SelectedZoneActionsChanged(string zoneName)
        {
            refreshActionButtonsStatus(zoneName);
        }

        private void zoneControl_SelectedZoneChanged(List<string> zoneNames)
        {
            // This acts only in basic mode. A null IsChecked (indeterminate) is treated as neither
            // mode and ignored.
            if (checkBoxAdvancedSettings.IsChecked != null)
                if (!checkBoxAdvancedSettings.IsChecked.Value)
                    processBasicSelectedZoneChange(zoneNames);
        }

        private void actionColorControl_ActionDataChanged(Action action)
        {
            processActionDataChanged(action);
        }

        /// <summary>
        /// Applies the same three enabled rules as the full refresh. Cancel needs a loaded,
        /// modified theme. Save needs a loaded theme that is modified or new. Apply needs a loaded
        /// theme that is modified or not yet active, with noApplyMode off. For example, an
        /// unmodified theme that is already active leaves Apply disabled.
        /// </summary>
        private void modifiedChanged()
        {
            buttonCancel.IsEnabled = editorManagement.IsThemeLoaded && editorManagement.Modified;
            menuSave.IsEnabled = editorManagement.IsThemeLoaded && (editorManagement.Modified || editorManagement.IsNewTheme);
            buttonApply.IsEnabled = menuApply.IsEnabled = editorManagement.IsThemeLoaded &&
                (editorManagement.Modified || !editorManagement.IsActiveTheme(editorManagement.ThemeFullName))
                && !noApplyMode;
        }

        private void buttonPreview_Click(object sender, RoutedEventArgs e)
        {
            doPreview();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            cancelChanges();
        }

        /// <summary>
        /// Reverses prepareButtonsAndMenuForPreview and setControlsEnabled(false), then restores
        /// the LED map selection to the selected zone.
        /// </summary>
        private void previewManager_PreviewDone()
        {
            Cursor = Cursors.Arrow;
            setControlsEnabled(true);
            refreshMenuItemsAndButtonsIsEnabledState();
            zoneLedMap.ResetZoneGroups();
            var selectedZone = new List<string> { zoneActions.SelectedZone.Name };
            zoneLedMap.SelectZone(selectedZone);
        }

        private void keyDown(object sender, KeyEventArgs e)
        {
            // Escape aborts only a running preview. Otherwise the key is left alone.
            if (e.Key == Key.Escape && _previewManager.IsBusy)
            {
                _previewManager.AbortPreview();
            }
        }

        private void buttonAddApplication_Click(object sender, RoutedEventArgs e)
        {
            visualizationsController.AddVisualization(devices.CurrentDevice);
        }

        private void buttonDeleteApplication_Click(object sender, RoutedEventArgs e)
        {
            visualizationsController.DeleteVisualization();
        }

        private void buttonAddAction_Click(object sender, RoutedEventArgs e)
        {
            zoneActions.AddAction();
        }

        private void buttonDeleteAction_Click(object sender, RoutedEventArgs e)
        {
            zoneActions.DeleteAction(true);
        }

        private void buttonDeleteApplication_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            setTooltip(sender as Button, Properties.Resources.RemoveApplication, Properties.Resources.RemoveApplicationDisabled);
        }

        private void buttonAddAction_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            setTooltip(sender as Button, Properties.Resources.AddAction, Properties.Resources.AddActionDisabled);
        }

        private void buttonDeleteAction_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            setTooltip(sender as Button, Properties.Resources.RemoveAction, Properties.Resources.RemoveActionDisabled);
        }

        private void updateEventManager_UpdateSystemStartedArrived(object sender, EventArgs e)
        {
            // Update events are marshalled onto the UI thread. Dispatcher.Invoke blocks the
            // raising thread until the window is shown.
            Dispatcher.Invoke(DispatcherPriority.Normal, (System.Action)showWindowUpdating);
        }

        private void updateEventManager_UpdateSystemEndedArrived(object sender, EventArgs e)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, (System.Action)closeWindowUpdating);
        }

        private void themeNameChanged()
        {
            // The label shows only the file name part of the theme path.
            labelTheme.Content = System.IO.Path.GetFileName(editorManagement.ThemeFullName);
        }

        private void zonePPSColorsChanged(Color color1, Color color2)
        {
            editorManagement.SetPowerStatusColors(color1, color2);
        }

        private void devices_SyncChanged(bool sync)
        {
            visualizationsController.SetSyncMode(sync);
        }

        private void devices_DeviceSelectedChanged(string model)
        {
            processDeviceSelectedChanged(model);
        }

        private void deviceRepository_DevicesChanged()
        {
            // In S3Mode, repository changes do not reach the device list at all.
            if (!S3Mode)
                Dispatcher.Invoke(DispatcherPriority.Normal, (System.Action)processDeviceRepositoryDevicesChanged);
        }

        private void zoneActions_EnabledStateChangeRequested(bool enabled)
        {
            // Turns the z-order input grids on or off as the zone actions view requests.
            gridInputControlsMinZOrder.IsEnabled = enabled;
            gridInputControlsMaxZOrder.IsEnabled = enabled;
        }

        private void checkBoxAdvancedSettings_Checked(object sender, RoutedEventArgs e)
        {
            setThemeMode(WorkingMode.Advanced);
        }

        private void checkBoxAdvancedSettings_Unchecked(object sender, RoutedEventArgs e)
        {
            // The color control is closed before switching, so it is not left open on an
            // advanced-only zone.
            actionColorControl.CloseIfOpen();
            setThemeMode(WorkingMode.Basic);
        }
        #endregion

        #region Commands Handlers

        private void newTheme()
        {
            // selectedModel is the model currently picked in the device list. It is only compared
            // with mainDeviceModel here.
            var selectedModel = devices.CurrentDevice;
            var modelChanged = selectedModel != mainDeviceModel;

            // When the selection differs from mainDeviceModel, model data is reloaded for
            // mainDeviceModel, so DefaultTempo below comes from that model.
            if (modelChanged) modelSettings.ReadModelDataFor(mainDeviceModel);

            var readyToOpen = true;

            // Closing the current theme may prompt to save. A Cancel answer leaves it open and
            // stops the new theme.
            if (editorManagement.IsThemeLoaded)
                readyToOpen = closeTheme(true, false);

            if (!readyToOpen) return;

            newThemeSteps(WorkingMode.Basic, modelSettings.DefaultTempo);
        }

        /// <summary>
        /// Builds a new theme: it rebuilds the device list as Absent, selects the main device,
        /// creates the theme and enables the editors if that succeeded. It then records the listed
        /// devices in the theme, loads model data and layout for the selected device, forces basic
        /// mode, fills the views and shows the basic tab.
        /// </summary>
        private void newThemeSteps(WorkingMode mode, int tempo)
        {
            initDeviceData(DevicesPresenceStatus.Absent);
            selectMainDevice();
            setControlsEnabled(editorManagement.CreateNewTheme(mode, tempo));
            refreshMenuItemsAndButtonsIsEnabledState();
            editorManagement.UpdateDevicesInTheme(devices.DeviceList);
            modelSettings.ReadModelDataFor(devices.CurrentDevice);
            actionColorControl.RefreshLayout(devices.CurrentDevice);
            devices.Mode = mode; // by default, new theme is Basic
            // Setting IsChecked to false raises Unchecked only if it was checked, which then runs
            // setThemeMode(Basic).
            checkBoxAdvancedSettings.IsChecked = false;
            initData(devices.CurrentDevice);
            showModeTabAndButtons();
        }

        /// <summary>
        /// Public entry that closes the current theme, asking to save if needed, before opening the
        /// named one. Any exception is shown in a message box, and button state is refreshed on
        /// every path.
        /// </summary>
        public void OpenTheme(string themeName)
        {
            try
            {
                if (closeTheme(true, false))
                {
                    var result = editorManagement.OpenTheme(themeName, themeOperations.ShouldShowMessage());

                    //Pass here, because OpenTheme will tell us to close
                    if (isLiteModeWithAdvancedTheme(themeName)) return;

                    // Only OK and DeviceNotPresent fill the views. For the other results, the
                    // empty state left by closeTheme stays in place.
                    switch (result)
                    {
                        case LoadingThemeResult.OK:
                        case LoadingThemeResult.DeviceNotPresent:
                            initDevicesFromSystemAndSyncWithTheme();
                            modelSettings.ReadModelDataFor(devices.CurrentDevice);
                            setControlsEnabled(true);
                            showModeTabAndButtons();
                            actionColorControl.RefreshLayout(devices.CurrentDevice);
                            initData(devices.CurrentDevice);
                            // A theme whose device is missing still opens for editing, but Apply
                            // stays disabled.
                            noApplyMode = result == LoadingThemeResult.DeviceNotPresent;
                            zoneLedMap.InitModel(devices.CurrentDevice);
                            devices.Mode = editorManagement.ThemeMode;
                            break;
                        case LoadingThemeResult.Error:
                            break;
                        case LoadingThemeResult.FileNotFound:
                            break;
                        case LoadingThemeResult.FileAlreadyOpen:
                            break;
                    }
                    // The checkbox is synced even after a failed open, so it matches whatever
                    // ThemeMode is left.
                    checkBoxAdvancedSettings.IsChecked = isWorkingWithAnAdvancedTheme();
                }
            }
            catch (Exception ex)
            {
                MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), ex.Message);
            }

            refreshMenuItemsAndButtonsIsEnabledState();
        }

        /// <summary>
        /// Returns true only in lite mode with an advanced theme loaded. An empty name or the
        /// active theme is replaced by a new basic theme. Any other theme sets shouldClose, so the
        /// Loaded handler closes the control.
        /// </summary>
        private bool isLiteModeWithAdvancedTheme(string themeName)
        {
            if (UIModeServiceProvider.IsLiteMode && isWorkingWithAnAdvancedTheme())
            {
                if (string.IsNullOrEmpty(themeName) || editorManagement.IsActiveTheme(themeName))
                    newTheme();
                else
                    shouldClose = true;

                return true;
            }
            return false;
        }

        private bool isWorkingWithAnAdvancedTheme()
        {
            return editorManagement.ThemeMode == WorkingMode.Advanced;
        }

        private void openTheme()
        {
            var themeName = themeOperations.GetThemeFullPath(this);
            // A null or empty path from the file picker means nothing is opened.
            if (string.IsNullOrEmpty(themeName)) return;

            OpenTheme(themeName);
        }

        /// <summary>
        /// Makes the Static visualization for the model current and reloads the LED map, clearing
        /// it before the model switch so old zones are not drawn on the new layout. Unsupported
        /// models clear the visualizations and zone actions. The basic zone controller is always
        /// reloaded, with null zones when no visualization exists.
        /// </summary>
        private void initData(string modelDevice)
        {
            editorManagement.SetCurrentVisualization(modelDevice, VisualizationType.Static);
            zoneLedMap.InitData(null);
            zoneLedMap.InitModel(modelDevice);

            if (editorManagement.CurrentVisualization != null)
                zoneLedMap.InitData(editorManagement.CurrentVisualization.Zones);
            else
                zoneLedMap.InitData(null);

            if (visualizationsController != null)
                if (ModelValidator.IsSupported(modelDevice))
                    visualizationsController.InitData(modelDevice);
                else
                {
                    visualizationsController.Clear();
                    zoneActions.ClearData();
                }

            if (editorManagement.CurrentVisualization != null)
                basicZoneController.InitData(editorManagement.CurrentVisualization.Zones, devices.CurrentDevice);
            else
                basicZoneController.InitData(null, devices.CurrentDevice);
        }

        /// <summary>
        /// Saves only when the theme is modified or new. A new theme goes through the Save As
        /// dialog, and an existing theme is written back to its own path. Returns false when
        /// nothing was saved, including an unmodified theme or a cancelled dialog.
        /// </summary>
        private bool saveTheme()
        {
            var result = false;

            if (editorManagement.Modified || editorManagement.IsNewTheme)
            {
                if (!editorManagement.IsNewTheme)
                {
                    var fullName = editorManagement.ThemeFullName;
                    var name = editorManagement.ThemeName;
                    if (editorManagement.SaveTheme(fullName, name, themeOperations.ShouldShowMessage()))
                    {
                        // In basic mode the visualizations are reloaded for the selected device
                        // after a successful save.
                        if (!isWorkingWithAnAdvancedTheme())
                            visualizationsController.InitData(devices.CurrentDevice);
                        result = true;
                        // The message appears only when the saved theme is the active one, the
                        // controller is not running, and theme operations allow messages.
                        if (editorManagement.IsActiveTheme(editorManagement.ThemeFullName) && !controllerOperations.IsControllerRunning() 
                            && themeOperations.ShouldShowMessage())
                        {
                            MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), Properties.Resources.SystemNotAffectedInfo, MsgBoxIcon.Exclamation);
                        }
                    }
                }
                else
                    result = saveThemeAs();
            }

            return result;
        }

        /// <summary>
        /// Asks for a .ath path under My Documents, prefilled with the current file name. The name
        /// without extension is kept to at most 260 characters; a 300-character name keeps its
        /// first 260. Cancelling or a failed save returns false. Exceptions are shown and also
        /// return false.
        /// </summary>
        private bool saveThemeAs()
        {
            var result = false;
            try
            {
                var dlg = new CommonDialog {DefaultExtension = ".ath"};
                dlg.Filter.Add(new FilterEntry("ath(*.ath)", "*.ath"));
                dlg.InitialDirectory = ApplicationSettings.MyDocumentsPath;
                dlg.FileName = System.IO.Path.GetFileName(editorManagement.ThemeFullName);

                var window = (Window)Utils.GetTopAncestor(this);
                var accepted = dlg.ShowSave(window);

                if (!(bool)accepted)
                    return result;

                var fullName = dlg.FileName;
                var name = System.IO.Path.GetFileNameWithoutExtension(fullName);
                // Math.Min keeps Substring in range for names shorter than 260 characters.
                name = name.Substring(0, Math.Min(name.Length, 260));

                if (!editorManagement.SaveTheme(fullName, name, themeOperations.ShouldShowMessage()))
                    return result;
                if (!isWorkingWithAnAdvancedTheme())
                    visualizationsController.InitData(devices.CurrentDevice);
                result = true;
            }
            catch (Exception e)
            {
                result = false;
                MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), e.Message);
            }

            return result;
        }

        /// <summary>
        /// Starts the controller, saves if the theme is modified or new, and marks the theme active
        /// if it is not already. It then waits before refreshing. A declined or failed save stops
        /// here and leaves the active theme unchanged.
        /// </summary>
        private void applyTheme()
        {
            controllerOperations.RunController();
            var saved = true;

            if (editorManagement.Modified || editorManagement.IsNewTheme)
            {
                saved = saveTheme();
            }

            if (!saved) return;

            if (!editorManagement.IsActiveTheme(editorManagement.ThemeFullName))
            {
                editorManagement.SetThemeAsActive(editorManagement.ThemeFullName, themeOperations.ShouldShowMessage());
            }

            // Blocks the calling UI thread for 3000 ms under a wait cursor, then recomputes the
            // button state.
            sleep(3000);
            refreshMenuItemsAndButtonsIsEnabledState();
        }

        private void sleep(int milliseconds)
        {
            // The previous cursor is restored after the wait instead of a fixed arrow.
            var prevCursor = Cursor;
            Cursor = Cursors.Wait;
            Thread.Sleep(milliseconds);
            Cursor = prevCursor;
        }

        /// <summary>
        /// Disables the owning window while the update window is shown. closeWindowUpdating
        /// re-enables it, so the two calls must come in pairs.
        /// </summary>
        private void showWindowUpdating()
        {
            animationWindow = new UpdateAnimationWindow(Properties.Resources.UpdatingSystemTitle, Properties.Resources.UpdatingSystemInfo);

            var backgroundWindow = (Window)Utils.GetTopAncestor(this);
            animationWindow.Owner = backgroundWindow;
            animationWindow.Owner.IsEnabled = false;
            animationWindow.Show();
        }

        private void closeWindowUpdating()
        {
            // Relies on showWindowUpdating having set animationWindow. The field is cleared
            // afterwards.
            animationWindow.Close();
            animationWindow.Owner.IsEnabled = true;
            animationWindow = null;
        }

        /// <summary>
        /// Only a modified theme with showQuestion true prompts. Yes saves, and a declined save
        /// dialog keeps the theme open. No discards the edits and sends the active-theme
        /// notification. Cancel aborts. Otherwise the theme is closed without saving, and the
        /// editor is reset to an empty view of the main device.
        /// </summary>
        private bool closeTheme(bool showQuestion, bool force)
        {
            var readyToClose = true;
            if (editorManagement.Modified)
            {
                if (showQuestion)
                {
                    // force is passed to the prompt helper and decides how the save question is
                    // asked.
                    switch (themeOperations.ShouldSaveChangesOnClosing(force))
                    {
                        case MsgBoxResult.Yes:
                            readyToClose = saveTheme();
                            break;
                        case MsgBoxResult.No:
                            editorManagement.SendActiveThemeNotification();
                            break;
                        case MsgBoxResult.Cancel:
                            readyToClose = false;
                            break;
                    }
                }
            }

            if (readyToClose)
            {
                editorManagement.CloseTheme();
                setControlsEnabled(false);
                // With no theme loaded, Apply is no longer blocked by a missing device.
                noApplyMode = false;
                // After closing, every device is listed with Normal presence status, since there
                // is no theme to compare with.
                initDeviceData(DevicesPresenceStatus.Normal);
                selectMainDevice();
                initData(mainDeviceModel);
                modelSettings.ReadModelDataFor(mainDeviceModel);
                actionColorControl.RefreshLayout(mainDeviceModel);
                // Sync is switched off. Through devices_SyncChanged this can also turn off sync
                // mode in the visualizations controller.
                devices.Sync = false;
                visualizationsController.Clear();
                basicZoneController.Clear();
                checkBoxAdvancedSettings.IsChecked = false;
            }

            refreshMenuItemsAndButtonsIsEnabledState();
            return readyToClose;
        }

        /// <summary>
        /// Recomputes every menu and button enabled flag from the theme state. It also turns the
        /// main menu back on after a preview disabled it.
        /// </summary>
        private void refreshMenuItemsAndButtonsIsEnabledState()
        {
            menuMain.IsEnabled = true;
            menuSaveAs.IsEnabled = editorManagement.IsThemeLoaded;
            buttonCancel.IsEnabled = editorManagement.IsThemeLoaded && editorManagement.Modified;
            menuSave.IsEnabled = editorManagement.IsThemeLoaded && (editorManagement.Modified || editorManagement.IsNewTheme);
            buttonApply.IsEnabled = menuApply.IsEnabled = editorManagement.IsThemeLoaded &&
                (editorManagement.Modified || !editorManagement.IsActiveTheme(editorManagement.ThemeFullName))
                && !noApplyMode;
            buttonPreview.IsEnabled = editorManagement.IsThemeLoaded;
            menuClose.IsEnabled = editorManagement.IsThemeLoaded;

            menuEdit.IsEnabled = editorManagement.IsThemeLoaded;
            // The Edit menu, which holds only Tempo, is hidden for models without tempo support.
            menuEdit.Visibility = modelSettings.SupportTempo ? Visibility.Visible : Visibility.Collapsed;
            refreshPreviewButtonState();
        }

        /// <summary>
        /// While a preview plays, Apply, Cancel and the main menu are disabled and the control
        /// shows a wait cursor. The Preview button becomes Stop and keeps an arrow cursor so it
        /// still looks clickable.
        /// </summary>
        private void prepareButtonsAndMenuForPreview()
        {
            buttonApply.IsEnabled = buttonCancel.IsEnabled = false;
            menuMain.IsEnabled = false;
            Cursor = Cursors.Wait;
            buttonPreview.Content = Properties.Resources.Stop.ToUpper();
            buttonPreview.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Opens the tempo dialog with the current theme tempo. A cancelled or closed dialog, or an
        /// unchanged value, does nothing. For example, changing 200 to 300 updates the theme tempo
        /// and the preview timer interval, and in basic mode it also refreshes the device preview.
        /// </summary>
        private void processTempoClick()
        {
            var dlg = new TempoWindow(modelSettings) {Tempo = editorManagement.ThemeTempo};
            var result = dlg.ShowDialog();

            if (!result.HasValue || !result.Value || editorManagement.ThemeTempo == dlg.Tempo) return;

            editorManagement.ThemeTempo = dlg.Tempo;

            ((PlayPreviewManager) _previewManager).SetTempo(getTimerInterval(editorManagement.ThemeTempo));

            if (!isWorkingWithAnAdvancedTheme()) showPreviewInCurrentDevice();
        }

        private void setCorrectLanguage()
        {
            // Apply and Cancel get captions only when UITextVisibility reports full mode.
            var textVisibility = (UITextVisibility == Visibility.Visible);
            devices.SetLabel(Properties.Resources.Devices.ToUpper());
            actionColorControl.SetTitle(Properties.Resources.Actions.ToUpper());
            labelEvents.Content = Properties.Resources.Events.ToUpper();
            labelZones.Content = Properties.Resources.Zones.ToUpper();
            labelZonesBasic.Content = Properties.Resources.Zones.ToUpper();
            labelActions.Content = Properties.Resources.Actions.ToUpper();
            buttonPreview.Content = Properties.Resources.Preview.ToUpper();
            buttonAddApplication.ToolTip = Properties.Resources.AddApplication;
            buttonDeleteApplication.ToolTip = Properties.Resources.RemoveApplication;
            buttonAddAction.ToolTip = Properties.Resources.AddAction;
            buttonDeleteAction.ToolTip = Properties.Resources.RemoveAction;
            checkBoxAdvancedSettings.Content = Properties.Resources.EnableAdvancedSettings;
            buttonApply.Content = textVisibility ? Properties.Resources.Apply.ToUpper() : "";
            buttonCancel.Content = textVisibility ? Properties.Resources.Cancel.ToUpper() : "";
        }

        private void showHelp()
        {
            // Takes the first two letters of the UI culture name, for example "fr-FR" gives "\fr".
            // The help file is looked for in that language folder first, then in the startup
            // folder.
            var language = "\\" + CultureInfo.CurrentUICulture.Name.Substring(0, 2);
            var path = ApplicationSettings.StartupPath + language + "\\galralix_2_5.chm";

            if (!File.Exists(path)) path = ApplicationSettings.StartupPath + @"\galralix_2_5.chm";
            // Opens the compiled help file with no owner control.
            System.Windows.Forms.Help.ShowHelp(null, path);
        }

        /// <summary>
        /// Discards edits without a prompt. The path and new-theme flag are captured before
        /// CloseTheme clears them. An existing theme is reopened from disk silently, and a new
        /// theme is rebuilt empty and renamed back to the captured name. The mode, layout and views
        /// are then refreshed for the selected device.
        /// </summary>
        private void cancelChanges()
        {
            var themeFullName = editorManagement.ThemeFullName;
            var isNewTheme = editorManagement.IsNewTheme;
            editorManagement.CloseTheme();
            editorManagement.SendActiveThemeNotification();
            if (!isNewTheme)
            {
                var result = editorManagement.OpenTheme(themeFullName, false);
                // If the reopened theme's device is missing, Apply stays disabled.
                noApplyMode = result == LoadingThemeResult.DeviceNotPresent;
                initDevicesFromSystemAndSyncWithTheme();
            }
            else
            {
                newThemeSteps(WorkingMode.Basic, modelSettings.DefaultTempo);
                editorManagement.InternalRenameTheme(themeFullName);
            }
            modelSettings.ReadModelDataFor(devices.CurrentDevice);
            actionColorControl.RefreshLayout(devices.CurrentDevice);
            checkBoxAdvancedSettings.IsChecked = isWorkingWithAnAdvancedTheme();
            initData(devices.CurrentDevice);
            showModeTabAndButtons();
        }

        /// <summary>
        /// The order matters: the list is rebuilt as Absent, the sync marks theme devices and sets
        /// mainDeviceModel, and only then is that model selected.
        /// </summary>
        private void initDevicesFromSystemAndSyncWithTheme()
        {
            initDeviceData(DevicesPresenceStatus.Absent);
            syncDevicesListWithTheme();
            selectMainDevice();
        }

        private void selectMainDevice()
        {
            devices.CurrentDevice = mainDeviceModel;
        }

        /// <summary>
        /// Acts as a toggle. When idle it disables editing and starts playing the current
        /// visualization; while busy it aborts the preview. PreviewDone restores the controls.
        /// </summary>
        private void doPreview()
        {
            if (!_previewManager.IsBusy)
            {
                setControlsEnabled(false);
                prepareButtonsAndMenuForPreview();
                if (editorManagement.CurrentVisualization != null)
                    _previewManager.PlayPreview(editorManagement.CurrentVisualization);
            }
            else
            {
                _previewManager.AbortPreview();
            }
        }

        /// <summary>
        /// Recomputes Add and Delete Action for the named zone. For example, with a limit of 0 and
        /// zones holding 10, 20 and 25 actions, the total 55 is below 60, so Add is enabled. With a
        /// limit of 4 and a zone holding 4 actions, Add is disabled. Delete needs IsRemoveAllowed
        /// and at least one action. Both results are copied into zoneActions.
        /// </summary>
        private void refreshActionButtonsStatus(string zoneName)
        {
            var zone = editorManagement.CurrentVisualization.Zones[zoneName];

            if (zone != null)
            {
                // Find how many actions are allowed per visualization. If 0, it means the use is unlimited
                int actionLimit = editorManagement.ActionsPerZoneAllowed;

                // Find how many actions has the active visualization. 
                int actionCount = 0;
                if (actionLimit == 0)
                {
                    foreach (Zone aZone in editorManagement.CurrentVisualization.Zones)
                        actionCount += aZone.Actions.Count;

                    // If unlimited was specified, we set to a maximum of MAXIMUM_ACTIONS_PER_VISUALIZATION
                    actionLimit = MAXIMUM_ACTIONS_PER_VISUALIZATION;
                }
                else
                    actionCount = zone.Actions.Count;

                // Enable/Disable buttons add and delete actions
                buttonAddAction.IsEnabled = zone.IsAddAllowed && actionCount < actionLimit;
                buttonDeleteAction.IsEnabled = zone.IsRemoveAllowed && zone.Actions.Count > 0;
            }
            else
            {
                buttonAddAction.IsEnabled = false;
                buttonDeleteAction.IsEnabled = false;
            }

            zoneActions.AllowAddActions = buttonAddAction.IsEnabled;
            zoneActions.AllowDeleteActions = buttonDeleteAction.IsEnabled;
        }

        private void setTooltip(Button btn, string enableMsg, string disableMsg)
        {
            // The handlers pass sender as Button, so a non-button sender gives null and is
            // skipped.
            if (btn == null) return;

            btn.ToolTip = btn.IsEnabled ? enableMsg : disableMsg; // Change the tooltip to inform if the user can use the button or not
        }

        /// <summary>
        /// Selects the "None" model and clears visualizations, zone actions and basic zones,
        /// leaving no device editable.
        /// </summary>
        private void selectUnsupportedModel()
        {
            selectDevice(DeviceModels.None.ToString());
            visualizationsController.Clear();
            zoneActions.ClearData();
            basicZoneController.InitData(null, "");
        }

        /// <summary>
        /// Makes the model current and reloads its model data, Preview state and color layout. With
        /// a theme loaded the views are refilled through initData. Without one, only the empty LED
        /// layout is shown and the visualizations are cleared.
        /// </summary>
        private void selectDevice(string model)
        {
            editorManagement.SetCurrentDevice(model);
            modelSettings.ReadModelDataFor(model);
            refreshPreviewButtonState();
            actionColorControl.RefreshLayout(model);
            if (editorManagement.IsThemeLoaded)
                initData(model);
            else
            {
                zoneLedMap.InitModel(model);
                zoneLedMap.InitData(null);
                visualizationsController.Clear();
            }
        }

        /// <summary>
        /// Handles a selection from the device list by its presence status. Normal and
        /// AvailableInTheme select the device. Present offers to remove it from the theme. Absent
        /// offers to add it. A model that is unknown, "None", or not a DeviceModels name falls back
        /// to selectUnsupportedModel. noApplyMode is then recomputed from the theme's validity.
        /// </summary>
        private void processDeviceSelectedChanged(string model)
        {
            // Both the null lookup and the "None" name, compared case-insensitively, lead to the
            // unsupported path.
            if ((devices.DeviceList[model] == null) || (model.ToLower() == DeviceModels.None.ToString().ToLower()))
                selectUnsupportedModel();
            else
            {
                switch (devices.DeviceList[model].PresenceStatus)
                {
                    case DevicesPresenceStatus.Normal:
                    case DevicesPresenceStatus.AvailableInTheme:
                        // Enum.IsDefined with a string compares member names exactly, including
                        // case.
                        if (Enum.IsDefined(typeof (DeviceModels), model))
                            selectDevice(model);
                        else
                            selectUnsupportedModel();
                        break;
                    case DevicesPresenceStatus.Present:
                        // We ask to user if want to delete the device in the theme
                        if (themeOperations.ShouldRemoveDeviceFromTheme() == MsgBoxResult.Yes)
                        {
                            editorManagement.RemoveDeviceFromTheme(devices.DeviceList[model]);
                            initDevicesFromSystemAndSyncWithTheme();
                        }
                        else // No
                        {
                            // The OR adds the Absent flag while keeping Present, so the status
                            // combines both flags.
                            devices.DeviceList[model].PresenceStatus |= DevicesPresenceStatus.Absent;
                            if (Enum.IsDefined(typeof (DeviceModels), model))
                                selectDevice(model);
                            else
                                selectUnsupportedModel();
                        }
                        break;
                    case DevicesPresenceStatus.Absent:
                        // We ask to the user if want to add the device in the theme only if the theme has more than one device.
                        if ((devices.DeviceList.Count == 1) || (themeOperations.ShouldAddDeviceToTheme() == MsgBoxResult.Yes))
                        {
                            editorManagement.UpdateDevicesInTheme(devices.DeviceList[model]);
                            selectDevice(model);
                        }
                        else
                            selectUnsupportedModel();
                        break;
                }
            }

            noApplyMode = !editorManagement.IsValidTheme(editorManagement.ThemeFullName);

            refreshMenuItemsAndButtonsIsEnabledState();
        }

        /// <summary>
        /// Runs on the UI thread when devices are plugged in or removed. It rebuilds and syncs the
        /// list, using Absent status when a theme is loaded and Normal otherwise. If the selected
        /// model fails the presence check, selection falls back to mainDeviceModel and the color
        /// control is closed. The selection is then processed again explicitly.
        /// </summary>
        private void processDeviceRepositoryDevicesChanged()
        {
            var prevCursor = Cursor;
            Cursor = Cursors.Wait;

            var model = devices.CurrentDevice;

            var status = editorManagement.IsThemeLoaded ? DevicesPresenceStatus.Absent : DevicesPresenceStatus.Normal;
            initDeviceData(status);
            syncDevicesListWithTheme();

            var devicePresent = devices.IsDevicePresentIn(model, DevicesPresenceStatus.Absent);

            if (!devicePresent)
            {
                model = mainDeviceModel;
                actionColorControl.CloseIfOpen();
            }

            devices.CurrentDevice = model;
            processDeviceSelectedChanged(devices.CurrentDevice);

            Cursor = prevCursor;

        }

        /// <summary>
        /// Basic-mode zone selection. The LED map is updated even for an empty list. The color
        /// control then shows the first action of the first selected zone, limited to the actions
        /// that zone allows.
        /// </summary>
        private void processBasicSelectedZoneChange(List<string> zoneNames)
        {
            zoneLedMap.SelectZone(zoneNames);
            if ((zoneNames == null) || (zoneNames.Count == 0)) return;

            var zone = editorManagement.GetZone(zoneNames[0]);
            if (zone == null) return;

            // The color control is collapsed when the zone has no first action or the theme is
            // advanced.
            actionColorControl.Visibility = (zone.FirstAction == null || isWorkingWithAnAdvancedTheme())
                ? Visibility.Collapsed
                : Visibility.Visible;

            actionColorControl.SetData(zone.FirstAction, zone.IsColorAllowed, zone.IsMorphAllowed, zone.IsPulseAllowed, !zone.Fixed);
        }

        private void initPreviewManager()
        {
            previewManager = new PreviewManager();
        }

        /// <summary>
        /// Applies the edited colors and action type to every selected basic zone. A PowerStatus
        /// action also stores its two colors as the theme's power-status colors. The LED selection
        /// is then redrawn and the change is previewed on the current device.
        /// </summary>
        private void processActionDataChanged(Action action)
        {
            basicZoneController.SetColorToSelectedZones(action.Color1, action.Color2);
            basicZoneController.FirstActionTypeChangedInSelectedZones(action.Type);
            if (action.Type == ActionEnum.PowerStatus)
                editorManagement.SetPowerStatusColors(action.Color1, action.Color2);

            zoneLedMap.ResetZoneGroups();
            zoneLedMap.SelectZone(basicZoneController.GetSelectedZones());
            showPreviewInCurrentDevice();
        }

        private void showPreviewInCurrentDevice()
        {
            // While GoDarkModeActive is set, the preview step is skipped.
            if (ApplicationSettings.GoDarkModeActive)
                return;

            // The current device must be in DeviceList, since its Description is read straight
            // from the indexer result.
            previewManager.Show(devices.DeviceList[devices.CurrentDevice].Description,
                editorManagement.GetPreviewData(), editorManagement.ThemeTempo);
        }

        /// <summary>
        /// Switching mode resets the current visualization to the Static one for the selected
        /// device and selects the default visualization. The device list, buttons and mode tab are
        /// then updated.
        /// </summary>
        private void setThemeMode(WorkingMode mode)
        {
            editorManagement.SetThemeMode(mode);
            editorManagement.SetCurrentVisualization(devices.CurrentDevice, VisualizationType.Static);
            visualizationsController.SelectDefaultVisualization();
            devices.Mode = mode;
            refreshMenuItemsAndButtonsIsEnabledState();
            showModeTabAndButtons();
        }

        /// <summary>
        /// Closes the theme and, only if it closed, closes the color control, stops update
        /// monitoring and disposes the repository and preview manager. Any exception is swallowed
        /// and reported as false, the same as a cancelled close.
        /// </summary>
        private bool closeThemeAndDisposeClasses(bool showQuestion, bool force)
        {
            try
            {
                var readyToClose = closeTheme(showQuestion, force);

                if (readyToClose)
                {
                    actionColorControl.CloseIfOpen();
                    updateEventManager.StopMonitoring();

                    if (deviceRepository != null)
                        deviceRepository.Dispose();

                    if (previewManager != null)
                        previewManager.Dispose();

                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        public override bool Close(bool force)
        {
            // Always asks about unsaved changes. Returns false when the user cancels or closing
            // throws.
            return closeThemeAndDisposeClasses(true, force);
        }
        #endregion
    }
}
