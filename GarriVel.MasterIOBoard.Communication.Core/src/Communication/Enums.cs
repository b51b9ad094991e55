namespace GarriVel.MasterIOBoard.Communication
{
    /// <summary>
    /// Fans of the master IO board; the value goes on the wire in byte 2 of the fan commands.
    /// </summary>
    public enum FanID
    {
        CPU = 0x01,
        GPU = 0x02
    }

    /// <summary>
    /// Temperature sensors of the master IO board; the value goes on the wire in byte 2 of the
    /// sensor command.
    /// </summary>
    public enum SensorID
    {
        CPU = 0x01,
        GPU = 0x02
    }

    /// <summary>
    /// Fan control mode as the board takes it (command 0x17) and reports it (status byte 5):
    /// 0 the board's own automatic control, 1 manual (the program sets each fan's speed), 2 the
    /// board's fixed performance speed. The thermal domain's names are aliases of equal value.
    /// </summary>
    public enum FanMode
    {
        NFSDTM_FAN_SPEED_AUTO = 0,
        BIOSControlled = NFSDTM_FAN_SPEED_AUTO,
        ThermalControl = NFSDTM_FAN_SPEED_AUTO,
        NFSDTM_FAN_SPEED_MANUAL = 1,
        MANUAL = NFSDTM_FAN_SPEED_MANUAL,
        UserControlled = NFSDTM_FAN_SPEED_MANUAL,
        NFSDTM_FAN_SPEED_PERF = 2,
        FIXED_SPEED = NFSDTM_FAN_SPEED_PERF
    }

    /// <summary>
    /// How a fan's speed is set in manual mode: one fixed percentage, or following its curve.
    /// </summary>
    public enum FanSpeedMode
    {
        FIXED_RPM,
        FAN_CURVE
    }

    public enum ThermalType
    {
        Temperature,
        Fan
    }

    /// <summary>
    /// Chassis in the low nibble of status byte 1; its name is the model ReadModel gives.
    /// </summary>
    public enum ChassisType
    {
        Undefined = 0x0,
        NFSDTM_MESSAGE_ILLEGAL_VALUE = Undefined,
        iM_Series = 0x1,
        AW2525h = 0x2
    }

    /// <summary>
    /// Bit mask of the cooling the board drives, in the low nibble of status byte 4. A profile
    /// holds it as the names separated by spaces.
    /// </summary>
    public enum ThermalConfiguration : byte
    {
        ECR_UNKNOWN = 0x0,
        NFSDTM_MESSAGE_ILLEGAL_VALUE = ECR_UNKNOWN,
        CPU_COOLING = 0x1,
        GPU_COOLING = 0x2,
        ACTIVE_VENTING = 0x4,
        ALL_DEVICE_UNAVAILABLE = 0x8
    }

    /// <summary>
    /// Modifier of the reset command (0x07), byte 2.
    /// </summary>
    public enum ResetModifiers
    {
        None = 0x00,
        NORMAL = None,
        DefaultLightsState = 0x01,
        DefaultGoDarkState = 0x02,
        ResetPowerState = 0x03,
        NoLock = 0x04,
        CLEAR = 0x05,
        RESET_TO_BOOTLOADER = 0x06
    }

    /// <summary>
    /// Position of the active vents; NONE parks them.
    /// </summary>
    public enum VentsPosition
    {
        NONE = 0x00,
        CLOSED = 0x01,
        OPEN = 0x02
    }

    /// <summary>
    /// Element whose reading triggers the vents: a fan, by its FanID value; NONE disables the
    /// trigger.
    /// </summary>
    public enum VentsReference
    {
        CPU_FAN = FanID.CPU,
        GPU_FAN = FanID.GPU,
        NONE = 0xFF
    }

    /// <summary>
    /// Door command (0x19) modifier.
    /// </summary>
    public enum DoorAction
    {
        CONTROLS_LIFT_DOOR = 0x01
    }

    /// <summary>
    /// Command codes that send the application into its boot loader: reset, then disable the
    /// watchdog.
    /// </summary>
    public enum RoutineCommand
    {
        GO_TO_BOOTLOADER = 0x07,
        DISABLE_WATCHDOG = 0x13
    }

    /// <summary>
    /// When dimmed lights apply; 0 and 1 go on the wire as the lighting boards' dim mode.
    /// </summary>
    public enum DimLigthsMode
    {
        AlwaysOn = 0,
        AfterInactivity = 1,
        OnBattery = 2
    }

    /// <summary>
    /// Kind of lighting board; the editor takes the lowest present one as the main device.
    /// </summary>
    public enum DeviceType
    {
        BusGift,
        TactX
    }
}
