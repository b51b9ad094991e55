/*
 * Wraps one EditorThemeManager, built in the constructor, and exposes theme loading, saving,
 * activation and visualization editing to the editor. Most members return a neutral value (false,
 * empty string, null or Error) when the manager is null. Most of them also catch exceptions from
 * the manager and show them in a message box titled with the upper-cased product name. Successful
 * open, save, create, close and rename raise ThemeNameChanged, and the manager's IsModified
 * property change is passed on as ModifiedChanged. When an activated or saved theme is the active
 * one, a named configuration-updated event is set.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using GarriVel.GalraLix.Communication;
using GarriVel.GalraLix.Tools;
using GarriVel.Tools;
using ThemeModifiedChangedEventHandler = GarriVel.GalraLix.Tools.ThemeModifiedChangedEventHandler;
using ThemeNameChangedEventHandler = GarriVel.GalraLix.Tools.ThemeNameChangedEventHandler;

namespace GarriVel.GalraLix.Editor
{
	public class EditorManagement
	{
		private readonly EditorThemeManager themeManager;

		/// <summary>
		/// Set true by OpenTheme on Ok or WrongModel and by a successful CreateNewTheme; set false
		/// by an Error load, a failed create or CloseTheme.
		/// </summary>
		private bool _isThemeLoaded;


		/// <summary>
		/// An empty manager counts as unmodified even if its modified flag is set.
		/// </summary>
		public bool Modified
		{
			get
			{
				if (themeManager == null || themeManager.Empty)
					return false;

				return themeManager.IsModified;
			}
		}

		public string ThemeName
		{
			get
			{
				if (themeManager == null)
					return "";

				return themeManager.ThemeName;
			}
		}

		public string ThemeFullName
		{
			get
			{
				if (themeManager == null)
					return "";

				return themeManager.Theme;
			}
		}

		public int ThemeTempo
		{
			get { return themeManager.GetThemeTempo(); }
			set
			{
				if (themeManager == null)
					return;

				themeManager.SetThemeTempo(value);
			}
		}

		public WorkingMode ThemeMode
		{
			get
			{
				if (themeManager == null)
					return WorkingMode.Lite;

				return themeManager.ThemeMode;
			}
		}

		public Visualization CurrentVisualization
		{
			get
			{
				if (themeManager == null)
					return null;

				return themeManager.CurrentVisualization;
			}
		}

		public bool IsThemeLoaded
		{
			get { return _isThemeLoaded; }
		}

		public bool IsNewTheme
		{
			get
			{
				if (themeManager == null)
					return false;

				return themeManager.IsNewTheme;
			}
		}

		public int ActionsPerZoneAllowed
		{
			get
			{
				if (themeManager != null)
					return themeManager.ActionsPerZoneAllowed;

				return 0;
			}
		}

		/// <summary>
		/// Falls back to 1 when there is no manager.
		/// </summary>
		public int CurrentDeviceID
		{
			get
			{
				if (themeManager == null)
					return 1;

				return themeManager.CurrentDeviceID;
			}
		}

		public String CurrentDevicePID
		{
			get
			{
				if (themeManager == null) return "";
				return themeManager.CurrentDevicePID;
			}
			set
			{
				if (themeManager == null) return;
				themeManager.CurrentDevicePID = value;
			}
		}

		/// <summary>
		/// This subscription is the only source of ModifiedChanged, so the event works only after
		/// construction has finished.
		/// </summary>
		public EditorManagement(GalraLixDeviceRepository devices)
		{
			themeManager = new EditorThemeManager(devices);
			themeManager.PropertyChanged += themeManager_PropertyChanged;
		}

		/// <summary>
		/// Activates only a file the manager validates as Ok, and sends the notification only if
		/// activation succeeds. The error box appears only for an invalid file, not when activation
		/// itself fails. Both cases return false.
		/// </summary>
		public bool SetThemeAsActive(string themeFileName, bool showError)
		{
			if (themeManager == null)
				return false;

			bool result = false;

			if (themeManager.IsValidTheme(themeFileName) == LoadingThemeResult.Ok)
			{
				result = themeManager.SetThemeAsActive(themeFileName);
				if (result)
					SendActiveThemeNotification();
			}
			else if (showError)
			{
				string message = GarriVel.GalraLix.Editor.Properties.Resources.UnableApplyThemeError;
				MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), message);
			}

			return result;
		}

		public bool IsActiveTheme(string themeFileName)
		{
			if (themeManager == null)
				return false;

			return themeManager.IsActiveTheme(themeFileName);
		}

		/// <summary>
		/// A null or empty name loads the active theme instead of a file. WrongModel still counts
		/// as loaded, with an optional warning. Error marks nothing as loaded. Both non-error
		/// results raise the name-change event. If the load itself throws, Error is returned and
		/// the exception message is shown even when showMsg is false.
		/// </summary>
		public LoadingThemeResult OpenTheme(string themeFileName, bool showMsg)
		{
			if (themeManager == null)
				return LoadingThemeResult.Error;

			LoadingThemeResult result = LoadingThemeResult.Error;
			try
			{
				if (string.IsNullOrEmpty(themeFileName))
					result = themeManager.LoadActiveTheme();
				else
				{
					result = themeManager.LoadTheme(themeFileName);
				}

				string errorMessage;
				switch (result)
				{
					case LoadingThemeResult.WrongModel:
						if (showMsg)
						{
							errorMessage = GarriVel.GalraLix.Editor.Properties.Resources.OpeningWrongModelThemeError;
							MsgBox.Show(
								ApplicationSettings.ProductName.ToUpper(), errorMessage);
						}
						_isThemeLoaded = true;
						break;
					case LoadingThemeResult.Ok:
						_isThemeLoaded = true;
						break;
					case LoadingThemeResult.Error:
						if (showMsg)
						{
							errorMessage = GarriVel.GalraLix.Editor.Properties.Resources.OpenThemeError;
							MsgBox.Show(
								ApplicationSettings.ProductName.ToUpper(), errorMessage);
						}
						_isThemeLoaded = false;
						break;
				}

				if (result != LoadingThemeResult.Error)
				{
					onThemeNameChanged();
				}
			}
			catch (Exception e)
			{
				MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), e.Message);
			}

			return result;
		}

		public LoadingThemeResult OpenActiveTheme(bool showMessage)
		{
			return OpenTheme("", showMessage);
		}

		/// <summary>
		/// Clears the manager before raising the name change, so listeners read the cleared name.
		/// Returns false only if clearing or a handler throws.
		/// </summary>
		public bool CloseTheme()
		{
			if (themeManager == null)
				return false;

			bool result = false;
			try
			{
				themeManager.Clear();
				onThemeNameChanged();
				_isThemeLoaded = false;
				result = true;
			}
			catch (Exception e)
			{
				MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), e.Message);
			}

			return result;
		}

		/// <summary>
		/// In Lite mode, advanced settings are removed before writing. After a successful save, the
		/// notification goes out only if the theme's current full name is the active theme.
		/// Exceptions are shown even when showError is false.
		/// </summary>
		public bool SaveTheme(string themeFileName, string themeName, bool showError)
		{
			if (themeManager == null)
				return false;

			bool result = false;
			try
			{
				if (themeManager.ThemeMode == WorkingMode.Lite)
				{
					themeManager.RemoveAdvancedSettings(); // just in case it contains advanced information
				}

				result = themeManager.SaveTheme(themeFileName, themeName);
				if (!result)
				{
					string message = GarriVel.GalraLix.Editor.Properties.Resources.SavingThemeError;
					if (showError)
						MsgBox.Show(
							ApplicationSettings.ProductName.ToUpper(), message);
				}
				else
				{
					if (IsActiveTheme(ThemeFullName))
						SendActiveThemeNotification();

					onThemeNameChanged();
				}
			}
			catch (Exception e)
			{
				MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), e.Message);
			}

			return result;
		}

		/// <summary>
		/// Sets the shared named configuration-updated event. This is the only signal sent here
		/// that the active theme changed.
		/// </summary>
		public void SendActiveThemeNotification()
		{
			NamedEvent e = new NamedEvent(EventManager.ConfigurationUpdatedEvent, true, false);
			e.Set();
		}

		/// <summary>
		/// _isThemeLoaded follows the result, but it stays unchanged if the manager throws.
		/// </summary>
		public bool CreateNewTheme(WorkingMode mode, int tempo)
		{
			if (themeManager == null)
				return false;

			bool result = false;

			try
			{
				result = themeManager.CreateNewTheme(mode, tempo);
				if (result)
					onThemeNameChanged();

				_isThemeLoaded = result;
			}
			catch (Exception e)
			{
				MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), e.Message);
			}

			return result;
		}

		/// <summary>
		/// Returns false without changes if the model already has a visualization with this name.
		/// The device ID is looked up through GetDevices by model name.
		/// </summary>
		public bool AddVisualization(string model, string name, string applicationName)
		{
			if (themeManager == null)
				return false;

			bool result = false;

			try
			{
				if (themeManager.GetVisualization(model, name) != null)
					return false;

				int newVisualizationID = themeManager.GetNextVisualizationID();

				// The new visualization gets a fresh ID from the manager, is bound to the device ID
				// of its model and starts with a copy of that model's default zones.
				Visualization visualization = new Visualization(newVisualizationID, name,
					VisualizationType.Product, applicationName, GetDevices()[model].DeviceID, model);
				foreach (Zone zone in GetDefaultZones(model))
					visualization.Zones.Add(zone);

				themeManager.AddVisualization(visualization);
				themeManager.IsModified = true; // force this to detect theme changes without going to color edition and back

				result = true;
			}
			catch (Exception e)
			{
				MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), e.Message);
			}

			return result;
		}

		/// <summary>
		/// Returns false if no visualization matches the model and name.
		/// </summary>
		public bool RemoveVisualization(string model, string name)
		{
			if (themeManager == null)
				return false;

			bool result = false;

			try
			{
				Visualization targetVisualization = themeManager.GetVisualization(model, name);
				if (targetVisualization == null)
					return false;

				themeManager.RemoveVisualization(targetVisualization);
				themeManager.IsModified = true; // force this to detect theme changes without going to color edition and back

				result = true;
			}
			catch (Exception e)
			{
				MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), e.Message);
			}

			return result;
		}

		/// <summary>
		/// A null visualization returns false before the manager is touched.
		/// </summary>
		public bool RemoveVisualization(Visualization visualization)
		{
			if (themeManager == null)
				return false;

			bool result = false;

			try
			{
				if (visualization == null)
					return false;

				themeManager.RemoveVisualization(visualization);
				themeManager.IsModified = true; // force this to detect theme changes without going to color edition and back

				result = true;
			}
			catch (Exception e)
			{
				MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), e.Message);
			}

			return result;
		}
        
		public void ChangeThemeTempo(int tempo)
		{
			if (themeManager == null)
				return;

			themeManager.ThemeTempo = tempo;
		}

		/// <summary>
		/// A failed lookup passes null on, so the current visualization can be cleared this way.
		/// </summary>
		public bool SetCurrentVisualization(string model, string name)
		{
			if (themeManager == null)
				return false;

			return SetCurrentVisualization(themeManager.GetVisualization(model, name));
		}

		public bool SetCurrentVisualization(string model, VisualizationType type)
		{
			if (themeManager == null)
				return false;

			return SetCurrentVisualization(themeManager.GetVisualization(model, type));
		}

		/// <summary>
		/// Refuses only when the manager has no visualizations at all. Otherwise it assigns the
		/// value as given, null included.
		/// </summary>
		public bool SetCurrentVisualization(Visualization visualization)
		{
			if (themeManager == null || !themeManager.HasVisualizations())
				return false;

			bool result = false;

			try
			{
				themeManager.CurrentVisualization = visualization;

				result = true;
			}
			catch (Exception e)
			{
				MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), e.Message);
			}

			return result;
		}

		public Visualizations GetVisualizationsListCopy(string model)
		{
			if (themeManager != null)
				return themeManager.GetVisualizationsCopyForModel(model);

			return null;
		}

		public Zones GetDefaultZones(string model)
		{
			if (themeManager != null)
				return themeManager.GetDefaultZones(model);

			return null;
		}

		public void SetPowerStatusColors(Color acColor, Color dcColor)
		{
			themeManager.SetPowerStatusColors(acColor, dcColor);
		}

		#region events

		private event ThemeModifiedChangedEventHandler modifiedChanged;
		/// <summary>
		/// Handlers are added and removed under a lock on this instance. The same lock is used for
		/// both events.
		/// </summary>
		public event ThemeModifiedChangedEventHandler ModifiedChanged
		{
			add
			{
				lock (this)
					modifiedChanged += value;
			}
			remove
			{
				lock (this)
					modifiedChanged -= value;
			}
		}

		private event ThemeNameChangedEventHandler themeNameChanged;
		public event ThemeNameChangedEventHandler ThemeNameChanged
		{
			add
			{
				lock (this)
					themeNameChanged += value;
			}
			remove
			{
				lock (this)
					themeNameChanged -= value;
			}
		}

		/// <summary>
		/// Copies the delegate first, so a handler removed after the null check is not called
		/// through a null reference.
		/// </summary>
		private void onThemeNameChanged()
		{
			ThemeNameChangedEventHandler handler = themeNameChanged;
			if (handler != null) handler();
		}

		/// <summary>
		/// Other property changes from the manager are ignored.
		/// </summary>
		private void themeManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsModified" && modifiedChanged != null)
				modifiedChanged();
		}

		#endregion

		public Devices GetDevices()
		{
			return themeManager.GetDevices();
		}

		/// <summary>
		/// Adds the device's data to the theme, then ORs in the Synced flag, which keeps any
		/// presence flags the device already has.
		/// </summary>
		public void UpdateDevicesInTheme(Device device)
		{
			themeManager.AddDeviceDataToTheme(device);
			device.PresenceStatus |= DevicesPresenceStatus.Synced;
		}

		/// <summary>
		/// Iterates over a list snapshot of the devices.
		/// </summary>
		public void UpdateDevicesInTheme(Devices devices)
		{
			devices.ToList<Device>().ForEach(UpdateDevicesInTheme);
		}

		public void SetCurrentDevice(string model)
		{
			themeManager.SetCurrentDevice(model);
		}

		public void RemoveDeviceFromTheme(Device device)
		{
			themeManager.RemoveDeviceFromTheme(device);
		}

		public void AddVisualization(Visualization application)
		{
			themeManager.AddVisualization(application);
		}

		public int GetNextVisualizationID()
		{
			return themeManager.GetNextVisualizationID();
		}

		public void SetDevices(GalraLixDeviceRepository devices)
		{
			themeManager.SetDevices(devices);
		}
		
		public void InternalRenameTheme(string file)
		{
			if (themeManager == null)
				return;

			themeManager.InternalRenameTheme(file);
			onThemeNameChanged();
		}

		/// <summary>
		/// Only Ok counts as valid, so a WrongModel theme returns false here.
		/// </summary>
		public bool IsValidTheme(string name)
		{
			if (themeManager == null)
				return false;

			return themeManager.IsValidTheme(name) == LoadingThemeResult.Ok;
		}

		public GalraLix.Tools.Zone GetZone(string zoneName)
		{
			return themeManager.CurrentVisualization.Zones[zoneName];
		}

		/// <summary>
		/// Builds one entry per LED in each zone that has a first action. Each entry carries that
		/// action's type and the zone's initial primary and secondary colors. Zones without an
		/// action add nothing. For example, a zone with two groups of three LEDs gives six entries.
		/// Returns null when there is no current visualization or it has no zones.
		/// </summary>
		public System.Collections.Generic.List<PreviewData> GetPreviewData()
		{
			if (CurrentVisualization == null || CurrentVisualization.Zones == null)
				return null;

			System.Collections.Generic.List<PreviewData> result = new System.Collections.Generic.List<PreviewData>();

			foreach (Zone zone in CurrentVisualization.Zones)
			{
				if (zone.FirstAction != null)
				{
					foreach (GroupLeds group in zone.Groups)
					{
						foreach (Led led in group.Leds)
						{
							result.Add(new PreviewData((uint) led.LedID, zone.FirstAction.Type, zone.PrimaryInitialColor, zone.SecondaryInitialColor));
						}
					}
				}
			}

			return result;
		}

		public void SetThemeMode(WorkingMode mode)
		{
			themeManager.ThemeMode = mode;
		}
	}
}
