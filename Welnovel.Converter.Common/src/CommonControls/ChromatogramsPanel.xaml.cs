/*
 * Code-behind for a WPF control that lists the chromatograms of the project held in DataContext
 * and lets them be filtered, sorted, deleted, converted, sent, copied, pasted and dragged. Copy
 * and drag serialize the selected chromatogram paths, grouped by plugin, into one string field. A
 * shared data object turns that string into clipboard or drag content only when a target asks for
 * it: as plain text, or as files produced by converting the chromatograms into a temporary
 * project. Drops and pastes go the other way, handing buffers or file lists to the conversion
 * manager for the current project.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;
using Welnovel.Converter.Common.Properties;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.CommonPlugins;
using Welnovel.Converter.CommonTypes.Helpers;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Common.CommonControls
{
	/// <summary>
	/// Interaction logic for ChromatogramsPanel.xaml
	/// </summary>
	public partial class ChromatogramsPanel
	{
		/// <summary>
		/// Serialized buffer text of the last copied or dragged selection. Both data-object
		/// handlers read it when a target requests data, so a later copy changes what an earlier
		/// clipboard entry delivers.
		/// </summary>
		private string _chromatorgamBuffers;
		/// <summary>
		/// Maps a filter column's header text to the chosen value. CbFilterSelectionChanged clears
		/// it before every insert, so it holds at most one entry.
		/// </summary>
		private readonly Dictionary<string, string> _filters = new Dictionary<string, string>();
		private bool? _isAdmin;
		private readonly ConverterDataObject _converterDataObject = new ConverterDataObject();

		/// <summary>
		/// Sort column and direction saved when the data context changes and reapplied when the new
		/// ItemsSource arrives. A null Key means nothing was saved.
		/// </summary>
		private KeyValuePair<string, ListSortDirection> _tempSortDirection;
		private SymplyCommand _copy;
		private SymplyCommand _paste;

		public ChromatogramsPanel()
		{
			InitializeComponent();
			_converterDataObject.OnGetFilesData += OnDataObjectGetFilesData;
			_converterDataObject.OnGetTextData += OnDataObjectGetTextData;
		}

		private void OnDataObjectGetTextData(object sender, GetDataEventArgs eventargs)
		{
			var data = new DataObject(DataFormats.StringFormat, _chromatorgamBuffers);
			eventargs.Data = data;
		}

		private ProjectBase Project
		{
			get { return DataContext as ProjectBase; }
		}

		public IEnumerable<string> ChromatogramsToSelect { private get; set; }

		/// <summary>
		/// Builds a file-drop list on demand. It first empties the temporary folder named after the
		/// entry assembly, deleting files but not subfolders. The user picks a converter, the
		/// buffered chromatograms are converted into a project there, and their files are returned.
		/// If the buffer is empty or cannot be read, no conversion succeeds, or no files are found,
		/// Data is left unset.
		/// </summary>
		private void OnDataObjectGetFilesData(object sender, GetDataEventArgs eventargs)
		{
			string tempProjectPath = Path.Combine(Path.GetTempPath(), Assembly.GetEntryAssembly().GetName().Name);

			if (Directory.Exists(tempProjectPath))
			{
				foreach (string file in Directory.GetFiles(tempProjectPath, "*.*", SearchOption.AllDirectories))
				{
					try
					{
						File.Delete(file);
					}
					catch (Exception e)
					{
						EventsLogger.Current.ErrorMessage(this, e, "{27C4C423-92A4-49F3-9E1E-4999E17124B3}");
					}
			}
			}

			if (string.IsNullOrEmpty(_chromatorgamBuffers))
			{
				return;
			}

			var buffers = ChromatogramsBufferSerializer.Deserialize(_chromatorgamBuffers);
			if (buffers == null)
			{
				return;
			}

			ProjectBase project = null;
			var isConverted = new ManualResetEvent(false);
			// The work runs on a separate STA thread because it opens a dialog. Every exit path,
			// including the catch before the rethrow, sets isConverted, so the WaitOne below is
			// released.
			ThreadHelper.StartThread(() =>
				{
					try
					{
						IConverterPlugin converter = DialogCheckFormat.Execute();
						if (converter == null)
						{
						    isConverted.Set();
	                        return;
						}
						else
						{
							Directory.CreateDirectory(tempProjectPath);
							project = converter.GetProjectByPath(tempProjectPath);
						}

						if (project == null)
						{
	                        isConverted.Set();
							return;
						}

						ChromatogramsConverter converterThread = ConvertionManager.Instance.Convert(project, ChromatogramsBufferSerializer.Deserialize(_chromatorgamBuffers));

						if (converterThread == null)
						{
							isConverted.Set();
							return;
						}

						converterThread.IsConvertionFinished.WaitOne();
						// A conversion error discards the project, so nothing is offered to the
						// drop target.
						if (converterThread.ConvertionError != null)
							project = null;
						isConverted.Set();
					}
					catch (Exception)
					{
						project = null;
						isConverted.Set();
						throw;
					}
				},
				"OnDataObjectGetFilesData", true, ApartmentState.STA);

			isConverted.WaitOne();
			if (project == null)
			{
				return;
			}			

			var filedrop = new StringCollection();

			// The project must finish loading before ChromatogramsExt can be enumerated.
			project.Initialized.WaitOne();
			foreach (var converterChromatogram in project.ChromatogramsExt)
			{
			    var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(converterChromatogram.Path);
			    string directoryName = Path.GetDirectoryName(converterChromatogram.Path);
			    if (directoryName == null)
			    {
			        continue;
			    }
			    // Every file sharing the chromatogram's base name is taken. For example,
			    // C:\T\A.dat yields both A.dat and A.idx from C:\T.
			    foreach (string file in Directory.GetFiles(directoryName, string.Format("{0}.*", fileNameWithoutExtension)))
			    {
			        filedrop.Add(file.ToUpper(CultureInfo.InvariantCulture));
			    }
			}

			var dataObject = new DataObject();

			if (filedrop.Count == 0)
			{
				return;
			}

			dataObject.SetFileDropList(filedrop);
			eventargs.Data = dataObject;
		}

		public IEnumerable<ChromatogramBase> SelectedChromatograms
		{
			get { return GrdChromatograms.SelectedItems.Cast<object>().Select(selectedItem => selectedItem as ChromatogramBase).ToList(); }
		}

		/// <summary>
		/// Allows a copy effect when the data carries text or files, and otherwise leaves it at
		/// None. If the data is not a DataObject, the cast fails, the error is logged and the
		/// effect stays None.
		/// </summary>
		private void CheckDragOver(object sender, DragEventArgs e)
		{
			try
			{
				e.Effects = DragDropEffects.None;
				var dataObject = (DataObject) e.Data;

				if (dataObject.GetDataPresent(DataFormats.StringFormat))
				{
					e.Effects = DragDropEffects.Copy;
				}

				if (dataObject.GetDataPresent(DataFormats.FileDrop))
				{
					e.Effects = DragDropEffects.Copy;
				}
			}
			catch (Exception err)
			{
				EventsLogger.Current.ErrorMessage(this, err, "{33E5AFD6-54D4-4EE2-BFEB-4CD8BCF4AD23}");
			}
		}

		private void GrdChromatogramDrop(object sender, DragEventArgs e)
		{
			var dataObject = (DataObject) e.Data;
			CheckDrop(DataContext as ProjectBase, dataObject);
		}

		/// <summary>
		/// Text data and file drops are both handled when both are present. Any exception is logged
		/// rather than propagated to the drag-drop or paste caller.
		/// </summary>
		private void CheckDrop(ProjectBase project, DataObject dataObject)
		{
			try
			{
				if (dataObject == null)
				{
					return;
				}

				if (project == null)
				{
					return;
				}

				if (dataObject.GetDataPresent(DataFormats.StringFormat))
				{
					var buffers = ChromatogramsBufferSerializer.Deserialize((string) dataObject.GetData(DataFormats.StringFormat));
					if (buffers.Any() == false)
					{
						return;
					}
					// Buffers whose first entry comes from the target project itself are ignored,
					// so dropping onto the same project converts nothing.
					if (string.Equals(buffers[0].ProjectPath, project.Path))
					{
						return;
					}
					ConvertionManager.Instance.Convert(project, buffers);
				}

				if (dataObject.GetDataPresent(DataFormats.FileDrop))
				{
					var extensions = dataObject.GetFileDropList().Cast<string>().ToList();

					// One buffer is built per extension. An extension such as ".cdf" is looked up
					// as "*.cdf", and only plugins whose projects are folders are used. The
					// buffer's project path is the directory of the group's first file.
					foreach (var extension in extensions.GroupBy(Path.GetExtension))
					{
						var plugin = PluginsManager.Instance.GetPluginByExtension("*" + extension.Key);
						if (plugin != null && plugin.IsFolderProject)
						{
							var buffer = new ChromatogramBuffer { PluginId = plugin.Id, ProjectPath = Path.GetDirectoryName(extension.ElementAt(0)) };
							buffer.Chromatograms.AddRange(extension);
							ConvertionManager.Instance.Convert(project, new ChromatogramBuffers { buffer });
						}
					}
				}
			}
			catch (Exception err)
			{
				EventsLogger.Current.ErrorMessage(this, err, "{02065F13-100F-4A35-A4EE-3B6E5AAEEE6E}");
			}
		}

		/// <summary>
		/// Serializing the selection here also replaces the clipboard content, because
		/// SelectedChromatogramsToBuffer sets it.
		/// </summary>
		private void GrdChromatogramsOnGetDragData(object sender, GetDataEventArgs eventargs)
		{
			SelectedChromatogramsToBuffer();
			eventargs.Data = _converterDataObject;
		}
		
       
		/// <summary>
		/// Removing the handler before adding it keeps repeated Loaded events from attaching it
		/// twice. The view's sort is rebuilt from the column that currently shows a sort direction.
		/// </summary>
		private void GrdChromatogramsLoaded(object sender, RoutedEventArgs e)
		{
			var dataGrid = sender as DataGrid;
			if (dataGrid == null)
			{
				return;
			}

			var propertyDescriptor = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof (DataGrid));
			if (propertyDescriptor != null)
			{
				propertyDescriptor.RemoveValueChanged(dataGrid, DataGridItemsSourceChanged);
				propertyDescriptor.AddValueChanged(dataGrid, DataGridItemsSourceChanged);
			}

			var cv = CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
			if (cv == null)
			{
				return;
			}

			cv.SortDescriptions.Clear();

			var column = dataGrid.Columns.Where(clmn => clmn.SortDirection.HasValue).FirstOrDefault();

			if (column != null)
			{
				cv.SortDescriptions.Add(new SortDescription { Direction = column.SortDirection.GetValueOrDefault(), PropertyName = column.SortMemberPath });
			}

			cv.Refresh();
		}

		/// <summary>
		/// A new ItemsSource gets a fresh default view with no sort. This handler reapplies the
		/// saved sort to the view and restores the column's sort arrow.
		/// </summary>
		private void DataGridItemsSourceChanged(object sender, EventArgs e)
		{
			var dataGrid = sender as DataGrid;
			if (dataGrid == null)
			{
				return;
			}

			var cv = CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
			if (cv == null)
			{
				return;
			}

			cv.SortDescriptions.Clear();

			if (_tempSortDirection.Key != null)
			{
				cv.SortDescriptions.Add(new SortDescription { Direction = _tempSortDirection.Value, PropertyName = _tempSortDirection.Key });
				var gridColumn = dataGrid.Columns.Where(column => column.SortMemberPath == _tempSortDirection.Key).FirstOrDefault();
				if (gridColumn != null)
				{
					gridColumn.SortDirection = _tempSortDirection.Value;
				}
			}
		}

		/// <summary>
		/// Saves the current sort before the grid's source changes. It then selects the rows named
		/// in ChromatogramsToSelect once the project has loaded. The wait runs on the thread pool,
		/// and the selection is posted back to the UI thread at idle priority.
		/// </summary>
		private void GrdChromatogramsDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var sorted = GrdChromatograms.Columns.Where(dataGridColumn => dataGridColumn.SortDirection.HasValue).FirstOrDefault();

			if (sorted != null)
			{
				_tempSortDirection = new KeyValuePair<string, ListSortDirection>(sorted.SortMemberPath, sorted.SortDirection.GetValueOrDefault());
			}

			if (ChromatogramsToSelect != null && ChromatogramsToSelect.Any())
			{
				var project = Project;

				if (project == null)
				{
					return;
				}

				ThreadPool.QueueUserWorkItem(state =>
					{
						project.Initialized.WaitOne();
						Dispatcher.BeginInvoke(new Action(() =>
							{
								foreach (var chr in GrdChromatograms.Items.OfType<ChromatogramBase>().Where(item => ChromatogramsToSelect.Contains(item.Path)))
								{
									// Scrolling first makes a virtualized row generate its
									// container; otherwise ContainerFromItem returns null and the
									// row is skipped. Matching rows are added to the selection
									// without clearing it.
									GrdChromatograms.ScrollIntoView(chr);

									var row = GrdChromatograms.ItemContainerGenerator.ContainerFromItem(chr) as DataGridRow;

									if(row!=null)
									{
										row.IsSelected = true;
								    }
								}
							}), DispatcherPriority.ApplicationIdle);
					});
			}
		}

		private void GrdChromatogramsSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		/// <summary>
		/// Groups the selection by PluginId into one buffer per plugin. Each buffer's ProjectPath
		/// ends up as that of the group's last item. The result is stored as text, and the shared
		/// data object is placed on the clipboard.
		/// </summary>
		private void SelectedChromatogramsToBuffer()
		{
			var buffers = new ChromatogramBuffers();

			foreach (var grp in GrdChromatograms.SelectedItems.OfType<ChromatogramBase>().GroupBy(ch => ch.PluginId))
			{
				var chromatogramBuffer = new ChromatogramBuffer();

				foreach (var chrmt in grp)
				{
					chromatogramBuffer.Chromatograms.Add(chrmt.Path);
					chromatogramBuffer.PluginId = chrmt.PluginId;
					chromatogramBuffer.ProjectPath = chrmt.ProjectPath;
				}

				buffers.Add(chromatogramBuffer);
			}

			_chromatorgamBuffers = ChromatogramsBufferSerializer.Serialize(buffers);
			Clipboard.SetDataObject(_converterDataObject);
		}

		/// <summary>
		/// Items that are not chromatograms are rejected. For example, with the filter set to
		/// Sample "S1", a chromatogram whose Sample is "S2" is hidden. The "All" resource value
		/// accepts every item.
		/// </summary>
		private void CollectionViewSourceFilter(object sender, FilterEventArgs e)
		{
			var result = true;
			var chromatogram = e.Item as ChromatogramBase;
			if (chromatogram == null)
			{
				result = false;
			}

			if (chromatogram != null)
			{
				foreach (var filter in _filters)
				{
					if (filter.Key == Properties.Resources.DialogWindow_GrdChromatograms_SampleColumn)
					{
						if (filter.Value != Properties.Resources.DialogWindow_CollectionViewSourceFilter_All && chromatogram.Sample != filter.Value)
						{
							result = false;
						}
					}
					else if (filter.Key == Properties.Resources.DialogWindow_GrdChromatograms_AnalystColumn)
					{
						if (filter.Value != Properties.Resources.DialogWindow_CollectionViewSourceFilter_All && chromatogram.Analyst != filter.Value)
						{
							result = false;
						}
					}
					else if (filter.Key == Properties.Resources.DialogWindow_GrdChromatograms_PurposeColumn)
					{
						if (filter.Value != Properties.Resources.DialogWindow_CollectionViewSourceFilter_All && chromatogram.Purpose != filter.Value)
						{
							result = false;
						}
					}
				}
			}

			e.Accepted = result;
		}

		private void CbFilterSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var tag = (string) ((ComboBox) sender).Tag;
			if (((ComboBox) sender).SelectedItem == null)
			{
				return;
			}

			ClearFilters();

			_filters[tag] = (string) ((ComboBox) sender).SelectedItem;
			if (GrdChromatograms.ItemsSource == null)
			{
				return;
			}

			// The first call ends a cell edit and the second a row edit. Refresh throws while an
			// edit transaction is open.
			GrdChromatograms.CancelEdit();
			GrdChromatograms.CancelEdit();
			CollectionViewSource.GetDefaultView(GrdChromatograms.ItemsSource).Refresh();
		}

		/// <summary>
		/// The item list is rebound each time the drop-down opens, and filled asynchronously
		/// through FilterConverter. The parent's data context is passed as the converter parameter.
		/// </summary>
		private void CbFilterDropDownOpened(object sender, EventArgs e)
		{
			var comboBox = sender as ComboBox;
			if (comboBox == null)
			{
				return;
			}

			var binding = new Binding
				{
					Source = comboBox.DataContext,
					Converter = new FilterConverter(),
					ConverterParameter = ((FrameworkElement) comboBox.Parent).DataContext,
					IsAsync = true
				};
			comboBox.SetBinding(ItemsControl.ItemsSourceProperty, binding);
		}

		private void ClearFilters()
		{
			foreach (var filter in _filters.Select(filter => filter.Key).ToList())
			{
				_filters.Remove(filter);
			}
		}

		private bool SelectAllCommandCanExecute(object obj)
		{
			return true;
		}

		private void SelectAllCommandExecute(object obj)
		{
			GrdChromatograms.SelectAllCells();
		}

		private bool CutCommandCanExecute(object obj)
		{
			return true;
		}

		private void CutCommandExecute(object obj)
		{
		}

		private bool CopyCommandCanExecute(object obj)
		{
			if (GrdChromatograms == null)
			{
				return false;
			}

			return GrdChromatograms.SelectedItems.Count > 0;
		}

		private void CopyCommandExecute(object obj)
		{
			SelectedChromatogramsToBuffer();
			Clipboard.SetDataObject(_converterDataObject);
		}

		/// <summary>
		/// Text on the clipboard is accepted only if every buffer names a plugin that is installed.
		/// A file list is accepted if any of its extensions appears, case-insensitively, in some
		/// plugin's extension patterns; for example, ".CDF" matches "*.cdf". Errors while reading
		/// files return false.
		/// </summary>
		private bool PasteCommandCanExecute(object obj)
		{
			if (Project == null)
			{
				return false;
			}

			if (Clipboard.ContainsText() == false && Clipboard.ContainsFileDropList() == false)
			{
				return false;
			}

			if (Clipboard.ContainsText())
			{
				var buffers = ChromatogramsBufferSerializer.FromClipboard();

				if (buffers.Any(cb => string.IsNullOrEmpty(cb.PluginId)))
				{
					return false;
				}

				return buffers.All(cb => PluginsManager.Instance.GetPluginById(cb.PluginId) != null);
			}
			else if (Clipboard.ContainsFileDropList())
			{
				try
				{
					var extensions = Clipboard.GetFileDropList().Cast<string>().ToList();
					if (extensions.Any() == false)
					{
						return false;
					}

					var knownExtensions = PluginsManager.Instance.Plugins.Select(plugin => plugin.Extension).ToList();

					return extensions.GroupBy(Path.GetExtension).Select(gr => gr.Key).ToList().SelectMany(ex1 => knownExtensions, (ex1, ex) => new { ex1, ex })
						.Where(b => b.ex.Any(e => e.ToUpper().Contains(b.ex1.ToUpper())))
						.Select(b => new { b.ex, b.ex1 }).Any();
				}
				catch (Exception)
				{
					return false;
				}
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// A file list is copied into a new DataObject so the drop logic in CheckDrop can be
		/// reused.
		/// </summary>
		private void PasteCommandExecute(object obj)
		{
			if (Clipboard.ContainsText())
			{
				ConvertionManager.Instance.Convert(Project);
			}
			else if (Clipboard.ContainsFileDropList())
			{
				var dataObject = new DataObject();
				dataObject.SetFileDropList(Clipboard.GetFileDropList());
				CheckDrop(Project, dataObject);
			}
		}

		private bool DeleteCommandCanExecute(object obj)
		{
			if(GrdChromatograms==null)
			{
				return false;
			}

			// Deletion needs both a selection and administrator rights.
			return GrdChromatograms.SelectedItems.Count > 0 && IsAdmin();
		}

		/// <summary>
		/// The first successful check is cached in _isAdmin. A null identity returns false without
		/// caching, while exceptions cache false.
		/// </summary>
		public bool IsAdmin()
		{
			if (_isAdmin != null)
			{
				return _isAdmin.Value;
			}
			try
			{
				WindowsIdentity identity = WindowsIdentity.GetCurrent();
				if (identity == null)
				{
					return false;
				}

				WindowsPrincipal principal = new WindowsPrincipal(identity);
				_isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
			}
			catch (UnauthorizedAccessException)
			{
				_isAdmin = false;
			}
			catch (Exception)
			{
				_isAdmin = false;
			}
			return _isAdmin.Value;
		}

		private void DeleteCommandExecute(object obj)
		{
			// The confirmation defaults to No, and any answer other than Yes cancels.
			if (MessageBox.Show(Properties.Resources.DialogWindow_DeleteCommandExecute_DeleteChromatograms, Properties.Resources.DialogWindow_DeleteCommandExecute_DeletingChromatograms,
							  MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
		    {
		        return;
		    }

		    if (Project == null)
		    {
		        return;
		    }

		    var chromatograms = GrdChromatograms.SelectedItems.OfType<ChromatogramBase>().ToList();
		    Project.DeleteChromatograms(chromatograms);
		}

		private bool ConvertCommandCanExecute(object obj)
		{
			if(GrdChromatograms==null)
			{
				return false;
			}

			return GrdChromatograms.SelectedItems.Count > 0;
		}

		private void ConvertCommandExecute(object obj)
		{
			// The selection is serialized and placed on the clipboard before the dialog opens.
			SelectedChromatogramsToBuffer();
			DialogConvert.Execute();
		}

		private bool SendCommandCanExecute(object obj)
		{
			if (GrdChromatograms == null)
			{
				return false;
			}

			return GrdChromatograms.SelectedItems.Count > 0;
		}

		private void SendCommandExecute(object obj)
		{
			SelectedChromatogramsToBuffer();
			DialogSend.Execute(null);
		}

		private bool HelpCommandCanExecute(object obj)
		{
			return true;
		}

		private void HelpCommandExecute(object obj)
		{
		}

		/// <summary>
		/// Enabled only when the project's plugin stores projects as folders and rows are selected.
		/// </summary>
		private bool ShowInExplorerCommandCanExecute(object obj)
		{
			if (Project == null)
			{
				return false;
			}

			IConverterPlugin plugin = PluginsManager.Instance.GetPluginById(Project.Id);
			if (plugin == null)
			{
				return false;
			}

			if (!plugin.IsFolderProject)
			{
				return false;
			}

			return GrdChromatograms.SelectedItems.Count > 0;
		}

		private void ShowInExplorerCommandExecute(object obj)
		{
			// Passes explorer.exe a /select, argument followed by the selected paths joined with
			// commas.
			Process.Start("explorer.exe", "/select," + string.Join(",", GrdChromatograms.SelectedItems.OfType<ChromatogramBase>().Select(ch=>ch.Path)));
		}

		/// <summary>
		/// Created on first access and reused afterwards; Paste works the same way.
		/// </summary>
		public SymplyCommand Copy
		{
			get { return _copy ?? (_copy = new SymplyCommand(CopyCommandCanExecute, CopyCommandExecute)); }
		}

		public SymplyCommand Paste
		{
			get { return _paste ?? (_paste = new SymplyCommand(PasteCommandCanExecute, PasteCommandExecute)); }
		}
	}
}
