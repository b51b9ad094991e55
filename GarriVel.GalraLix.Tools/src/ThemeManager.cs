using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using GarriVel.GalraLix.Communication;
using Microsoft.Win32;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// The loaded theme: its file (an .ath file is the XML of a ThemeDataset, written with its
    /// schema), the active theme kept in the registry, and the device data each model brings to a
    /// theme from the model resources assembly.
    /// </summary>
    public class ThemeManager
    {
        public const string ThemeVersion = "2.5";
        /// <summary>
        /// Spelt as the editor writes it (Mono keeps "ActiveTheme\" and "ActiveTheme" apart).
        /// </summary>
        public const string ActiveThemeKey = ApplicationSettings.ProductKey + @"\ActiveTheme\";

        protected ThemeDataset themeDS;
        protected string theme = "";
        protected ModelSettings modelSettings;
        protected GalraLixDeviceRepository deviceRepository;

        public ThemeManager(GalraLixDeviceRepository devices)
        {
            SetDevices(devices);
        }

        /// <summary>
        /// Full file name of the loaded theme; empty when none is loaded.
        /// </summary>
        public string Theme
        {
            get { return theme; }
        }

        /// <summary>
        /// The loaded theme now stands under another file name (the editor's save as).
        /// </summary>
        public void InternalRenameTheme(string file)
        {
            theme = file;
        }

        public void SetDevices(GalraLixDeviceRepository devices)
        {
            deviceRepository = devices;
            var mainDevice = devices == null ? null : devices.MainDevice;
            modelSettings = new ModelSettings(mainDevice == null ? DeviceModels.None.ToString() : mainDevice.Model);
        }

        /// <summary>
        /// The theme file named in the registry (value Theme of ActiveThemeKey); empty if none.
        /// </summary>
        public string GetActiveTheme()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(ActiveThemeKey))
            {
                return key == null ? "" : (string)key.GetValue("Theme", "");
            }
        }

        public LoadingThemeResult LoadActiveTheme()
        {
            return LoadTheme(GetActiveTheme());
        }

        /// <summary>
        /// Reads the theme file into a new dataset. A theme of another version is read too and
        /// reported as IncompatibleVersion.
        /// </summary>
        public virtual LoadingThemeResult LoadTheme(string themeFileName)
        {
            if (string.IsNullOrEmpty(themeFileName) || !File.Exists(themeFileName))
                return LoadingThemeResult.FileNotFound;
            try
            {
                theme = themeFileName;
                CreateThemeDataset();
                ReadXML();
                return checkTheme(themeDS);
            }
            catch (IOException ex)
            {
                LogManager.LogException(ex);
                return LoadingThemeResult.FileAlreadyOpen;
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex);
                return LoadingThemeResult.Error;
            }
        }

        /// <summary>
        /// Checks a theme file without loading it.
        /// </summary>
        public LoadingThemeResult IsValidTheme(string themeFileName)
        {
            if (string.IsNullOrEmpty(themeFileName) || !File.Exists(themeFileName))
                return LoadingThemeResult.FileNotFound;
            try
            {
                var dataset = new ThemeDataset();
                dataset.ReadXml(themeFileName, XmlReadMode.IgnoreSchema);
                return checkTheme(dataset);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex);
                return LoadingThemeResult.Error;
            }
        }

        public int GetThemeTempo()
        {
            return hasThemeRow() ? themeDS.Theme[0].Tempo : modelSettings.DefaultTempo;
        }

        public WorkingMode GetThemeMode()
        {
            return hasThemeRow() ? (WorkingMode)themeDS.Theme[0].Mode : WorkingMode.Undefined;
        }

        protected void CreateThemeDataset()
        {
            themeDS = new ThemeDataset();
        }

        protected virtual void ReadXML()
        {
            themeDS.Clear();
            // The dataset is typed: the schema written into the file is not read again.
            themeDS.ReadXml(theme, XmlReadMode.IgnoreSchema);
        }

        /// <summary>
        /// Writes a theme holding the device data of the first plugged-in device of a supported
        /// model to a temporary file and returns its name; empty when no such device is present.
        /// </summary>
        protected string createFistNonUnsupportedDeviceTheme()
        {
            var device = deviceRepository == null ? null : deviceRepository.AllDevices.FirstOrDefault(x => x.IsPresent && isSupported(x.Model));
            if (device == null)
                return "";

            var dataset = new ThemeDataset();
            var row = dataset.Theme.NewThemeRow();
            row.ThemeID = 1;
            row.Name = "";
            row.Version = ThemeVersion;
            row.Mode = (int)WorkingMode.Basic;
            row.Tempo = modelSettings.DefaultTempo;
            dataset.Theme.AddThemeRow(row);
            loadDeviceData(dataset, (DeviceModels)Enum.Parse(typeof(DeviceModels), device.Model));

            var fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ath");
            dataset.WriteXml(fileName, System.Data.XmlWriteMode.WriteSchema);
            return fileName;
        }

        /// <summary>
        /// Adds a model's device data (device row, LED groups, visualizations with their zones and
        /// first actions) to the dataset from the resource
        /// GarriVel.GalraLix.ModelResources.&lt;model&gt;.Theme.xml of the model resources assembly.
        /// </summary>
        protected void loadDeviceData(ThemeDataset dataset, DeviceModels model)
        {
            var resource = string.Format("GarriVel.GalraLix.ModelResources.{0}.Theme.xml", model);
            using (var stream = Assembly.Load(ApplicationSettings.DllResourceFileName).GetManifestResourceStream(resource))
            {
                if (stream == null)
                    throw new ArgumentException("No device data for model " + model, "model");
                var deviceData = new ThemeDataset();
                deviceData.ReadXml(stream, XmlReadMode.IgnoreSchema);
                var themeId = dataset.Theme.Count > 0 ? dataset.Theme[0].ThemeID : 1;
                foreach (ThemeDataset.DevicesRow row in deviceData.Devices.Rows)
                    row.ThemeID = themeId;
                foreach (ThemeDataset.VisualizationsRow row in deviceData.Visualizations.Rows)
                    row.ThemeID = themeId;
                dataset.Merge(deviceData);
            }
        }

        private static bool isSupported(string model)
        {
            return !string.IsNullOrEmpty(model) && Enum.IsDefined(typeof(DeviceModels), model)
                && model != DeviceModels.None.ToString() && model != DeviceModels.NoDevicePresent.ToString();
        }

        private bool hasThemeRow()
        {
            return themeDS != null && themeDS.Theme.Count > 0;
        }

        private static LoadingThemeResult checkTheme(ThemeDataset dataset)
        {
            if (dataset.Theme.Count != 1)
                return LoadingThemeResult.Error;
            return dataset.Theme[0].Version == ThemeVersion ? LoadingThemeResult.Ok : LoadingThemeResult.IncompatibleVersion;
        }
    }
}
