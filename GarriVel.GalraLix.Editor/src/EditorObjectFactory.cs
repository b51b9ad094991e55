/*
 * Chooses the implementations the editor uses for themes, tutorials and controllers, creating a
 * new object on every call.
 */
using GarriVel.CommandCenter.Tools.Classes;
using GarriVel.GalraLix.Editor.Classes;

namespace GarriVel.GalraLix.Editor
{
    public class EditorObjectFactory
    {
        /// <summary>
        /// Lite operations unless the UI runs in full mode.
        /// </summary>
        public static ThemeOperations NewThemeOperations()
        {
            if (UIModeServiceProvider.IsFullMode)
                return new FullThemeOperations();
            return new LiteThemeOperations();
        }

        /// <summary>
        /// Always returns the lite version, whatever the UI mode.
        /// </summary>
        public static TutorialOperations NewTutorialOperations()
        {
            return new LiteTutorialOperations();
        }

        public static ControllerOperations NewControllerOperations()
        {
            return new ControllerOperationsClass();
        }
    }
}
