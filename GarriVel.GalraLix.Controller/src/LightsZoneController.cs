/*
 * Drives device lighting by building per-product packet lists from the visualization manager's
 * items, turning them into byte commands and sending them through the communication service,
 * either as the live visualization or as EEPROM slots. Theme refreshes reach updateLightsEffects
 * through the visualization manager's handler. Focus changes are queued by ProcessLostGotFocus and
 * handled on a worker thread that the constructor starts. Both paths rebuild the shared _packets
 * dictionary under _syncObject. _eventManager and _visualizationManager are created only in Init,
 * so members that use them need Init to have run, and device-repository changes re-run theme
 * activation through EstablishThemeActive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using GarriVel.GalraLix.Communication;
using GarriVel.GalraLix.DeviceDiscovery;
using GarriVel.GalraLix.Tools;
using GarriVel.GalraLix.Tools.Classes;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.Tools;
using ResetModifiers = GarriVel.MasterIOBoard.Communication.ResetModifiers;

namespace GarriVel.GalraLix.Controller
{
    public class LightsZoneController : IDisposable 
    {
        /// <summary>
        /// Working while packets are rebuilt and sent, Disabling after a failed send, and Idle
        /// otherwise; while it is Disabling, updateLightsEffects returns at once.
        /// </summary>
        private LightsZoneControllerMode _updatingEffects;
        private EventManager _eventManager;
        private VisualizationManager _visualizationManager;
        private Dictionary<string, Packets> _packets;
        /// <summary>
        /// True only while Init runs, so the first updateLightsEffects call builds _packets without
        /// sending anything or raising LightsUpdated.
        /// </summary>
        private bool _initializing;

        private readonly Thread _threadUpdateApp;
        private readonly GalraLixDeviceRepository deviceRepository;
        public string ActiveTheme { get { return _visualizationManager.ActiveTheme; } }
        public virtual int Tempo{ get{return _visualizationManager.GetThemeTempo();}}
        public CommunicationService CommunicationService { get; set; }
        /// <summary>
        /// Reset to false at the start of each send pass (SendCurrentVisualization,
        /// createAndSetVisualization) and ORed with every device result by SetVisualization, so it
        /// ends true if any device accepted data; EstablishThemeActive returns it.
        /// </summary>
        private bool wasSuccessfulLastConnectionAttemp;

        public bool ActiveThemeIsBasicTheme
        {
            get
            {
                return _visualizationManager.GetThemeMode() == WorkingMode.Basic;
            }
        }

        public bool IsChassisPresent
        {
            get { return deviceRepository.ChassisDevice != null; }
        }

        public int MinimumBrightness
        {
            get { return GetMinimumBrightness(); }
        }

        private int GetMinimumBrightness()
        {
            var settings = new ModelSettings(deviceRepository.ChassisDevice.Model);
            return settings.MinimumBrightness;
        }

        /// <summary>
        /// Returns 0 when no chassis device is present, so callers get a key code of zero instead
        /// of an exception.
        /// </summary>
        public int GoDarkShortcutKeyCode
        {
            get
            {
                if (!IsChassisPresent) return 0;
                var settings = new ModelSettings(deviceRepository.ChassisDevice.Model);
                return settings.GoDarkShortcutKeyCode;
            }
        }

        public string GoDarkShortcutText
        {
            get
            {
                // An empty text is returned without a chassis, as the key code property above
                // returns 0.
                if(!IsChassisPresent) return "";
                var settings = new ModelSettings(deviceRepository.ChassisDevice.Model);
                return settings.GoDarkShortcutText;
            }
        }

        /// <summary>
        /// Pairs the application that lost focus with the one that gained it, queued for the worker
        /// thread in updateActiveApplication.
        /// </summary>
        class UpdateAppParameter
        {
            public readonly string LostFocus = "";
            public readonly string GotFocus = "";

            public UpdateAppParameter(string lostFocus, string gotFocus)
            {
                LostFocus = lostFocus;
                GotFocus = gotFocus;
            }
        }
        
        /// <summary>
        /// Holds the previous got-focus name, which becomes the lost-focus name of the next queued
        /// change.
        /// </summary>
        private string _lostFocusApplicationName = "";
        private string _gotFocusApplicationName = "";
        readonly Queue<UpdateAppParameter> _appQueue = new Queue<UpdateAppParameter>();
        /// <summary>
        /// Starts unsignalled; ProcessLostGotFocus and Dispose set it to wake the worker, which
        /// goes back to waiting once the queue is empty.
        /// </summary>
        private readonly AutoResetEvent _threadUpdateAppWait = new AutoResetEvent(false);
        bool _continueRunning = true;
        private readonly object _syncObject = new object();

        #region Events

        // Warn when there's and Email
        public event OnNewEmailEventHandler NewEmail;
        public event OnNewEmailEventHandler NoEmails;
        public event RefreshControllerStatusHandler RefreshControllerStatus;
        public event LightsUpdatedEventHandler LightsUpdated;
        public event UpgradeProcessStartedEventHandler UpgradeProcessStarted;
        public event UpgradeProcessEndedEventHandler UpgradeProcessEnded;

        #endregion

        #region Construction and Initialization

        public LightsZoneController()
        {
            // The worker starts before the repository and communication service exist; with an
            // empty queue it only blocks on the event until a focus change arrives.
            _threadUpdateApp = new Thread(updateActiveApplication); // We declare our thread
            _threadUpdateAppWait.Reset();
            _threadUpdateApp.Start();

            CommunicationService = ObjectFactory.NewCommunicationService();
            deviceRepository = ObjectFactory.NewGalraLixDeviceRepository();
            // Both repository events go to the same handler, so any device change or add/remove
            // re-activates the theme.
            deviceRepository.DevicesChanged += deviceRepositoryDevicesChanged;
            deviceRepository.DevicesAddedRemoved += deviceRepositoryDevicesChanged;
        }

        public void Dispose()
        {
            try
            {
                // Clearing the flag and then signalling the event lets the worker leave its loop
                // on its next check instead of staying blocked in WaitOne.
                _continueRunning = false; // Abort thread
                _threadUpdateAppWait.Set();

                deviceRepository.Dispose();
                ((IDisposable)CommunicationService).Dispose();
                EventManager.StopMonitoringEMail();
                if (_eventManager != null)
                    _eventManager.StopMonitoring();
                GC.SuppressFinalize(this);
            }
            catch (Exception e)
            {
                // Errors during disposal are shown to the user in a message box and not rethrown.
                MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), e.Message);
            }
        }

        /// <summary>
        /// Subscribes to the event manager before building the visualization manager, then
        /// registers updateLightsEffects and calls it once for the theme while _initializing is
        /// set, so packets exist before any focus or theme event triggers a send.
        /// </summary>
        internal void Init()
        {
            _initializing = true;
            _eventManager = new EventManager();
            _eventManager.NewEmail += eventManager_NewEmail;
            _eventManager.NoEmails += eventManager_NoEmails;
            _eventManager.RefreshControllerStatus += eventManager_RefreshControllerStatus;
            
            _visualizationManager = new VisualizationManager(_eventManager);
            _visualizationManager.RefreshVisualizationHandler += updateLightsEffects;
            updateLightsEffects(VisEventType.Theme);
            _initializing = false;
        }

        /// <summary>
        /// Rebuilds _packets and, outside Init, sends them. A theme event first writes fixed
        /// visualizations to EEPROM and sends the live visualization only if that succeeded, then
        /// raises LightsUpdated. An application event only sends. A false result switches to
        /// Disabling and drops queued focus changes; the mode always ends Idle.
        /// </summary>
        private void updateLightsEffects(VisEventType eventType)
        {
            // Checked before taking the lock, so calls arriving during the disabling step return
            // without waiting.
            if (_updatingEffects == LightsZoneControllerMode.Disabling)
                return;
            var result = true;
            lock (_syncObject)
            {
                try
                {
                    _updatingEffects = LightsZoneControllerMode.Working;
                    setPackets();
                    if (!_initializing)
                    {
                        if (eventType == VisEventType.Theme)
                        {
                            result = updateFixedVisualizations();
                        }
                        if (result)
                        {
                            result = SendCurrentVisualization();
                        }
                        if (eventType == VisEventType.Theme)
                        {
                            if (LightsUpdated != null) LightsUpdated();    
                        }
                    }
                }
                catch (Exception e)
                {
                    // A caught exception leaves result as last set, so an exception thrown before
                    // any send does not lead to the disabling step.
                    LogManager.Log(LogLevel.Context, "UpdateLightEffects", e.Message + " " + DateTime.Now);
                }
            }
            if (!result)
            {
                _updatingEffects = LightsZoneControllerMode.Disabling;
                setDisableStatus();
            }
            _updatingEffects = LightsZoneControllerMode.Idle;
        }

        /// <summary>
        /// Returns true when the device cannot report its colours, so fixed visualizations are then
        /// always rewritten. Returns false when the theme has no fixed-effect data for this
        /// product. Otherwise it builds a flat list of LED id and colour pairs, e.g. LED 5 gives
        /// [5, colour], and returns true if that list is empty or the device reports different
        /// colours.
        /// </summary>
        private bool lightsAreDifferentsFromDefault(string productID)
        {
            if (!CommunicationService.CanReadLigthsColors(productID))
                return true;
            var fixedDataList = _visualizationManager.LookUpVisualization(VisualizationType.FixedEffect, "");
            if (fixedDataList == null)
                return false;
            var ledlist = new List<UInt32>();
            var visualizationItem = fixedDataList.Find(x => x.PID == productID);
            if (visualizationItem == null)
                return false;
            
            foreach (var zoneRow in visualizationItem.Row.GetZonesRows())
            {
                // A zone without actions makes no packet (see setVisualization), so it has no
                // colour to compare.
                if (zoneRow.GetActionsRows().Length == 0) continue;
                foreach (var groupRow in zoneRow.GetZonesGroupsRows())
                {
                    foreach (var ledRow in groupRow.GroupsRow.GetLedsRows())
                    {
                        ledlist.Add((uint)ledRow.LedID);
                        // Only the first action's Color1 is used as the zone's expected colour,
                        // for every LED in the zone.
                        ledlist.Add(getColorUintFromColorString(zoneRow.GetActionsRows()[0].Color1.Replace("#", "")));
                    }
                }
            }
            return ledlist.Count == 0 || !CommunicationService.LigthsAreEqualTo(productID, ledlist);
        }

        /// <summary>
        /// Keeps alpha whole and masks R, G and B to their upper four bits; e.g. A=0xFF, R=0x12,
        /// G=0x34, B=0x56 gives 0xFF103050, so the values passed for comparison carry only four
        /// bits per colour channel.
        /// </summary>
        private uint getColorUintFromColorString(string color)
        {
            byte A, R, G, B;
            Utils.GetColorComponents(color, out A, out R, out G, out B);
            return ((uint) A << 24) | ((uint) (R & 0xf0) << 16) | ((uint) (G & 0xf0) << 8) | (byte) (B&0xf0);
        }

        private bool updateFixedVisualizations()
        {
            bool result = false;
            // The lambda's |= does not short-circuit, so every present device is processed; the
            // result is true if any device returned true and false when none are present.
            getAllConnectedDevices().ForEach(device => result |= updateFixedVisualizations(device.ProductId));
            return result;
        }

        /// <summary>
        /// Skips all writes when the device's lights already match the fixed effect. Otherwise, for
        /// each theme visualization of this product with a positive Token, it writes defined ones
        /// to the EEPROM slot numbered by Token, clears undefined ones, and stops at the first
        /// failure.
        /// </summary>
        private bool updateFixedVisualizations(string productID)
        {
            if(!lightsAreDifferentsFromDefault(productID))
                return true;
            var result = true;
            var visualizations = _visualizationManager.GetVisualizationsFromTheme();
            foreach (var visualization in visualizations)
            {
                if (visualization.Token > 0 && visualization.PID == productID)
                {
                    result = _visualizationManager.IsVisualizationDefined(visualization) ? sendVisualizationToEEprom(productID, visualization) : clearVisualizationInEEprom(productID, (byte)visualization.Token);
                    if (!result) break;
                }
            }
            return result;
        }

        /// <summary>
        /// Reuses the dictionary object when it exists, so the cleared instance is refilled instead
        /// of replaced. The visualization list itself is used as the monitor, so any other code
        /// locking that same list waits while packets are built.
        /// </summary>
        private void setPackets()
        {
            if (_packets != null) _packets.Clear();
            else _packets = new Dictionary<string, Packets>();

            ArrayList visualizations = _visualizationManager.GetVisualizationList();
            LogManager.Log(LogLevel.Success, "SetPackets", "about to start AccessingLedsInfo OnWait" + DateTime.Now);
            Monitor.Enter(visualizations);
            LogManager.Log(LogLevel.Success, "SetPackets", "AccessingLedsInfo OnWait" + DateTime.Now);
            foreach (VisualizationItem item in visualizations)
                setVisualization(item, _packets);
            Monitor.Exit(visualizations);
            LogManager.Log(LogLevel.Success, "SetPackets", "AccessingLedsInfo Released" + DateTime.Now);
        }

        #endregion Construction and Initialization

        #region Visualization Manager

        /// <summary>
        /// Groups packets by product id, creating the Packets list the first time a PID is seen.
        /// </summary>
        private void setVisualization(VisualizationItem visualization, Dictionary<string, Packets> packetList)
        {
            if(!packetList.ContainsKey(visualization.PID)) 
                packetList.Add(visualization.PID, new Packets());
            setVisualization(visualization, packetList[visualization.PID]);
        }
        
        /// <summary>
        /// Adds one PacketData per zone, named "VisualizationID_zoneID", holding every LED of the
        /// zone's groups plus the zone's actions. Zones with flag bit 0x8000 set, or with no groups
        /// or actions, are skipped. Any exception is swallowed, so packets added before it stay in
        /// the list.
        /// </summary>
        private void setVisualization(VisualizationItem visualization, Packets ledgroupList)
        {
            if (visualization == null || visualization.Row == null)
                return;
            try
            {
                LogManager.Log(LogLevel.Success, "SetVisualization", "Setting Leds Info for Type:" + visualization.Type + "" + visualization.ApplicationName + DateTime.Now);
                foreach (var row in visualization.Row.GetZonesRows())
                {
                    if ((Utils.ConvertHexToInt(row.Flags) & 0x8000) != 0)
                        continue; // if the row is not enabled, skip. 

                    var zoneRows = row.GetZonesGroupsRows();
                    var actions = row.GetActionsRows();
                    if (zoneRows.Length == 0 || actions.Length == 0) continue;

                    PacketData packetData = new PacketData(string.Format("{0}_{1}", visualization.Row.VisualizationID, row.ID), row.ID, row.Fixed);
                    ledgroupList.Add(packetData);

                    foreach (var zoneRow in zoneRows)
                    {
                        var groupRow = zoneRow.GroupsRow;
                        var ledRows = groupRow.GetLedsRows();
                        foreach (var ledRow in ledRows)
                        {
                            var led = new Led(ledRow.Name, ledRow.LedID, ledRow.Description);
                            ledgroupList.AddLedToPackets(led, packetData.GroupName);
                        }
                    }
                    // 16384 is 0x4000; when that flag bit is set on a non-looping zone, an extra
                    // Black action with zero duration is appended after the zone's own actions.
                    if (!((Utils.ConvertHexToInt(row.Flags) & 16384) == 0) && row.Loop == false)
                    {
                        var actionsList = new ThemeDataset.ActionsRow[actions.Length+1];
                        var table = actions[0].Table as ThemeDataset.ActionsDataTable;
                        if (table != null)
                        {
                            Array.Copy(actions, 0, actionsList, 0, actions.Length);

                            // The row comes from the same table through NewRow and is used only in
                            // this array, so the theme data gets no extra row.
                            actionsList[actionsList.Length-1] = (ThemeDataset.ActionsRow)table.NewRow();
                            actionsList[actionsList.Length - 1].ActionTypeID = (int)ActionEnum.Black;
                            actionsList[actionsList.Length - 1].Duration = 0;
                            actionsList[actionsList.Length - 1].Color1 = "#" + System.Drawing.Color.Black.ToArgb().ToString("X");
                            actionsList[actionsList.Length - 1].Color2 = "#" + System.Drawing.Color.Black.ToArgb().ToString("X");
                            actionsList[actionsList.Length - 1].ZoneID = row.ZoneID;
                            actionsList[actionsList.Length - 1].ZonesRow = row;
                            actions = actionsList;
                        }
                    }
                    packetData.SetActions(actions, row.Loop);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Before Init both managers are null and this does nothing, as StartMonitoring does.
        /// </summary>
        public void StopMonitoring()
        {
            if (_visualizationManager != null) _visualizationManager.CleanVisualizations();
            if(_eventManager != null) _eventManager.StopMonitoringEvents();
        }

        public void StartMonitoring()
        {
            if (_eventManager == null) return;
            _eventManager.StartMonitoringEvents();
        }

        /// <summary>
        /// Builds one VisualizationData per product id with the given reset modifiers and power
        /// override and sends it; returns true if any device accepted, and false for an empty
        /// dictionary.
        /// </summary>
        private bool createAndSetVisualization(ResetModifiers resetModifiers, bool overridePowerState,
            Dictionary<string, List<byte[]>> packets)
        {
            var result = false;
            wasSuccessfulLastConnectionAttemp = false;
            foreach (var pidPacket in packets)
            {
                var visualizationData = CreateVisualizationData(resetModifiers, Tempo, overridePowerState, pidPacket.Value);
                result |= SetVisualization(pidPacket.Key, visualizationData);
            }
            return result;
        }

        public virtual bool SetVisualization(string pid, VisualizationData visualizationData) //for testing
        {
            // Returns the field after ORing in this call's result, so once one device in a pass
            // succeeded, later calls in that pass also return true.
            return wasSuccessfulLastConnectionAttemp |= CommunicationService.SetVisualization(pid, visualizationData);
        }

        /// <summary>
        /// Virtual, as SetVisualization is, so a subclass can replace the communication step.
        /// </summary>
        public virtual VisualizationData CreateVisualizationData(ResetModifiers modifiers, int tempo, bool overridePowerState, List<byte[]> packets) //for testing
        {
            return CommunicationService.NewVisualizationData(modifiers, tempo, overridePowerState, packets);
        }

        private Dictionary<string, List<byte[]>> getDefaultZonesList(bool onlyFixedZones)
        {
            var defaultZonesList = new Dictionary<string, List<byte[]>>();
            // Each device's call cleans the visualizations and rebuilds _packets again, so this
            // costs one full rebuild per connected device.
            getAllConnectedDevices().ForEach(device => getDefaultZones(device.ProductId, onlyFixedZones, defaultZonesList));
            return defaultZonesList;
        }

        private List<GalraLixCapableDevice> getAllConnectedDevices()
        {
            return deviceRepository.AllDevices.FindAll(device => device.IsPresent);
        }

        private void getDefaultZones(string pid, bool onlyFixedZones, 
            Dictionary<string, List<byte[]>> defaultZonesList)
        {
            // Visualizations are cleaned and the packets rebuilt for every device. Each pass
            // rebuilds _packets for all devices, and this also replaces the packets the focus
            // thread relies on, so it holds the sync lock as the focus thread's updates do.
            lock (_syncObject)
            {
                _visualizationManager.CleanVisualizations();

                setPackets();
                // A device with no packets gets no entry, so createAndSetVisualization sends
                // nothing to it.
                if(!_packets.ContainsKey(pid)) return;
                Packets packetList;
                // With onlyFixedZones a new list holds just the FixedZone packets; otherwise the
                // shared list in _packets is used as it is.
                if (onlyFixedZones)
                {
                    packetList = new Packets();
                    foreach (var packet in _packets[pid])
                    {
                        if(packet.FixedZone)
                            packetList.Add(packet);
                    }
                }
                else
                {
                    packetList = _packets[pid];
                }
                defaultZonesList.Add(pid, getCommandsFromPackets(packetList, false));
            }
        }

        public void SetDefaultVizualization()
        {
            // The send result is ignored here; wasSuccessfulLastConnectionAttemp still records it.
            createAndSetVisualization(ResetModifiers.DefaultLightsState, false, getDefaultZonesList(false));
        }
        
        /// <summary>
        /// When fixed zones are included, every present device gets commands built from an empty
        /// packet list with unused LEDs turned off, the go-dark reset state and the power-state
        /// override. Otherwise non-fixed zones are recoloured black, fixed zones keep their
        /// actions, and the default lights state is used without override.
        /// </summary>
        public bool SetBlackVisualization()
        {
            var zonesList = ApplicationSettings.IncludeFixedZonesInGoDark ? getAllEmptyCommandsFromPackets(true) : getCommandsInBlackButFixedZones();
            var resetModifiers = ApplicationSettings.IncludeFixedZonesInGoDark ? ResetModifiers.DefaultGoDarkState : ResetModifiers.DefaultLightsState;
            return createAndSetVisualization(resetModifiers, ApplicationSettings.IncludeFixedZonesInGoDark, zonesList);
        }

        /// <summary>
        /// Returns false when the manager or item is missing or the theme manager is not
        /// initialized, and true with nothing written when the item yields no packets.
        /// </summary>
        private bool sendVisualizationToEEprom(string productID, VisualizationItem visualization)
        {
            if (_visualizationManager == null || visualization == null || !_visualizationManager.HasThemeManagerInitialized())
                return false;
            var defLedsGroup = getLedsGroupFor(visualization);
            if (defLedsGroup == null || defLedsGroup.Count == 0)
                return true;
            return sendVisualizationPackagesToEEprom(productID, defLedsGroup, (byte) visualization.Token);

        }

        private Packets getLedsGroupFor(VisualizationItem visualizationItem)
        {
            if (visualizationItem == null)
                return null;
            var ledGroupList = new Packets();
            setVisualization(visualizationItem, ledGroupList);
            return ledGroupList;
        }

        private bool sendVisualizationPackagesToEEprom(string productID, Packets defLedsGroup, byte visualizationType)
        {
            // Unused LEDs are turned off in the commands only for visualization types 2 and 7.
            var turnOffUnusedLeds = visualizationType == 2 || visualizationType == 7;
            var visualizationData = CreateVisualizationData(ResetModifiers.DefaultLightsState, Tempo, false, getCommandsFromPackets(defLedsGroup, turnOffUnusedLeds));
            return CommunicationService.WriteVisualizationToEEPROM(productID, visualizationType, visualizationData);
        }

        private bool clearVisualizationInEEprom(string productID, byte visualizationItemType)
        {
            return CommunicationService.ClearVisualizationInEEPROM(productID, visualizationItemType);
        }

        /// <summary>
        /// Rebuilds _packets once and then fills one entry per present device that has packets.
        /// </summary>
        private Dictionary<string, List<byte[]>> getCommandsInBlackButFixedZones()
        {
            // The packets are rebuilt and read under the sync lock, as the focus thread's updates
            // do.
            lock (_syncObject)
            {
                _visualizationManager.CleanVisualizations();
                setPackets();
                Dictionary<string, List<byte[]>> blackZonesList = new Dictionary<string, List<byte[]>>();
                getAllConnectedDevices().ForEach(device => getCommandsInBlack(device.ProductId, blackZonesList));
                return blackZonesList;
            }
        }

        /// <summary>
        /// The black colours are written into the actions held by _packets' own packets, so those
        /// packets stay black until _packets is rebuilt by the next setPackets.
        /// </summary>
        private void getCommandsInBlack(string pid, Dictionary<string, List<byte[]>> blackZonesList)
        {
            if(!_packets.ContainsKey(pid)) return;
            Packets packetList = new Packets();
            foreach (var packet in _packets[pid])
            {
                if (!packet.FixedZone)
                {
                    foreach (var action in packet.Actions)
                    {
                        // Opaque black, written as an ARGB hex string.
                        action.Color1 = action.Color2 = "#FF000000";
                    }
                }
                packetList.Add(packet);
            }
            blackZonesList.Add(pid, getCommandsFromPackets(packetList, false));
        }

        public virtual bool SendCurrentVisualization()
        {
            var result = false;
            wasSuccessfulLastConnectionAttemp = false;
            // Each present device is sent to, whatever the others return; the result is true if
            // any device accepted.
            getAllConnectedDevices().ForEach(device => result |= sendCurrentVisualization(device.ProductId, device.DeviceType));
            return result;
        }

        /// <summary>
        /// Returns false for a device with no packets. Packets are sorted by ZoneID before
        /// conversion.
        /// </summary>
        private bool sendCurrentVisualization(string pid, DeviceType deviceType)
        {
            if(!_packets.ContainsKey(pid)) return false;
            var visualizationData = CreateVisualizationData(
                ResetModifiers.DefaultLightsState,
                Tempo, false,
                getCommandsFromPackets(getSortedPacketsList(_packets[pid]), false));
            return SetVisualization(pid, visualizationData);
        }

        #endregion

        #region Galralix main utilities

        /// <summary>
        /// True before Init, before the theme manager has initialized, or when no packets were
        /// built.
        /// </summary>
        public virtual bool CannotProcessPackets()
        {
            if (_visualizationManager == null || !_visualizationManager.HasThemeManagerInitialized())
                return true;
            return (_packets == null || _packets.Count == 0);
        }

        private Dictionary<string, List<byte[]>> getAllEmptyCommandsFromPackets(bool turnOffUnusedLeds)
        {
            Dictionary<string, List<byte[]>> result = new Dictionary<string, List<byte[]>>();
            // Every device gets commands from an empty packet list, so the output comes only from
            // what the converter builds for unused LEDs.
            getAllConnectedDevices().ForEach(device => result.Add(device.ProductId, getCommandsFromPackets(new Packets(), turnOffUnusedLeds)));
            return result;
        }

        private List<byte[]> getCommandsFromPackets(Packets packets, bool turnOffUnusedLeds)
        {
            return new PacketConverter().ConvertToByteArray(getSortedPacketsList(packets), turnOffUnusedLeds);
        }

        /// <summary>
        /// Nulls sort before any packet and compare equal to each other; e.g. zones 3, null, 1 sort
        /// to null, 1, 3.
        /// </summary>
        private int comparePacketDataByZoneID(PacketData zoneA, PacketData zoneB)
        {
            if (zoneA == null)
            {
                if (zoneB == null)                return 0;
                return -1;
            }
            if (zoneB != null)             return zoneA.ZoneID.CompareTo(zoneB.ZoneID);
            return 1;
        }

        /// <summary>
        /// Sorts a copy so the caller's list order is unchanged; a null list gives an empty one.
        /// </summary>
        private Packets getSortedPacketsList(Packets list)
        {
            var loSortedList = new Packets();
            if (list != null)
            {
                loSortedList.AddRange(list);
                loSortedList.Sort(comparePacketDataByZoneID);

            }
            return loSortedList;
        }


        #endregion

        #region Private methods

        private void setDisableStatus()
        {
            try
            {
                // Drops focus changes still waiting, so the worker does not act on them after the
                // failed send.
                _appQueue.Clear();
                LogManager.Log(LogLevel.Context, "setDisableStatus", "Aborting SettingLights thread, not detecting USB connection");
            }
            catch(Exception ex)
            {
                LogManager.Log(LogLevel.Context, "setDisableStatus", ex.Message);
            }
        }
        #endregion Private methods

        #region Lights Methods

        public bool EstablishThemeActive()
        {
            // Returns the flag as left by the most recent send pass.
            _visualizationManager.RefreshActiveConfiguration(false);
            return wasSuccessfulLastConnectionAttemp;
        }

        /// <summary>
        /// A repeat of the current got-focus name is ignored; the first call always passes because
        /// the stored name starts empty. E.g. "A", then "A", then "B" queues ("", "A") and ("A",
        /// "B"). If the queue lock is not taken within one second the change is dropped, though the
        /// stored names were already updated.
        /// </summary>
        public void ProcessLostGotFocus(string gotFocusApplicationName)
        {
            if (_gotFocusApplicationName.Length > 0 && _gotFocusApplicationName.CompareTo(gotFocusApplicationName) == 0)
                return;

            _lostFocusApplicationName = _gotFocusApplicationName;
            _gotFocusApplicationName = gotFocusApplicationName;

            UpdateAppParameter updateAppParameter = new UpdateAppParameter(_lostFocusApplicationName, _gotFocusApplicationName);
            if (!Monitor.TryEnter(_appQueue, 1000)) return;

            _appQueue.Enqueue(updateAppParameter);
            Monitor.Exit(_appQueue);
            _threadUpdateAppWait.Set();
        }

        /// <summary>
        /// Runs until Dispose clears _continueRunning. It takes the queue lock only briefly to
        /// dequeue, retrying after a 100 ms TryEnter timeout, and blocks on the event while the
        /// queue is empty. When the manager reports a change it rebuilds and sends as an
        /// application event, with no EEPROM writes.
        /// </summary>
        private void updateActiveApplication()
        {
            while (_continueRunning)
            {
                if (_appQueue.Count > 0)
                {
                    if (!Monitor.TryEnter(_appQueue, 100)) continue;
                    var updApp = _appQueue.Dequeue();
                    Monitor.Exit(_appQueue);

                    var result = _visualizationManager.UpdateApplicationFromVisList(updApp.LostFocus, updApp.GotFocus);

                    if (result)
                        updateLightsEffects(VisEventType.Application);
                }
                else
                {
                    _threadUpdateAppWait.WaitOne();
                }
            }
        }

        public bool ThemHasFixedZones()
        {
            return _visualizationManager.HasThemeFixedZones();
        }

        public bool SupportsGoDark()
        {
            bool result = false;
            // True if any present device's model supports go-dark; false when none are present.
            getAllConnectedDevices().ForEach(device => result |= supportsGoDark(device.Model));
            return result;
        }

        private bool supportsGoDark(string model)
        {
            var modelSettings = new ModelSettings(model);
            return modelSettings.SupportGoDark;
        }

        public void EnteringIntoS3()
        {
            CommunicationService.EnteringIntoS3();  
        }

        public void ResumingFromS3()
        {
            CommunicationService.ResumingFromS3();
        }

        public bool SetDimligth(bool enabled, DimLigthsMode mode, int brightness)
        {
            return CommunicationService.SetDimligth(enabled, mode, brightness);
        }

        public bool SupportChangeBrightness()
        {
            if (!IsChassisPresent) return false;
            var settings = new ModelSettings(deviceRepository.ChassisDevice.Model);
            // Brightness is changeable only when the model's minimum is below 100.
            return settings.MinimumBrightness < 100;
        }

        #endregion

        #region Private events

        /// <summary>
        /// Forwards the event manager's notifications to this class's subscribers, doing nothing
        /// when there are none.
        /// </summary>
        private void eventManager_NewEmail()
        {
            if (NewEmail != null) NewEmail();
        }

        private void eventManager_NoEmails()
        {
            if (NoEmails != null) NoEmails();
        }

        private void eventManager_RefreshControllerStatus(bool enabled)
        {
            if (RefreshControllerStatus != null) RefreshControllerStatus(enabled);
        }

        /// <summary>
        /// Re-runs theme activation for any repository change; _visualizationManager must exist by
        /// then, so Init needs to have run.
        /// </summary>
        private void deviceRepositoryDevicesChanged()
        {
            EstablishThemeActive();
        }
        #endregion Private events
    }
}
