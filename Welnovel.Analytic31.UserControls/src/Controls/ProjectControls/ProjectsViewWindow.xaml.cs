/*
 * Dialog for picking a project or a chromatogram file, with the current choice exposed in Selected
 * for binding. Selected follows the project chosen in projectsView and, when a project viewer is
 * available through the DataContext, the file of its first selected item. SelectOnLoaded is called
 * before the window loads to set what should be selected. Window_Loaded then subscribes to the
 * viewer and applies that choice, and Window_Closing unsubscribes and saves the last choice
 * through UniversalStorage. Open is enabled only while Selected is non-empty and closes the dialog
 * with a true result.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Analytic31.UserControls.Windows;
using Welnovel.Chromatogram.Project;
using static Welnovel.Analytic31.CommonClasses.Storage;
using Welnovel.Analytic31.UserControls.Classes;

namespace Welnovel.Analytic31.UserControls.Controls.ProjectControls
{
	public partial class ProjectsViewWindow : INotifyPropertyChanged
    {
        private string _selected;
        /// <summary>
        /// Name to select when the window loads; it is cleared once it has been applied.
        /// </summary>
        private string _needToSelect;
        /// <summary>
        /// Last choice, persisted through UniversalStorage under a key that starts with
        /// ProjectWindowKey.
        /// </summary>
        private string _lastSelected;
        private const string ProjectWindowKey = "ProjectWindow";
        private Project _project;

        public ProjectsViewWindow()
		{
			InitializeComponent();
			CreateCommands();
			projectsView.Owner = this;
            // A change of the selected project resets Selected to the project name through
            // BuildText(null).
            GuiUtils.Subscribe(ProjectsView.SelectedProjectProperty, typeof(ProjectsView), projectsView, SelectedProjectChanged);
		}
        
        /// <summary>
        /// Forwards to projectsView.IsPanel, while IsPanel below is this window's own flag and is
        /// used only for the column layout on load.
        /// </summary>
        public bool IsFullPanel
        {
            get { return projectsView.IsPanel; }
            set { projectsView.IsPanel = value; }
        }

        public bool IsPanel { get; set; }

        private void SelectedProjectChanged(object sender, EventArgs e)
        {
            BuildText(null);
        }

        public string Selected
        {
            get { return _selected; }
            set
            {
                _selected = value; 
                OnPropertyChanged("Selected");
            }
        }

        public void SelectProject(string chromatogramName)
        {
            projectsView.SelectedProject = ProjectManager.GetFullProjectName(chromatogramName);
        }

        /// <summary>
        /// If the viewer's first selected item is already this file, Selected is refreshed
        /// directly. Otherwise the viewer is asked to select it, and any SelectedItemsChanged
        /// raised then reaches BuildText through the handler subscribed in Window_Loaded.
        /// </summary>
        public void SelectChromatogram(string chromatogramPath)
        {
            if (chromatogramPath == null)
            {
                return;
            }

            var dg = DataContext as IProjectViewer;
            if (dg == null)
            {
                return;
            }
            var viewer = dg.ProjectViewer;
            if (viewer == null)
            {
                return;
            }

            var selectedChromatogram = viewer.SelectedItems.FirstOrDefault();
            if (viewer.GetFileName(selectedChromatogram) == chromatogramPath)
            {
                BuildText(viewer);
                return;
            }

            viewer.SelectChromatograms(new [] { chromatogramPath });
        }

        public void SelectOnLoaded(string chromatogramName)
        {
            // Registers a getter and a setter so that storage can read and restore _lastSelected.
            // The fallback below uses _lastSelected as it stands after this registration.
            Storage.UniversalStorage.Register(ProjectWindowKey + "_lastSelected"
                                      , () => _lastSelected
                                      , a => _lastSelected = a as string
                                      , null);
            _needToSelect = chromatogramName ?? _lastSelected;
            if (!string.IsNullOrEmpty(_needToSelect))
            {
                // TrimEnd removes every trailing backslash, so a name ending in two backslashes
                // loses both.
                _needToSelect = _needToSelect.TrimEnd('\\');
            }
        }

		private void Window_Closing(object sender, CancelEventArgs e)
        {
            // _lastSelected is updated before the storage update, so the saved value is the
            // current choice.
            _lastSelected = Selected;

            SubscribeProjViewer(false);

            // Saves every stored entry whose key starts with ProjectWindowKey, which includes the
            // "_lastSelected" entry registered in SelectOnLoaded.
            Storage.UniversalStorage.UpdateStoreStartWith(ProjectWindowKey);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribes before selecting, so the viewer's selection changes already update
            // Selected.
            SubscribeProjViewer( true );

			if (!string.IsNullOrEmpty(_needToSelect))
			{
                SelectProject(_needToSelect);
                SelectChromatogram(_needToSelect);

                // In panel mode the first grid column takes all the star width and every other
                // column collapses to zero pixels. This happens only when there is a name to
                // select.
                if (IsPanel)
                {
                    bool flg = true;
                    foreach(var definition in grd.ColumnDefinitions)
                    {
                        if (flg)
                        {
                            definition.Width = new GridLength(1, GridUnitType.Star);
                            definition.SetLimit(0);
                            flg = false;
                        }
                        else
                        {
                            definition.Width = new GridLength(0, GridUnitType.Pixel);
                        }
                    }
                }
                
                _needToSelect = null;
			}
        }

        private void SubscribeProjViewer(bool they)
        {
            if (DataContext is IProjectViewer && (((IProjectViewer)DataContext).ProjectViewer) != null)
            {
                var viewer = ((IProjectViewer)DataContext).ProjectViewer;
                if (viewer == null)
                    return;
                // Handlers are removed before they are optionally re-added, so repeated calls
                // never attach them twice.
                viewer.SelectedItemsChanged -= ProjectViewer_SelectedItemsChanged;
                viewer.NeedOpen -= NeedOpen;

                if (they)
                {
                    viewer.SelectedItemsChanged += ProjectViewer_SelectedItemsChanged;
                    viewer.NeedOpen += NeedOpen;
                }
            }
        }

        void ProjectViewer_SelectedItemsChanged(object obj)
        {
            BuildText(obj);
        }

        /// <summary>
        /// Starts from the selected project name. When obj is a project viewer, the file name of
        /// its first selected item replaces it, unless that name is null.
        /// </summary>
        private void BuildText(object obj)
        {
            string selected = projectsView.SelectedProject;
            var viewer = obj as IAnalytic31ProjectViewer;
            if (viewer != null)
            {
                var si = viewer.SelectedItems.FirstOrDefault();
                selected = viewer.GetFileName(si) ?? selected;
            }

            Selected = selected;
        }

        private void FakeProjects(string result)
        {
            // The previous project is disposed before it is replaced; an empty result leaves no
            // project.
            if (_project != null)
            {
                _project.Dispose();
                _project = null;
            }
            if (!string.IsNullOrEmpty(result))
            {
                _project = ProjectManager.CreateProject(result);
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        
        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

		#endregion

        private void TextBlock_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Utils.ShowFile(Selected);
        }

        #region Commands

        protected void CreateCommands()
        {
            Open = Analytic31Command.CreateCommand(a => OpenExecute(), a => OpenCanExecute());
            Cancel = Analytic31Command.CreateCommand(a => CancelExecute(), a => true);
        }

        public IAnalytic31Command Open { get; private set; }

        private bool OpenCanExecute()
        {
            return !string.IsNullOrEmpty(Selected);
        }

        private void OpenExecute()
        {
            // Detaches the SelectedProject handler that was attached in the constructor before the
            // dialog closes.
            GuiUtils.Subscribe(ProjectsView.SelectedProjectProperty, typeof(ProjectsView), projectsView, SelectedProjectChanged, false);
            DialogResult = true;
            Close();
        }

        public IAnalytic31Command Cancel { get; private set; }

        private void CancelExecute()
        {
            DialogResult = false;
            Close();
        }

        private void NeedOpen()
        {
            Open.Execute(null);
        }
        #endregion

    }
}
