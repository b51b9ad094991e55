/*
 * Holds one action's kind, colours and duration, converting between WPF colours, packed 32-bit
 * ARGB values and the theme dataset's hex strings. FromRow parses a row's colour strings into the
 * packed form, and CopyToRow writes them back as eight hex digits, so a six-digit colour read in
 * comes back out with an FF alpha prefix. Setters raise change notices for editing. FrameTime
 * changes only when ReCalculateFrameTime or SetData is given a tempo, because the action keeps no
 * tempo of its own.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// One step of a zone's action sequence as the editor shows it: its kind, its two colours and
    /// its duration (in tempo steps); FrameTime is that duration in milliseconds at the theme's
    /// tempo. Colours are kept as ARGB values, written to the theme as "#AARRGGBB".
    /// </summary>
    public class Action : INotifyPropertyChanged
    {
        private ActionEnum type;
        private uint color1;
        private uint color2;
        private DurationEnum duration;

        public event PropertyChangedEventHandler PropertyChanged;

        public Action(int id, ActionEnum type, Color color1, Color color2, int tempo, DurationEnum duration)
            : this(id, type, ToArgb(color1), ToArgb(color2), tempo, duration)
        {
        }

        private Action(int id, ActionEnum type, uint color1, uint color2, int tempo, DurationEnum duration)
        {
            Id = id;
            this.type = type;
            this.color1 = color1;
            this.color2 = color2;
            this.duration = duration;
            // FrameTime is fixed here from the given tempo and the duration.
            ReCalculateFrameTime(tempo);
        }

        public int Id { get; private set; }

        public int FrameTime { get; private set; }

        public ActionEnum Type
        {
            get { return type; }
            set { type = value; onPropertyChanged("Type"); }
        }

        public Color Color1
        {
            get { return FromArgb(color1); }
            set { color1 = ToArgb(value); onPropertyChanged("Color1"); }
        }

        public Color Color2
        {
            get { return FromArgb(color2); }
            set { color2 = ToArgb(value); onPropertyChanged("Color2"); }
        }

        public DurationEnum Duration
        {
            get { return duration; }
            set { duration = value; onPropertyChanged("Duration"); }
        }

        public string Color1Text
        {
            // "X8" always gives eight upper-case digits with alpha first; for example, opaque red
            // 0xFFFF0000 gives "#FFFF0000".
            get { return "#" + color1.ToString("X8"); }
        }

        public string Color2Text
        {
            get { return "#" + color2.ToString("X8"); }
        }

        public void SetData(ActionEnum newType, Color newColor1, Color newColor2, int tempo, DurationEnum newDuration)
        {
            Type = newType;
            Color1 = newColor1;
            Color2 = newColor2;
            Duration = newDuration;
            // FrameTime follows the new duration only through this call; setting Duration by
            // itself does not change FrameTime.
            ReCalculateFrameTime(tempo);
        }

        public Action Duplicate()
        {
            // Tempo 0 makes the constructor compute FrameTime 0, and the initializer then
            // overwrites it with this action's value, so the copy keeps the same Id and timing
            // without knowing the tempo.
            return new Action(Id, type, color1, color2, 0, duration) { FrameTime = FrameTime };
        }

        /// <summary>
        /// An infinite action holds for one step of the preview.
        /// </summary>
        public void ReCalculateFrameTime(int tempo)
        {
            // Other durations count as their enum value in steps; for example, an underlying value
            // of 4 at tempo 50 gives FrameTime 200.
            var steps = duration == DurationEnum.Infinite ? 1 : (int)duration;
            FrameTime = steps * tempo;
        }

        public static Action FromRow(ThemeDataset.ActionsRow row, int tempo)
        {
            return new Action(row.ActionID, (ActionEnum)row.ActionTypeID, parse(row.Color1), parse(row.Color2), tempo, (DurationEnum)row.Duration);
        }

        public void CopyToRow(ThemeDataset.ActionsRow row)
        {
            row.ActionTypeID = (int)type;
            row.Duration = (int)duration;
            row.Color1 = Color1Text;
            row.Color2 = Color2Text;
        }

        public static uint ToArgb(Color color)
        {
            // Each channel takes one byte, alpha highest: A=0xFF, R=0x12, G=0x34, B=0x56 packs to
            // 0xFF123456.
            return ((uint)color.A << 24) | ((uint)color.R << 16) | ((uint)color.G << 8) | color.B;
        }

        public static Color FromArgb(uint argb)
        {
            // Each shift followed by the byte cast keeps the low eight bits, which reverses ToArgb
            // exactly.
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }

        private static uint parse(string color)
        {
            // The leading '#' is optional. Six-digit colours get an opaque FF alpha, so "#123456"
            // parses to 0xFF123456. Other lengths are parsed as given, and text that is not hex or
            // is too large for a uint throws.
            color = color.TrimStart('#');
            if (color.Length == 6)
                color = "FF" + color;
            return uint.Parse(color, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        private void onPropertyChanged(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
