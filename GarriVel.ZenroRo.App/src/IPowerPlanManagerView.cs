using System.Windows;

namespace GarriVel.ZenroRo.App
{
    /// <summary>
    /// A view of the plug-in: the plug-in is its presenter, shows or hides it and refreshes it.
    /// </summary>
    public interface IPowerPlanManagerView
    {
        ZenroRoPlugin Presenter { set; }
        Visibility Visibility { get; set; }
        void refresh();
    }
}
