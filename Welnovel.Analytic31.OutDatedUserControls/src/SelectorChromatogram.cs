/*
 * Hosts a single ChromatogramsSelector inside a Grid, set up for multi-selection with check boxes
 * and a hidden preview column. BindChromatograms binds the selector's ProjectPath two-way and its
 * Chromatograms one-way-to-source to a source object through ChromatogramBaseConverter, so the
 * source keeps prefixed ids while the selector uses unprefixed paths. A ProjectPath change raises
 * Changed, and a mouse-up preview raises SelectorMouseUp; the remaining members forward to the
 * inner selector.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Chromatogram.Project;
using Welnovel.Converter.Common.CommonControls;

namespace Welnovel.Analytic31.OutDatedUserControls
{
	public class SelectorChromatogram: Grid, ISelectorChromatogram
	{
		private ChromatogramsSelector _chromatogramsSelector;

		public SelectorChromatogram()
		{
			CreateControl();
		}

		private void Clear() {
			Children.Clear();
			RowDefinitions.Clear();
			ColumnDefinitions.Clear();
		}

		/// <summary>
		/// Clearing first leaves the new selector as the Grid's only child. Removing the handler
		/// before adding it keeps exactly one subscription.
		/// </summary>
		private void CreateControl() {
			Clear();
			_chromatogramsSelector = new ChromatogramsSelector();
			_chromatogramsSelector.StorageName = null;
			GuiUtils.Subscribe(ChromatogramsSelector.ProjectPathProperty, typeof(ChromatogramsSelector),
							   _chromatogramsSelector, ProjectChanged, true);
			_chromatogramsSelector.ColumnPreview.Visibility = Visibility.Collapsed;
			_chromatogramsSelector.SelectionMode = DataGridSelectionMode.Extended;
			_chromatogramsSelector.SelectionCheckBoxActive = true;
			_chromatogramsSelector.PreviewMouseUp -= ChromatogramsSelectorPreviewMouseUp;
			_chromatogramsSelector.PreviewMouseUp += ChromatogramsSelectorPreviewMouseUp;
			Children.Add(_chromatogramsSelector);
		}

		private void ProjectChanged(object sender, EventArgs e) {
			CallOnChanged();
		}

		public event EventHandler SelectorMouseUp;
		public event ChangedEventHandler Changed;

		private void CallOnChanged() {
			var handler = Changed;
			if (handler != null) handler(this);
		}

		private void OnSelectorMouseUp()
		{
			var handler = SelectorMouseUp;
			if (handler != null)
				handler(this, new EventArgs());
		}

		private void ChromatogramsSelectorPreviewMouseUp(object sender, MouseButtonEventArgs e) {
			OnSelectorMouseUp();
		}

		#region Реализация ISelectorChromatogram

		/// <summary>
		/// A static event shared by every instance; subscribers stay referenced by the static field
		/// until they unsubscribe.
		/// </summary>
		public static event Action<string> BindingIsCleared;

		protected static void OnBindingIsCleared(string path) {
			var handler = BindingIsCleared;
			if (handler != null) handler(path);
		}

		public void ClearAllBinding() {
			BindingOperations.ClearBinding(_chromatogramsSelector, ChromatogramsSelector.ChromatogramsProperty);
			BindingOperations.ClearBinding(_chromatogramsSelector, ChromatogramsSelector.ProjectPathProperty);
		}

		public object GetDataGrid() {
			return _chromatogramsSelector.ChromatogramsGrid;
		}

		public bool IsCheckingActive {
			get {
				return _chromatogramsSelector.IsCheckingActive;
			}
			set {
				_chromatogramsSelector.IsCheckingActive = value;
			}
		}

		public bool IsCheckingActive2 {
			get {
				return _chromatogramsSelector.IsCheckingActive2;
			}
			set {
				_chromatogramsSelector.IsCheckingActive2 = value;
			}
		}

		/// <summary>
		/// The current list is read before binding, because creating the OneWayToSource binding
		/// pushes the selector's current Chromatograms into the source; the list read here is
		/// reapplied at the end.
		/// </summary>
		public void BindChromatograms(object source, string path, string projectPath) {
			var pathValue = Welnovel.Analytic31.CommonClasses.Common.GetValue(source, path) as List<string>;
			// An empty path throws instead of binding.
			if (String.IsNullOrEmpty(path)) {
				throw new Exception("Запрещено очищать байндинги. Это приводит к утечкам памяти");
			}
			BindingOperations.SetBinding(_chromatogramsSelector, ChromatogramsSelector.ProjectPathProperty, new Binding(projectPath) {
				Source = source,
				UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
				Mode = BindingMode.TwoWay,
				Converter = ChromatogramBaseConverter.Instance
			});
			// ConvertBack ignores ConverterParameter and branches on the source property type, so
			// the source property's type decides whether it receives strings or ChromatogramInfo
			// objects.
			BindingOperations.SetBinding(_chromatogramsSelector, ChromatogramsSelector.ChromatogramsProperty, new Binding(path) {
				Source = source,
				UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
				Mode = BindingMode.OneWayToSource,
				Converter = ChromatogramBaseConverter.Instance,
				ConverterParameter = typeof(IEnumerable<string>)
			});
			// Restores the earlier selection after removing the prefix, because the selector
			// matches unprefixed paths.
			if (pathValue != null && pathValue.Any()) {
				var value = ChromatogramBaseConverter.UnPrefix(pathValue);
				_chromatogramsSelector.SelectChromatogramsByPath(value.ToArray());
			}
		}

		public bool SingleSelectionMode {
			get {
				return _chromatogramsSelector.SelectionMode == DataGridSelectionMode.Single;
			}
			set {
				// Check boxes are enabled only in Extended mode.
				_chromatogramsSelector.SelectionCheckBoxActive = !value;
				_chromatogramsSelector.SelectionMode = value ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended;
			}
		}

		public string ProjectId {
			get {
				// The getter adds the prefix and the setter removes it, mirroring
				// ChromatogramBaseConverter.
				return _chromatogramsSelector.ProjectPath.Prefix();
			}
			set {
				_chromatogramsSelector.ProjectPath = Utils.UnPrefix(value);
			}
		}

		public IEnumerable<string> SelectedChromatogramsId {
			get {
				// Yields a List of prefixed paths, or null when Chromatograms is not a
				// ChromatogramBase sequence.
				return ChromatogramBaseConverter.Instance.ConvertBack(_chromatogramsSelector.Chromatograms, typeof(IEnumerable<string>), null, CultureInfo.InvariantCulture) as IEnumerable<string>;
			}
			set {
				if (value == null || !value.Any()) return;
				// The project is taken from the first id alone, and then every id is selected
				// within it. Null or empty input is ignored.
				var projPath = ProjectManager.GetProjectPath(ChromatogramBaseConverter.UnPrefix(value).ToArray()[0]);
				_chromatogramsSelector.ProjectPath = projPath;
				_chromatogramsSelector.SelectChromatogramsByPath(ChromatogramBaseConverter.UnPrefix(value).ToArray());
			}
		}

		public IEnumerable<IChromatogramInfo> SelectedChromatogramsInfo {
			get {
				// The target type is not assignable to IEnumerable<string>, so ConvertBack returns
				// the deferred ChromatogramInfo projection, which the as-cast accepts through
				// interface covariance. Each enumeration creates new objects.
				return ChromatogramBaseConverter.Instance.ConvertBack(_chromatogramsSelector.Chromatograms, typeof(IEnumerable<IChromatogramInfo>), null, CultureInfo.InvariantCulture) as IEnumerable<IChromatogramInfo>;
			}
		}

		#endregion
	}
}
