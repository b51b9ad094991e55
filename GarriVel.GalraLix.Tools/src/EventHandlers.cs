/*
 * Declares the delegate types used by the lighting programs' events;
 * RefreshControllerStatusHandler carries the requested enabled state and
 * UpgradeProcessEndedEventHandler a bool result.
 */
namespace GarriVel.GalraLix.Tools
{
    public delegate void OnNewEmailEventHandler();
    public delegate void RefreshControllerStatusHandler(bool enabled);
    public delegate void LightsUpdatedEventHandler();
    public delegate void UpgradeProcessStartedEventHandler();
    public delegate void UpgradeProcessEndedEventHandler(bool result);
    public delegate void ConfigurationUpdatedEventHandler();
    public delegate void ThemeModifiedChangedEventHandler();
    public delegate void ThemeNameChangedEventHandler();
}
