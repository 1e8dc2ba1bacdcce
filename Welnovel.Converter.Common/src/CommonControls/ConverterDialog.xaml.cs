/*
 * Hosts two converter panels side by side and moves chromatograms between them by running one
 * panel's Copy command and then the other panel's Paste command. Each direction is enabled only
 * when the source can copy and the target tree has a project selected. Project creation goes
 * through the first loaded plugin whose ProjectTypeId matches FolderProjectTypeId:
 * CreateProjectExecuted proposes a name and shows the Darkness element, and confirming creates the
 * project, hides Darkness and later selects the new project in the left tree. On load the dialog
 * either starts project creation or preselects an initial chromatogram and its project in the left
 * panel.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Welnovel.Chromatogram.Project;
using Welnovel.Converter.Common.Helpers;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Common.CommonControls
{
    /// <summary>
    /// Interaction logic for ConverterDialog.xaml
    /// </summary>
    public partial class ConverterDialog
    {
        /// <summary>
        /// ProjectTypeId that every plugin lookup in this class matches, both to enable
        /// CreateProject and to pick the plugin that creates projects.
        /// </summary>
        private const int FolderProjectTypeId = 3;

        public ConverterDialog()
        {
            InitializeComponent();
        }

        private void WindowClosing(object sender, CancelEventArgs e)
        {
            // Writes Settings.Default to storage when the window closes, so values set during the
            // session persist, such as the ConverterFormat that DialogCheckFormat assigns.
            Properties.Settings.Default.Save();
        }

        private void FromLeftToRightCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            // The null checks stop the query from failing if it runs before the named panels are
            // assigned.
            e.CanExecute = PnlLeft != null && PnlLeft.ChromatogramsPanel.Copy.CanExecute(null) &&
                             PnlRight != null && PnlRight.TreeFileSystem.SelectedProject != null;
        }

        private void FromLeftToRightExecuted(object sender, ExecutedRoutedEventArgs e)
        {            
            // Copy must run before Paste so the target panel has something to paste;
            // FromRightToLeftExecuted keeps the same order with the panels swapped.
            PnlLeft.ChromatogramsPanel.Copy.Execute(null);
            PnlRight.ChromatogramsPanel.Paste.Execute(null);
        }

        private void FromRightToLeftCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = PnlRight != null && PnlRight.ChromatogramsPanel.Copy.CanExecute(null) &&
                             PnlLeft != null && PnlLeft.TreeFileSystem.SelectedProject != null;
        }

        private void FromRightToLeftExecuted(object sender, ExecutedRoutedEventArgs e) {
            PnlRight.ChromatogramsPanel.Copy.Execute(null);
            PnlLeft.ChromatogramsPanel.Paste.Execute(null);
        }

        private void CreateProjectCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only while at least one loaded plugin has the matching ProjectTypeId.
            e.CanExecute =
                CommonTypes.CommonPlugins.PluginsManager.Instance.Plugins.Any(pl => pl.ProjectTypeId == FolderProjectTypeId);
        }

        private void CreateProjectExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The as-cast means a matching plugin that is not an IBasicProjectPlugin gives null,
            // and the command then does nothing.
            var referenceProject = CommonTypes.CommonPlugins.PluginsManager.Instance.Plugins
                .FirstOrDefault(pl => pl.ProjectTypeId == FolderProjectTypeId) as IBasicProjectPlugin;
            if (referenceProject == null) {
                return;
            }
            
            // Proposes a name, extends the selection over its length, shows the Darkness element
            // and focuses the box so the user can edit the name at once.
            TbxProject.Text = referenceProject.GetNextNewProjectName();
            TbxProject.SelectionLength = TbxProject.Text.Length;
            Darkness.Visibility = System.Windows.Visibility.Visible;
            TbxProject.Focus();
        }

        private void ConfirmCreateProjectCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled; nothing here checks the entered name.
            e.CanExecute = true;
        }

        private void ConfirmCreateProjectExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The finally block hides Darkness on every path, including the early return and an
            // exception from CreateProject.
            try {

                var referenceProject =
                    CommonTypes.CommonPlugins.PluginsManager.Instance.Plugins.FirstOrDefault(
                                                                                    pl =>
                                                                                    pl.ProjectTypeId ==
                                                                                    FolderProjectTypeId) as
                    IBasicProjectPlugin;
                if (referenceProject == null) {
                    return;
                }
                var project = referenceProject.CreateProject(TbxProject.Text);

                // Selection of the new project is deferred to a pool thread that waits 100 ms and
                // then marshals back to the GUI dispatcher, so it runs after this handler has
                // returned and Darkness is already collapsed; an exception there does not reach
                // this finally block.
                System.Threading.ThreadPool.QueueUserWorkItem(state =>
                                               {
                                                   System.Threading.Thread.Sleep(100);
                                                   CommonTypes.Helpers.GuiDispatcher.Invoke(new Action(
                                                                                    () =>
                                                                                        {
                                                                                            PnlLeft.TreeFileSystem.
                                                                                                ExpandProjectsManagerPresenterForOpenDialog(FolderProjectTypeId);
                                                                                            // Selects the new project in the left tree by the
                                                                                            // Path of the project that CreateProject returned.
                                                                                            PnlLeft.TreeFileSystem.SetProjectSelected(project.Path);
                                                                                        }),
                                                                                System.Windows.Threading.DispatcherPriority.Normal);
                                               });
                  

            }
            finally {
                Darkness.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void DialogLoaded(object sender, RoutedEventArgs e) {
            // The CreateProject flag wins over an initial chromatogram; null event args are passed
            // because CreateProjectExecuted does not read them.
            if (ConverterParams.CreateProject) {
                CreateProjectExecuted(this, null);
                return;
            }

            // With no initial chromatogram, or a path to a file that does not exist, nothing is
            // preselected.
            if (string.IsNullOrEmpty(ConverterParams.InitialChromatogram)) {
                return;
            }

            if (!System.IO.File.Exists(ConverterParams.InitialChromatogram)) {
                return;
            }
            // Sets only the panel's property here; ConverterPanel's TreeLoaded loop later pushes
            // this path into its tree.
            PnlLeft.SelectedItemPath = ProjectManager.GetProjectPath(ConverterParams.InitialChromatogram);
            // Hands the chromatogram to the chromatogram panel for selection.
            PnlLeft.ChromatogramsPanel.ChromatogramsToSelect = new[] {ConverterParams.InitialChromatogram};
        }

        private void CancelCreateProjectExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Hides Darkness without creating a project.
            Darkness.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void TbxProject_OnLoaded(object sender, RoutedEventArgs e) {
            ((TextBox)sender).Focus();
        }
    }
}
