/*
 * Builds a fixed-size tool window in code: a message above an indeterminate progress bar, sized to
 * its content, centred on its owner and kept off the taskbar. The bar shows activity, not an
 * amount.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GarriVel.Tools;

namespace GarriVel.GalraLix.Editor
{
    /// <summary>
    /// A small window saying the system is being updated, shown over the editor meanwhile.
    /// </summary>
    public class UpdateAnimationWindow : FXWindow
    {
        public UpdateAnimationWindow(string title, string info)
        {
            Title = title;
            WindowStyle = WindowStyle.ToolWindow;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            var panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock { Text = info, Margin = new Thickness(0, 0, 0, 10) });
            panel.Children.Add(new ProgressBar { IsIndeterminate = true, Height = 12, Width = 240 });
            Content = panel;
        }
    }
}
