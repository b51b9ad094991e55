/*
 * Exposes the application's parameter table, which PlugInConfigSectionReader looks up by plug-in
 * name.
 */
using System.Collections;
using System.Windows.Markup;
namespace GarriVel.CommandCenter.Domain.Views
{
    public interface CommandCenterAppView
    {
        Hashtable Parameters { get;}
    }
}
