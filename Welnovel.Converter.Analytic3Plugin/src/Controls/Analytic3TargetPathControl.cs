using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Chromatogram.Project;
using Welnovel.Converter.CommonTypes.Visual;

namespace Welnovel.Converter.Analytic3Plugin.Controls
{
    /// <summary>
    /// Target of a conversion into Analytic 3: a project folder, picked in the projects' own
    /// selection window; Path is the project's full folder path.
    /// </summary>
    public class Analytic3TargetPathControl : TargetPathControlBase
    {
        public Analytic3TargetPathControl()
        {
            var path = new TextBox { IsReadOnly = true };
            path.SetBinding(TextBox.TextProperty, new Binding("Path") { Source = this });
            var select = new Button { Content = "...", Width = 24 };
            select.Click += SelectClick;
            DockPanel.SetDock(select, Dock.Right);
            Content = new DockPanel { Children = { select, path } };
        }

        private void SelectClick(object sender, RoutedEventArgs e)
        {
            var project = ProjectManager.ShowSelectProjectDialog(Window.GetWindow(this), string.IsNullOrEmpty(Path) ? null : ProjectManager.GetProjectName(Path));
            if (!string.IsNullOrEmpty(project))
                Path = ProjectManager.GetFullProjectName(project);
        }
    }
}
