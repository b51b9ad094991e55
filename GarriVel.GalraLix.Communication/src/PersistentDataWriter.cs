using GarriVel.MasterIOBoard.Communication;
using GarriVel.MasterIOBoard.Communication.Core;

namespace GarriVel.GalraLix.Communication
{
    /// <summary>
    /// Writes what the board keeps: its model name, the visualizations stored in its EEPROM under
    /// a data ID, and the dim-lights setting.
    /// </summary>
    public interface PersistentDataWriter
    {
        bool WriteModel(string modelName);

        bool WriteVisualization(DataID id, VisualizationData data);

        bool ClearVisualization(DataID id);

        bool SetDimligths(bool dimligthsonbattery, DimLigthsMode mode, int Brightness);
    }
}
