using System.Diagnostics;
using System.IO;
using System.Windows;
using GarriVel.GalraLix.Tools;

namespace GarriVel.GalraLix.Editor
{
    /// <summary>
    /// Opens a tutorial, the file "Tutorials\&lt;model&gt;\&lt;name&gt;" beside the program (or
    /// "Tutorials\&lt;name&gt;" for every model), with the program the system has for it.
    /// </summary>
    public class TutorialLauncher
    {
        public Window ParentWindow { get; set; }
        public string Model { get; set; }

        public void Show(string tutorialName)
        {
            var folder = Path.Combine(ApplicationSettings.StartupPath, "Tutorials");
            var file = Path.Combine(Path.Combine(folder, Model ?? ""), tutorialName);
            if (!File.Exists(file))
                file = Path.Combine(folder, tutorialName);
            if (File.Exists(file))
                Process.Start(file);
        }
    }
}
