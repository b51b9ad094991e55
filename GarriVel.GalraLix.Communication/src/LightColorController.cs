using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.GalraLix.Communication
{
    /// <summary>
    /// Sends a visualization (timing, colour commands, start) to the board's lights.
    /// </summary>
    public interface LightColorController
    {
        bool SetVisualization(VisualizationData data);
    }
}
