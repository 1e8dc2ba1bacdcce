/*
 * Shows the chromatograms of the data store's current project through the _selector element and
 * publishes the selection. The constructor binds SelectedItems to the selector's Chromatograms
 * through ChromatogramsBaseConverter, so every selection change produces a new list and raises
 * SelectedItemsChanged. Each DataContext change calls Setup, which registers a weak ProjectOpened
 * listener on the store's ProjectProvider and syncs SelectedProject; later project openings arrive
 * through ReceiveWeakEvent. Right-clicking the grid opens a menu that toggles the preview column,
 * but only after that column's ColumnHandler has been captured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.FileDataAcces;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Project;
using Welnovel.Controls.Common;
using Welnovel.Converter.Common.CommonControls;

namespace Welnovel.Analytic31.OutDatedUserControls {
	/// <summary>
	/// Interaction logic for ProjectViewer.xaml
	/// </summary>
	public partial class ProjectViewer : UserControl, IAnalytic31ProjectViewer, IAnalytic31ViewControl, System.ComponentModel.INotifyPropertyChanged, IWeakEventListener {
		public ProjectViewer() {
			InitializeComponent();
			// Setting an initial empty list already fires SelectedItemsChangedInt, although
			// nothing has subscribed to SelectedItemsChanged yet; the binding below then replaces
			// the value.
			SelectedItems = new List<IChromatogramInfo>();
			// The default filter is the string form of the Analysis purpose.
			// SelectorExternalFilter reads it only under the Graduation template.
			FilterValue = Welnovel.Analytic31.CommonClasses.Utils.ToString(ChromatogramPurpose.Analysis);
			BindingOperations.SetBinding(this, SelectedItemsProperty, new Binding("Chromatograms") {
				Source = _selector,
				Converter = new ChromatogramsBaseConverter()
			});
			var dataGrid = GetDataGrid();
			// Watches the preview column's ColumnHandler attached property. ColumnHandlerChanged
			// calls Subscribe again with false and caches the handler.
			GuiUtils.Subscribe(ColumnHandlerProps.ColumnHandlerProperty, typeof(DataGridColumn), _selector.ColumnPreview, ColumnHandlerChanged, true);
			if (dataGrid != null) {
				// The menu is rebuilt on every right-button release, so its check state matches
				// the current previewHandler.IsVisible.
				dataGrid.PreviewMouseUp += delegate(object sender, MouseButtonEventArgs args) {
					if (args.ChangedButton == MouseButton.Right)
					{
						CreateMenuItems((DataGrid)sender);
					}
				};
			}
		}

		private void ColumnHandlerChanged(object sender, EventArgs e) {
			GuiUtils.Subscribe(ColumnHandlerProps.ColumnHandlerProperty, typeof(DataGridColumn), _selector.ColumnPreview,
							   ColumnHandlerChanged, false);
			previewHandler = ColumnHandlerProps.GetColumnHandler(_selector.ColumnPreview);
		}

		public DataGrid GetDataGrid() {
			return _selector.ChromatogramsGrid;
		}

		private void CreateMenuItems(DataGrid dataGrid) {
			// Until ColumnHandlerChanged has run, a right-click opens no menu.
			if (previewHandler == null) return;

			var menu = UserControlClasses.CreateContextMenu();
			menu.Items.Add(CreateMenuItem());
			dataGrid.ContextMenu = menu;
			menu.IsOpen = true;
		}

		private MenuItem CreateMenuItem() {
			var result = new MenuItem {
				Header = OutDatedUserControls.Properties.Resources.ProjectViewer_CreateMenuItem_Миниатюры,
				IsCheckable = true,
				IsChecked = previewHandler.IsVisible
			};

			// Flips the column's visibility; IsCheckable updates the menu tick independently.
			result.Click += delegate(object sender, RoutedEventArgs args) { previewHandler.IsVisible = !previewHandler.IsVisible; };

			return result;
		}

		public string FilterValue { get; set; }

		public static readonly DependencyProperty CurrentChromatogramProperty = DependencyProperty.Register(
			"CurrentChromatogram", typeof (string), typeof (ProjectViewer), new PropertyMetadata(default(string)));

		public string CurrentChromatogram {
			get {
				return (string)GetValue(CurrentChromatogramProperty);
			}
			set {
				SetValue(CurrentChromatogramProperty, value);
			}
		}

		public event Action<object> SelectedItemsChanged;

		protected void OnSelectedItemsChanged() {
			var handler = SelectedItemsChanged;
			if (handler != null) handler(this);
		}

		/// <summary>
		/// Provider strings are turned into file names before being matched by path; null input is
		/// ignored.
		/// </summary>
		public void SelectChromatograms(IEnumerable<string> chromatograms) {
			if (chromatograms == null) return;
			_selector.SelectChromatogramsByPath(chromatograms.Select(FileDataUtils.GetFileNameFromProviderInfo).ToArray());
		}

		public string GetFileName(IChromatogramInfo info) {
			if (info == null) return null;
			return FileDataUtils.GetFileNameFromProviderInfo(info.Id);
		}

		public static readonly DependencyProperty SelectedProjectProperty = DependencyProperty.Register(
			"SelectedProject", typeof(string), typeof(ProjectViewer), new PropertyMetadata(default(string)));

		public string SelectedProject {
			get {
				return (string)GetValue(SelectedProjectProperty);
			}
			set {
				SetValue(SelectedProjectProperty, value);
			}
		}

		public List<IChromatogramInfo> SelectedItems {
			get {
				return (List<IChromatogramInfo>)GetValue(SelectedItemsProperty);
			}
			set {
				SetValue(SelectedItemsProperty, value);
			}
		}

		public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(
			"SelectedItems", typeof(List<IChromatogramInfo>), typeof(ProjectViewer), new PropertyMetadata(default(List<IChromatogramInfo>), SelectedItemsChangedInt));

		/// <summary>
		/// The static property callback forwards to the instance event, so listeners receive the
		/// control as the argument.
		/// </summary>
		private static void SelectedItemsChangedInt(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((ProjectViewer)d).OnSelectedItemsChanged();
		}

		private IDataStore _dataStore;
		private bool _active;

		/// <summary>
		/// The setter raises PropertyChanged even when the value is unchanged.
		/// </summary>
		public bool Active {
			get {
				return _active;
			}
			set {
				_active = value;
				OnPropertyChanged("Active");
			}
		}

		private ProjectViewerTemplate _projectViewerTemplate;

		public ProjectViewerTemplate ProjectViewerTemplate {
			get {
				return _projectViewerTemplate;
			}
			set {
				_projectViewerTemplate = value;
				OnPropertyChanged("ProjectViewerTemplate");
			}
		}

		/// <summary>
		/// Removing before adding keeps repeated Setup calls with the same provider from
		/// registering the listener twice. A null store is stored and ends setup without touching
		/// listeners.
		/// </summary>
		public void Setup(IDataStore dataStore) {
			_dataStore = dataStore;
			if (_dataStore == null) return;
			ProjectOpenedEventManager.RemoveListener(_dataStore.ProjectProvider, this);
			ProjectOpenedEventManager.AddListener(_dataStore.ProjectProvider, this);
			SyncProject(_dataStore.ProjectProvider.Id);
		}

		private void SyncProject(string projectProviderString) {
			var project = FileDataUtils.GetFileNameFromProviderInfo(projectProviderString);
			SelectedProject = project;
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName) {
			if (PropertyChanged != null)
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		private ColumnHandler previewHandler;

		/// <summary>
		/// Returns true to tell the weak event manager that the event was handled. The cast
		/// requires ProjectOpenedEventArgs; other argument types throw InvalidCastException.
		/// </summary>
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e) {
			SyncProject(((ProjectOpenedEventArgs)e).ProjectProviderString);
			return true;
		}

		/// <summary>
		/// Under Graduation a row passes when the filter is empty or its Purpose string equals
		/// FilterValue exactly, with a case-sensitive comparison. Under any other template every
		/// row passes.
		/// </summary>
		private void SelectorExternalFilter(object sender, ChromatogramsFilterEventArgs e) {
			if (ProjectViewerTemplate == ProjectViewerTemplate.Graduation) {
				e.Accepted = String.IsNullOrEmpty(FilterValue) || e.Chromatogram.Purpose == FilterValue;
			} else e.Accepted = true;
		}

		private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
			ProcessDataContextChanged();
		}

		private void ProcessDataContextChanged() {
			var dataProvider = DataContext as IAnalytic31View;
			Setup(dataProvider == null ? null : dataProvider.DataStore);
		}

		public event Action NeedOpen;

		protected void OnNeedOpen() {
			var handler = NeedOpen;
			if (handler != null) handler();
		}

		/// <summary>
		/// Double-clicks that start on a Path or Rectangle shape are ignored; any other
		/// double-click raises NeedOpen.
		/// </summary>
		private void SelectorMouseDoubleClick(object sender, MouseButtonEventArgs e) {
			if (e.OriginalSource is Path || e.OriginalSource is Rectangle) {
				return;
			}
			OnNeedOpen();
		}

		/// <summary>
		/// Depth-first search that stops at the first descendant of type T passing the filter. An
		/// element of type T that fails the filter is not searched further down, because recursion
		/// happens only for non-T children.
		/// </summary>
		public static T GetVisualChild<T>(Visual parent, Predicate<T> filter = null) where T : Visual {
			var numVisuals = VisualTreeHelper.GetChildrenCount(parent);
			T child = null;
			for (var i = 0; i < numVisuals; i++) {
				var v = (Visual)VisualTreeHelper.GetChild(parent, i);
				child = v as T;
				if (child == null) {
					child = GetVisualChild(v, filter);
				}
				if (child != null && (filter == null || filter.Invoke(child))) {
					break;
				}
			}
			return child;
		}

		/// <summary>
		/// Assigns a shared static default string, so the change affects every user of
		/// GuiUtils.DefString.
		/// </summary>
		public void Setuped() {
			GuiUtils.DefString = Welnovel.Converter.Common.Properties.Resources.ResourceManager.GetString("SelectProjectOrFolder");
		}
	}
}
