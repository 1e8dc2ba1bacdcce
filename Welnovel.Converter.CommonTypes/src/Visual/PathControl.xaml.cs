/*
 * Code-behind for a folder breadcrumb control. FolderPath is a two-way dependency property that
 * defaults to "C:\". Setting it to an existing folder rebuilds the lbPath presenter list from the
 * drives entry down to that folder. Picking a segment with the button or combo box edits the list
 * directly, then sets FolderPath while _isLocked is true, so the change callback does not rebuild
 * the list. After each pick the scroll viewer jumps to its right end, so the deepest segment stays
 * visible.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Welnovel.Converter.CommonTypes.Visual {
	/// <summary>
	/// Логика взаимодействия для TargetPathControl.xaml
	/// </summary>
	public partial class PathControl : TargetPathControlBase {
		#region Fields

		/// <summary>
		/// True while FolderPath is set from a user pick, so FolderPathChanged skips its rebuild.
		/// </summary>
		private bool _isLocked;
		/// <summary>
		/// Captured in scrollviewer_Loaded; the pick handlers use it to scroll.
		/// </summary>
		private ScrollViewer _scrollViewer;

		public static readonly DependencyProperty FolderPathProperty =
			DependencyProperty.Register("FolderPath", typeof(string), typeof(TargetPathControlBase),
				new FrameworkPropertyMetadata("C:\\", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, FolderPathChanged));

		#endregion

		#region Ctor

		public PathControl()
		{
			InitializeComponent();
		}

		#endregion

		#region Events

		private void ButtonClick(object sender, RoutedEventArgs e) {
			Presenter p = ((Button) sender).DataContext as Presenter;
			((PathPresenter) lbPath.ItemsSource).RemoveFrom(p);
			_isLocked = true;
			if (p != null) FolderPath = p.Path;
			_isLocked = false;
			_scrollViewer.ScrollToRightEnd();
		}

		private void ComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e) {
			FoldersPresenter p = ((ComboBox) sender).SelectedItem as FoldersPresenter;
			var currentPresenter = ((ComboBox) sender).DataContext as Presenter;
			((PathPresenter) lbPath.ItemsSource).RemoveFrom(currentPresenter);
			if (p == null)
				return;
			// The chosen folder is flagged IsFoldersOnly before it joins the list.
			p.IsFoldersOnly = true;
			((PathPresenter) lbPath.ItemsSource).AddItem(p);
			_isLocked = true;
			FolderPath = p.Path;
			_isLocked = false;
			_scrollViewer.ScrollToRightEnd();
		}

		#endregion


		public string FolderPath {
			get { return (string) GetValue(FolderPathProperty); }
			set { SetValue(FolderPathProperty, value); }
		}

		private static void FolderPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == e.OldValue)
				return;
			// Paths that do not exist are ignored, and the current breadcrumb stays as it is.
			if (!Directory.Exists((string) e.NewValue))
				return;
			PathControl o = (PathControl)d;
			if (o._isLocked)
				return;
			var directoryInfo = new DirectoryInfo((string)e.NewValue);
			var pathControl = (PathPresenter)o.lbPath.ItemsSource;
			pathControl.Clear();
		    var presenters = new List<Presenter>();
		    // Walks from the folder up to its root, collecting the deepest folder first. For
		    // "C:\A\B" this gives C:\A\B, C:\A, then the drive C:\ and the drives entry. The
		    // reverse loop below adds them as drives, C:\, C:\A, C:\A\B.
		    while (directoryInfo.Parent != null)
			{
				presenters.Add(new FoldersPresenter(directoryInfo.FullName));
				directoryInfo = directoryInfo.Parent;
			}
            presenters.Add(new DrivePresenter(directoryInfo.FullName));
            presenters.Add(DrivesPresenter.Instance);
		    for (int i = presenters.Count() - 1; i > -1; i--)
			{
				if (presenters[i] is CollectionPresenter)
					((CollectionPresenter) presenters[i]).IsExpanded = true;
				pathControl.AddItem(presenters[i]);
			}
		}

		private void scrollviewer_Loaded(object sender, RoutedEventArgs e) {
			_scrollViewer = (ScrollViewer) sender;
		}
	}
}
