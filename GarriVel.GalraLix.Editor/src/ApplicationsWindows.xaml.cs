/*
 * Dialog that lets the user pick an application. It fills an ApplicationsForest from the current
 * user's Programs folder and from the common programs folder, then shows it through a sorted
 * ListCollectionView bound to the tree view. Browse adds an .exe chosen in a file dialog. OK, or a
 * double-click on a leaf, stores the chosen node in ApplicationSelected and closes with
 * DialogResult true, while Cancel closes with false. ApplicationSelected is only set on that
 * accepting path, so callers should read it only after a true result.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GarriVel.GalraLix.Tools;
using GarriVel.Tools;

namespace GarriVel.GalraLix.Editor
{
    /// <summary>
    /// Interaction logic for ApplicationsWindows.xaml
    /// </summary>
    public partial class ApplicationsWindows
    {
        #region Read-only fields

        /// <summary>
        /// Holds every node the tree shows; the view wraps this same collection, so nodes added by
        /// Browse go into it too.
        /// </summary>
        private readonly ApplicationsForest _forest = new ApplicationsForest();
        /// <summary>
        /// CSIDL value that asks SHGetSpecialFolderPath for the Start Menu Programs folder shared
        /// by all users.
        /// </summary>
        private const int CSIDL_COMMON_PROGRAMS = 0x0017;

        #endregion

        #region Fields

        private ApplicationTreeNode _applicationSelected;
        private readonly ListCollectionView _view;

        #endregion

        #region Extern methods

        /// <summary>
        /// Writes the folder path into the caller's buffer; with fCreate false, a missing folder is
        /// not created.
        /// </summary>
        [DllImport("shell32.dll")]
        private static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, [Out] StringBuilder lpszPath, int nFolder, bool fCreate);

        #endregion

        #region Properties

        /// <summary>
        /// Null until ProcessOkClick accepts a node.
        /// </summary>
        public ApplicationTreeNode ApplicationSelected
        {
            get { return _applicationSelected; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public ApplicationsWindows()
        {
            this.InitializeComponent();
            // The forest is filled before the view is built, so the view wraps populated data;
            // _view is readonly and can only be assigned here.
            this.PopulateTree();
            this._view = new ListCollectionView(this._forest);
            // Nodes are ordered by Type first, then by Name among nodes of the same Type.
            this._view.SortDescriptions.Add(new SortDescription("Type", ListSortDirection.Ascending));
            this._view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            this.treeviewApplications.DataContext = this._view;
        }

        #endregion

        #region Event Handlers

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.ProcessCancelClick();
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            this.ProcessOkClick();
        }

        private void buttonBrowse_Click(object sender, RoutedEventArgs e)
        {
            this.ProcessBrowseClick();
        }

        private void treeviewApplications_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.ProcessMouseDoubleClick();
        }

        #endregion

        #region Methods

        private void PopulateTree()
        {
            var startUpFolder = Environment.GetFolderPath(Environment.SpecialFolder.Programs);
            this._forest.PopulateForestFrom(startUpFolder);

            // Capacity of 260 characters, the Windows MAX_PATH length this API expects its buffer
            // to hold.
            var path = new StringBuilder(260);
            SHGetSpecialFolderPath(IntPtr.Zero, path, CSIDL_COMMON_PROGRAMS, false);
            var startMenuFolder = path.ToString();
            this._forest.PopulateForestFrom(startMenuFolder);
        }

        private void ProcessCancelClick()
        {
            this.DialogResult = false;
            this.Close();
        }

        private void ProcessOkClick()
        {
            var node = this.treeviewApplications.SelectedItem as ApplicationTreeNode;
            // With no selection or a folder selected, a localized error is shown and the dialog
            // stays open so the user can choose again.
            if (node == null || node.Type == ApplictionTreeNodeType.Folder)
            {
                string errorMessage = Properties.Resources.ApplicationNotSelectedError;
                MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), errorMessage);
                return;
            }

            this._applicationSelected = node;
            this.DialogResult = true;
            this.Close();
        }

        private void ProcessMouseDoubleClick()
        {
            var node = this.treeviewApplications.SelectedItem as ApplicationTreeNode;
            // Only leaf nodes are accepted here, so double-clicking a folder does nothing in this
            // method.
            if (node != null && node.Type == ApplictionTreeNodeType.Leaf)
            {
                ProcessOkClick();
            }
        }

        private void ProcessBrowseClick()
        {
            var dialog = new CommonDialog()
            {
                DefaultExtension = ".exe"
            };

            dialog.Filter.Add(new FilterEntry("exe(*.exe)", "*.exe"));
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            if (dialog.ShowOpen(this) == true)
            {
                // For "C:\Tools\foo.exe", name is "foo" and fileName is "foo.exe"; the node keeps
                // only the file name, not its directory.
                var name = Path.GetFileNameWithoutExtension(dialog.FileName);
                var fileName = Path.GetFileName(dialog.FileName);

                ApplicationTreeNode node = new ApplicationTreeNode(ApplictionTreeNodeType.Leaf, name, fileName);
                this._forest.Add(node);

                // The tree may not have generated a container for the new node yet, in which case
                // this is null and focus is skipped.
                var containerItem = this.treeviewApplications.ItemContainerGenerator.ContainerFromItem(node) as TreeViewItem;
                if (containerItem != null)
                {
                    containerItem.Focus();
                }
            }
        }

        /// <summary>
        /// <see cref="Window"/>
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Lets the user drag the window by pressing the left button on any area not handled by
            // a child control.
            this.DragMove();
        }

        /// <summary>
        /// <see cref="FXWindow"/>
        /// </summary>
        protected override void SetCorrectLanguage()
        {
            // Button and title captions come from localized resources in upper case.
            this.buttonOk.Content = Properties.Resources.Ok.ToUpper();
            this.buttonCancel.Content = Properties.Resources.Cancel.ToUpper();
            this.buttonBrowse.Content = Properties.Resources.Browse.ToUpper();
            this.Title = Properties.Resources.Applications.ToUpper();
        }

        #endregion
    }
}
