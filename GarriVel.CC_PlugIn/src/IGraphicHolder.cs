/*
 * Exposes one bitmap for the enabled state and one for the disabled state.
 */
using System.Windows.Media.Imaging;

namespace GarriVel.CC_PlugIn
{
    public interface IGraphicHolder
    {
        BitmapImage ArtEnabled { get;}
        BitmapImage ArtDisabled { get;}
    }
}
