/*
 * A WPF control built in code: a slider in the grid's top row, with two captions at the left and
 * right of the bottom row. The slider's value is bound two-way to the control's Value dependency
 * property, so changing either one moves the other. When Value is itself the target of a binding,
 * that binding is two-way by default.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GarriVel.ThermalControls.App.Controls
{
    /// <summary>
    /// A slider with the meaning of its low and high ends written under them.
    /// </summary>
    public class SlideBox : UserControl
    {
        /// <summary>
        /// Ticks of 1 between 1 and 10, with snapping on, keep the slider on whole numbers, which
        /// the binding carries into the int Value.
        /// </summary>
        private readonly Slider slider = new Slider { Minimum = 1, Maximum = 10, TickFrequency = 1, IsSnapToTickEnabled = true };
        private readonly TextBlock lowText = new TextBlock { HorizontalAlignment = HorizontalAlignment.Left };
        private readonly TextBlock highText = new TextBlock { HorizontalAlignment = HorizontalAlignment.Right };

        public SlideBox()
        {
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            Grid.SetRow(lowText, 1);
            Grid.SetRow(highText, 1);
            grid.Children.Add(slider);
            grid.Children.Add(lowText);
            grid.Children.Add(highText);
            Content = grid;
            // The binding's source is this control, so a drag writes back to Value, and setting
            // Value from code or from an outer binding moves the thumb.
            slider.SetBinding(Slider.ValueProperty, new Binding("Value") { Source = this, Mode = BindingMode.TwoWay });
        }

        /// <summary>
        /// The default of 1 matches the slider's Minimum, so a new control shows the thumb at the
        /// low end.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(SlideBox),
            new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// The slider's position, a whole number from 1 to 10.
        /// </summary>
        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// A pass-through to the caption's text. It is a plain CLR property, not a dependency
        /// property, so it can be set in XAML but cannot be the target of a binding.
        /// </summary>
        public string LowValueDescription
        {
            get { return lowText.Text; }
            set { lowText.Text = value; }
        }

        public string HighValueDescription
        {
            get { return highText.Text; }
            set { highText.Text = value; }
        }
    }
}
