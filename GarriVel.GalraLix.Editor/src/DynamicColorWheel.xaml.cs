/*
 * Draws a ring of arrow-shaped radio buttons, one per color read for a device model, and turns the
 * user's pick into one or two action colors held in the two gradient stops of pathColor.
 * RefreshLayout reads the colors and rebuilds the items; every item shares the first segment's
 * geometry and is rotated into place. Checking an item turns the indicator disc toward it, stores
 * its color through setColor and raises SelectedColorChanged unless fireColorChangeEvent is off.
 * ActionType sets whether one or two colors are edited, and colorToChange picks which of the two
 * receives a new color.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Animation;

using GarriVel.GalraLix.Tools;
using GarriVel.GalraLix.ModelResources;

namespace GarriVel.GalraLix.Editor
{
    public partial class DynamicColorWheel : UserControl
    {
        #region Data

        public event ColorChangedEventHandler SelectedColorChanged;

        const double RADIANSTODEGREE = 180 / Math.PI;

        #region colorToUse

        readonly ColorListReader colorReader = new ColorListReader();

        private List<ColorData> colors;

        #endregion //colorToUse

        /// <summary>
        /// Turned off only while selectPrimaryColor checks an item, so loading an action's colors
        /// does not notify listeners.
        /// </summary>
        private bool fireColorChangeEvent = true;
        
        List<RadioButton> radioButtons;

        /// <summary>
        /// The color count and the angle of one segment in radians. calculateSegmentData sets both
        /// before any geometry is built.
        /// </summary>
        double segments;
        double segmentsWidth;

        RotateTransform transform;

        /// <summary>
        /// Stays 0 until ActionType is first set, and while it is 0 setColor stores nothing. After
        /// that it is 1 or 2.
        /// </summary>
        int numberOfColors;
        ActionEnum actionType;

        /// <summary>
        /// In two-color mode, 0 sends picked colors to the first gradient stop and 1 to the second.
        /// showRightControls resets it to 0.
        /// </summary>
        private int colorToChange;

        #endregion //Data

        #region Properties

        public ActionEnum ActionType 
        {
            get { return actionType; } 
            set
            {
                actionType = value;

                // Only DimPulse uses two colors. The controls are reset only when the count
                // changes, so moving between two one-color types keeps the current state.
                int numOfColors = actionType == ActionEnum.DimPulse ? 2 : 1;

                if (numOfColors == numberOfColors) return;

                numberOfColors = numOfColors;
                showRightControls();
            }
        }
        public Color PrimaryColor 
        {
            // Both colors live in pathColor.Fill, so the fill must be a GradientBrush with at
            // least two stops.
            get { return ((GradientBrush)pathColor.Fill).GradientStops[0].Color; }
            set { ((GradientBrush)pathColor.Fill).GradientStops[0].Color = value; } 
        }
        public Color SecondaryColor 
        {
            get { return ((GradientBrush)pathColor.Fill).GradientStops[1].Color; }
            set { ((GradientBrush)pathColor.Fill).GradientStops[1].Color = value; }
        }

        #endregion //Properties

        #region Constructors

        public DynamicColorWheel()
        {
            InitializeComponent();
        }

        #endregion //Constructors

        #region Private methods

        #region base methods

        private void refreshLayout()
        {
            // An empty list removes the items, paints the preview transparent and drops to Static.
            if (colors == null || colors.Count == 0)
            {
                cleanLayout();
                return;
            }

            calculateSegmentData();

            Point origin = new Point(Width / 2, Height / 2);
            
            double internalRadius;
            double externalRadius;
            List<Segment> segmentList;
            List<Segment> darkSegmentList;
            calculateRadiusesAndSegmentLists(origin, out internalRadius, out externalRadius, out segmentList, out darkSegmentList);

            cleanRadioButtonList();

            for (int i = 0; i < segments; i++)
            {
                createColorItem(origin, i, externalRadius, internalRadius, segmentList, darkSegmentList);
            }
        }

        private void cleanLayout()
        {
            this.cleanRadioButtonList();

            setColor(Colors.Transparent);
            
            ActionType = ActionEnum.Static;
        }

        private void cleanRadioButtonList()
        {
            if (radioButtons == null)
            {
                radioButtons = new List<RadioButton>();
                return;
            }

            // Items are removed from LayoutRoot as well as from the list, so a rebuild does not
            // stack a new ring over the old one.
            radioButtons.ForEach(LayoutRoot.Children.Remove);

            radioButtons.Clear();
        }

        private void createColorItem(Point origin, int i, double externalRadius, double internalRadius,
            List<Segment> segmentList, List<Segment> darkSegmentList)
        {
            PathRadioButton radio = new PathRadioButton();

            LayoutRoot.Children.Add(radio);
            radioButtons.Add(radio);

            radio.Foreground = getBrushFromIndex(i);

            radio.SetData(externalRadius, internalRadius);
            radio.SetPath(segmentList, darkSegmentList);
            // Each item differs only by this rotation in degrees: with 8 colors, item 3 gets 3 ×
            // 45 = 135.
            radio.SetDataForPositioning(origin, Width, i * segmentsWidth * RADIANSTODEGREE);

            radio.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            radio.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            radio.Checked += colorItem_Checked;
            radio.MouseRightButtonUp += colorItem_MouseRightButtonUp;
        }

        private void calculateSegmentData()
        {
            segments = colors.Count;

            // Example: 8 colors give 2π / 8 = π/4 radians, or 45 degrees per item.
            segmentsWidth = Math.PI * 2 / segments;

        }

        private void calculateRadiusesAndSegmentLists(Point origin, out double internalRadius, out double externalRadius, 
            out List<Segment> segmentList, out List<Segment> darkSegmentList)
        {
            // The radii scale with Width: for a Width of 240, the outer radius is 120, the middle
            // 100 and the inner 80.
            externalRadius = Width/2;
            Size externalSize = new Size(externalRadius, externalRadius);

            double middleRadius = Width / 2.4;
            Size middleSize = new Size(middleRadius, middleRadius);

            internalRadius = Width / 3;
            Size internalSize = new Size(internalRadius, internalRadius);

            #region points to show
            Point externalStart = getPointForStep(0, origin, externalRadius);
            Point externalEnd = getPointForStep(1, origin, externalRadius);

            Point internalStart = getPointForStep(0, origin, internalRadius);
            Point internalEnd = getPointForStep(1, origin, internalRadius);

            // The tip sits on the middle circle 0.3 of a segment past the segment's end, and the
            // notch 0.3 past its start. The tip therefore lands exactly on the next item's notch,
            // and the pieces nest around the ring.
            Point arrowPoint = getPointForStep(1.3, origin, middleRadius);
            Point featherPoint = getPointForStep(0.3, origin, middleRadius);

            #endregion //points to show

            getSegmentList(externalStart, externalEnd, externalSize, 
                           arrowPoint, internalEnd, 
                           internalStart, internalSize, featherPoint, middleSize,
                           out segmentList, out darkSegmentList);
        }

        private void getSegmentList(Point externalStart, Point externalEnd, Size externalSize, 
                                    Point arrowPoint, Point internalEnd,
                                    Point internalStart, Size internalSize, Point featherPoint, Size middleSize,
                                    out List<Segment> segmentList, out List<Segment> darkSegmentList)
        {
            // A closed outline: a clockwise outer arc, out to the tip, in to the inner circle, a
            // counterclockwise inner arc, into the notch and back to the start.
            segmentList = new List<Segment>()
            {
                new StartPoint(externalStart),
                new Arc(externalEnd, externalSize, SweepDirection.Clockwise),
                new Line(arrowPoint),
                new Line(internalEnd),
                new Arc(internalStart, internalSize, SweepDirection.Counterclockwise),
                new Line(featherPoint),
                new Line(externalStart),
            };

            // The band between the inner and middle circles of the same piece, from the tip to the
            // notch and back over a middle-circle arc.
            darkSegmentList = new List<Segment>()
            {
                new StartPoint(arrowPoint),
                new Line(internalEnd),
                new Arc(internalStart, internalSize, SweepDirection.Counterclockwise),
                new Line(featherPoint), 
                new Arc(arrowPoint, middleSize, SweepDirection.Clockwise)
            };
        }

        private Point getPointForStep(double i, Point origin, double radius)
        {
            // Step 0 is at three o'clock. Angles grow clockwise on screen because the WPF y axis
            // points down.
            double teta = i * segmentsWidth;

            double X = origin.X + Math.Cos(teta) * radius;
            double Y = origin.Y + Math.Sin(teta) * radius;

            return new Point(X, Y);
        }

        private Brush getBrushFromIndex(int i)
        {
            byte A, R, G, B;

            Utils.GetColorComponents(colors[i].ColorToShow, out A, out R, out G, out B);

            Color color = Color.FromArgb(A, R, G, B);

            return new SolidColorBrush(color);
        }

        #endregion //general

        #region particularities

        public void SetData(GarriVel.GalraLix.Tools.Action data, bool isBlackAllowed)
        {
            // Black is found by comparing each item's brush text with that of Brushes.Black, and
            // only the last match is enabled or disabled.
            string blackColor = Brushes.Black.ToString();

            RadioButton blackItem = radioButtons.FindLast(radio => radio.Foreground.ToString() == blackColor);
            if (blackItem != null)
            {
                blackItem.IsEnabled = isBlackAllowed;
            }

            // Setting ActionType first may reset the editing target. The colors assigned after it
            // overwrite whatever showRightControls stored, and a one-color action copies Color1
            // into both stops.
            ActionType = data.Type;

            this.PrimaryColor = data.Color1;
            this.SecondaryColor = numberOfColors == 2 ? data.Color2 : data.Color1;

            selectPrimaryColor();
        }

        /// <summary>
        ///Call this function when the user changes actiontype.
        /// </summary>
        private void showRightControls()
        {
            // Every change in color count starts with editing the first color.
            colorToChange = 0;

            switch (numberOfColors)
            {
                case 1:
                    pathBothColorSelected.Stroke = Brushes.White;

                    pathColor1Selected.Stroke = Brushes.Transparent;
                    pathColor2Selected.Stroke = Brushes.Transparent;

                    //"setColor" by default doesn't fire color changed event.
                    this.setColor(this.PrimaryColor);

                    break;
                case 2:
                    pathBothColorSelected.Stroke = Brushes.Transparent;

                    pathColor1Selected.Stroke = Brushes.White;
                    pathColor2Selected.Stroke = Brushes.Transparent;

                    break;
                default:
                    break;
            }

        }

        private void selectPrimaryColor()
        {
            // This is an exact text match against the color's #AARRGGBB form without the #, for
            // example FFFF0000 for opaque red. With no match, the previously checked item and the
            // indicator stay where they are.
            int pos = colors.FindIndex(color => color.ColorToShow == this.PrimaryColor.ToString().Replace("#", ""));
            if (pos < 0) return;

            //In this case there is no need to notify the client about it.
            fireColorChangeEvent = false;
            // Checked is raised during this assignment, before the flag is restored, and applies
            // the item to the first color whichever half is being edited. An item that is already
            // checked raises nothing, and the indicator stays.
            int previousColorToChange = colorToChange;
            colorToChange = 0;
            radioButtons[pos].IsChecked = true;
            colorToChange = previousColorToChange;
            fireColorChangeEvent = true;
            
        }

        /// <summary>
        /// This function is used to handle the rotation of the indicator.
        /// </summary>
        private void rotateIndicatorTo(double angle)
        {
            if (transform == null)
            {
                transform = new RotateTransform()
                {
                    CenterX = Width / 2,
                    CenterY = Height / 2
                };
            }

            double oldAngle = transform.Angle;

            // Half a segment is added so the indicator points at the item's middle: with 8 colors,
            // item 3 at 135 degrees gives 157.5.
            double newAngle = angle + 0.5 * this.segmentsWidth * RADIANSTODEGREE;

            double differenceOfAngle = Math.Abs(oldAngle - newAngle);
            // The spin lasts 0.01 s per degree turned, so 157.5 degrees take about 1.6 s. It
            // starts from the transform's current angle, which is where any running spin has
            // reached.
            double animationTime = differenceOfAngle * .01;

            DoubleAnimation animation = new DoubleAnimation()
            {
                From = oldAngle,
                To = newAngle,
                Duration = new Duration(TimeSpan.FromSeconds(animationTime))
            };

            imageDisc.RenderTransform = transform;
            transform.BeginAnimation(RotateTransform.AngleProperty, animation);
        }

        #endregion

        #endregion //Private Methods

        #region Public Methods

        public void RefreshLayout(string model)
        {
            colors = colorReader.ReadColorList(model);

            // A null list leaves the previous ring and colors as they are.
            if(colors == null)
            {
                return;
            }

            refreshLayout();
        }

        #endregion //public Methods

        #region events methods (Selected changed)

        private void selectColorItem(PathRadioButton element, bool rotateIndicator)
        {
            if (element == null) return;

            if (rotateIndicator)
            {
                rotateIndicatorTo(element.Angle);
            }

            // The Foreground is the SolidColorBrush built in createColorItem, so it carries the
            // item's color.
            Color color = ((SolidColorBrush)element.Foreground).Color;

            setColor(color);

            if (fireColorChangeEvent == false) return;

            onSelectedColorChanged(this.PrimaryColor, this.SecondaryColor);
        }

        private void onSelectedColorChanged(Color primaryColor, Color secondaryColor)
        {
            if (SelectedColorChanged != null)
            {
                SelectedColorChanged(primaryColor, secondaryColor);
            }
        }

        private void setColor(Color color)
        {
            switch (numberOfColors)
            {
                // In one-color mode both stops get the color, so the preview shows a solid swatch.
                case 1:
                    this.PrimaryColor = color;
                    this.SecondaryColor = color;
                    break;
                case 2:
                    // 0 = color1, 1 = color2
                    if (colorToChange == 0)
                    {
                        this.PrimaryColor = color;
                    }
                    else
                    {
                        this.SecondaryColor = color;
                    }

                    break;
                default:
                    break;
            }
        }

        #endregion //events methods

        #region ui events

        private void colorItem_Checked(object sender, RoutedEventArgs e)
        {
            PathRadioButton element = sender as PathRadioButton;

            selectColorItem(element, true);
        }

        /// <summary>
        /// Select which of two colors will be edited
        /// by the user.
        /// </summary>
        private void pathColorSelected_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (numberOfColors == 1) return;

            // Any sender other than the first swatch selects the second color.
            pathColor1Selected.Stroke = sender == pathColor1Selected ? Brushes.White : Brushes.Transparent;
            pathColor2Selected.Stroke = sender == pathColor1Selected ? Brushes.Transparent : Brushes.White;

            colorToChange = sender == pathColor1Selected ? 0 : 1;
        }

        private void colorItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // In two-color mode, a right-click assigns the item's color to the second color and
            // then restores the previous editing target.
            if (numberOfColors == 1) return;

            int previousColorToChange = colorToChange;

            colorToChange = 1;

            PathRadioButton element = sender as PathRadioButton;

            // If the second color was already the target, checking the item lets colorItem_Checked
            // apply the color and turn the indicator, though an item that is already checked
            // raises nothing. Otherwise the color is applied directly, without checking the item
            // or turning the indicator.
            if (previousColorToChange == colorToChange)
            {
                //Hack to raise the checked event.
                element.IsChecked = true;
            }
            else
            {
                selectColorItem(element, false);
            }
            
            colorToChange = previousColorToChange;
        }

        #endregion //ui events

    }
}
