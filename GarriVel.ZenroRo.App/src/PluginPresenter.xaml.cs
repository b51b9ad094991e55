using System.Windows;
using System.Windows.Controls;
using GarriVel.CC_PlugIn;

namespace GarriVel.ZenroRo.App
{
	/// <summary>
	/// Interaction logic for PluginPresenter.xaml
	/// </summary>

	public partial class PluginPresenter : Window
	{
		/// <summary>
		/// The XAML gives this window only an empty Viewbox named LayoutRoot, which scales whatever
		/// content is placed in it.
		/// </summary>
		public PluginPresenter()
		{
			InitializeComponent();
		}

	}
}
