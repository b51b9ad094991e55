namespace GarriVel.MasterIOBoard.Communication
{
    /// <summary>
    /// One reading of a sensor (temperature) or a fan (rpm); IsValid is false when the board did
    /// not answer for the element asked.
    /// </summary>
    public interface ThermalElement
    {
        double GetValue();
        bool IsValid { get; }
    }
}
