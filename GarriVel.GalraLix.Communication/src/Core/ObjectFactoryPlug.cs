namespace GarriVel.GalraLix.Communication.Core
{
    /// <summary>
    /// What a board plug-in's ObjectFactory builds; another implementation can be plugged in its
    /// place.
    /// </summary>
    public interface ObjectFactoryPlug
    {
        GalraLixCapableDevice newGalraLixCapableDevice();
    }
}
