using System;
using ICSharpCode.UAC;

namespace GarriVel.Tools.Classes
{
    /// <summary>
    /// Starts the COM server elevated and returns its object through the interface asked for.
    /// </summary>
    public class UacAPIClass : UacAPI
    {
        public T getCom<T>(Guid CLASSID, Guid IID)
        {
            return (T)COMElevation.Start<T>(CLASSID, IID);
        }
    }
}
