namespace GarriVel.MasterIOBoard.Communication.Core
{
    /// <summary>
    /// Block of persistent board data a bulk write (command 8 with this id in byte 2, data
    /// packets, then command 9) goes to. Model, PLATFORM_NAME and MICROCONTROLLERINFO name the one
    /// block that holds the model.
    /// </summary>
    public enum DataID
    {
        Firmware = 0x01,
        Model = 0x03,
        PLATFORM_NAME = Model,
        MICROCONTROLLERINFO = Model,
        VENTS_ACTIVE_POSITION_DEFAULT = 0x20,
        VENTS_PWRON_POSITION = 0x21,
        VENTS_TRIGGER = 0x22
    }
}
