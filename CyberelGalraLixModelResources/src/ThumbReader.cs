using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GarriVel.GalraLix.ModelResources
{
    /// <summary>
    /// A model's picture for the devices list; null for a model without one.
    /// </summary>
    public static class ThumbReader
    {
        public static ImageSource GetThumbImage(string model)
        {
            var stream = typeof(ThumbReader).Assembly.GetManifestResourceStream(
                string.Format("GarriVel.GalraLix.ModelResources.{0}.Thumb.png", model));
            if (stream == null)
                return null;
            var image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = stream;
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            return image;
        }
    }
}
