/*
 * Lets the user pick a project from a popup list or a modal dialog, and keeps a two-way bound
 * project string in step with the embedded viewer. A Project value set from outside is pushed into
 * the viewer unless the popup is open. A pick in the popup goes through ProjectSelectionChanged,
 * which writes Project, raises SelectionChanged and only then closes the popup, so the property
 * callback does not feed the choice back. The button path opens a dialog and raises the same
 * event. A text handler rewrites typed drive paths, and a converter shows one of two button looks.
 */
using System.Diagnostics.CodeAnalysis;
using Welnovel.Analytic31.UserControls.Controls.ProjectControls;
using Welnovel.Chromatogram.Project.ProjectViewer;
using Welnovel.Panel.UI.Common.Helpers;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Welnovel.Panel.UI.Controls
{
    internal class ButtonTypeToVisibilityConverter : ConverterBase<ButtonTypeToVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An unset or null value hides the element before the cast below is attempted.
            if ((value == DependencyProperty.UnsetValue) || (value == null))
                return Visibility.Collapsed;

            // Visible only when the value and the parameter name the same look: Dot with "Dot" or
            // Word with "Word". Every other pairing, including a parameter that is not exactly
            // that string, collapses the element.
            return ((ButtonType) value == ButtonType.Dot) && ("Dot".Equals(parameter))
                       ? Visibility.Visible
                       : ((ButtonType) value == ButtonType.Word) && ("Word".Equals(parameter))
                             ? Visibility.Visible
                             : Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Interaction logic for ProjectSelector.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class ProjectSelector : UserControl
    {
        public static readonly DependencyProperty ButtonTypeProperty = DependencyProperty.Register("ButtonType", typeof(ButtonType), typeof(ProjectSelector), new PropertyMetadata(ButtonType.Word));
        public static readonly DependencyProperty ProjectSelectorTypeProperty = DependencyProperty.Register("ProjectSelectorType", typeof(ProjectSelectorType), typeof(ProjectSelector), new PropertyMetadata(ProjectSelectorType.Dialog));
        /// <summary>
        /// Defaults to an empty string and binds two-way by default, so edits flow back to the
        /// bound source. ProjectChanged runs on every change.
        /// </summary>
        public static readonly DependencyProperty ProjectProperty = DependencyProperty.Register("Project", typeof(string), typeof(ProjectSelector), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ProjectChanged));

        public ProjectSelector() { InitializeComponent(); }

        public ButtonType ButtonType { get { return (ButtonType)GetValue(ButtonTypeProperty); } set { SetValue(ButtonTypeProperty, value); } }
        public ProjectSelectorType ProjectSelectorType { get { return (ProjectSelectorType)GetValue(ProjectSelectorTypeProperty); } set { SetValue(ProjectSelectorTypeProperty, value); } }

        private static void ProjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = d as ProjectSelector;
            if (self == null)
                return;

            if (self.PopProjects.IsOpen)
                return; // если окно открыто - значит выбор был сделан с помощью выбора, ничего делать ненадо

            // Otherwise the change came from outside, so the viewer is moved to the new project. A
            // non-string value reaches it as null.
            self.ProjectViewer.SelectProject(e.NewValue as string);
        }

        public string Project { get { return (string) GetValue(ProjectProperty); } set { SetValue(ProjectProperty, value); } }

        public event Action<object, string> SelectionChanged;
        private void ProjectSelectionChanged(object arg1, string project)
        {
            // A case-insensitive match with the current value ends here. Picking the same project
            // again neither raises the event nor closes the popup.
            if (string.Equals(Project, project, StringComparison.InvariantCultureIgnoreCase))
                return;

            Project = project;

            RaiseSelectionChanged(arg1, project);

            // Closing comes last: while Project is set above, the popup is still open, so
            // ProjectChanged skips re-selecting in the viewer.
            PopProjects.IsOpen = false;
        }

        protected virtual void RaiseSelectionChanged(object arg1, string project)
        {
            // Copies the delegate to a local before the null check, so a handler removed between
            // check and call cannot cause a null invocation.
            var handler = SelectionChanged;
            if (handler != null)
                handler(arg1, project);
        }

        private void ButtonChangeProjectClick(object sender, RoutedEventArgs e)
        {
            // Starts as the current value and is replaced only when the dialog returns true. After
            // a cancel, the current project is assigned again and the event is still raised,
            // unless it is empty.
            var oldProject = Project;

            var button = sender as Button;
            if (button == null)
                return;

            var owner = Window.GetWindow(button);
            // A fixed-width panel dialog, centred on the window that hosts the button.
            var dialog = new ProjectsViewWindow { IsPanel = true, IsFullPanel = true, Width = 400, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            dialog.SelectOnLoaded(Project);
            dialog.Owner = owner;
            if (dialog.ShowDialog() == true)
                oldProject = dialog.Selected;

            // An empty result leaves Project and listeners untouched. This happens when the dialog
            // is cancelled with no current project, or when the dialog selects nothing.
            if (String.IsNullOrEmpty(oldProject))
                return;

            Project = oldProject;
            RaiseSelectionChanged(this, oldProject);
        }

        private string _error;

        /// <summary>
        /// Returns true only when either path call throws ArgumentException. Null or empty input
        /// counts as having no invalid characters.
        /// </summary>
        internal static bool FilePathHasInvalidChars(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;

            var result = false;
            try
            {
                System.IO.Path.GetFileName(path);
                System.IO.Path.GetDirectoryName(path);
            }
            catch (ArgumentException)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Cleans a typed path once it contains a drive separator. Each segment after the drive
        /// loses invalid file-name characters, the path is rebuilt with a trailing backslash, and
        /// the caret goes back to its old index. For example, C:\ab*c\d splits into C, ab*c and d,
        /// then becomes C:\abc\d\.
        /// </summary>
        private void ProjectTextChanged(object sender, TextChangedEventArgs e)
        {
            var editor = sender as TextBox;
            if (editor == null)
                return;
            
            if (string.IsNullOrEmpty(editor.Text))
                return;

            var index = editor.CaretIndex;
            
            // An index of 0 or -1 means nothing precedes the separator, or there is none, so text
            // such as :\x is left alone.
            if (editor.Text.IndexOf(":\\", StringComparison.InvariantCultureIgnoreCase) <= 0)
                return;

            var parts = editor.Text.Split(new[] { ":\\", "\\" }, StringSplitOptions.None);
            var drive = parts.FirstOrDefault();
            if (drive == null)
                return;

            parts = parts
                .Skip(1)
                .Select(
                    p => System.IO.Path.GetInvalidFileNameChars().Aggregate(p, (current, c) => current.Replace(c.ToString(), string.Empty)))
                .ToArray();
            editor.Text = System.IO.Path.Combine(Enumerable.Repeat(drive + @":\", 1).Concat(parts).ToArray()) + "\\";
            editor.CaretIndex = index;
        }
    }
}
