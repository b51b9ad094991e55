using System.Windows;
using GarriVel.GalraLix.Editor.Properties;
using GarriVel.GalraLix.Tools;
using GarriVel.Tools;

namespace GarriVel.GalraLix.Editor.Classes
{
    /// <summary>
    /// Theme operations of the full UI: a file dialog to open a theme and questions before
    /// closing with changes and before adding or removing a board.
    /// </summary>
    public class FullThemeOperations : ThemeOperations
    {
        public string GetThemeFullPath(DependencyObject startObject)
        {
            var dialog = new CommonDialog { DefaultExtension = ".ath", InitialDirectory = ApplicationSettings.MyDocumentsPath };
            dialog.Filter.Add(new FilterEntry("ath(*.ath)", "*.ath"));
            return dialog.ShowOpen(Utils.GetTopAncestor(startObject) as Window) == true ? dialog.FileName : "";
        }

        public MsgBoxResult ShouldSaveChangesOnClosing(bool force)
        {
            return ask(Resources.SaveChangesQuestion);
        }

        public MsgBoxResult ShouldRemoveDeviceFromTheme()
        {
            return ask(Resources.RemoveDeviceQuestion);
        }

        public MsgBoxResult ShouldAddDeviceToTheme()
        {
            return ask(Resources.AddDeviceQuestion);
        }

        public bool ShouldShowMessage()
        {
            return true;
        }

        private static MsgBoxResult ask(string question)
        {
            return MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), question, MsgBoxIcon.Question, MsgBoxButtons.YesNo);
        }
    }
}
