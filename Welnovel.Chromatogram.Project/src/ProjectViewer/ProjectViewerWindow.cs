/*
 * A dialog for picking or creating a project in a tree view. The constructor makes this instance
 * the window that ProjectViewerCommands refers to before the XAML is built. A path given to
 * SelectProject is only stored until the window has loaded. Open, Cancel and a left double-click
 * on a selected node close the dialog with the matching DialogResult.
 */
using System.Windows;
using System.Windows.Input;
using Welnovel.Chromatogram.Project.Helpers;

namespace Welnovel.Chromatogram.Project.ProjectViewer
{
    public partial class ProjectViewerWindow : Window
    {
        private string _projectToSelect;
        public ProjectViewerWindow()
        {
            // We're treating projects viewer window as a modal dialog behavior singleton here
            ProjectViewerCommands.Window = this;
            InitializeComponent();
        }

        internal void CreateNewProject()
        {
            // A null parent creates a top-level project, and the new node is then selected in the
            // tree.
            ProjectViewer.SelectNode(ProjectManager.CreateNewProject(null, null), true);
        }
            
        internal void CreateSubProject()
        {
            ProjectViewer.SelectNode(ProjectManager.CreateNewProject(this.ProjectViewer.SelectedNode, null), true);
        }
            
        public string SelectedProject
        {
            get { return (ProjectViewer.SelectedNode == null) ? null : ProjectViewer.SelectedNode.FullPath; }
        }
            
        /// <summary>
        /// Stored rather than applied, because the tree is only asked to select it in
        /// Window_Loaded.
        /// </summary>
        public void SelectProject(string path)
        {
            _projectToSelect = path;
        }
            
        internal void Open()
        {
            // Setting DialogResult works only when the window was shown with ShowDialog; otherwise
            // it throws.
            DialogResult = true;
            Close();
        }
            
        internal void Cancel()
        {
            DialogResult = false;
            Close();
        }
            
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ProjectViewer.SelectProject(_projectToSelect);
        }
            
        private void ProjectViewer_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
                return;
                
            // A double-click that leaves nothing selected keeps the dialog open.
            if (string.IsNullOrEmpty(SelectedProject))
                return;
                
            DialogResult = true;
            Close();
        }

    }
}
