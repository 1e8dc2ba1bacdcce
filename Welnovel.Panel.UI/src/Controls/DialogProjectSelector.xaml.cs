/*
 * Project picker field. A button opens the project manager's selection dialog over the owning
 * window and writes the returned name into Project.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Chromatogram.Project;


namespace Welnovel.Panel.UI.Controls
{
    public partial class DialogProjectSelector
    {
        /// <summary>
        /// Binds two-way by default, so a chosen project flows back to the bound source. The
        /// default value is string.Empty.
        /// </summary>
        public static readonly DependencyProperty ProjectProperty =
            DependencyProperty.Register("Project", typeof(string), typeof(DialogProjectSelector),
                                        new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string Project
        {
            get { return (string)GetValue(ProjectProperty); }
            set { SetValue(ProjectProperty, value); }
        }
        public DialogProjectSelector()
        {
            InitializeComponent();
        }

        private void ButtonChangeProjectClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null) return;

            // The current Project is passed in and the result is always assigned, even if it
            // equals the old value.
            string result = ProjectManager.ShowSelectProjectDialog(Window.GetWindow(button), Project);
            Project = result;
        }
    }
}
