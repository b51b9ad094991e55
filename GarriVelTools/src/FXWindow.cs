using System;
using System.Windows;

namespace GarriVel.Tools
{
    /// <summary>
    /// Base window of the dialogs: once the XAML content is loaded, the window sets its texts in
    /// the current language.
    /// </summary>
    public class FXWindow : Window
    {
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            SetCorrectLanguage();
        }

        protected virtual void SetCorrectLanguage()
        {
        }
    }
}
