namespace LightFX
{
    /// <summary>
    /// Kind of system a lighting device belongs to.
    /// </summary>
    public enum LFX_DeviceType
    {
        LFX_DEVTYPE_UNKNOWN,
        LFX_DEVTYPE_NOTEBOOK,
        LFX_DEVTYPE_DESKTOP
    }
}
