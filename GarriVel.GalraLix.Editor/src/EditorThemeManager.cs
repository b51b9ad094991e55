/*
 * Keeps the theme being edited in memory and tracks whether it has unsaved changes. LoadTheme lets
 * the base class read a file into themeDS, then builds the device and visualization collections
 * from that dataset. SaveTheme goes the other way: it rebuilds themeDS from the collections and
 * writes it out as XML with its schema. The ignoreDataModifiedEvent flag is switched on while
 * collections are rebuilt from the dataset, so loading does not count as an edit. Each real change
 * sets IsModified, which raises PropertyChanged so bound views can follow the unsaved state.
 */
using System;
using System.Linq;
using GarriVel.GalraLix.ModelResources;
using GarriVel.GalraLix.Tools;
using GarriVel.GalraLix.Editor.Properties;
using GarriVel.Tools;
using System.IO;
using Microsoft.Win32;
using System.Windows.Media;
using System.ComponentModel;
using System.Collections.Specialized;
using GarriVel.GalraLix.Communication;
using System.Collections.Generic;

using GarriVel.CommandCenter.Tools;

using System.Security;
using System.Security.Policy;
using System.Security.Permissions;

namespace GarriVel.GalraLix.Editor
{
    public class EditorThemeManager : ThemeManager, INotifyPropertyChanged
    {
        #region public fields
        // Theme specific atributes
        public int ThemeId { get; private set; }
        public string ThemeName { get; private set; }
        public string ThemeVersion { get; private set; }
        public bool IsNewTheme { get; private set; }
        public bool Empty { get; private set; }
        private WorkingMode themeMode = WorkingMode.Undefined;
        /// <summary>
        /// Only an actual change of mode marks the theme modified; assigning the current value does
        /// nothing.
        /// </summary>
        public WorkingMode ThemeMode
        {
            get { return themeMode;}
            set
            {
                if (themeMode == value) { return; }
                themeMode = value;
                IsModified = true;
            }
        }

        private int themeTempo = 0;
        /// <summary>
        /// Assignments go through SetThemeTempo, so the value is clamped and every zone's frame
        /// times are recalculated.
        /// </summary>
        public int ThemeTempo
        {
            get { return themeTempo; }
            set { SetThemeTempo(value); }
        }

        // Current active visualization;
        public Visualization CurrentVisualization
        {
            get { return visualizations.CurrentVisualization; }
            set { visualizations.CurrentVisualization = value; }
        }

        /// <summary>
        /// Returns 0 when no device is selected, so callers get a zero limit instead of a null
        /// dereference.
        /// </summary>
        public int ActionsPerZoneAllowed
        {
            get
            {
                if (devices.CurrentDevice != null)
                {
                    return devices.CurrentDevice.ActionsPerZone;
                }
                return 0;
            }
        }

        public int CurrentDeviceID
        {
            get
            {
                if (devices.CurrentDevice != null)
                {
                    return devices.CurrentDevice.DeviceID;
                }
                return 0;
            }
        }

        public string CurrentDevicePID
        {
            get
            {
                if (devices.CurrentDevice != null)
                {
                    return devices.CurrentDevice.PID;
                }
                return string.Empty;
            }
            // Selects whatever device the Devices string indexer returns for the given value,
            // which may be null.
            set { devices.CurrentDevice = devices[value]; }
        }
        #endregion public fields

        #region private fields
        // Theme data structures
        private readonly Visualizations visualizations = new Visualizations();      // visualization list
        private readonly Devices devices = new Devices();

        private bool isModified = false;
        /// <summary>
        /// While true, DataModified and CollectionChanged events from the visualizations do not set
        /// IsModified. The exception is a DataModified event raised with force set.
        /// </summary>
        private bool ignoreDataModifiedEvent = false;

