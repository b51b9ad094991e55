/*
 * Copies an action to the clipboard as text and rebuilds one from that text. The rebuilt action
 * gets the caller's tempo and an ID of -1.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using GarriVel.GalraLix.Tools;
using Action = GarriVel.GalraLix.Tools.Action;

namespace GarriVel.GalraLix.Editor
{
    /// <summary>
    /// Keeps a copied action on the system clipboard as "type;color1;color2;duration" under its
    /// own format. An empty clipboard gives a black action, which no zone accepts.
    /// </summary>
    public class ClipboardHelperClass : ClipboardHelper
    {
        public const string ActionFormat = "GalraLixAction";

        public void CopyAction(Action action)
        {
            // Type and Duration are written as their integer enum values and the colours as their
            // text form. Invariant culture makes the text parse back the same on any locale.
            Clipboard.SetData(ActionFormat, string.Format(CultureInfo.InvariantCulture, "{0};{1};{2};{3}",
                (int)action.Type, action.Color1Text, action.Color2Text, (int)action.Duration));
        }

        public Action GetAction(int tempo)
        {
            var text = Clipboard.ContainsData(ActionFormat) ? Clipboard.GetData(ActionFormat) as string : null;
            if (text == null)
                return new Action(-1, ActionEnum.Black, Colors.Black, Colors.Black, tempo, DurationEnum.Sec0);
            // The text must have four fields. Fewer fields throw IndexOutOfRangeException, and
            // non-numeric fields throw FormatException.
            var parts = text.Split(';');
            return new Action(-1, (ActionEnum)int.Parse(parts[0], CultureInfo.InvariantCulture),
                Action.FromArgb(parseColor(parts[1])), Action.FromArgb(parseColor(parts[2])), tempo,
                (DurationEnum)int.Parse(parts[3], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A leading "#" is dropped and the rest is read as hex; for example, "#FF00FF00" gives
        /// 0xFF00FF00 for Action.FromArgb.
        /// </summary>
        private static uint parseColor(string color)
        {
            return uint.Parse(color.TrimStart('#'), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }
    }
}
