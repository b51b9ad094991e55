using System;
using System.IO;
using System.Windows;

namespace GarriVel.ZenroRo.App.Resources
{
    /// <summary>
    /// The images are resources of this assembly, reached by pack URIs.
    /// </summary>
    public class AppResourcesClass : AppResources
    {
        public const string ImagesPath = "pack://application:,,,/Zenroro;component/img/";

        public string SubgroupsPath { get { return ImagesPath + "subgroups/"; } }

        public bool ExistsResourceStream(string path)
        {
            try { return Application.GetResourceStream(new Uri(path, UriKind.Absolute)) != null; }
            catch (IOException) { return false; }
        }
    }
}
