/*
 * Hosts the project tree and keeps its selection and the SelectedProject dependency property in
 * step in both directions. A flag stops a change that came from the tree from being pushed back
 * into it. While a folder is being renamed the selection is cleared, and it is restored when
 * renaming ends. Two commands create a top-level project or a subproject through NewProjectWindow
 * and can copy settings from the selected project. A double click on an item's text raises
 * NeedOpen.
 */
using System.ComponentModel;
using System.Windows;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Analytic31.UserControls.SpecialControls;
using Welnovel.Chromatogram.Project;
using Welnovel.Chromatogram.Project.ProjectViewer;

namespace Welnovel.Analytic31.UserControls.Controls.ProjectControls
{
	public partial class ProjectsView : INotifyPropertyChanged
	{
		public ProjectsView()
		{
			InitializeComponent();
			CreateCommands();

			ProjectViewer.PropertyChanged += ProjectViewer_PropertyChanged;
		}

		public Window Owner { get; set; }

		private bool _isPanel;
		public bool IsPanel
		{
			get { return _isPanel; }
			set 
			{
				_isPanel = value;
				OnPropertyChanged("IsPanel");
			}
		}

		private void ProjectViewer_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName != "RenamedDir") return;

			var node = ProjectViewer.SelectedNode;
			if (node == null) return;

			// RenamedDir is non-empty while a rename is in progress, so SelectedProject is cleared
			// then and set back to the node's path once it becomes empty.
			if (string.IsNullOrEmpty(ProjectViewer.RenamedDir))
				SelectProject(node.FullPath);
			else
				SelectProject(null);
		}
		
		#region CurrentChromatogram

		public static readonly DependencyProperty CurrentChromatogramProperty =
			DependencyProperty.Register("CurrentChromatogram", typeof(string), typeof(ProjectsView), new PropertyMetadata(null));

		public string CurrentChromatogram
		{
			get { return (string)GetValue(CurrentChromatogramProperty); }
			set { SetValue(CurrentChromatogramProperty, value); }
		}

		#endregion

		#region SelectedProject

		public static readonly DependencyProperty SelectedProjectProperty =
			DependencyProperty.Register("SelectedProject", typeof(string), typeof(ProjectsView), new PropertyMetadata(null, SelectedProjectChanged));

		private static void SelectedProjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ProjectsView)d).OnSelectedProjectChanged();
		}

		/// <summary>
		/// This step is skipped while SelectProject is writing the property, otherwise a selection
		/// made in the tree would be sent straight back to ProjectViewer.SelectProject.
		/// </summary>
		private void OnSelectedProjectChanged()
		{
			if (_blockProcessSelectedProjectChanged) return;
			ProjectViewer.SelectProject(SelectedProject);
		}

		public string SelectedProject
		{
			get { return (string) GetValue(SelectedProjectProperty); }
			set { SetValue(SelectedProjectProperty, value); }
		}

		private bool _blockProcessSelectedProjectChanged;

		private void ProjectViewer_SelectionChanged(object sender, string project)
		{
			SelectProject(project);
		}

		/// <summary>
		/// The change callback runs synchronously inside the property set, so resetting the flag
		/// right afterwards suppresses only this one assignment.
		/// </summary>
		private void SelectProject(string project)
		{
			_blockProcessSelectedProjectChanged = true;
			SelectedProject = project;
			_blockProcessSelectedProjectChanged = false;
		}
		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		[Localizable(false)]
		protected void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		#region Commands
		
		protected void CreateCommands()
		{
			CreateNewProject = Analytic31Command.CreateCommand(
				a => CreateNewProjectExecute(),
				a => true,
				"CreateNewProjectIcon",
				"CreateNewProjectDisabledIcon",
				Properties.Resources.ProjectsView_CreateCommands_Создать_новый_проект);

			CreateSubProject = Analytic31Command.CreateCommand(
				a => CreateSubProjectExecute(),
				a => CreateSubProjectCanExecute(),
				"CreateSubProjectIcon",
				"CreateSubProjectDisabledIcon",
				Properties.Resources.ProjectsView_CreateCommands_Создать_подпроект);
		}

		private bool CreateSubProjectCanExecute()
		{
			return ProjectViewer.SelectedNode != null;
		}

		private void CreateSubProjectExecute()
		{
			DoCreateNewProject(true);
		}

		private void CreateNewProjectExecute()
		{
			DoCreateNewProject(false);
		}

		/// <summary>
		/// With no selected node Setup is not called, so the dialog starts with no name and OK
		/// disabled; the subproject command cannot reach this case because
		/// CreateSubProjectCanExecute requires a node.
		/// </summary>
		private void DoCreateNewProject(bool isSubProject)
		{
			var w = new NewProjectWindow();
			GuiUtils.SetupWindow(w, Owner);
			ProjectNode project = ProjectViewer.SelectedNode;
			if (project != null) w.Setup(project.FullPath, isSubProject);
			if (GuiUtils.ShowDialog(w, true) == true)
			{
				// For a top-level project null is passed as the parent even when a node is
				// selected.
				ProjectNode newProject = ProjectManager.CreateNewProject(isSubProject ? project : null, w.NewProjectName);
				ProjectViewer.SelectNode(newProject, false);

				if (w.CopyProjectSettings)
				{
					// A failed copy does not undo the creation: the project stays, the exception
					// is logged and a message names both projects by their short names.
					try
					{
						ProjectManager.CopyProjectSettings(w.ParentProjectSettings, newProject.FullPath);
					}
					catch (System.Exception ex)
					{
						StaticLog.Log(ex);
						var parent = ProjectManager.GetShortProjectName(w.ParentProjectSettings);
						var newp = ProjectManager.GetShortProjectName(newProject.FullPath);
						GuiUtils.ShowErrorMessageBox(string.Format(Properties.Resources.ProjectsView_DoCreateNewProject_Не_удалось_скопировать_настройки_из___0___в___1__, parent, newp));
					}
				}
			}
		}

		public IAnalytic31Command CreateNewProject { get; private set; }
		public IAnalytic31Command CreateSubProject { get; private set; }

		#endregion

		#region Events

		public event System.Action NeedOpen;
		protected void OnNeedOpen()
		{
			var h = NeedOpen; if (h != null) h();
		}

		void ProjectViewerMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Only a double click that lands on an item's text opens it; clicks on other elements
			// of the tree are ignored.
			if (e.OriginalSource is System.Windows.Controls.TextBlock) OnNeedOpen();
		}

		#endregion

	}
}
