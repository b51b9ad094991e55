using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// Conversions shared by the lighting programs.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>
        /// Reads a hexadecimal text such as "4000" or "0x8000"; an empty text is 0.
        /// </summary>
        public static int ConvertHexToInt(string hex)
        {
            if (string.IsNullOrEmpty(hex))
                return 0;
            if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                hex = hex.Substring(2);
            return int.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Splits an ARGB colour text ("FF3A7BC9" or "#FF3A7BC9"; six digits mean opaque) into
        /// its channels.
        /// </summary>
        public static void GetColorComponents(string color, out byte a, out byte r, out byte g, out byte b)
        {
            color = color.TrimStart('#');
            if (color.Length == 6)
                color = "FF" + color;
            var argb = uint.Parse(color, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            a = (byte)(argb >> 24);
            r = (byte)(argb >> 16);
            g = (byte)(argb >> 8);
            b = (byte)argb;
        }
    
        /// <summary>
        /// The level-th element of the given type above element in the visual tree (1: the
        /// nearest); null if there is none.
        /// </summary>
        public static DependencyObject GetAncestor(DependencyObject element, Type type, int level)
        {
            var found = 0;
            for (var parent = element == null ? null : VisualTreeHelper.GetParent(element); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                if (type.IsInstanceOfType(parent) && ++found == level)
                    return parent;
            }
            return null;
        }

        /// <summary>
        /// The root of the visual tree element stands in (its window).
        /// </summary>
        public static DependencyObject GetTopAncestor(DependencyObject element)
        {
            var top = element;
            for (var parent = element == null ? null : VisualTreeHelper.GetParent(element); parent != null; parent = VisualTreeHelper.GetParent(parent))
                top = parent;
            return top;
        }

        /// <summary>
        /// The first element named name below element in the visual tree; null if there is none.
        /// </summary>
        public static DependencyObject GetDescendantByName(DependencyObject element, string name)
        {
            if (element == null)
                return null;
            for (var index = 0; index < VisualTreeHelper.GetChildrenCount(element); index++)
            {
                var child = VisualTreeHelper.GetChild(element, index);
                var frameworkElement = child as FrameworkElement;
                if (frameworkElement != null && frameworkElement.Name == name)
                    return child;
                var found = GetDescendantByName(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
