/*
 * Immutable straight segment of a path, holding only its end point. Its Type always reports
 * SegmentType.Line.
 */
using System.Windows;

namespace GarriVel.GalraLix.Editor
{
    public class Line : Segment
    {
        public SegmentType Type
        {
            get { return SegmentType.Line; }
        }
          
        public Point EndPoint { get; private set; }

        public Line(Point endPoint)
        {
            EndPoint = endPoint;
        }
    }
}
