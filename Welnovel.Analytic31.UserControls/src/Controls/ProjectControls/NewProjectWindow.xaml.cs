/*
 * Dialog window that hosts the NewProject control, passes Setup through to it and gives the caller
 * read-only access to its three values. Setting DialogResult closes the dialog, with true only
 * when the OK button was pressed and false for any other button.
 */
using System.Windows;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Analytic31.UserControls.SpecialControls;
using Welnovel.Chromatogram.Project;

namespace Welnovel.Analytic31.UserControls.Controls.ProjectControls
{
	public partial class NewProjectWindow
	{
		public NewProjectWindow()
		{
			InitializeComponent();
		}

		public void Setup(string project, bool isSubProject)
		{
			newProject.Setup(project, isSubProject);
		}

		public string NewProjectName
		{
			get { return newProject.NewProjectName; }
		}

		public bool CopyProjectSettings
		{
			get { return newProject.CopyProjectSettings; }
		}

		public string ParentProjectSettings
		{
			get { return newProject.ParentProjectSettings; }
		}

		private void ButtonClick(Buttons button)
		{
			DialogResult = button == Buttons.Ok;
		}
	}
}
