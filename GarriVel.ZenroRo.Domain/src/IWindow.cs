using System;

namespace GarriVel.ZenroRo.Domain
{
    /// <summary>
    /// The window that receives power notifications for a settings watcher.
    /// </summary>
    public interface IWindow
    {
        IntPtr CoreHandle { get; }
        void RegisterEventHandler(IntPtr handle, WindowEventHandler function);
        void refresh();
    }
}
