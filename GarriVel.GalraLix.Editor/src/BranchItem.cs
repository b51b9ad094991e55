/*
 * Names one branch of the visualizations tree and carries the visualizations under it.
 */
using GarriVel.GalraLix.Editor.Properties;
using GarriVel.GalraLix.Tools;

namespace GarriVel.GalraLix.Editor
{
    /// <summary>
    /// Branches of the visualizations tree: the board's own visualizations (system), the
    /// applications the user added, and the precanned effects.
    /// </summary>
    public enum BranchType
    {
        /// <summary>
        /// Visualizations is a second name for 0 and Brightness for 1, so they are equal to System
        /// and User.
        /// </summary>
        System = 0,
        Visualizations = 0,
        User = 1,
        Brightness = 1,
        Morph = 2
    }

    public class BranchItem
    {
        public BranchItem(BranchType branchType, Visualizations visualizations)
        {
            BranchType = branchType;
            Visualizations = visualizations;
        }

        public BranchType BranchType { get; private set; }

        public Visualizations Visualizations { get; private set; }

        /// <summary>
        /// Because the values are shared, Visualizations gets the Events text and Brightness the
        /// Applications text. Every other value, Morph included, falls through to Morph.
        /// </summary>
        public string Name
        {
            get
            {
                switch (BranchType)
                {
                    case BranchType.System:
                        return Resources.Events;
                    case BranchType.User:
                        return Resources.Applications;
                    default:
                        return Resources.Morph;
                }
            }
        }
    }
}
