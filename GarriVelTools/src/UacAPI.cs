using System;

namespace GarriVel.Tools
{
    /// <summary>
    /// Creates a COM server's object through the elevation helper.
    /// </summary>
    public interface UacAPI
    {
        T getCom<T>(Guid CLASSID, Guid IID);
    }
}
