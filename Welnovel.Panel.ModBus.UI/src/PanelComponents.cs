/*
 * Holds the project picker used by these ModBus views and a converter that trims a path down to
 * its file name. The picker keeps its choice in the Project dependency property, so bindings see
 * every change.
 */
using System;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Chromatogram.Project;
using Welnovel.Panel.ModBus.ModBusParams;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.ModBus.UI.UserControls
{
    /// <summary>
    /// Interaction logic for ProjSelector.xaml
    /// </summary>
    public partial class ProjSelector
    {
        /// <summary>
        /// The default is null, meaning no project is chosen until the dialog or a binding sets
        /// one.
        /// </summary>
        public static readonly DependencyProperty ProjectProperty = DependencyProperty.Register("Project", typeof(string), typeof(ProjSelector), new PropertyMetadata(null));

        #region Dependency properties

        /// <summary>
        /// Gets or sets the project.
        /// </summary>
        public string Project
        {
            get { return (string) GetValue(ProjectProperty); }
            set { SetValue(ProjectProperty, value); }
        }

        #endregion

        public ProjSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The dialog is owned by the window that holds the button and opens with the current
        /// Project. Whatever the dialog returns replaces Project.
        /// </summary>
        private void ButtonChangeProjectClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
                return;

            var windowOwner = Window.GetWindow(button);
            var selectedProject = ProjectManager.ShowSelectProjectDialog(windowOwner, Project);
            Project = selectedProject;
        }
    }

    internal class FileNameConverter : ConverterBase<FileNameConverter>
    {
        /// <summary>
        /// Null or empty input shows the literal text "null". Otherwise a path such as data\run.prj
        /// becomes run.prj.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var s = value as string;
            if (string.IsNullOrEmpty(s))
                return "null";

            return Path.GetFileName(s);
        }
    }
}
