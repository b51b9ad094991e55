using System;
using System.Drawing;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// Images of the lighting programs, embedded under Images: the tray icons of the controller
    /// (lights on/off) and the window icons of the tester.
    /// </summary>
    public static class ImagesLoader
    {
        public static Icon AlienONIcon
        {
            get { return new Icon(open("AlienON.ico")); }
        }

        public static Icon AlienOFFIcon
        {
            get { return new Icon(open("AlienOFF.ico")); }
        }

        public static ImageSource AlienONHead
        {
            get { return readImage("AlienONHead.png"); }
        }

        public static ImageSource AlienOFFHead
        {
            get { return readImage("AlienOFFHead.png"); }
        }

        private static ImageSource readImage(string name)
        {
            var image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = open(name);
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            return image;
        }

        private static Stream open(string name)
        {
            return typeof(ImagesLoader).Assembly.GetManifestResourceStream("GarriVel.GalraLix.Tools.Images." + name);
        }
    }
}
