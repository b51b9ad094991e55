/*
 * Hosts the power-plan settings UI as a command-center user control. Outside the designer,
 * construction creates the model, registers setting-change callbacks, localizes the panels and
 * registers four panels as views, leaving the navigation and main content panels visible. Edits
 * from child controls arrive as a routed event, are validated and pushed into the model, and the
 * apply and cancel buttons are enabled only while the model is dirty. A settings watcher, started
 * on load and stopped on close, feeds power broadcast changes into the model and refreshes the
 * navigation panel. Closing commits pending edits first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using GarriVel.ZenroRo.App.helpers;
using GarriVel.ZenroRo.Domain;
using GarriVel.ZenroRo.Domain.impl;
using GarriVel.CC_PlugIn;
using GarriVel.Tools;
using System.Globalization;
using Resources = GarriVel.ZenroRo.App.Properties.Resources;

namespace GarriVel.ZenroRo.App
{
	/// <summary>
	/// Interaction logic for ZenroRoPlugin.xaml
	/// </summary>
	public partial class ZenroRoPlugin : CommandCenter_UserControl, ITranslate, IStealth, IWindow
	{
		#region fields
		/// <summary>
		/// Holds every panel registered through loadView; activeContent is the one content panel
		/// currently shown.
		/// </summary>
		List<IPowerPlanManagerView> views;
		IPowerPlanManagerView activeContent;
		ISettingsWatcher settingsWatcher;
		#endregion

		#region properties		
		public IPowerPlanManager Model { get; private set; }

		public bool LoadingContent { get; set; }
		#endregion

		#region constructors		

		public ZenroRoPlugin(ICommandCenterPlugIn plugIn) 
			: base(plugIn)
		{
			Initialize();
		}
		public ZenroRoPlugin()
		{
			Initialize();
		}
		#endregion

		#region private methods

		void Initialize()
		{
			InitializeComponent();
			// In the designer only the XAML tree is built, so Model and settingsWatcher stay null,
			// which is why loaded and closed test settingsWatcher for null.
			if (inDesignMode) return;
			setupModel();
			setupSettingsWatcher();
			setupCulture();
			setupViews();
		}
		void setupViews()
		{
			views = new List<IPowerPlanManagerView>();
			// Set before loadViews so its final activateContent call hides and then re-shows
			// ContentPNL, leaving it visible and refreshed even though it was loaded Hidden.
			activeContent = ContentPNL;
			loadViews();
			
		}
		void setupCulture()
		{
			Properties.Resources.Culture = CultureInfo.CurrentUICulture;
			translate();
			AdvancedSettingsPNL.translate();
			QuickSettingsPNL.translate();
			
			NavPNL.translate();
			ContentPNL.translate();
		}
		void setupModel()
		{
			Model = ClassFactory.newPowerPlanManager();
			Model.PCModel = SysInfoAPI.PCModel;
		}
		void loadViews()
		{
			loadView(NavPNL, Visibility.Visible);
			loadView(ContentPNL, Visibility.Hidden);
			loadView(AdvancedSettingsPNL, Visibility.Hidden);
			loadView(QuickSettingsPNL, Visibility.Hidden);
			activateContent(activeContent);
			
		}
		void loadView(IPowerPlanManagerView view, Visibility visibility)
		{
			// Gives each view a back-reference to this control so it can call activateContent,
			// refresh and the model.
			view.Presenter = this;
			view.Visibility = visibility;
			views.Add(view);
		}
		public void activateContent(IPowerPlanManagerView view)
		{
			// Keeps a single content panel visible: the previous one is hidden before the new one
			// is shown and refreshed from the model.
			if (activeContent!=null) activeContent.Visibility = Visibility.Hidden;
			view.Visibility = Visibility.Visible;
			view.refresh();
			activeContent = view;
		}
		void save()
		{
			// Nothing is written when there are no pending edits; after update, refresh disables
			// apply and cancel.
			if (!Model.IsDirty) return;
			Model.update();
			refresh();
		}
		public void cancel(object sender, RoutedEventArgs e)
		{
			// Reverts the model, then redraws the active panel so it shows the reverted values
			// before the buttons are updated.
			Model.cancel();
			activeContent.refresh();
			refresh();
		}
		public void apply(object sender, RoutedEventArgs e)
		{
			save();

		}
		public override bool Close(bool force)
		{
			// Pending edits are committed, and closing is never refused.
			save();
			return true;
		}

		#endregion

		#region AppInfo members
		public WindowEventHandler EventHandler { get; set; }
		public void RegisterEventHandler(IntPtr handle, WindowEventHandler function)
		{
			EventHandler = function;
			// Routes the given window's messages to the supplied handler.
			HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(function));
		}
		public IntPtr CoreHandle
		{
			get
			{
				// Walks up the logical parents to the first enclosing Window.
				FrameworkElement node = this.Parent as FrameworkElement;
				while (node != null && !(node is Window))
				{
					node = node.Parent as FrameworkElement;
				}
				return new WindowInteropHelper(node as Window).Handle;
			}
		}
		#endregion
		#region ISettingsWatcherCallbackHandler members
		void setupSettingsWatcher()
		{
			// Passing true means settingChanged still runs when a child has already marked the
			// event handled.
			AddHandler(CustomRoutedEvents.SettingModifiedEvent, new RoutedEventHandler(settingChanged), true);
			settingsWatcher = ClassFactory.newSettingsWatcher(this);
			settingsWatcher.add(Settings.BatteryRemaining, remainingBatteryChanged);
			settingsWatcher.add(Settings.PowerSource, runningOnBatteryChanged);
			settingsWatcher.add(Settings.Personality, activePlanChanged);
			settingsWatcher.add(Settings.PowerStatusChange, powerStatusChanged);
		}
		ISetting unwrap(ISetting setting)
		{
			// Range settings wrapped in IWrap<IRange> are replaced by their Core; all others pass
			// through unchanged.
			if (!(setting is IWrap<IRange>)) return setting;
			return (setting as IWrap<IRange>).Core;
		}
		void settingChanged(object sender, RoutedEventArgs e)
		{
			CustomRoutedEvents.SettingModifiedEventArgs args = (CustomRoutedEvents.SettingModifiedEventArgs)e;
			ISetting setting = unwrap(args.setting);
			TextBox textBox = args.OriginalSource as TextBox;
			if (setting.isValid)
			{
				Model.updateSetting(setting);
			}
			else
			{
				MsgBox.Show(Properties.Resources.Error, Properties.Resources.InvalidSetting + " " + setting.Name);
				// An invalid value is reported by name and the text box's last edit is undone, so
				// the model never receives it.
				textBox.Undo();
			}
			refresh();
		}

		protected void runningOnBatteryChanged(IPowerBroadcastSetting setting)
		{
			// Index 0 means not on batteries; any other index counts as running on battery.
			Model.IsOnBatteries = setting.CurrentIndex != 0;
			NavPNL.refresh();
		}
		protected void activePlanChanged(IPowerBroadcastSetting setting)
		{
			Model.activeChanged();
			NavPNL.refresh();
			ContentPNL.refresh();
		}
		protected void remainingBatteryChanged(IPowerBroadcastSetting setting)
		{
			Model.BatteryRemaining = setting.CurrentIndex;
			NavPNL.refresh();
		}
		void powerStatusChanged(IPowerBroadcastSetting setting)
		{
			Model.RefreshBatteryChargingDisabled();
			NavPNL.refresh();
		}


		#endregion

		#region local methods
		bool inDesignMode
		{
			get { return DesignerProperties.GetIsInDesignMode(this); }
		}
		void loaded(object sender, RoutedEventArgs e)
		{
			if (settingsWatcher != null) settingsWatcher.start();
			
		}
		void closed(object sender, RoutedEventArgs e)
		{
			if (settingsWatcher != null) settingsWatcher.stop();
		}
		#endregion

		#region ITranslate members
		public void translate()
		{
			// Resources.Culture is set in setupCulture before this runs, so the captions come out
			// in the UI language, uppercased.
			applyBTT.Content = Properties.Resources.Apply.ToUpper();
			cancelBTT.Content = Properties.Resources.Cancel.ToUpper();
		}
		#endregion
		#region IStealth members
		public bool IsOnStealth
		{
			get
			{
				return Model.IsOnStealth;
			}
			set
			{
				Model.IsOnStealth = value;
				// Both the active panel and the navigation panel show stealth state, so both are
				// redrawn.
				activeContent.refresh();
				NavPNL.refresh();
			}
		}
		#endregion
		#region IWindow members
		public void refresh()
		{
			// Apply and cancel are enabled exactly when the model has unsaved changes.
			cancelBTT.IsEnabled = applyBTT.IsEnabled = Model.IsDirty;
			
		}
		#endregion

		private void showHelp(object sender, RoutedEventArgs e)
		{
			// The help file is looked up in the folder of the executing assembly.
			string helpFile = Path.GetDirectoryName(
				Assembly.GetExecutingAssembly().Location)
				+ "\\" + Properties.Resources.HelpFile;
			System.Windows.Forms.Help.ShowHelp(null, helpFile);
		}
	}
}
