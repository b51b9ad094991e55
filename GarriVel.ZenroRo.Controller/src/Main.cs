using System;
using System.Windows;
using System.Windows.Interop;
using GarriVel.ZenroRo.Domain;
using GarriVel.ZenroRo.Domain.impl;

namespace GarriVel.ZenroRo.Controller
{
	/// <summary>
	/// The controller's window: it keeps the plans in step with the system's power events and
	/// dims the display while the user is idle, as long as it is open.
	/// </summary>
	public class Main : Window, IWindow
	{
		const int IdleSecondsBeforeDimming = 60;
		const int DimValue = 3;

		readonly IPowerPlanManager model;
		readonly ISettingsWatcher settingsWatcher;
		readonly IDimController dimController;

		public Main()
		{
			Title = "ZenroRo";
			model = ClassFactory.newPowerPlanManager();
			settingsWatcher = ClassFactory.newSettingsWatcher(this);
			settingsWatcher.add(Settings.Personality, setting => model.activeChanged());
			settingsWatcher.add(Settings.PowerSource, setting => model.IsOnBatteries = setting.CurrentIndex != 0);
			settingsWatcher.add(Settings.BatteryRemaining, setting => model.BatteryRemaining = setting.CurrentIndex);
			dimController = ClassFactory.newDimController(IdleSecondsBeforeDimming, DimValue);
			// The window handle that receives power notifications exists once the source is up.
			SourceInitialized += (sender, e) => { settingsWatcher.start(); dimController.start(); };
			Closed += (sender, e) => { settingsWatcher.stop(); dimController.stop(); };
		}

		public IntPtr CoreHandle
		{
			get { return new WindowInteropHelper(this).Handle; }
		}

		public void RegisterEventHandler(IntPtr handle, WindowEventHandler function)
		{
			HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(function));
		}

		public void refresh()
		{
		}
	}
}
