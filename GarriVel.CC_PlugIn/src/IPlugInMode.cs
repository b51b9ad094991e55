/*
 * A named integer value that is passed to a plug-in's SetMode.
 */
namespace GarriVel.CC_PlugIn
{
    public interface IPlugInMode
    {
        string ValueName { get; }
        int Value { get; }
    }
}
