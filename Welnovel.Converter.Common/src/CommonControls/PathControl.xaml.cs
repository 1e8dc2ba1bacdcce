/*
 * Path navigator driven by FolderPath. The list's ItemsSource must be a PathPresenter; it holds
 * one presenter for each level, from the drives list down to the folder. When FolderPath is set
 * from outside, the chain is rebuilt. Clicking a crumb, or picking a folder in a crumb's combo
 * box, passes that crumb to RemoveFrom and then sets FolderPath while _isLocked is true, so the
 * rebuild is skipped. Both handlers then scroll to the right end, which needs ScrollviewerLoaded
 * to have stored the ScrollViewer first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using Welnovel.Converter.CommonTypes.Visual;
using System.Linq;

namespace Welnovel.Converter.Common.CommonControls
{
	/// <summary>
	/// Interaction logic for PathControl.xaml
	/// </summary>
	public partial class PathControl
	{
		#region Poperties

		/// <summary>
		/// The owner type passed to Register is TargetPathControlBase. The default is "C:\", and
		/// bindings are two-way unless set otherwise.
		/// </summary>
		public static readonly DependencyProperty FolderPathProperty = DependencyProperty.Register("FolderPath", typeof(string), typeof(TargetPathControlBase), new FrameworkPropertyMetadata(@"C:\", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, FolderPathChanged));

		public string FolderPath
		{
			get { return (string)GetValue(FolderPathProperty); }
			set { SetValue(FolderPathProperty, value); }
		}

		#endregion Poperties

		#region fields

		/// <summary>
		/// While true, FolderPathChanged leaves the chain alone, because the handler has already
		/// changed it itself.
		/// </summary>
		private bool _isLocked;
		private ScrollViewer _scrollViewer;

		#endregion fields

		#region Constructors

		public PathControl()
		{
			InitializeComponent();
		}

		#endregion Constructors

		#region Methods

		private void ButtonClick(object sender, RoutedEventArgs e)
		{
			var pr = ((Button)sender).DataContext as Presenter;
			((PathPresenter)lbPath.ItemsSource).RemoveFrom(pr);

			_isLocked = true;
			if (pr != null)
			{
				FolderPath = pr.Path;
			}
			_isLocked = false;

			// This throws NullReferenceException if the ScrollViewer's Loaded handler has not yet
			// run.
			_scrollViewer.ScrollToRightEnd();
		}

		private void ComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var folder = ((ComboBox)sender).SelectedItem as FoldersPresenter;
			var pr2 = ((ComboBox)sender).DataContext as Presenter;
			((PathPresenter)lbPath.ItemsSource).RemoveFrom(pr2);

			if (folder == null) return;
			// The chosen folder is marked folders-only before it joins the chain.
			folder.IsFoldersOnly = true;
			((PathPresenter)lbPath.ItemsSource).AddItem(folder);

			_isLocked = true;
			FolderPath = folder.Path;
			_isLocked = false;

			_scrollViewer.ScrollToRightEnd();
		}

		private static void FolderPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == e.OldValue)
			{
				return;
			}
			// A path that does not exist is ignored, and the old chain stays in place.
			if (!Directory.Exists((string)e.NewValue)) return;
			var pc = (PathControl)d;
			if (pc._isLocked) return;

			var path = new DirectoryInfo((string)e.NewValue);
			var collection = ((PathPresenter)pc.lbPath.ItemsSource);
			collection.Clear();

			var pres = new System.Collections.Generic.List<Presenter>();

			// Example: for C:\A\B the list fills as "C:\A\B", "C:\A", then the drive "C:\", then
			// the drives list.
			while (path.Parent != null)
			{
				pres.Add(new FoldersPresenter(path.FullName));
				path = path.Parent;
			}
			pres.Add(new DrivePresenter(path.FullName));
			pres.Add(DrivesPresenter.Instance);

			// The loop runs in reverse, so the chain goes in from the root down. Each collection
			// presenter is expanded as it is added.
			for (int i = pres.Count() - 1; i > -1; i--)
			{
				var collectionPresenter = pres[i] as CollectionPresenter;
				if (collectionPresenter != null) collectionPresenter.IsExpanded = true;
				collection.AddItem(pres[i]);
			}

		}

		private void ScrollviewerLoaded(object sender, RoutedEventArgs e)
		{
			_scrollViewer = (ScrollViewer)sender;
		}

		#endregion Methods

	}

}
