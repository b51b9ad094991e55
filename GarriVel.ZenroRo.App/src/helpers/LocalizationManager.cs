using System;
using System.Windows.Data;
using System.Reflection;
using GarriVel.ZenroRo.App.Properties;
using System.Globalization;
using GarriVel.ZenroRo.App.Resources;

namespace GarriVel.ZenroRo.App.helpers {

    /// <summary>
    /// Maps displayed English text back to its resource key, then returns that key's text in the
    /// current culture.
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class Translator : IValueConverter {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // An explicit parameter is used directly as the key; otherwise the value is matched
            // against English texts. A null value with no parameter throws.
            var key = parameter != null ? parameter.ToString() : getDictionaryEntry(value.ToString());
            // With no matching entry the value is returned untranslated.
            if (key.Length <= 0) return value;
            return translationFor(key);
        }

        private string getDictionaryEntry(string content) {
            PropertyInfo[] dictionary = getEnglishDictionary();
            try {
                foreach (PropertyInfo entry in dictionary) {
                    // The first property whose text equals the content wins, so duplicate English
                    // texts all resolve to the same key.
                    if (matched(entry, content)) return entry.Name; // found something
                }
                return string.Empty;
            } finally {
                // Culture is static and shared by all resource lookups, so it is set back to
                // CurrentUICulture once the English texts are read.
                Properties.Resources.Culture = CultureInfo.CurrentUICulture;
            }
        }

        private bool matched(PropertyInfo entry, string content) {
            return entry.GetValue(null, null).ToString().Equals(content);
        }

        /// <summary>
        /// This method returns an array of all properties of resource dictionary and forces the inclusion of en culture
        /// </summary>
        private PropertyInfo[] getEnglishDictionary() {
            // The culture stays English while the caller reads the texts; the caller sets it back.
            Properties.Resources.Culture = new CultureInfo("en");
            return typeof(Properties.Resources).GetProperties(BindingFlags.Static | BindingFlags.Public);
        }

        private string translationFor(string dictionaryEntry) {
            var property = typeof(Properties.Resources).GetProperty(dictionaryEntry);
            // A key with no matching property makes GetProperty return null, and this line throws.
            return property.GetValue(null, null).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return value;
        }
    }

    [ValueConversion(typeof(object), typeof(string))]
    public class SubGroupImgPath : IValueConverter {
        public AppResources AppResources = AppResourcesFactory.NewAppResources();
        public const string DefaultImageName = "default";

        /// <summary>
        /// Build an image resource path to be used by the view
        /// </summary>
        /// <param name="value">Subgroup key. This value is used to build the path</param>
        /// <param name="param">Postfix that is concatenated with the key to build the resource path</param>
        /// <returns>Image resource path</returns>
        public virtual string GetImageSourcePath(object value, string param) {
            // Example: key "abc" with param "_x" gives SubgroupsPath + "abc_x.png"; a null or
            // empty key uses "default".
            return String.Format("{0}{1}{2}.png", AppResources.SubgroupsPath, value == null || value.ToString().Length == 0 ? DefaultImageName : value, param);
        }

        /// <summary>
        /// Tells whether an image resource exists or not. This method is useful for Unit Testing
        /// </summary>
        /// <param name="imageSourcePath">Path to image resource</param>
        /// <returns>true if exists</returns>
        public virtual bool ExistsImageResource(string imageSourcePath) {
            return AppResources.ExistsResourceStream(imageSourcePath);
        }

        /// <summary>
        /// For a given subgroup, gets the image source path. If the resource isn't found, it gets the default image resource.
        /// </summary>
        /// <param name="parameter">Append prefix</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // The parameter becomes an underscore-prefixed suffix; no parameter gives no suffix.
            string prefix = parameter != null ? "_" + parameter : String.Empty;
            string imageSourcePath = GetImageSourcePath(value, prefix);
            // The fallback path is not checked, so a default image must exist for every suffix
            // used.
            if (!ExistsImageResource(imageSourcePath)) return GetImageSourcePath(DefaultImageName, prefix);
            return imageSourcePath;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return value;
        }
    }
}
