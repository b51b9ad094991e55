namespace GarriVel.GalraLix.Editor.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GarriVel.GalraLix.Editor.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Actions.
        /// </summary>
        public static string Actions {
            get {
                return ResourceManager.GetString("Actions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add action.
        /// </summary>
        public static string AddAction {
            get {
                return ResourceManager.GetString("AddAction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No more actions can be added to this zone.
        /// </summary>
        public static string AddActionDisabled {
            get {
                return ResourceManager.GetString("AddActionDisabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add application.
        /// </summary>
        public static string AddApplication {
            get {
                return ResourceManager.GetString("AddApplication", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Advanced.
        /// </summary>
        public static string Advanced {
            get {
                return ResourceManager.GetString("Advanced", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select an application first..
        /// </summary>
        public static string ApplicationNotSelectedError {
            get {
                return ResourceManager.GetString("ApplicationNotSelectedError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Applications.
        /// </summary>
        public static string Applications {
            get {
                return ResourceManager.GetString("Applications", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Apply.
        /// </summary>
        public static string Apply {
            get {
                return ResourceManager.GetString("Apply", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Basic.
        /// </summary>
        public static string Basic {
            get {
                return ResourceManager.GetString("Basic", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Browse....
        /// </summary>
        public static string Browse {
            get {
                return ResourceManager.GetString("Browse", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Choose the mode of the new theme.
        /// </summary>
        public static string ChooseMode {
            get {
                return ResourceManager.GetString("ChooseMode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Close theme.
        /// </summary>
        public static string CloseThemeMenu {
            get {
                return ResourceManager.GetString("CloseThemeMenu", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Color.
        /// </summary>
        public static string Color {
            get {
                return ResourceManager.GetString("Color", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contents.
        /// </summary>
        public static string ContentsMenu {
            get {
                return ResourceManager.GetString("ContentsMenu", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Devices.
        /// </summary>
        public static string Devices {
            get {
                return ResourceManager.GetString("Devices", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Do not show this again.
        /// </summary>
        public static string DoNotShowAgain {
            get {
                return ResourceManager.GetString("DoNotShowAgain", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edit.
        /// </summary>
        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enable advanced settings.
        /// </summary>
        public static string EnableAdvancedSettings {
            get {
                return ResourceManager.GetString("EnableAdvancedSettings", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Events.
        /// </summary>
        public static string Events {
            get {
                return ResourceManager.GetString("Events", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exit.
        /// </summary>
        public static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Extend the duration of the action.
        /// </summary>
        public static string ExtentDurationInfo {
            get {
                return ResourceManager.GetString("ExtentDurationInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fast.
        /// </summary>
        public static string Fast {
            get {
                return ResourceManager.GetString("Fast", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to This zone shows a fixed status.
        /// </summary>
        public static string FixedZoneTooltip {
            get {
                return ResourceManager.GetString("FixedZoneTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Help.
        /// </summary>
        public static string HelpMenu {
            get {
                return ResourceManager.GetString("HelpMenu", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Morph.
        /// </summary>
        public static string Morph {
            get {
                return ResourceManager.GetString("Morph", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New theme.
        /// </summary>
        public static string NewThemeMenu {
            get {
                return ResourceManager.GetString("NewThemeMenu", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to On battery.
        /// </summary>
        public static string OnBatteryInfo {
            get {
                return ResourceManager.GetString("OnBatteryInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The theme could not be opened..
        /// </summary>
        public static string OpenThemeError {
            get {
                return ResourceManager.GetString("OpenThemeError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open theme.
        /// </summary>
        public static string OpenThemeMenu {
            get {
                return ResourceManager.GetString("OpenThemeMenu", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The theme was made for another model; some zones may not match..
        /// </summary>
        public static string OpeningWrongModelThemeError {
            get {
                return ResourceManager.GetString("OpeningWrongModelThemeError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Plugged in.
        /// </summary>
        public static string PluggedInInfo {
            get {
                return ResourceManager.GetString("PluggedInInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Power status.
        /// </summary>
        public static string PowerStatus {
            get {
                return ResourceManager.GetString("PowerStatus", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Preview.
        /// </summary>
        public static string Preview {
            get {
                return ResourceManager.GetString("Preview", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pulse.
        /// </summary>
        public static string Pulse {
            get {
                return ResourceManager.GetString("Pulse", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove action.
        /// </summary>
        public static string RemoveAction {
            get {
                return ResourceManager.GetString("RemoveAction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No action can be removed from this zone.
        /// </summary>
        public static string RemoveActionDisabled {
            get {
                return ResourceManager.GetString("RemoveActionDisabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove the selected action?.
        /// </summary>
        public static string RemoveActionQuestion {
            get {
                return ResourceManager.GetString("RemoveActionQuestion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove application.
        /// </summary>
        public static string RemoveApplication {
            get {
                return ResourceManager.GetString("RemoveApplication", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to This visualization cannot be removed.
        /// </summary>
        public static string RemoveApplicationDisabled {
            get {
                return ResourceManager.GetString("RemoveApplicationDisabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save as.
        /// </summary>
        public static string SaveAs {
            get {
                return ResourceManager.GetString("SaveAs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save theme.
        /// </summary>
        public static string SaveThemeMenu {
            get {
                return ResourceManager.GetString("SaveThemeMenu", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The theme could not be saved..
        /// </summary>
        public static string SavingThemeError {
            get {
                return ResourceManager.GetString("SavingThemeError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to There are no settings for this model..
        /// </summary>
        public static string SettingMissingError {
            get {
                return ResourceManager.GetString("SettingMissingError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show tutorials.
        /// </summary>
        public static string ShowTutorials {
            get {
                return ResourceManager.GetString("ShowTutorials", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Slow.
        /// </summary>
        public static string Slow {
            get {
                return ResourceManager.GetString("Slow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stop.
        /// </summary>
        public static string Stop {
            get {
                return ResourceManager.GetString("Stop", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The lights of the system are not affected..
        /// </summary>
        public static string SystemNotAffectedInfo {
            get {
                return ResourceManager.GetString("SystemNotAffectedInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Theme.
        /// </summary>
        public static string ThemeMenu {
            get {
                return ResourceManager.GetString("ThemeMenu", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Theme tempo.
        /// </summary>
        public static string ThemeTempo {
            get {
                return ResourceManager.GetString("ThemeTempo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The theme could not be applied..
        /// </summary>
        public static string UnableApplyThemeError {
            get {
                return ResourceManager.GetString("UnableApplyThemeError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The system is being updated. Please wait..
        /// </summary>
        public static string UpdatingSystemInfo {
            get {
                return ResourceManager.GetString("UpdatingSystemInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Updating.
        /// </summary>
        public static string UpdatingSystemTitle {
            get {
                return ResourceManager.GetString("UpdatingSystemTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zones.
        /// </summary>
        public static string Zones {
            get {
                return ResourceManager.GetString("Zones", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add the device to the theme?.
        /// </summary>
        public static string AddDeviceQuestion {
            get {
                return ResourceManager.GetString("AddDeviceQuestion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove the device from the theme?.
        /// </summary>
        public static string RemoveDeviceQuestion {
            get {
                return ResourceManager.GetString("RemoveDeviceQuestion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The theme has changed. Save the changes?.
        /// </summary>
        public static string SaveChangesQuestion {
            get {
                return ResourceManager.GetString("SaveChangesQuestion", resourceCulture);
            }
        }
    }
}
