/*
 * Lets the user enter a name for a new project or subproject, and keeps the OK button and a red
 * border in step with whether that name is acceptable. Setup fills in a parent path, a caption and
 * a suggested name. NewProjectName is a dependency property whose change callback runs CheckValid,
 * so every change to the name is validated again, including the suggested one. Loaded runs the
 * check once more for the initial state. Presses from the button group are forwarded to the host
 * through the Click event.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Analytic31.UserControls.SpecialControls;
using Welnovel.Chromatogram.Project;

namespace Welnovel.Analytic31.UserControls.Controls.ProjectControls
{
	public partial class NewProject : INotifyPropertyChanged
	{
		public NewProject()
		{
			InitializeComponent();
			// Validation runs once the control is loaded, so a control shown without Setup still
			// starts with OK disabled, because a null name is invalid.
			Loaded += delegate { CheckValid(); };
		}

		[Localizable(false)]
		public static readonly DependencyProperty NewProjectNameProperty =
			DependencyProperty.Register("NewProjectName", typeof(string), typeof (NewProject), new PropertyMetadata(null, NewProjectNameChanged));

		private static void NewProjectNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((NewProject)d).CheckValid();
		}

		public string NewProjectName
		{
			get { return (string) GetValue(NewProjectNameProperty); }
			set { SetValue(NewProjectNameProperty, value); }
		}

		[Localizable(false)]
		public static readonly DependencyProperty CopyProjectSettingsProperty =
			DependencyProperty.Register("CopyProjectSettings", typeof(bool), typeof(NewProject), new PropertyMetadata(false));

		public bool CopyProjectSettings
		{
			get { return (bool) GetValue(CopyProjectSettingsProperty); }
			set { SetValue(CopyProjectSettingsProperty, value); }
		}

		[Localizable(false)]
		public static readonly DependencyProperty ParentProjectSettingsProperty =
			DependencyProperty.Register("ParentProjectSettings", typeof(string), typeof(NewProject), new PropertyMetadata(null));

		public string ParentProjectSettings
		{
			get { return (string)GetValue(ParentProjectSettingsProperty); }
			set { SetValue(ParentProjectSettingsProperty, value); }
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		/// <summary>
		/// ParentProjectSettings keeps the passed path even for a top-level project, while
		/// _parentProject, which validation uses, is set only for subprojects.
		/// </summary>
		public void Setup(string project, bool isSubProject)
		{
			ParentProjectSettings = project;

			txtBlock.Text = isSubProject
			                ? string.Format(Properties.Resources.NewProject_SelectProject_Название_подпроекта__0_, ProjectManager.GetShortProjectName(project))
								: Properties.Resources.NewProject_Название_проекта;
			// The suggested name comes from GetProjectName applied to a new full path under the
			// parent, or at the root when null is passed.
			NewProjectName = ProjectManager.GetProjectName(ProjectManager.GetNewProjectFullPath(isSubProject ? project : null));

			_parentProject = isSubProject ? project : null;
		}

		private string _parentProject;
		
		#region Validation

		/// <summary>
		/// A name is accepted only if it is non-empty, contains no backslash and the combined path
		/// passes IsNewProjectNameValid; for parent "A" and name "B" the value checked is
		/// GetShortProjectName of "A\B".
		/// </summary>
		private void CheckValid()
		{
			var newName = NewProjectName;

			var valid = !string.IsNullOrEmpty(newName);

			var fullName = ProjectManager.GetShortProjectName(string.IsNullOrEmpty(_parentProject) ? NewProjectName : _parentProject + "\\" + NewProjectName);

			if (valid) valid = !newName.Contains(@"\") && ProjectManager.IsNewProjectNameValid(fullName);

			btnGroup.ButtonOkIsEnabled = valid;

			brd.BorderBrush = valid ? Brushes.Transparent : Brushes.Red;
		}

		#endregion

		private void btnGroup_Click(Buttons button)
		{
			var handler = Click;
			if (handler != null) handler(button);
		}
		
		public event ClickDelegate Click;
		private void OnClick(Buttons button)
		{
			var handler = Click;
			if (handler != null) handler(button);
		}
	}
}
