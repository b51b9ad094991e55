/*
 * Builds a three-branch tree of visualizations for display. The first branch holds the
 * Visualization-type selection and then the non-hidden Brightness-type ones. The Brightness branch
 * is filled from the Action selection, and the Morph branch from the Precanned selection.
 */
using System.Collections.ObjectModel;
using GarriVel.GalraLix.Tools;

namespace GarriVel.GalraLix.Editor
{
    public class VisualizationsTree
    {
        public ObservableCollection<BranchItem> Branches
        {
            get { return _branches; }
        }

        private ObservableCollection<BranchItem> _branches = new ObservableCollection<BranchItem>();

        public VisualizationsTree(Visualizations visualizations)
        {
            BranchItem visualBranch = new BranchItem(BranchType.Visualizations, visualizations.SelectVisualizations(VisualizationType.Visualization));
            _branches.Add(visualBranch);
            // Only Brightness-type items are filtered by Hidden. The other selections are passed
            // to their branches as returned.
            foreach (Visualization visualization in visualizations.SelectVisualizations(VisualizationType.Brightness))
            {
                if (!visualization.Hidden)
                    visualBranch.Visualizations.Add(visualization);
            }

            _branches.Add(new BranchItem(BranchType.Brightness, visualizations.SelectVisualizations(VisualizationType.Action)));
            _branches.Add(new BranchItem(BranchType.Morph, visualizations.SelectVisualizations(VisualizationType.Precanned)));
        }
    }
}
