/*
 * Describes one immutable arc segment of a path: where it ends, its radius, and its sweep
 * direction. Its Type always reports SegmentType.Arc.
 */
using System.Windows;
using System.Windows.Media;

namespace GarriVel.GalraLix.Editor
{
    public class Arc : Segment
    {
        public SegmentType Type
        {
            get { return SegmentType.Arc; }
        }
          
        public Point EndPoint { get; private set; }

        public Size Radius { get; private set; }

        public SweepDirection Direction { get; private set; }

        public Arc(Point endPoint, Size radius, SweepDirection direction)
        {
            EndPoint = endPoint;
            Radius = radius;
            Direction = direction;
        }
    }
}
