using System;

namespace GarriVel.ZenroRo.Domain
{
    public delegate void SettingChanged(IPowerBroadcastSetting setting);

    /// <summary>
    /// HandlerEx of a service: control code, event type, event data, context.
    /// </summary>
    public delegate int ServiceEventHandler(int control, IntPtr eventType, IntPtr eventData, IntPtr context);

    /// <summary>
    /// Window message hook, the same form as HwndSourceHook.
    /// </summary>
    public delegate IntPtr WindowEventHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled);
}
