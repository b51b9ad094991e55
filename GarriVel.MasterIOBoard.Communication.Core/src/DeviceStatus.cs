namespace GarriVel.MasterIOBoard.Communication.Core
{
    /// <summary>
    /// State a board reports in byte 0 of its status reply (request 2,6). Each board folder names
    /// the same states its own way; those names stand here as aliases of equal value.
    /// </summary>
    public enum DeviceStatus
    {
        /// <summary>Not connected, or the exchange failed.</summary>
        UnknownError = 0x00,
        ELC_UNKNOWN = UnknownError,
        THREAD_STATUS_NOTCONNECTED = UnknownError,
        NotFound = UnknownError,
        NFSDTM_MESSAGE_NOT_SUPPORTED = UnknownError,

        /// <summary>Ready for commands, e.g. once a reset has finished.</summary>
        Ready = 0x10,
        Idle = Ready,
        Ok = Ready,
        ELC_READY = Ready,
        THREAD_STATUS_READY = Ready,

        /// <summary>Still resetting or starting up.</summary>
        NotInitialized = 0x11,
        ELC_UPDATING = NotInitialized,
        THREAD_STATUS_RESETTING = NotInitialized,

        /// <summary>The board runs its boot loader (PID 0x8513 for the master IO board).</summary>
        IsBootloader = 0x12,
        THREAD_STATUS_UPGRADING = IsBootloader,
        NFSDTM_BATTERY_LOW = IsBootloader
    }
}
