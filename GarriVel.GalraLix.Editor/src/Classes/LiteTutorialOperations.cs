/*
 * Tutorial operations that provide no tutorial: Aborted is always false, and the name is always
 * empty, whatever arguments are passed.
 */
using System.Windows;

namespace GarriVel.GalraLix.Editor.Classes
{
    public class LiteTutorialOperations : TutorialOperations
    {
        public bool Aborted
        {
            get { return false; }
        }
        #region TutorialOperations Members

        public string GetTutorialName(bool checkUserOptions, DependencyObject startObject)
        {
            return "";
        }
        #endregion
    }
}
