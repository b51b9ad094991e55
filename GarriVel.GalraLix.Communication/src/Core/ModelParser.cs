namespace GarriVel.GalraLix.Communication.Core
{
    /// <summary>
    /// Turns a model name into the code the board stores for it.
    /// </summary>
    public interface ModelParser
    {
        string ModelCodeFor(string modelName);
    }
}
