/*
 * Model strings from WMI and from the registry, plus a variant that reads the board live and
 * reconciles the results.
 */
namespace GarriVel.CommandCenter.Tools
{
    public interface ModelProvider
    {
        string FromWMI { get; }

        string FromRegistry { get; }
    }
    
    public interface ModelProviderWithBoardSupport : ModelProvider
    {
        bool ReadRealtimeModelAndSyncWithRegistryValueIfNeeded(out string model);
    }
}
