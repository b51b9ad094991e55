using System;

namespace GarriVel.ZenroRo.Domain
{
    public interface IUacAPI
    {
        /// <summary>
        /// True when admin-only settings cannot be written without elevation.
        /// </summary>
        bool IsUACEnabled { get; }

        T getCom<T>(Guid CLASSID, Guid IID);
    }
}
