/*
 * A shared single instance that decodes the PNG at an absolute path and returns its first frame. A
 * relative path makes the Uri constructor throw, and decoding errors pass to the caller.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace GarriVel.ZenroRo.App.helpers {
    public class ImageRepository {
        public static ImageRepository Instance {
            get {
                return instance;
            }
        }

        public ImageSource GetImageSource(string path) {
            Uri imageUri = new Uri(path, UriKind.Absolute);
            BitmapDecoder decoder = new PngBitmapDecoder(imageUri,
                          BitmapCreateOptions.PreservePixelFormat,
                          BitmapCacheOption.Default);

            return decoder.Frames[0];
        }

        private static readonly ImageRepository instance = new ImageRepository();
    }
}
