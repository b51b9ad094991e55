/*
 * Loads a model's layout canvas from XAML embedded in this assembly and turns left clicks on it
 * into three events. InitCanvas must succeed before anything is shown or clicked, because it sets
 * the canvas field that the click handler uses as the point where its walk up the visual tree
 * stops. Each click resolves to a Label, a Path, or some other direct child of the canvas, which
 * is reported as a mask.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

namespace GarriVel.GalraLix.ModelResources
{
    public delegate void PathClickedEventHandler(Path path);
    public delegate void LabelClickedEventHandler(Label label);
    public delegate void MaskClickedEventHandler(FrameworkElement mask);

    /// <summary>
    /// Shows a model's layout (its embedded Canvas.xaml) and reports clicks on its LED shapes,
    /// hot spot labels and masks.
    /// </summary>
    public class ModelCanvas : UserControl
    {
        private Canvas canvas;

        public event PathClickedEventHandler PathClicked;
        public event LabelClickedEventHandler LabelClicked;
        public event MaskClickedEventHandler MaskClicked;

        public string Model { get; private set; }

        /// <summary>
        /// The resource name is built from the model: for example, "M15" gives
        /// "GarriVel.GalraLix.ModelResources.M15.Canvas.xaml". When that resource is absent, the
        /// method returns false and leaves the current canvas and Model unchanged. If the XAML's
        /// root is not a Canvas, the cast throws.
        /// </summary>
        public bool InitCanvas(string model)
        {
            var stream = typeof(ModelCanvas).Assembly.GetManifestResourceStream(
                string.Format("GarriVel.GalraLix.ModelResources.{0}.Canvas.xaml", model));
            if (stream == null)
                return false;
            using (stream)
                canvas = (Canvas)XamlReader.Load(stream);
            canvas.MouseLeftButtonDown += canvas_MouseLeftButtonDown;
            Content = canvas;
            Model = model;
            return true;
        }

        public Canvas GetRealCanvas()
        {
            return canvas;
        }

        private void canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The walk stops at a Label, at the canvas itself, or at the element whose parent is
            // the canvas. A Path nested inside a group therefore ends at the group and is reported
            // as a mask. A click on the bare canvas raises no event.
            var element = e.OriginalSource as DependencyObject;
            // A click on a label's text is a click on the label.
            while (element != null && element != canvas && !(element is Label) && VisualTreeHelper.GetParent(element) != canvas)
                element = VisualTreeHelper.GetParent(element);

            if (element is Label)
            {
                if (LabelClicked != null) LabelClicked((Label)element);
            }
            else if (element is Path)
            {
                if (PathClicked != null) PathClicked((Path)element);
            }
            else if (element is FrameworkElement && element != canvas)
            {
                if (MaskClicked != null) MaskClicked((FrameworkElement)element);
            }
        }
    }
}
