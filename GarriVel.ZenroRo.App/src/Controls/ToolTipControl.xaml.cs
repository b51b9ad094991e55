using System.Windows;
using System.Windows.Controls;

namespace GarriVel.ZenroRo.App.Controls
{
	/// <summary>
	/// Interaction logic for ToolTipControl.xaml
	/// </summary>
	public partial class ToolTipControl : UserControl
	{

		public ToolTipControl()
		{
			this.InitializeComponent();
		}

		// Using a DependencyProperty as the backing store for Text.  This enables animation, styling, binding, etc...
		private static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof (string), typeof (ToolTipControl));

		/// <summary>
		/// Text is stored in the registered dependency property, so it can be bound, styled or
		/// animated. The wrapper adds no logic of its own.
		/// </summary>
		public string Text
		{
			get { return (string) GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}
	}
}
