using System.IO;
using System.Linq;
using System.Windows;
using GarriVel.GalraLix.Tools;

namespace GarriVel.GalraLix.Editor
{
    /// <summary>
    /// Fills the visualizations tree with the current board's visualizations and adds or removes
    /// application visualizations; with sync on, an application is added to or removed from every
    /// board of the theme.
    /// </summary>
    public class VisualizationsController
    {
        private readonly VisualizationsControl control;
        private readonly EditorManagement editorManagement;
        private string model;
        private bool sync;

        public VisualizationsController(VisualizationsControl control, EditorManagement editorManagement)
        {
            this.control = control;
            this.editorManagement = editorManagement;
        }

        public void InitData(string deviceModel)
        {
            model = deviceModel;
            var visualizations = editorManagement.GetVisualizationsListCopy(model);
            control.InitData(visualizations == null ? null : new VisualizationsTree(visualizations), visualizations);
        }

        public void Clear()
        {
            model = null;
            control.InitData(null, null);
        }

        public void SetSyncMode(bool syncMode)
        {
            sync = syncMode;
        }

        public void SelectDefaultVisualization()
        {
            control.SelectDefaultVisualization();
        }

        /// <summary>
        /// Asks for an application and adds its visualization, named after it.
        /// </summary>
        public void AddVisualization(string deviceModel)
        {
            var dialog = new ApplicationsWindows { Owner = Window.GetWindow(control) };
            if (dialog.ShowDialog() != true || dialog.ApplicationSelected == null)
                return;

            var application = dialog.ApplicationSelected;
            foreach (var target in targetModels(deviceModel))
                editorManagement.AddVisualization(target, application.Name, Path.GetFileName(application.Path));
            InitData(deviceModel);
        }

        /// <summary>
        /// Removes the selected application visualization.
        /// </summary>
        public void DeleteVisualization()
        {
            var current = editorManagement.CurrentVisualization;
            if (current == null || current.Type != VisualizationType.Application)
                return;

            foreach (var target in targetModels(current.Model))
                editorManagement.RemoveVisualization(target, current.Name);
            InitData(model);
            control.SelectDefaultVisualization();
        }

        private string[] targetModels(string deviceModel)
        {
            return sync ? editorManagement.GetDevices().Select(device => device.Model).ToArray() : new[] { deviceModel };
        }
    }
}