        /// <summary>
        /// Counter for default theme names, kept per manager instance. The first new theme gets the
        /// ThemeMenu resource text followed by 1, the next by 2, and so on.
        /// </summary>
        private int newThemeNameId = 0;
        #endregion private fields

        #region constructors
        /// <summary>
        /// Starts empty and subscribes to the visualization events that drive IsModified.
        /// </summary>
        public EditorThemeManager(GalraLixDeviceRepository devices)
            : base(devices)
        {
            Empty = true;
            visualizations.DataModified += visualizations_DataModified;
            visualizations.CollectionChanged += visualizations_CollectionChanged;
        }
        #endregion constructors

        #region events

        #region data modified
        public bool IsModified
        {
            get { return isModified; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            set
            {
                isModified = value;
                OnPropertyChanged("IsModified");
            }
        }
        #endregion data modified

        #endregion events

        #region IThemeManager Members
        /// <summary>
        /// Both Ok and IncompatibleVersion from the base load go on to build the collections. Any
        /// other base result clears everything and ends as UnknownException, so the specific base
        /// code is not passed on. For example, an IncompatibleVersion file that loads cleanly
        /// returns IncompatibleVersion.
        /// </summary>
        public override LoadingThemeResult LoadTheme(string themeFileName)
        {
            IsModified = false;

            var result = base.LoadTheme(themeFileName);

            var ok = false;
            if (result == LoadingThemeResult.Ok || result == LoadingThemeResult.IncompatibleVersion)
            {
                ok = loadFromDataset(themeDS);
            }
            else
            {
                // Theme is not valid. Clear data structures.
                Clear();
            }
            
            IsNewTheme = false;

            if (ok)
            {
                return result;
            }

            return LoadingThemeResult.UnknownException;
        }

        public bool SaveTheme(string filename, string name)
        {
            // Only the empty string is rejected here; a null filename fails later inside the try
            // block and ends up in the message box.
            if (filename == string.Empty) { return false; }

            var result = false;
            try
            {
                theme = filename;
                ThemeName = name;

                // A read-only target would make WriteXml fail, so the attribute is cleared first.
                // Setting Normal also drops any other attributes the file had.
                var readOnly = File.Exists(Theme) && (File.GetAttributes(Theme) & FileAttributes.ReadOnly) != 0;
                if(readOnly)
                {
                    File.SetAttributes(Theme, FileAttributes.Normal);
                }
                
                // Demand checks that callers hold write and append rights for the full path.
                // Assert then stops further stack walks for that permission during the write.
                var filePermission = new FileIOPermission(FileIOPermissionAccess.Append | FileIOPermissionAccess.Write, Path.GetFullPath(Theme));
                filePermission.Demand();
                filePermission.Assert();
                
                // The file is written only when the dataset was rebuilt successfully, and only
                // then are IsModified and IsNewTheme cleared. Any exception is shown to the user
                // and returns false.
                if (prepareThemeDataset())
                {
                    themeDS.WriteXml(Theme, System.Data.XmlWriteMode.WriteSchema);
                    IsModified = false;
                    IsNewTheme = false;
                    result = true;
                }
            }
            catch (Exception e)
            {
                MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), e.Message);
            }

            return result;
        }

        /// <summary>
        /// Rebuilds themeDS so it holds only the five constant tables copied here, plus the theme
        /// row, devices and visualizations written by copyToDataset. Anything else in the old
        /// dataset is dropped, so data removed from the collections does not survive into the saved
        /// file.
        /// </summary>
        private bool prepareThemeDataset()
        {
            // Save the datasets
            var visualizationTypesDataTable = (ThemeDataset.VisualizationTypesDataTable)themeDS.VisualizationTypes.Copy();
            var groupsDataTable = (ThemeDataset.GroupsDataTable)themeDS.Groups.Copy();
            var ledsDataTable = (ThemeDataset.LedsDataTable)themeDS.Leds.Copy();
            var deviceTypesDataTable = (ThemeDataset.DeviceTypesDataTable)themeDS.DeviceTypes.Copy();
            var actionTypesDataTable = (ThemeDataset.ActionTypesDataTable)themeDS.ActionTypes.Copy();

            // Create new dataset
            themeDS = new ThemeDataset();

            // Fill the new dataset
            themeDS.VisualizationTypes.Merge(visualizationTypesDataTable);
            themeDS.Groups.Merge(groupsDataTable);
            themeDS.Leds.Merge(ledsDataTable);
            themeDS.DeviceTypes.Merge(deviceTypesDataTable);
            themeDS.ActionTypes.Merge(actionTypesDataTable);

            return copyToDataset(themeDS);
        }


