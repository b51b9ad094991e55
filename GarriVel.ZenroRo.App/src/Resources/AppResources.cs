namespace GarriVel.ZenroRo.App.Resources
{
    /// <summary>
    /// Where the plug-in's images lie, and whether one exists.
    /// </summary>
    public interface AppResources
    {
        string SubgroupsPath { get; }
        bool ExistsResourceStream(string path);
    }
}
