/*
 * Marks where a path begins. It stores that point in EndPoint, the same property name that Line
 * and Arc use.
 */
using System.Windows;

namespace GarriVel.GalraLix.Editor
{
    public class StartPoint : Segment
    {
        public SegmentType Type
        {
            get { return SegmentType.StartPoint; }
        }
          
        public Point EndPoint { get; private set; }

        public StartPoint(Point startPoint)
        {
            EndPoint = startPoint;
        }
    }
}