        public bool SetCurrentThemeAsActive()
        {
            return SetThemeAsActive(Theme);
        }

        public bool SetThemeAsActive(string fileName)
        {
            var result = false;
            try
            {
                // Opened writable because SetValue is called on it below.
                var key = Registry.CurrentUser.OpenSubKey(ActiveThemeKey, true);
                // When the key is missing, creates a subkey path under Software and reopens
                // ActiveThemeKey. If the key still cannot be opened, the method returns false
                // without writing.
                if (key == null)
                {
                    key = Registry.CurrentUser.OpenSubKey(@"Software", true);
                    if (key == null) { return false; }

                    key.CreateSubKey(@"Cyberel\Cyberel GalraLix\ActiveTheme\").Close();
                    key.Close();
                    key = Registry.CurrentUser.OpenSubKey(ActiveThemeKey, true);
                    if (key == null) { return false; }
                }

                key.SetValue("Theme", fileName);
                key.Close();
                result = true;
            }
            catch (Exception e)
            {
                MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), e.Message);
            }

            return result;
        }
        #endregion

        #region Read data from/to DB
        /// <summary>
        /// Devices load first, because the theme rows and their visualizations are read only after
        /// devices succeed. If there are several theme rows, the last one read supplies the theme
        /// fields, and the loop stops at the first visualization failure.
        /// </summary>
        private bool loadFromDataset(ThemeDataset themeDataset)
        {
            var result = true;

            ignoreDataModifiedEvent = true;

            result &= devices.LoadFromDataset(themeDataset);

            if (result)
            {
                foreach (ThemeDataset.ThemeRow row in themeDataset.Theme.Rows)
                {
                    ThemeId = row.ThemeID;
                    ThemeName = row.Name;
                    ThemeVersion = row.Version;
                    // Writing the backing fields skips the property setters, so loading neither
                    // sets IsModified nor clamps or recalculates the tempo.
                    themeMode = (WorkingMode)row.Mode;
                    themeTempo = row.Tempo;
                    
                    result &= visualizations.LoadFromDataset(themeDataset, row.ThemeID);
                    if (!result) { break; }
                }
            }

            ignoreDataModifiedEvent = false;

            if (result)
            {
                Empty = false;
            }
            else
            {
                // A partial load is not kept; every structure is reset and Empty becomes true.
                Clear();
            }

            return result;
        }

        /// <summary>
        /// Builds one theme row from the current fields, then appends devices and visualizations.
        /// The result is true only if both copies succeed, and an exception is shown to the user
        /// and yields false.
        /// </summary>
        private bool copyToDataset(ThemeDataset themeDataset)
        {
            bool result = false;
            try
            {
                var row = (ThemeDataset.ThemeRow)themeDataset.Theme.NewRow();
                row.ThemeID = ThemeId;
                row.Name = ThemeName;
                row.Version = ThemeVersion;
                row.Mode = (int)themeMode;
                row.Tempo = themeTempo;
                themeDataset.Theme.Rows.Add(row);

                result = devices.CopyToDataset(themeDataset);
                result &= visualizations.CopyToDataset(themeDataset, row.ThemeID);
            }
            catch (Exception e)
            {
                MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), e.Message);
            }

            return result;
        }
        #endregion Data

        public void Clear()
        {
            theme = string.Empty;
            
            ThemeId = 0;
            ThemeName = string.Empty;
            ThemeVersion = string.Empty;
            // The default tempo is stored directly, without the clamping done by SetThemeTempo.
            themeTempo = modelSettings.DefaultTempo;
            IsModified = false;
            Empty = true;
            IsNewTheme = false; 

            clearDataStructures();
            
            // ThemeDataset for holding constant data

            if(themeDS != null)
            {
                themeDS = new ThemeDataset();
            }
        }

        private void clearDataStructures()
        {
            CurrentVisualization = null;
            if(visualizations != null)
            {
                visualizations.Clear();
            }

            if(devices != null)
            {
                devices.Clear();
            }
        }

        /// <summary>
        /// Clamps to the model settings range. With a minimum of 60 and a maximum of 180, a request
        /// of 250 stores 180 and a request of 30 stores 60. The value is mirrored into the first
        /// theme row of themeDS, and every zone's actions get new frame times.
        /// </summary>
        public void SetThemeTempo(int tempo)
        {
            if (tempo < modelSettings.MinimumTempo)
            {
                themeTempo = modelSettings.MinimumTempo;
            }
            else if (tempo > modelSettings.MaximumTempo)
            {
                themeTempo = modelSettings.MaximumTempo;
            }
            else
            {
                themeTempo = tempo;
            }

            themeDS.Theme[0].Tempo = themeTempo;
            IsModified = true;

            // Recalculate times for all managed visualizations with the new theme tempo
            if (visualizations != null)
            {
                foreach (var visualization in visualizations)
                {
                    if (visualization.Zones != null)
                    {
                        foreach (var zone in visualization.Zones)
                        {
                            if (zone.Actions != null)
                            {
                                zone.Actions.ReCalculateFramesTimes(themeTempo);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts from a cleared state and loads a base theme through a temporary file. Only when
        /// that load returns Ok does it apply the requested tempo, mode, generated name and default
        /// path.
        /// </summary>
        public bool CreateNewTheme(WorkingMode mode, int tempo)
        {
            var result = false;

            try
            {
                Clear();
                result = (loadBaseTheme() == LoadingThemeResult.Ok);

                if (result)
                {
                    setThemeData(tempo, mode);
                }
            }
            catch (Exception e)
            {
                MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), e.Message);
            }

            return result;
        }

        /// <summary>
        /// SetThemeTempo sets IsModified, so it is cleared again at the end. IsNewTheme is set
        /// after LoadTheme has already reset it to false.
        /// </summary>
        private void setThemeData(int tempo, WorkingMode mode)
        {
            SetThemeTempo(tempo);
            ThemeName = string.Concat(Resources.ThemeMenu, ++newThemeNameId);
            themeMode = mode;
            // Example: with a generated name of "Theme3", the path becomes
            // "<MyDocumentsPath>\Theme3.ath".
            theme = string.Format("{0}\\{1}.ath", ApplicationSettings.MyDocumentsPath, ThemeName);

            IsModified = false;
            IsNewTheme = true;
        }

        private LoadingThemeResult loadBaseTheme()
        {
            var result = LoadingThemeResult.UnknownException;
            // An empty file name from the helper means nothing was created, and the result stays
            // UnknownException.
            var fileName = createFistNonUnsupportedDeviceTheme();
            if (fileName.Length > 0)
            {
                result = LoadTheme(fileName);
                // The temporary file is deleted after loading, since the content now lives in
                // themeDS.
                File.Delete(fileName);
            }
            return result;
        }

        /// <summary>
        /// Accepts only names defined in DeviceModels. It returns a replication clone of the zones
        /// of that model's AreaLighting visualization. On an unknown model or any exception it
        /// shows a message and returns null.
        /// </summary>
        public Zones GetDefaultZones(string deviceModel)
        {
            try
            {
                if(Enum.IsDefined(typeof(DeviceModels), deviceModel))
                {
                    return visualizations[deviceModel, VisualizationType.AreaLighting].Zones.CloneForReplication();
                }
                else
                {
                    MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), Resources.SettingMissingError);
                }
            }
            catch (Exception e)
            {
                MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), e.Message);
            }
            return null;
        }

        public void SetPowerStatusColors(Color acColor, Color dcColor)
        {
            foreach (var visualization in visualizations)
            {
                visualization.SetPowerStatusColors(acColor, dcColor);
            }
        }

        # region GEM

        /// <summary>
        /// Returns null both when loading from themeDS fails and when the loaded group has no LEDs.
        /// </summary>
        public GroupLeds LoadGroupLed(int groupID)
        {
            var groupLed = new GroupLeds(string.Empty);
            var ok = groupLed.LoadFromDataset(themeDS, groupID);

            if (ok && !groupLed.IsEmpty())
            {
                return groupLed;
            }
            else
            {
                return null;
            }
        }

        #endregion GEM

        #region Device & Visualization related methods
        public Devices GetDevices()
        {
            return devices;
        }

        /// <summary>
        /// Does nothing if a device with the same model is already in the theme. Otherwise it adds
        /// the model's specs to themeDS and merges the new entries into the collections. Any
        /// exception, including a model name that Enum.Parse rejects, is swallowed, and the theme
        /// is left as it was.
        /// </summary>
        public void AddDeviceDataToTheme(Device device)
        {
            var existingDevice = devices.FirstOrDefault(x => x.Model == device.Model);
            if (existingDevice != null) { return; } // We already have the device information. No need to load it

            // Load the device resources to the theme dataset
            try
            {
                var deviceModel = (DeviceModels)Enum.Parse(typeof(DeviceModels), device.Model);

                loadDeviceData(themeDS, deviceModel); // Here we load the device specs: visualization zones, actions, leds groups, ...
                reloadThemeFromDS();
            }
            catch { }
        }

        public void SetCurrentDevice(string model)
        {
            devices.SetCurrentDevice(model);
        }

        /// <summary>
        /// The local collections shadow the fields. They are built fresh from themeDS, and only the
        /// entries missing from the fields are copied over. The add helpers set IsModified
        /// directly, so new entries still mark the theme modified even though the collection events
        /// are suppressed here.
        /// </summary>
        private void reloadThemeFromDS()
        {
            ignoreDataModifiedEvent = true;
            var devices = new Devices();
            var ok = devices.LoadFromDataset(themeDS);

            if (ok)
            {
                devices.ToList().ForEach(addToDevicesIfNotPresent);

                var visualizations = new Visualizations();
                ok &= visualizations.LoadFromDataset(themeDS, ThemeId);

                if (ok)
                {
                    visualizations.ToList().ForEach(addToVisualizationsIfNotPresent);
                }
            }
            ignoreDataModifiedEvent = false;
        }

        private void addToVisualizationsIfNotPresent(Visualization visualization)
        {
            // Presence is decided by visualization Id, not by reference.
            if (visualizations.FirstOrDefault(x => x.Id == visualization.Id) != null) { return; } // Visualization already in the collection. Do not add
            
            AddVisualization(visualization);
            IsModified = true;
        }

        private void addToDevicesIfNotPresent(Device device)
        {
            // Presence is decided by looking up the device model in the Devices indexer.
            if (devices[device.Model] != null) { return; } // Device already in the collection. Do not add
            
            devices.Add(device);
            IsModified = true;
        }

        /// <summary>
        /// Uses the stored device with the same model to find its DeviceID and removes every
        /// visualization bound to that id. The matches are gathered with ToList first so the
        /// collection is not changed while it is being enumerated. It then removes the device and
        /// rebuilds themeDS so the removed data drops out of the dataset.
        /// </summary>
        public void RemoveDeviceFromTheme(Device device)
        {
            var deviceId = devices[device.Model].DeviceID;

            visualizations.Where(x => x.DeviceID == deviceId).ToList().ForEach(removeVisualization);
            
            devices.Remove(device);
            
            IsModified = true;
            
            prepareThemeDataset();
        }

        private void removeVisualization(Visualization item)
        {
            visualizations.Remove(item);
        }

        public Visualizations GetVisualizationsCopyForModel(string model)
        {
            return visualizations.GetVisualizationsCopyForModel(model);
        }

        public int GetNextVisualizationID()
        {
            return visualizations.GetNextVisualizationID();
        }

        public void AddVisualization(Visualization visualization)
        {
            visualizations.AddVisualization(visualization);
        }

        public void RemoveVisualization(Visualization visualization)
        {
            visualizations.Remove(visualization);
        }
        #endregion Device & Visualization related methods

        #region Visualization coupling to UI
        public Visualization GetVisualization(string model, string name)
        {
            return visualizations[model, name];
        }

        public Visualization GetVisualization(string model, VisualizationType type)
        {
            return visualizations[model, type];
        }

        public bool HasVisualizations()
        {
            return visualizations.Count > 0;
        }
        #endregion Visualization coupling to UI

        #region event handlers
        /// <summary>
        /// A forced notification marks the theme modified even during a dataset reload.
        /// </summary>
        private void visualizations_DataModified(bool force)
        {
            if (!ignoreDataModifiedEvent || force)
            {
                IsModified = true;
            }
        }

        private void visualizations_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!ignoreDataModifiedEvent)
            {
                IsModified = true;
            }
        }
        #endregion event handlers
        #region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyPropertyChanged

        /// <summary>
        /// Compares the names after ToLower, so file names that differ only in letter case count as
        /// the active theme.
        /// </summary>
        public bool IsActiveTheme(string themeFileName)
        {
            var isActiveTheme = false;
            var activeThemeName = GetActiveTheme();
            if (themeFileName.ToLower() == activeThemeName.ToLower()) { isActiveTheme = true; }
            return isActiveTheme;
        }

        #region integrity
        /// <summary>
        /// Reduces every visualization to basic settings according to its type. The listed advanced
        /// types are left unchanged.
        /// </summary>
        public void RemoveAdvancedSettings()
        {
            for (int index = 0; index < visualizations.Count; index++)
            {
                var visualization = visualizations[index];

                switch (visualization.Type)
                {
                    case VisualizationType.ActionButton: //8
                    case VisualizationType.GalraLix: //6
                    case VisualizationType.GalraLixAction: //7
                    case VisualizationType.GalraLixPower: //9
                    case VisualizationType.CommandCenter: //5                        
                        break;

                    case VisualizationType.AreaLighting: //1
                        //Keep only the first action with a duration of 0s and loop it
                        foreach (var zone in visualization.Zones)
                        {
                            if (zone.FirstAction == null) { continue; }

                            // Removes index 1 repeatedly, so the first action is always kept. For
                            // example, three actions become one after two removals.
                            while(zone.Actions.Count > 1)
                            {
                                zone.Actions.RemoveAt(1);
                            }
                            zone.Actions[0].Duration = DurationEnum.Sec0;
                            zone.Loop = true;
                        }
                        break;

                    case VisualizationType.PowerStatus:  //3
                        //Clear actions and clear loop nodes
                        foreach (var zone in visualization.Zones)
                        {
                            // Power status zones end up with no actions and no looping.
                            zone.Actions.Clear();
                            zone.Loop = false;
                        }
                        break;

                    case VisualizationType.CFX://4
                        //Remove visualization
                        visualizations.Remove(visualization);
                        // Stepping the index back makes the element that shifted into this slot
                        // get checked on the next pass instead of being skipped.
                        index--;
                        break;
                }
            }
        }
        #endregion
    }
}
