using System;
using System.Globalization;
using System.Windows.Data;
using GarriVel.GalraLix.Tools;

namespace GarriVel.GalraLix.Editor
{
     [ValueConversion(typeof(DurationEnum), typeof(int))]
     public class DurationToWithConverter : System.Windows.Data.IValueConverter
     {
         const int shortWidth = 40;
         const int longWidth  = 86;
         const int ppsWidth   = 120;
 
         /// <summary>
         /// Maps a duration value, an int or a DurationEnum, to a column width: 1 gives 86, 2 gives
         /// 120, and anything else, including values of other types, gives 40.
         /// </summary>
         public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
         {
             int retWidth = shortWidth;  // Default to short duration as is less wide!
             if (value is int || value is DurationEnum)
             {
                 if ((int)value == 1)
                     retWidth =  longWidth; 
                 else if ((int)value == 2)
                     retWidth =  ppsWidth; 
             }
            return retWidth;
         }
 
         /// <summary>
         /// Conversion back always returns null.
         /// </summary>
         public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
         {
             return null;
         }
     }
}
