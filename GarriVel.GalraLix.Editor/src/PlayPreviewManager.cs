using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Threading;
using GarriVel.GalraLix.Tools;
using Action = GarriVel.GalraLix.Tools.Action;

namespace GarriVel.GalraLix.Editor
{
    /// <summary>
    /// Plays a visualization on the on-screen model: every timer tick each zone shows the colour
    /// its action sequence has at that step (a colour holds, a morph blends from its first to its
    /// second colour, a pulse blinks its first colour). The preview ends once the longest
    /// sequence has played through.
    /// </summary>
    public class PlayPreviewManager : IPreviewManager
    {
        private readonly ZoneLedMapControl zoneLedMap;
        private readonly DispatcherTimer timer = new DispatcherTimer();
        private Visualization visualization;
        private List<KeyValuePair<Zone, List<Color>>> frames;
        private int step;
        private int steps;

        public event PreviewDoneEventHandler PreviewDone;

        public PlayPreviewManager(ZoneLedMapControl zoneLedMap, int timerInterval)
        {
            this.zoneLedMap = zoneLedMap;
            timer.Tick += timer_Tick;
            SetTempo(timerInterval);
        }

        public bool IsBusy
        {
            get { return timer.IsEnabled; }
        }

        public void SetTempo(int timerInterval)
        {
            timer.Interval = TimeSpan.FromMilliseconds(timerInterval);
        }

        public void PlayPreview(Visualization visualizationToPlay)
        {
            visualization = visualizationToPlay;
            var interval = (int)timer.Interval.TotalMilliseconds;
            frames = visualization.Zones.Select(zone => new KeyValuePair<Zone, List<Color>>(zone, FramesOf(zone, interval))).ToList();
            steps = frames.Count == 0 ? 0 : frames.Max(x => x.Value.Count);
            step = 0;
            if (steps == 0)
            {
                onPreviewDone();
                return;
            }
            timer.Start();
        }

        public void AbortPreview()
        {
            timer.Stop();
            onPreviewDone();
        }

        /// <summary>
        /// The colour of each step of a zone's sequence at the timer interval; a looping zone
        /// repeats its sequence, another one holds its last colour.
        /// </summary>
        public static List<Color> FramesOf(Zone zone, int interval)
        {
            var colors = new List<Color>();
            foreach (var action in zone.Actions)
            {
                var count = Math.Max(1, action.FrameTime / Math.Max(1, interval));
                for (var index = 0; index < count; index++)
                    colors.Add(colorAt(action, index, count));
            }
            return colors;
        }

        private static Color colorAt(Action action, int index, int count)
        {
            switch (action.Type)
            {
                case ActionEnum.Morph:
                    var share = count == 1 ? 1.0 : (double)index / (count - 1);
                    return Color.FromArgb(255, blend(action.Color1.R, action.Color2.R, share),
                        blend(action.Color1.G, action.Color2.G, share), blend(action.Color1.B, action.Color2.B, share));
                case ActionEnum.Pulse:
                    return index % 2 == 0 ? action.Color1 : Colors.Black;
                default:
                    return action.Color1;
            }
        }

        private static byte blend(byte from, byte to, double share)
        {
            return (byte)Math.Round(from + (to - from) * share);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            if (step >= steps)
            {
                timer.Stop();
                onPreviewDone();
                return;
            }
            foreach (var frame in frames)
            {
                if (frame.Value.Count == 0) continue;
                var index = frame.Key.Loop ? step % frame.Value.Count : Math.Min(step, frame.Value.Count - 1);
                zoneLedMap.PaintZone(visualization, frame.Key.Name, frame.Value[index]);
            }
            step++;
        }

        private void onPreviewDone()
        {
            if (PreviewDone != null) PreviewDone();
        }
    }
}
