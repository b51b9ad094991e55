namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// Kinds of visualization a theme holds (VisualizationTypeID in the theme file). Names used by
    /// the controller and by the editor for the same kind share one value: the board's default
    /// lights (1), an application's (2), the power status zones (3).
    /// </summary>
    public enum VisualizationType
    {
        Undefined = 0,
        AreaLighting = 1,
        Idle = 1,
        Static = 1,
        Application = 2,
        Product = 2,
        Video = 2,
        PowerStatus = 3,
        FixedEffect = 3,
        CFX = 4,
        CommandCenter = 5,
        GalraLix = 6,
        GalraLixAction = 7,
        ActionButton = 8,
        GalraLixPower = 9,
        Visualization = 1,
        Action = 2,
        Brightness = 3,
        Precanned = 4,
        EmailNew = 14
    }

    /// <summary>
    /// What made the controller refresh its lights.
    /// </summary>
    public enum VisEventType { Theme, Application, Email }

    /// <summary>
    /// Theme working mode (Mode column of the theme row).
    /// </summary>
    public enum WorkingMode
    {
        Undefined = -1,
        Basic = 0,
        Advanced = 1,
        Lite = 2,
        Zone = 3,
        GroupPowerState = 4,
        SingleDevice = 5,
        MultiDevice = 6
    }

    /// <summary>
    /// The theme row's mode as the controller reads it.
    /// </summary>
    public enum ThemeMode
    {
        Basic = WorkingMode.Basic,
        Action = WorkingMode.Advanced
    }

    /// <summary>
    /// Action kinds (ActionTypeID of an action row).
    /// </summary>
    public enum ActionEnum
    {
        Color = 0,
        Static = 0,
        Monocolor = 0,
        ColorChange = 0,
        Morph = 1,
        FadeToFinal = 1,
        Pulse = 2,
        DimPulse = 3,
        PowerState = 4,
        PowerStatus = 4,
        PlayPowerStatus = 5,
        PPS_Pulse = 6,
        Brightness = 7,
        Flash = 8,
        BeatMR = 9,
        SpectrumCycling = 10,
        Black = 15
    }

    /// <summary>
    /// Length of an action in tempo steps; Infinite keeps the action until the next one is set.
    /// </summary>
    public enum DurationEnum
    {
        Sec0 = 0,
        Short = 1,
        Default = 2,
        Medium = 3,
        Long = 4,
        Infinite = 255
    }

    /// <summary>
    /// Outcome of reading a theme file.
    /// </summary>
    public enum LoadingThemeResult
    {
        Ok = 0,
        OK = 0,
        Error,
        FileNotFound,
        FileAlreadyOpen,
        IncompatibleVersion,
        WrongModel,
        DeviceNotPresent,
        UnknownException
    }

    /// <summary>
    /// Stored dim-lights choice of the tray menu.
    /// </summary>
    public enum DimLigths { None = 0, OnBattery = 1, Always = 2, Both = 3 }

    /// <summary>
    /// Which colour of an action a mask paints.
    /// </summary>
    public enum MaskType { Color1, Color2, Both }

    /// <summary>
    /// Models a theme can hold device data for (the model resources hold their data).
    /// </summary>
    public enum DeviceModels { None, NoDevicePresent, M11x, M17x, Tanaris }

    /// <summary>
    /// How a device of the theme relates to the devices plugged in.
    /// </summary>
    [System.Flags]
    public enum DevicesPresenceStatus { None = 0, Normal = 1, Present = 2, Absent = 4, AvailableInTheme = 8, Editable = 16, Native = 32, Synced = 64 }

    /// <summary>
    /// State of the chassis board as the tester sees it.
    /// </summary>
    public enum ChassisStatus { NotPresent, Ready, BootloaderMode }

    /// <summary>
    /// Log levels; the upper-case names are the older spelling of the same levels.
    /// </summary>
    public enum LogLevel
    {
        Debug = 0,
        Info = 1,
        NORMAL = 1,
        Success = 2,
        Context = 3,
        Error = 4,
        ERROR = 4
    }
}
