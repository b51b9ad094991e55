/*
 * Registers the bubbling SettingModifiedEvent and a helper that raises it from a control with the
 * modified setting attached, so elements higher in the tree can react to edits made in setting
 * controls.
 */
using System.Windows;
using GarriVel.ZenroRo.Domain;

namespace GarriVel.ZenroRo.App {

    class CustomRoutedEvents : UIElement {

        /// <summary>
        /// Returns without raising for a null setting; the source must be a UIElement or the cast
        /// below throws.
        /// </summary>
        public static void RaiseSettingModifiedEvent(ISetting powerSetting, object source) {
            if (powerSetting == null) return;
            SettingModifiedEventArgs args = new SettingModifiedEventArgs(SettingModifiedEvent, source, powerSetting);
            ((UIElement)source).RaiseEvent(args);
        }

        public class SettingModifiedEventArgs : RoutedEventArgs {
            public ISetting setting;

            public SettingModifiedEventArgs(RoutedEvent routedEvent, object source, ISetting powerSetting)
                : base(routedEvent, source) {
                    setting = powerSetting;
            }
        }

        public static readonly RoutedEvent SettingModifiedEvent = EventManager.RegisterRoutedEvent("SettingModifiedEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ZenroRoPlugin));

    }
}
