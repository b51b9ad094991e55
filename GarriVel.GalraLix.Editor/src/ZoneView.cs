/*
 * Wraps a zone for binding in a list: Name and both brushes are read from the wrapped zone on
 * every get, so the view keeps no copy of the colours. Refresh tells bound views to rebuild the
 * two brushes after the zone's colours change; Name gets no notice.
 */
using System.ComponentModel;
using System.Windows.Media;
using GarriVel.GalraLix.Tools;

namespace GarriVel.GalraLix.Editor
{
    /// <summary>
    /// A zone as the basic mode's zone list shows it: its name and its first action's colours.
    /// </summary>
    public class ZoneView : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ZoneView(Zone zone)
        {
            Zone = zone;
        }

        public Zone Zone { get; private set; }

        public string Name
        {
            get { return Zone.Name; }
        }

        public Brush Color1Brush
        {
            // A new brush is built on every read, so a binding that re-reads after Refresh gets
            // the zone's current colour.
            get { return new SolidColorBrush(Zone.PrimaryInitialColor); }
        }

        public Brush Color2Brush
        {
            get { return new SolidColorBrush(Zone.SecondaryInitialColor); }
        }

        public void Refresh()
        {
            if (PropertyChanged == null) return;
            PropertyChanged(this, new PropertyChangedEventArgs("Color1Brush"));
            PropertyChanged(this, new PropertyChangedEventArgs("Color2Brush"));
        }
    }
}
