/*
 * Builds image file names from a color, a model and an image type. Unless a color is passed in,
 * the color is read fresh from the injected ColorReader on every call.
 */
using System;
using GarriVel.Tools.Classes;

namespace GarriVel.CommandCenter.Tools.Classes
{
    public class ImageNameFormatterClass : ImageNameFormatter
    {
        public ChassisColorReader ColorReader { get; set; }

        /// <summary>
        /// Placeholder {0} gets the lowercased color, {1} the model and {2} the image type's enum
        /// name. For example, Black and M17 with a type named Logo give blackM17Logo.png.
        /// </summary>
        private const string ImageNameFormat = "{0}{1}{2}.png";

        public string ToString(ImageType imageType, string model)
        {
            return ToString(imageType, model, ImageNameFormat);
        }

        public string ToString(ImageType imageType, string model, string pathFormat)
        {
            return ToString(imageType, model, ChassisColor, pathFormat);
        }

        public string ToString(ImageType imageType, string model, string color, string pathFormat)
        {

            // With no color, no name is built and an empty string is returned, so callers never
            // get a partial name.
            if (!String.IsNullOrEmpty(color))
            {
                return String.Format(pathFormat, color.ToLower(), model, imageType);
            }
            return string.Empty;
        }

        public virtual string ChassisColor
        {
            get { 
                return ColorReader.ReadChassisColor();
            }
        }
    }
}
