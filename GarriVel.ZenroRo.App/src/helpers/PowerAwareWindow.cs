/*
 * Base control that follows system power events. When loaded, it hooks the parent window's message
 * loop and registers for power-source, battery-remaining and power-plan notifications. When
 * unloaded, it removes the hook and unregisters. Matching messages are applied later on the
 * dispatcher at application-idle priority and update RemainingBattery, RunningOnBattery or
 * ActivePlan. Each setter calls a virtual hook that subclasses override.
 */
using System.Windows.Interop;
using System.Windows;
using System.Runtime.InteropServices;
using GarriVel.ZenroRo.Domain.impl;
using GarriVel.CC_PlugIn;
using System.Windows.Threading;
using System;

namespace GarriVel.ZenroRo.App.helpers {
    public class PowerAwareWindow : CommandCenter_UserControl {

        #region constructors
        public PowerAwareWindow() { }

        public PowerAwareWindow(ICommandCenterPlugIn plugIn) : base(plugIn) {
        }
        #endregion constructors

        /// <summary>
        /// Registration handles kept so stop can unregister the same notifications; if start
        /// returned early they keep their default zero value.
        /// </summary>
        private IntPtr powerSrcHdl, battCapacityHdl, powerSchemeHdl;
        private HwndSource hwndSource;

        private int remainingBattery;
        public int RemainingBattery {
            get { return remainingBattery; }
            // The hook runs on every assignment, even when the value is unchanged.
            private set { remainingBattery = value; remainingBatteryChanged(); }
        }
        protected virtual void remainingBatteryChanged() { }

        private bool runningOnBattery;
        public bool RunningOnBattery {
            get { return runningOnBattery; }
            private set { runningOnBattery = value; runningOnBatteryChanged(); }
        }
        protected virtual void runningOnBatteryChanged() { }

        private Guid activePlan;
        public Guid ActivePlan {
            get { return activePlan; }
            private set { activePlan = value; activePlanChanged(); }
        }
        protected virtual void activePlanChanged() { }

        protected override void OnInitialized(EventArgs e) {
            // Hook setup is tied to each Loaded and teardown to each Unloaded, so a control loaded
            // again registers again.
            Loaded += start;
            Unloaded += stop;
            base.OnInitialized(e);
        }

        private void RegisterForVistaPowerNotifications(IntPtr hWnd) {
            powerSrcHdl = APIMap.RegisterPowerSettingNotification(hWnd, ref Settings.PowerSource, 0);
            battCapacityHdl = APIMap.RegisterPowerSettingNotification(hWnd, ref Settings.BatteryRemaining, 0);
            powerSchemeHdl = APIMap.RegisterPowerSettingNotification(hWnd, ref Settings.Personality, 0);
        }

        private void UnregisterForVistaPowerNotifications() {
            APIMap.UnregisterPowerSettingNotification(battCapacityHdl);
            APIMap.UnregisterPowerSettingNotification(powerSchemeHdl);
            APIMap.UnregisterPowerSettingNotification(powerSrcHdl);
        }

        /// <summary>
        /// Gets the parent window that contain this control.
        /// </summary>
        private Window ParentWindow {
            get {
                var parent = Parent as FrameworkElement;
                // Walks the logical parents up to the first Window and returns null if the chain
                // ends before one is found.
                while (parent != null && !(parent is Window))
                    parent = parent.Parent as FrameworkElement;
                return parent as Window;
            }
        }

        private void start(object sender, RoutedEventArgs e) {
            if (ParentWindow == null) return;
            WindowInteropHelper interopHelper = new WindowInteropHelper(ParentWindow);
            hwndSource = HwndSource.FromHwnd(interopHelper.Handle);
            hwndSource.AddHook(MessageProc);
            RegisterForVistaPowerNotifications(hwndSource.Handle);
        }

        private void stop(object sender, RoutedEventArgs e) {
            if (hwndSource != null) hwndSource.RemoveHook(MessageProc);
            UnregisterForVistaPowerNotifications();
        }

        private delegate void settingChanged(PowerBroadcastSetting setting);

        private void launchSettingChange(IntPtr lParam) {
            // The setting is read from lParam now, and the properties are updated later when the
            // dispatcher is idle.
            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new settingChanged(onSettingChange), new PowerBroadcastSetting(lParam));
        }

        private IntPtr MessageProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            if(isSettingChangeMsg(msg, wParam)) launchSettingChange(lParam);
            // Returning zero without setting handled lets other hooks and default processing still
            // see each message.
            return IntPtr.Zero;
        }

        private bool isSettingChangeMsg(int msg, IntPtr wParam) {
            // A message counts only when both its id and its wParam match the power-setting-change
            // type.
            return msg == 536 && wParam.ToInt32() == (int)WindowMessageType.PBT_POWERSETTINGCHANGE;
        }

        private void onSettingChange(PowerBroadcastSetting setting) {
            // Matches the notified setting against the three registered ones. Battery remaining
            // takes CurrentIndex as is, power source treats any value other than AC_POWER as
            // running on battery, and a plan change stores the setting's Id.
            if (setting.Setting == Settings.BatteryRemaining)
                RemainingBattery = setting.CurrentIndex;
            else if (setting.Setting == Settings.PowerSource)
                RunningOnBattery = setting.CurrentIndex != APIMap.AC_POWER;
            else if (setting.Setting == Settings.Personality)
                ActivePlan = setting.Id;
        }
    }
}
