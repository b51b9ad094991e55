using GarriVel.GalraLix.Tools;

namespace GarriVel.GalraLix.Editor
{
    /// <summary>
    /// Copy and paste of one action.
    /// </summary>
    public interface ClipboardHelper
    {
        void CopyAction(Action action);

        /// <summary>
        /// The action on the clipboard, timed at the tempo.
        /// </summary>
        Action GetAction(int tempo);
    }
}
