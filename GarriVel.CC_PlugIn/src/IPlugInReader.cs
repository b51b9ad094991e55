/*
 * Contract for a plug-in source: ReadPlugIns reports success as a bool and PlugIns exposes the
 * result.
 */
namespace GarriVel.CC_PlugIn
{
    public interface IPlugInReader
    {
        PlugInCollection PlugIns { get;}

        bool ReadPlugIns();
    }
}
