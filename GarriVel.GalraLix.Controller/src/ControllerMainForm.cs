/*
 * Runs a hidden window whose tray icon and context menu move a LightsZoneController between three
 * states: monitoring on, disabled, and dark. Startup applies the persisted Disabled or
 * GoDarkModeActive setting. A watchdog thread then posts a retry to the form's thread every 5
 * seconds while monitoring is off and nothing has deliberately stopped it. The window procedure
 * passes focus changes received as WM_COPYDATA to the controller, turns a global hotkey into
 * go-dark or enable, and pauses and restores lighting around system suspend and resume. Hook
 * helper processes are started with this window's handle and told through HookNamedEvents when
 * detection starts, stops or shuts down.
 */
using GarriVel.GalraLix.Controller.Properties;
using GarriVel.GalraLix.Tools;
using GarriVel.GalraLix.Tools.Classes;
using GarriVel.CommandCenter.Tools;
using GarriVel.CommandCenter.Tools.Classes;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.Tools;
using GarriVel.Tools.Classes;
using LightFX;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace GarriVel.GalraLix.Controller {

    /// <summary>
    /// Keeps its window hidden and works only through the tray icon. The menu items are created in
    /// configureTrayIconContextMenu, which runs during Load, so the state-changing methods below
    /// must not run before it.
    /// </summary>
    public class ControllerMainForm : Form
    {
        const int ATTEMPTS_TO_ENABLE_CONTROLLER = 12; //61 sec aprox.
        /// <summary>
        /// Standard Win32 message and power-event identifiers that WndProc switches on.
        /// </summary>
        private const int WM_POWERBROADCAST = 536;
        private const int PBT_APMSUSPEND = 4;
        private const int PBT_APMRESUMEAUTOMATIC = 18;
        private const int WM_COPYDATA = 74;

        /// <summary>
        /// Used for every balloon message and to attach the context menu to the tray icon.
        /// </summary>
        readonly TrayIconOperations trayIconOperations = GarriVel.GalraLix.Tools.Classes.ObjectFactory.NewTrayIconOperations(GalraLixTrayIcon.Icon);

        #region Fiels

        /// <summary>
        /// Assigned in configureTrayIconContextMenu. The two dim-lights items exist only on a
        /// notebook whose controller supports brightness changes, so their handlers run only in
        /// that case.
        /// </summary>
        private MenuItem enableMenuItem;
        private MenuItem goDarkMenuItem;
        private MenuItem apiMenuItem;
        private MenuItem keepFixedZonesOnMenuItem;
        private MenuItem dimLigthsOnBattery;
        private MenuItem keepDimLigthsAlways;

        private LightsZoneController lightZoneController;
        /// <summary>
        /// Whether detections are running. enableGalraLix sets it from EstablishThemeActive, goDark
        /// and disableGalraLixEvents clear it, and the watchdog, hotkey and menu text all branch on
        /// it.
        /// </summary>
        private bool monitoringEnabled;

        /// <summary>
        /// Read by the watchdog's posted check: while either flag is true, no automatic re-enable
        /// is attempted. Within this class DisabledByEvent is only ever cleared.
        /// </summary>
        public static volatile bool DisabledByUser;
        public static volatile bool DisabledByEvent;
        private volatile bool continueWatching;
        private Thread watchDogEnableControllerThread;
        /// <summary>
        /// Counts consecutive failed watchdog attempts and is reset to 0 on a success.
        /// </summary>
        private volatile int attemptCount;
        private HotKeysManager hotkeyManager;
        /// <summary>
        /// Guards against a WM_HOTKEY that reaches WndProc while the previous one is still being
        /// handled on this thread.
        /// </summary>
        private bool processingHotKey;
        /// <summary>
        /// True between a suspend notice and the end of resume handling, which blocks watchdog
        /// retries during that span.
        /// </summary>
        private bool s3ModeInProgress;

        private IContainer components;

        #endregion

        #region Construction

        public ControllerMainForm()
        {
            InitializeComponent();
            setCorrectLanguage();
            // The controller must exist before Load runs, because both the tray menu setup and
            // init query it.
            initializeLightController();
        }

        private void setCorrectLanguage()
        {
            Text = Resources.ControllerName;
        }

        private void initializeLightController()
        {
            lightZoneController = new LightsZoneController();
            // Raised on the event manager's thread: handled on the form's thread, which owns the
            // tray icon and the menu items a status change sets.
            lightZoneController.RefreshControllerStatus += enabled => BeginInvoke((RefreshControllerStatusHandler)lightZoneController_RefreshControllerStatus, enabled);
            // Not marshaled, so UpdateEnableMenuItem runs on whichever thread raises
            // LightsUpdated.
            lightZoneController.LightsUpdated += lightZoneController_LightsUpdated;
        }

        #endregion

        #region Messaging of Sleeping

        /// <summary>
        /// This override process additional messages from the OS.
        /// </summary>
        /// <param name="m">The message to get behind.</param>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // WM_COPYDATA carries an application path that was reported as gaining focus.
                case WM_COPYDATA:
                    LogManager.Log(LogLevel.Info, MethodBase.GetCurrentMethod().Name, $"WM_COPYDATA {DateTime.Now}");
                    var cds = (CopyDataStruct)m.GetLParam(typeof(CopyDataStruct));
                    // Only messages whose dwData equals one of the two accepted values are read.
                    // Any other message still reaches base.WndProc unchanged.
                    if (cds.dwData.ToInt64() == 6268L
                        || cds.dwData.ToInt64() == 410779648L)
                    {
                        // The sender's buffer is valid only while this message is handled, so its
                        // cbData bytes are copied into managed memory. They are decoded as ASCII
                        // and trimmed, and Path.GetFileName reduces them to the executable's file
                        // name, such as a path ending in game.exe giving game.exe.
                        var bytes = new byte[cds.cbData];
                        Marshal.Copy(cds.lpData, bytes, 0, cds.cbData);
                        var appName = Path.GetFileName(Encoding.ASCII.GetString(bytes).Trim());
                        lightZoneController.ProcessLostGotFocus(appName);
                        // The "32" or "64" label comes from whether the upper 32 bits of dwData
                        // are zero.
                        LogManager.Log(LogLevel.Info, MethodBase.GetCurrentMethod().Name, $"{(cds.dwData.ToInt64() >> 32 == 0 ? "32" : "64")} Bits application got focus: {appName}");
                    }
                    break;
                case 786: // WM_HOTKEY
                    // The flag is set and cleared around a synchronous call, so it only affects
                    // nested delivery during that call.
                    if (!processingHotKey)
                    {
                        processingHotKey = true;
                        hotkeyDetected();
                        processingHotKey = false;
                    }
                    break;
                case WM_POWERBROADCAST:
                    var wParam = (int)m.WParam;
                    switch (wParam)
                    {
                        case PBT_APMSUSPEND:
                        {
                            // Setting the flag first keeps the watchdog from re-enabling while the
                            // controller is entering sleep.
                            s3ModeInProgress = true;
                            lightZoneController.EnteringIntoS3();
                            break;
                        }
                        case PBT_APMRESUMEAUTOMATIC:
                        {
                            Thread.Sleep(25000); //seconds to let the hole controller subsystem be turned on.
                            // After the pause, the lights are restored to match the persisted
                            // mode: black if dark mode was active, otherwise the current
                            // visualization. The flag is cleared only once this restore is done.
                            lightZoneController.ResumingFromS3();
                            if (ApplicationSettings.GoDarkModeActive)
                                goDark();
                            else
                                lightZoneController.SendCurrentVisualization();
                            s3ModeInProgress = false;
                            break;
                        }
                    }
                    break;
            }
            base.WndProc(ref m);
        }

        private void hotkeyDetected()
        {
            // One hotkey toggles both ways. While monitoring it goes dark. Otherwise it enables
            // and shows a balloon, which also covers leaving dark mode.
            if (monitoringEnabled)
                goDarkClick();
            else
                enableMenuItemClick(true);
        }
        #endregion

        #region Context Menu

        private void goDarkClick()
        {
            goDark();
        }

        private void goDark()
        {
            // The steps run in order: black out the lights, persist the dark state, stop
            // detection, then tell the hooks. Setting DisabledByUser stops watchdog retries.
            // Clearing the Disabled setting makes the next startup's init go dark rather than
            // disabled, since init tests Disabled first.
            try
            {
                var menuEnabled = enableMenuItem.Enabled;
                // The items are locked only if the enable item was usable on entry, and are
                // restored to that state afterwards, so a call made during another transition does
                // not unlock them early.
                if (menuEnabled)
                {
                    enableMenuItem.Enabled = false;
                    goDarkMenuItem.Enabled = false;
                }
                var modeSuffix = UIModeServiceProvider.IsFullMode
                    ? $" ({Resources.GoDarkModeInfo})"
                    : "";
                    
                setTrayIconAndTooltip(ImagesLoader.AlienOFFIcon, $"{ApplicationSettings.ProductName}{modeSuffix}");
                DisabledByUser = true;
                lightZoneController.SetBlackVisualization();
                setDarkenedState(true);
                setDisabledState(false);
                lightZoneController.StopMonitoring();
                HookNamedEvents.SendDisableHookNotification();
                Trace.WriteLine("DETECTIONS STOPPED...");
                monitoringEnabled = false;

                if (menuEnabled)
                    enableMenuItem.Enabled = true;

                // Stays disabled because the lights are already dark. disableGalraLixEvents
                // re-enables it instead.
                goDarkMenuItem.Enabled = false;
                UpdateEnableMenuItem();
                trayIconOperations.ShowBalloon(Resources.DarkenedInfo, ToolTipIcon.Info);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex);
            }
        }

        /// <summary>
        /// The balloon is chosen after the toggle, from the new monitoringEnabled value. The menu
        /// click passes false and the hotkey passes true.
        /// </summary>
        private void enableMenuItemClick(bool showMessage)
        {
            toggleEnableStatusByUser();
            if (showMessage)
            {
                if (monitoringEnabled)
                    trayIconOperations.ShowBalloon(Resources.StartingUpInfo, ToolTipIcon.Info);
                else
                    trayIconOperations.ShowBalloon(Resources.DisableNowInfo, ToolTipIcon.Info);
            }
        }

        private void toggleEnableStatusByUser()
        {
            // Disabling from the user shows a balloon only in full UI mode and sends the default
            // visualization before monitoring stops.
            if (monitoringEnabled)
            {
                DisabledByUser = true;
                disableGalraLixEvents(false, UIModeServiceProvider.IsFullMode, true);
            }
            else
            {
                enableGalraLix();
                // enableGalraLix has normally just cleared the Disabled setting, so this is false.
                // If enabling failed, the watchdog keeps retrying.
                DisabledByUser = ApplicationSettings.Disabled;
                DisabledByEvent = false;
            }
        }

        private void enableGalraLix()
        {
            // Both the UI and the watchdog call this, so it does nothing once monitoring is
            // already on.
            if (monitoringEnabled)
                return;

            try
            {
                // Both items stay locked while enabling runs and are unlocked afterwards whether
                // or not it succeeded. An exception skips the unlock.
                enableMenuItem.Enabled = false;
                goDarkMenuItem.Enabled = false;
                // Clears any persisted dark or disabled state, so a later startup comes up
                // enabled. setDarkenedState(false) also re-enables the API access item.
                if (ApplicationSettings.GoDarkModeActive)
                    setDarkenedState(false);
                if (ApplicationSettings.Disabled)
                    setDisabledState(false);

                lightZoneController.StartMonitoring();

                Trace.WriteLine("DETECTIONS STARTED...");
                HookNamedEvents.SendEnableHookNotification();
                // Monitoring counts as enabled only if the controller could make a theme active.
                // On false the tray shows the off icon and the watchdog keeps retrying.
                monitoringEnabled = lightZoneController.EstablishThemeActive();

                UpdateEnableMenuItem();

                enableMenuItem.Enabled = true;
                goDarkMenuItem.Enabled = true;

                if (!monitoringEnabled)
                    setTrayIconAndTooltip(ImagesLoader.AlienOFFIcon, ApplicationSettings.ProductName);
                else
                    setTrayIconAndTooltip(ImagesLoader.AlienONIcon, ApplicationSettings.ProductName + ": " + Path.GetFileName(lightZoneController.ActiveTheme));
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex);
            }
        }

        /// <summary>
        /// closing=true leaves the persisted Disabled setting untouched, so an exit does not make
        /// the next startup disabled. showMsg controls the balloon, and sendDefault decides whether
        /// the default visualization is applied before monitoring stops.
        /// </summary>
        private void disableGalraLixEvents(bool closing, bool showMsg, bool sendDefault)
        {
            try
            {
                var menuEnabled = enableMenuItem.Enabled;
                if (menuEnabled)
                {
                    enableMenuItem.Enabled = false;
                    goDarkMenuItem.Enabled = false;
                }
                var modeSuffix = UIModeServiceProvider.IsFullMode
                    ? $" ({Resources.DisabledMode})"
                    : "";
                    
                setTrayIconAndTooltip(ImagesLoader.AlienOFFIcon, $"{ApplicationSettings.ProductName}{modeSuffix}");
                if (sendDefault)
                    lightZoneController.SetDefaultVizualization();
                if(!closing)
                    setDisabledState(true);
                lightZoneController.StopMonitoring();
                HookNamedEvents.SendDisableHookNotification();
                Trace.WriteLine("DETECTIONS STOPPED...");
                monitoringEnabled = false;

                if (menuEnabled)
                    enableMenuItem.Enabled = true;

                // Unlike goDark, this leaves the go-dark item enabled, so the user can go dark
                // from the disabled state.
                goDarkMenuItem.Enabled = true;
                UpdateEnableMenuItem();

                if (showMsg)
                    trayIconOperations.ShowBalloon(Resources.DisabledInfo, ToolTipIcon.Info);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex);
            }
        }

        private void setTrayIconAndTooltip(Icon icon, string message)
        {
            GalraLixTrayIcon.ChangeIcon(icon);
            GalraLixTrayIcon.ChangeToolTip(message);
        }

        /// <summary>
        /// Persists the dark flag and keeps the API access item in step with it.
        /// </summary>
        private void setDarkenedState(bool darkened)
        {
            ApplicationSettings.GoDarkModeActive = darkened;
            setAPIAccessState(darkened);
        }

        private void setDisabledState(bool disabled)
        {
            ApplicationSettings.Disabled = disabled;
        }

        /// <summary>
        /// The API item keeps its saved check state, but it can only be clicked while not in dark
        /// mode.
        /// </summary>
        private void setAPIAccessState(bool darkened)
        {
            apiMenuItem.Checked = ApplicationSettings.EnableAPIAccess;
            apiMenuItem.Enabled = !darkened;
        }

        #endregion

        public void UpdateEnableMenuItem()
        {
            // The text picks one of three labels: disable while monitoring, the plain enable label
            // while dark, and the events enable label otherwise.
            enableMenuItem.Text = monitoringEnabled
                ? Resources.DisableGalraLixEvents
                : ApplicationSettings.GoDarkModeActive ? Resources.EnableGalraLix : Resources.EnableGalraLixEvents;
            // The enable item is hidden only when monitoring is on with a basic theme active. The
            // fixed-zones item shows only when the theme has fixed zones.
            enableMenuItem.Visible = !lightZoneController.ActiveThemeIsBasicTheme || !monitoringEnabled;
            keepFixedZonesOnMenuItem.Visible = lightZoneController.ThemHasFixedZones();
        }

        private void initializeTrayIcon()
        {
            configureTrayIconContextMenu();
            GalraLixTrayIcon.ChangeIcon(ImagesLoader.AlienOFFIcon);
            GalraLixTrayIcon.Show();
        }

        /// <summary>
        /// Exactly one start path runs, chosen in this priority: persisted Disabled, then
        /// GoDarkModeActive, then enable. initLibrary starts the hook processes before the
        /// controller initializes.
        /// </summary>
        private void init()
        {
            initLibrary();
            lightZoneController.Init();
            if (ApplicationSettings.Disabled)
                disableGalraLixEvents(false, UIModeServiceProvider.IsFullMode, false);
            else if(ApplicationSettings.GoDarkModeActive)
                goDark();
            else
                enableGalraLix();
            // Started last, after the initial state is applied. The flag is set before the thread
            // starts, so an exit that comes first cannot have its stop undone.
            continueWatching = true;
            watchDogEnableControllerThread = new Thread(watchDogEnableController);
            watchDogEnableControllerThread.Start();
        }

        private void registerHotKey()
        {
            // Needs the window handle, so it runs in Load after the handle exists. The hotkey uses
            // the controller's go-dark key code and a modifier value of 0.
            hotkeyManager = new HotKeysManager(Handle, Name);
            hotkeyManager.RegisterGlobalHotKey(lightZoneController.GoDarkShortcutKeyCode,0);
        }

        private LFX_DeviceType detectChassisType()
        {
            var pcSystemTypeReader = GarriVel.Tools.Classes.ObjectFactory.NewPCSystemTypeReader();
            var pcSystemType = pcSystemTypeReader.PCSystemType;
            var deviceType = LFX_DeviceType.LFX_DEVTYPE_UNKNOWN;
            // Maps the system type read through the reader: 1 gives desktop, 2 gives notebook, and
            // any other value stays unknown. Only notebook enables the dim-light items.
            switch (pcSystemType)
            {
                case 1: // desktop
                    deviceType = LFX_DeviceType.LFX_DEVTYPE_DESKTOP;
                    break;
                case 2: // mobile
                    deviceType = LFX_DeviceType.LFX_DEVTYPE_NOTEBOOK;
                    break;
            }
            return deviceType;
        }

        private void configureTrayIconContextMenu()
        {
            var editorMenuItemString = Resources.EditorName;
            var enableGalraLixString = Resources.EnableGalraLix;
            var goDarkString = getGoDarkStringFormat();
            var exitString = Resources.Exit;
            var enableAPIaccessString = Resources.EnableAPIAccess;
            var keepStatusZonesString = Resources.KeepStatusZones;
            var dimLigthsOnBatteryString = Resources.Dimligthsonbattery;
            var keepDimLigthsAlwaysString = Resources.KeepDimligthsalways;
            // Index 5 is the second separator in the seven-item base menu. Worked case with
            // go-dark support: go-dark is inserted at 2, pushing the separator to 6, so the index
            // becomes 6. The always-dim item is then inserted at 6 and the index moves to 7. The
            // on-battery item goes in at 7, leaving both just above the separator before Exit.
            // Without go-dark support they land at 5 and 6.
            var exitSeparatorIndex = 5;
            var editorMenuItem = new MenuItem(editorMenuItemString, trayIcon_GalraLixEditorItem) {DefaultItem = true};
            enableMenuItem = new MenuItem(enableGalraLixString, trayIcon_EnableGalraLixItem);
            goDarkMenuItem = new MenuItem(goDarkString, trayIcon_GoDarkItem)
            {Enabled = !ApplicationSettings.GoDarkModeActive};
            apiMenuItem = new MenuItem(enableAPIaccessString, trayIcon_APIItem);
            keepFixedZonesOnMenuItem = new MenuItem(keepStatusZonesString, trayIcon_KeepOnStatusZones)
            { Checked = !ApplicationSettings.IncludeFixedZonesInGoDark };
            var contextMenu = new ContextMenu(new[]
            {
                editorMenuItem,
                enableMenuItem,
                new MenuItem("-"),
                keepFixedZonesOnMenuItem,
                apiMenuItem,
                new MenuItem("-"),
                new MenuItem(exitString, trayIcon_ExitGalraLix)
            });

            if (lightZoneController.SupportsGoDark())
            {
                contextMenu.MenuItems.Add(2, goDarkMenuItem);
                exitSeparatorIndex++;
            }

            setAPIAccessState(ApplicationSettings.GoDarkModeActive);

            if (detectChassisType() == LFX_DeviceType.LFX_DEVTYPE_NOTEBOOK
                && lightZoneController.SupportChangeBrightness())
            {
                keepDimLigthsAlways = new MenuItem(keepDimLigthsAlwaysString, trayIcon_KeepDimligthsalways)
                { Checked = IsChecked(DimLigthsMode.AlwaysOn) };
                contextMenu.MenuItems.Add(exitSeparatorIndex, keepDimLigthsAlways);
                exitSeparatorIndex++;
                dimLigthsOnBattery = new MenuItem(dimLigthsOnBatteryString, trayIcon_Dimligthsonbattery)
                { Enabled = IsEnabledOnBattery(), Checked = IsChecked(DimLigthsMode.OnBattery) };
                contextMenu.MenuItems.Add(exitSeparatorIndex, dimLigthsOnBattery);
            }

            trayIconOperations.ChangeContextMenu(contextMenu);

            GalraLixTrayIcon.DoubleClick += trayIcon_DoubleClick;
        }

        /// <summary>
        /// The on-battery item is clickable only for None or OnBattery. It is greyed for Always and
        /// Both, matching what the always-dim handler sets.
        /// </summary>
        private bool IsEnabledOnBattery()
        {
            var dimLigths = ApplicationSettings.DimLigths;
            return dimLigths == DimLigths.None || dimLigths == DimLigths.OnBattery;
        }

        /// <summary>
        /// Both checks either mode, OnBattery checks only the battery mode, Always checks only the
        /// always mode, and None checks neither.
        /// </summary>
        private bool IsChecked(DimLigthsMode mode)
        {
            var dimLigths = ApplicationSettings.DimLigths;
            return (dimLigths == DimLigths.Both) 
                || (dimLigths == DimLigths.OnBattery && mode == DimLigthsMode.OnBattery) 
                || (dimLigths == DimLigths.Always && mode == DimLigthsMode.AlwaysOn);
        }

        private string getGoDarkStringFormat()
        {
            // When the shortcut text is empty, TrimEnd removes the trailing space so the label is
            // the go-dark text alone.
            return $"{Resources.GoDark} {lightZoneController.GoDarkShortcutText}".TrimEnd();
        }

        private void watchDogEnableController()
        {
            LogManager.Log(LogLevel.Info, "WatchDogEnableControllerThread", $"Entering to the thread. {DateTime.Now}");
            // The event is local and nothing signals it, so WaitOne acts as a 5-second pause
            // between passes. A stop request is seen at the next loop test, so the thread can take
            // up to about 5 seconds to end.
            var autoResetEvent = new AutoResetEvent(false);
            while (continueWatching)
            {
                // Each pass runs on the form's thread, which owns the tray icon and the menu items
                // that enabling sets. It is posted, not waited for, so an exit waiting for the
                // watchdog on the form's thread cannot deadlock with it.
                BeginInvoke((MethodInvoker)delegate
                {
                    // Retries only while the watchdog runs, nothing has deliberately turned the lights
                    // off and no sleep or resume is in progress. Setting any of these flags stops the
                    // retries.
                    if (continueWatching && !monitoringEnabled && !DisabledByUser && !DisabledByEvent &&  !s3ModeInProgress)
                    {
                        LogManager.Log(LogLevel.Debug, "WatchDogEnableControllerThread", $"Trying to enable controller. {DateTime.Now}");
                        enableGalraLix();
                        if (!monitoringEnabled)
                            attemptCount++;
                        else
                            attemptCount = 0;
                        // Tested with == rather than >=, so the error balloon shows once per failing
                        // streak. With a 5 second wait per pass, 12 failed passes is about 60 seconds.
                        // The count keeps rising past 12, so the balloon does not repeat until a
                        // success resets it to 0.
                        if (attemptCount == ATTEMPTS_TO_ENABLE_CONTROLLER && lightZoneController.IsChassisPresent)
                        {
                            trayIconOperations.ShowBalloon(Resources.ControllerCommunicationError, ToolTipIcon.Error);
                        }
                    }
                });
                autoResetEvent.Reset();
                autoResetEvent.WaitOne(5000, false);
            }
            LogManager.Log(LogLevel.Info, "WatchDogEnableControllerThread", $"Closing the thread. {DateTime.Now}");
        }

        /// <summary>
        /// Launch failures are logged and not rethrown, so a missing editor does not affect the
        /// controller.
        /// </summary>
        private static void editorMenuItemClick()
        {
            try
            {
                var process = GarriVel.GalraLix.Tools.Classes.ObjectFactory.NewGalraLixProcess();
                process.Start();
            }
            catch (Exception ex)
            {
                LogManager.Log(LogLevel.Error, "Launching editor.", $"{ex.Message} {DateTime.Now}");
            }
        }

        private void initLibrary()
        {
            try
            {
                // The 32-bit helper always starts, and the 64-bit one only on a 64-bit OS. If the
                // first start throws, the second is not attempted, and the message box shows the
                // error.
                initializeHook(32);
                if (ApplicationSettings.Is64BitsOS)
                    initializeHook(64);
            }
            catch (Exception ex)
            {
                MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), ex.Message);
            }
        }

        private void initializeHook(int bitness)
        {
            // Each helper gets this window's handle, as a decimal string, as its only argument and
            // runs with no visible window.
            var process = new Process
                {
                    StartInfo =
                        {
                            FileName = ApplicationSettings.StartupPath + $"\\GalraLixHook{bitness}Mngr.exe",
                            Arguments = Handle.ToInt32().ToString(),
                            WindowStyle = ProcessWindowStyle.Hidden,
                            CreateNoWindow = true
                        }
                };                
            process.Start();
        }

        private void closingApplication()
        {
            // Stopping the watchdog before anything else keeps it from re-enabling while shutdown
            // runs. The loop waits until the thread has ended.
            hotkeyManager.UnregisterGlobalHotKey();
            continueWatching = false;
            while (watchDogEnableControllerThread != null && watchDogEnableControllerThread.IsAlive) { }
            watchDogEnableControllerThread = null;
            trayIconOperations.ShowBalloon(Resources.Shutdown, ToolTipIcon.Info);
            // closing=true keeps the persisted state as it was at exit, and no default
            // visualization or balloon is sent.
            if (monitoringEnabled)
                disableGalraLixEvents(true,  false, false);
            lightZoneController.Dispose();
            HookNamedEvents.SendShutdownHookNotification();
            GalraLixTrayIcon.Release();
        }

        #region Events

        private void ControllerMainForm_Load(object sender, EventArgs e)
        {
            // Load runs in a fixed order. The tray menu must exist before init touches its items,
            // and the hotkey needs the handle. DisabledByUser is seeded from the persisted setting
            // so the watchdog does not undo a saved disable.
            Visible = false;
            initializeTrayIcon();
            registerHotKey();
            DisabledByUser = ApplicationSettings.Disabled;
            init();
        }

        private void lightZoneController_RefreshControllerStatus(bool enabled)
        {
            // Ignored in dark mode so a controller status change cannot relight the lights. Status
            // changes do not touch DisabledByUser or DisabledByEvent, so after a disable here the
            // watchdog keeps trying to re-enable.
            if (ApplicationSettings.GoDarkModeActive)
                return;
            if (!enabled)
                disableGalraLixEvents(false, false, true);
            else
                enableGalraLix();
        }

        private void lightZoneController_LightsUpdated()
        {
            UpdateEnableMenuItem();
        }

        private void trayIcon_GalraLixEditorItem(object sender, EventArgs e)
        {
            editorMenuItemClick();
        }

        private void trayIcon_Dimligthsonbattery(object sender, EventArgs e)
        {
            // Asks the controller for the opposite of the current check at minimum brightness. The
            // check and the stored setting change only if the controller accepts.
            if (lightZoneController.SetDimligth(!dimLigthsOnBattery.Checked, DimLigthsMode.OnBattery, lightZoneController.MinimumBrightness))
            {
                dimLigthsOnBattery.Checked = !dimLigthsOnBattery.Checked;
                SetDimLigths();
            }
        }

        private void SetDimLigths()
        {
            // Folds the two checks into one stored value. Each of the four check combinations maps
            // to a different DimLigths value.
            if (!keepDimLigthsAlways.Checked && !dimLigthsOnBattery.Checked)
                ApplicationSettings.DimLigths = DimLigths.None;
            else if (keepDimLigthsAlways.Checked && dimLigthsOnBattery.Checked)
                ApplicationSettings.DimLigths = DimLigths.Both;
            else if (keepDimLigthsAlways.Checked && !dimLigthsOnBattery.Checked)
                ApplicationSettings.DimLigths = DimLigths.Always;
            else if (!keepDimLigthsAlways.Checked && dimLigthsOnBattery.Checked)
                ApplicationSettings.DimLigths = DimLigths.OnBattery;
        }

        private void trayIcon_KeepDimligthsalways(object sender, EventArgs e)
        {
            // When both items are checked, this re-applies on-battery dimming. On success it
            // unchecks always-dim, makes the battery item clickable again and stores OnBattery.
            if (keepDimLigthsAlways.Checked && dimLigthsOnBattery.Checked)
            {
                if (lightZoneController.SetDimligth(dimLigthsOnBattery.Checked, DimLigthsMode.OnBattery, lightZoneController.MinimumBrightness))
                {
                    dimLigthsOnBattery.Enabled = true;
                    keepDimLigthsAlways.Checked = !keepDimLigthsAlways.Checked;
                    SetDimLigths();
                }
            }
            else if (lightZoneController.SetDimligth(!keepDimLigthsAlways.Checked, DimLigthsMode.AlwaysOn, lightZoneController.MinimumBrightness))
            {
                keepDimLigthsAlways.Checked = !keepDimLigthsAlways.Checked;
                dimLigthsOnBattery.Enabled = !keepDimLigthsAlways.Checked;
                SetDimLigths();
            }
        }

        private void trayIcon_APIItem(object sender, EventArgs e)
        {
            apiMenuItem.Checked = !apiMenuItem.Checked;
            ApplicationSettings.EnableAPIAccess = apiMenuItem.Checked;
        }

        private void trayIcon_KeepOnStatusZones(object sender, EventArgs e)
        {
            // Stored inverted, since the setting says whether fixed zones go dark too.
            keepFixedZonesOnMenuItem.Checked = !keepFixedZonesOnMenuItem.Checked;
            ApplicationSettings.IncludeFixedZonesInGoDark = !keepFixedZonesOnMenuItem.Checked;
        }

        private void trayIcon_EnableGalraLixItem(object sender, EventArgs e)
        {
            enableMenuItemClick(false);
        }

        private void trayIcon_GoDarkItem(object sender, EventArgs e)
        {
            goDarkClick();
        }

        private void trayIcon_ExitGalraLix(object sender, EventArgs e)
        {
            Close();
        }

        private void trayIcon_DoubleClick(object sender, EventArgs e)
        {
            editorMenuItemClick();
        }

        private void ControllerMainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            closingApplication();
        }

        private void ControllerMainForm_Activated(object sender, EventArgs e)
        {
            // Hides the window again whenever it is activated, so it never stays on screen.
            this.Visible = false;
        }
        #endregion

        #region Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(284, 264);
            this.Name = "ControllerMainForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "ControllerMainForm";
            this.WindowState = FormWindowState.Minimized;
            this.Load += ControllerMainForm_Load;
            this.Activated += ControllerMainForm_Activated;
            this.FormClosing += ControllerMainForm_FormClosing;
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Field order and types follow the Win32 COPYDATASTRUCT layout, which GetLParam marshals
        /// from the message: pointer-sized tag, byte count, then data pointer.
        /// </summary>
        private struct CopyDataStruct
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }
    }

}
