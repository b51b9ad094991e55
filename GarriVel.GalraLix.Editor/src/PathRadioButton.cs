/*
 * Builds a colour-wheel segment control in code. SetPath replaces its template with two path
 * shapes made from segment lists, and SetDataForPositioning makes the control a square and rotates
 * it into place. SetData only stores the radii for callers to read.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace GarriVel.GalraLix.Editor
{
    /// <summary>
    /// One colour of the colour wheel: a ring segment filled with its Foreground, its darker
    /// inner part shown while it is checked, turned to its place on the wheel.
    /// </summary>
    public class PathRadioButton : RadioButton
    {
        public double ExternalRadius { get; private set; }
        public double InternalRadius { get; private set; }

        /// <summary>
        /// Where the segment starts on the wheel, in degrees.
        /// </summary>
        public double Angle { get; private set; }

        public void SetData(double externalRadius, double internalRadius)
        {
            ExternalRadius = externalRadius;
            InternalRadius = internalRadius;
        }

        public void SetPath(List<Segment> segmentList, List<Segment> darkSegmentList)
        {
            var root = new FrameworkElementFactory(typeof(Grid));
            var path = new FrameworkElementFactory(typeof(Path));
            path.SetValue(Path.DataProperty, toGeometry(segmentList));
            // Binding Fill to the templated parent's Foreground lets the segment's colour change
            // by setting Foreground, without rebuilding the template.
            path.SetBinding(Shape.FillProperty, new Binding("Foreground") { RelativeSource = RelativeSource.TemplatedParent });
            root.AppendChild(path);
            // The checked trigger's setter targets the name "dark". The shape is half-transparent
            // black (alpha 0x80) laid over the coloured path.
            var dark = new FrameworkElementFactory(typeof(Path), "dark");
            dark.SetValue(Path.DataProperty, toGeometry(darkSegmentList));
            dark.SetValue(Shape.FillProperty, new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)));
            dark.SetValue(VisibilityProperty, Visibility.Hidden);
            root.AppendChild(dark);

            var template = new ControlTemplate(typeof(PathRadioButton)) { VisualTree = root };
            var checkedTrigger = new Trigger { Property = IsCheckedProperty, Value = true };
            checkedTrigger.Setters.Add(new Setter(VisibilityProperty, Visibility.Visible, "dark"));
            template.Triggers.Add(checkedTrigger);
            Template = template;
        }

        public void SetDataForPositioning(Point origin, double width, double angle)
        {
            Angle = angle;
            Width = width;
            Height = width;
            // Rotation is about the given origin in the control's own coordinates, and positive
            // angles turn clockwise on screen. For example, an angle of 30 turns the segment 30
            // degrees clockwise about that point.
            RenderTransform = new RotateTransform(angle, origin.X, origin.Y);
        }

        private static Geometry toGeometry(List<Segment> segments)
        {
            // IsClosed joins the last point back to the start, so the list need not end with a
            // closing line.
            var figure = new PathFigure { IsClosed = true };
            foreach (var segment in segments)
            {
                switch (segment.Type)
                {
                    case SegmentType.StartPoint:
                        // Only this segment's point is used. A later StartPoint overwrites an
                        // earlier one, and unknown segment types are skipped.
                        figure.StartPoint = segment.EndPoint;
                        break;
                    case SegmentType.Arc:
                        var arc = (Arc)segment;
                        // Arcs are never large and never rotated; the sweep direction comes from
                        // the arc, and true makes the segment stroked.
                        figure.Segments.Add(new ArcSegment(arc.EndPoint, arc.Radius, 0, false, arc.Direction, true));
                        break;
                    case SegmentType.Line:
                        figure.Segments.Add(new LineSegment(segment.EndPoint, true));
                        break;
                }
            }
            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            return geometry;
        }
    }
}
