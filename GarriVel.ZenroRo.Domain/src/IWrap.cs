namespace GarriVel.ZenroRo.Domain
{
    /// <summary>
    /// A setting that adds to another one; Core is the setting it wraps.
    /// </summary>
    public interface IWrap<T>
    {
        T Core { get; }
    }
}
