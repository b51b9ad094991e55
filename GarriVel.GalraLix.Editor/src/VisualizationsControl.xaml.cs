/*
 * Shows branches of visualizations in a tree view and reports the selected visualization through
 * CurrentVisualizationChanged. Tree items get their containers only when their generator finishes,
 * so the default selection waits for those generators. When the tree's generator finishes, each
 * branch is expanded, and System branches get a second handler. That handler selects branch 0,
 * item 0 once their own items exist. InitData resets the first-time flags, so expansion and
 * default selection run once per data set. Selecting a branch header moves the selection to one of
 * its visualizations.
 */
using System;
using System.Globalization;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using GarriVel.GalraLix.Tools;

namespace GarriVel.GalraLix.Editor
{
	/// <summary>
	/// Interaction logic for VisualizationsControl.xaml
	/// </summary>
	public partial class VisualizationsControl : UserControl
	{
		Visualizations _visualizations;
		VisualizationsTree _branches;

		/// <summary>
		/// StatusChanged fires on every regeneration, so these flags limit expansion and default
		/// selection to the first completed generation after InitData.
		/// </summary>
		bool _firstTimeBranch = true;
		bool _firstTimeVisualization = true;

		public VisualizationsControl()
		{
			this.InitializeComponent();

			//binding to every item container for branches
			this.treeViewVisualizations.ItemContainerGenerator.StatusChanged +=
				new EventHandler(BranchItemContainerGenerator_StatusChanged);
		}

		public void BranchItemContainerGenerator_StatusChanged(object sender, EventArgs e)
		{
			ItemContainerGenerator generator = sender as ItemContainerGenerator;
			if (generator != null)
			{
				if (generator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
				{
					//since we have all the containers we could select the first element now
					if (_branches != null && _firstTimeBranch)
					{
						foreach (BranchItem branch in _branches.Branches)
						{
							TreeViewItem treeViewItem = (generator.ContainerFromItem(branch) as TreeViewItem);
							if (treeViewItem != null)
							{
								treeViewItem.IsExpanded = true;

								// Only System branches trigger the default selection, because only
								// their generators get the second handler.
								if (branch.BranchType == BranchType.System)
								{
									// bind event for detecting internal container generation   
									treeViewItem.ItemContainerGenerator.StatusChanged +=
										new EventHandler(VisualizationItemContainerGenerator_StatusChanged);
								}
							}
						}
						_firstTimeBranch = false;
					}
				}
			}
		}

		public void VisualizationItemContainerGenerator_StatusChanged(object sender, EventArgs e)
		{
			ItemContainerGenerator generator = sender as ItemContainerGenerator;
			if (generator != null)
			{
				if (generator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
				{
					//since we have all the containers we could select the first element now
					if (_branches != null && _firstTimeVisualization)
					{
						SelectDefaultVisualization();

						_firstTimeVisualization = false;
					}
				}
			}
		}

		private void treeViewVisualizations_SelectedItemChanged(object sender, RoutedEventArgs e)
		{
			ProcessSelectedItemChanged(((TreeView)sender).SelectedItem);
		}

		private void treeViewVisualizations_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// do not select it if was already selected due that it's meaningless
			// because it won't refresh whole visualizations setup ... so will be same as doing nothing
			e.Handled = true;
		}

		/// <summary>
		/// Measures the text in the block's own font. If it fits within the rendered width, marking
		/// the event handled suppresses the tooltip, so the tooltip appears only for clipped text.
		/// For example, text measuring 80 units in a 120-unit block shows no tooltip.
		/// </summary>
		private void TextBlock_ToolTipOpening(object sender, ToolTipEventArgs e)
		{
			TextBlock textBlockTooltip = sender as TextBlock;
			if (textBlockTooltip != null)
			{
				FormattedText text = new FormattedText(textBlockTooltip.Text,
									  CultureInfo.CurrentCulture,
									  textBlockTooltip.FlowDirection,
									  new Typeface(textBlockTooltip.FontFamily, textBlockTooltip.FontStyle,
													textBlockTooltip.FontWeight, textBlockTooltip.FontStretch),
									  textBlockTooltip.FontSize,
									  textBlockTooltip.Foreground);

				if (text.Width <= textBlockTooltip.RenderSize.Width)
					e.Handled = true;
			}
		}

		public void InitData(VisualizationsTree branches, Visualizations visualizations)
		{
			_firstTimeBranch = true;
			_firstTimeVisualization = true;

			_visualizations = visualizations;
			_branches = branches;

			this.treeViewVisualizations.DataContext = branches;
		}

		/// <summary>
		/// Indices are checked only against the upper bounds. If the branch or item containers do
		/// not exist yet, nothing happens. Focus selects the item, because a focused TreeViewItem
		/// selects itself, and the change comes back through SelectedItemChanged.
		/// </summary>
		public void SelectVisualization(int branchIndex, int visualizationIndex)
		{
			if (_branches == null || branchIndex >= _branches.Branches.Count || visualizationIndex >= _branches.Branches[branchIndex].Visualizations.Count)
				return;

			TreeViewItem treeViewItem =
				treeViewVisualizations.ItemContainerGenerator.ContainerFromItem(
				_branches.Branches[branchIndex]) as
				TreeViewItem;

			if (treeViewItem != null)
			{
				treeViewItem =
					treeViewItem.ItemContainerGenerator.ContainerFromItem(
					_branches.Branches[branchIndex].Visualizations[visualizationIndex]) as
					TreeViewItem;

				if (treeViewItem != null)
					treeViewItem.Focus();
			}
		}

        public void SelectDefaultVisualization()
        {
            SelectVisualization(0, 0);
        }

		/// <summary>
		/// A branch selection jumps to that branch's first visualization. A User branch with no
		/// visualizations jumps to branch 0, item 0 instead. Any other selection is passed on as a
		/// Visualization, or as null if it is not one.
		/// </summary>
		private void ProcessSelectedItemChanged(Object selectedItem)
		{
			BranchItem item = selectedItem as BranchItem;
			if (item != null)
			{
				int branchIndex = _branches.Branches.IndexOf(item);
				if (item.BranchType != BranchType.User)
				{
					SelectVisualization(branchIndex, 0);
				}
				else
				{
					if (item.Visualizations.Count > 0)
						SelectVisualization(branchIndex, 0);
					else
						SelectDefaultVisualization();
				}
			}
			else
				OnCurrentVisualizationChanged(selectedItem as Visualization);
		}

		#region current visualization changed

		public event CurrentVisualizationChangedEventHandler CurrentVisualizationChanged;

		private void OnCurrentVisualizationChanged(Visualization currentVisualization)
		{
			if (CurrentVisualizationChanged != null)
			{
				CurrentVisualizationChanged(currentVisualization);
			}
		}

		#endregion
	}
}
