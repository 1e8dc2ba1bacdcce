/*
 * Tab control that lists peripheral methods from a bound IMethodStorage in lstBox and offers
 * toolbar commands to add, remove, refresh, copy and paste them. The showPlayCommand flag chooses
 * the extra commands: either Play, which runs the selected method on the bound device, or Save and
 * Load, which write or read .mtd files. Each command acts on the storage first, then re-syncs the
 * list view and raises HaveItems so bound visibility updates. Copy, paste, save and load all move
 * a method as text from ToBase64String and FromBase64String.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Controls.Common.DigitControls;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Periphery.ASCommon;
using MessageBox = System.Windows.MessageBox;

namespace Welnovel.PeripheryPlugin.Common.UI
{
	/// <summary>
	/// Interaction logic for MethodEdit.xaml
	/// </summary>
	public partial class MethodEdit : ITabControl, INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Both dialogs are created only when the play command is hidden and stay null otherwise;
		/// Save and Load are listed in Commands only in that mode.
		/// </summary>
		private readonly Microsoft.Win32.SaveFileDialog _saveFileDialog;
		private readonly Microsoft.Win32.OpenFileDialog _openFileDialog;
		/// <summary>
		/// Full path of the last saved file, reused as the initial file name for Load; empty until
		/// the first save.
		/// </summary>
		private string _saveDirectory = "";

		/// <summary>
		/// Must run after both dialogs exist. They share the .mtd default extension and the same
		/// filter.
		/// </summary>
		private void FileDialogConfigurator()
		{
			string defExt = ".mtd";

			_saveFileDialog.DefaultExt = defExt;
			_saveFileDialog.Filter = Properties.Resources.FilterFilesByExtension;
			_saveFileDialog.Title = Properties.Resources.MethodEdit_CreateCommands_Сохранить;

			_openFileDialog.DefaultExt = defExt;
			_openFileDialog.Filter = Properties.Resources.FilterFilesByExtension;
			_openFileDialog.Title = Properties.Resources.MethodEdit_CreateCommands_Загрузить;
		}

		public static readonly DependencyProperty MethodStorageProperty = DependencyProperty.Register(
			"MethodStorage", typeof (IMethodStorage), typeof (MethodEdit));

		public static readonly DependencyProperty BasePeripheralDeviceProperty = DependencyProperty.Register(
			"BasePeripheralDevice", typeof(BasePeripheralDevice), typeof(MethodEdit));

		public static readonly DependencyProperty TabNameProperty = DependencyProperty.Register(
			"TabName", typeof (string), typeof (MethodEdit), new PropertyMetadata(default(string)));

		/// <summary>
		/// Id of a method to hide from the list (see CollectionViewSourceFilter); null or empty
		/// hides nothing.
		/// </summary>
		private readonly string _filterId;

		private readonly bool _showPlayCommand;

		/// <summary>
		/// Name of the HaveItems property, raised after the list contents change.
		/// </summary>
		private const string HaveItemsStr = "HaveItems";

		/// <summary>
		/// Play is enabled only while a device is set. All other commands are enabled only while
		/// MethodStorage is set. Save and Load use the same icon whether enabled or disabled.
		/// </summary>
		private void CreateCommands()
		{
			Play = PluginCommand.CreatePluginCommand(
				PlayExecuted,
				obj => BasePeripheralDevice != null,
				"PlayIcon",
				"DisabledPlayIcon"
				);

			Add = PluginCommand.CreatePluginCommand(
				AddExecuted,
				obj => MethodStorage != null,
				"AddInstrSmallIcon",
				"AddInstrSmallDisabledIcon",
				Properties.Resources.MethodEdit_CreateCommands_Добавить
				);

			Remove = PluginCommand.CreatePluginCommand(
				RemoveExecuted,
				obj => MethodStorage != null,
				"DeleteRowSmallIcon",
				"DeleteRowSmallDisabledIcon",
				Properties.Resources.MethodEdit_CreateCommands_Удалить
				);

			Refresh = PluginCommand.CreatePluginCommand(
				RefreshExecuted,
				obj => MethodStorage != null,
				"PanelRefreshIcon",
				"PanelRefreshDisabledIcon",
				Properties.Resources.MethodEdit_CreateCommands_Обновить
				);

			Copy = PluginCommand.CreatePluginCommand(
				CopyExecuted,
				obj => MethodStorage != null,
				"PanelCopyIcon",
				"PanelCopyDisabledIcon",
				Properties.Resources.MethodEdit_CreateCommands_Копировать
				);

			Paste = PluginCommand.CreatePluginCommand(
				PasteExecuted,
				obj => MethodStorage != null,
				"PanelPasteIcon",
				"PanelPasteDisabledIcon",
				Properties.Resources.MethodEdit_CreateCommands_Вставить
				);

			Save = PluginCommand.CreatePluginCommand(
				SaveExecuted,
				obj => MethodStorage != null,
				"SaveRegimeIcon",
				"SaveRegimeIcon",
				Properties.Resources.MethodEdit_CreateCommands_Сохранить
				);

			Load = PluginCommand.CreatePluginCommand(
				LoadExecuted,
				obj => MethodStorage != null,
				"OpenRegimeIcon",
				"OpenRegimeIcon",
				Properties.Resources.MethodEdit_CreateCommands_Загрузить
				);
		}

		private void PlayExecuted(object obj)
		{
			var device = BasePeripheralDevice;
			if (device == null) return;

			// The selection is read before the deferred call, so the item that runs is the one
			// selected at the click. The icon switches to stop and is restored by
			// device_OnSamplePreparationExecuted.
			object samplePreparation = lstBox.SelectedItem;
			((PluginCommand)Play).Icon = GuiUtils.GetBrush("PanelStopIcon");

			Utils.BeginInvoke(() =>
				{
					SubscribeDevice(device, true);
					device.ExecuteSamplePreparation(samplePreparation);
				}
				);
		}

		private void SubscribeDevice(BasePeripheralDevice device, bool flg)
		{
			// Detaching first means repeated Play presses leave at most one handler attached; flg
			// false only detaches.
			device.OnSamplePreparationExecuted -= device_OnSamplePreparationExecuted;
			if (flg) device.OnSamplePreparationExecuted += device_OnSamplePreparationExecuted;
		}

		/// <summary>
		/// Restores the play icon and detaches itself, so it reacts once per run.
		/// </summary>
		private void device_OnSamplePreparationExecuted(BasePeripheralDevice device)
		{
			((PluginCommand)Play).Icon = GuiUtils.GetBrush("PlayIcon");
			SubscribeDevice(device, false);
		}

		public IPluginCommand Play { get; set; }

		public IPluginCommand Add { get; private set; }
		private void AddExecuted(object obj)
		{
			var storage = MethodStorage;
			if (storage == null) return;
			// The new item is selected before the refresh, so the fallback to index 0 in
			// RefreshListBox does not override it.
			lstBox.SelectedItem = storage.New();
			RefreshListBox();
			OnPropertyChanged(HaveItemsStr);
		}

		private void RefreshListBox()
		{
			// The default view is null when ItemsSource is null, so the refresh is skipped.
			ICollectionView c = CollectionViewSource.GetDefaultView(lstBox.ItemsSource);
			if (c != null)
			{
				c.Refresh();
			}

			if (lstBox.Items.Count > 0 && lstBox.SelectedIndex < 0)
				lstBox.SelectedIndex = 0;
		}

		public IPluginCommand Remove { get; private set; }
		private void RemoveExecuted(object obj)
		{
			var storage = MethodStorage;
			if (storage == null) return;
			// The index is taken before removal so the item that moves into that position gets
			// selected. E.g. removing index 4 of 5 leaves a count of 4, and Min(3, 4) selects
			// index 3. An emptied list gives -1, and the selection is left alone.
			int i = lstBox.SelectedIndex;
			storage.Remove(lstBox.SelectedItem);
			i = Math.Min(lstBox.Items.Count - 1, i);
			if (i >= 0) lstBox.SelectedIndex = i;
			OnPropertyChanged(HaveItemsStr);
		}

		public IPluginCommand Refresh { get; private set; }

		private void RefreshExecuted(object obj)
		{
			var storage = MethodStorage;
			if (storage == null) return;
			storage.Refresh();
		}

		public IPluginCommand Copy { get; private set; }
		private void CopyExecuted(object obj)
		{
			// Any exception is swallowed, so a failed copy gives no message.
			try
			{
				var method = lstBox.SelectedItem as BasePeripheryMethod;
				if (method == null) return;
				Clipboard.SetText(method.ToBase64String());
			}
			catch (Exception) { }
		}

		public IPluginCommand Paste { get; private set; }
		private void PasteExecuted(object obj)
		{
			try
			{
				var storage = MethodStorage;
				if (storage == null) return;

				var newMethod = MethodStorage.Create() as BasePeripheryMethod;
				if (newMethod == null) return;

				// The Id is cleared first so that a null Id afterwards means the text set none; in
				// that case nothing is added.
				newMethod.Id = null;
				newMethod.FromBase64String(Clipboard.GetText());

				if (newMethod.Id != null)
				{
					// A pasted method always gets a fresh id, so it never clashes with the copied
					// original still in storage.
					newMethod.Id = BasePeripheryMethod.CreateID();
					storage.Add(newMethod);
					lstBox.SelectedItem = newMethod;
				}
				
				// The view is refreshed even when nothing was added.
				var c = CollectionViewSource.GetDefaultView(lstBox.ItemsSource);
				if (c != null)
				{
					c.Refresh();
				}
			}
			catch (Exception) { }
		}

		public IPluginCommand Save { get; private set; }
		private void SaveExecuted(object obj)
		{
			var method = lstBox.SelectedItem as BasePeripheryMethod;
			if (method == null) return;
			_saveFileDialog.FileName = method.Name;
			bool? result = _saveFileDialog.ShowDialog();
			if (result == true)
			{
				// Despite its name, this holds the full file path.
				_saveDirectory = _saveFileDialog.FileName;

				string fText = method.ToBase64String();
				System.IO.File.WriteAllText(_saveDirectory, fText);
			}
		}

		public IPluginCommand Load { get; private set; }
		private void LoadExecuted(object obj)
		{
			// This comes down to _saveDirectory, which is empty until something has been saved.
			_openFileDialog.FileName = (_saveDirectory != string.Empty) ? _saveDirectory : string.Empty;
			bool? result = _openFileDialog.ShowDialog();
			if (result == true)
			{
				// The file is read before the storage is checked, and read errors are not caught
				// here.
				var methodTxt = System.IO.File.ReadAllText(_openFileDialog.FileName);

				var storage = MethodStorage;
				if (storage == null) return;

				var newMethod = MethodStorage.Create() as BasePeripheryMethod;
				if (newMethod == null) return;

				newMethod.Id = null;
				newMethod.FromBase64String(methodTxt);

				// Unlike paste, a loaded method keeps its stored id unless another method in
				// storage already has it.
				if (storage.GetMethodById(newMethod.Id) != null)
					newMethod.Id = BasePeripheryMethod.CreateID();
					
				storage.Add(newMethod);
				lstBox.SelectedItem = newMethod;

				RefreshListBox();
				OnPropertyChanged(HaveItemsStr);
			}
		}

		private void HyperlinkTextBlock_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			Add.Execute(null);
		}

		private readonly List<IPluginCommand> _extCommands = new List<IPluginCommand>();

		/// <summary>
		/// filterId hides one method id. showPlayCommand selects Play, or Save and Load instead.
		/// CreateCommands must run before Commands is enumerated.
		/// </summary>
		public MethodEdit(string filterId, bool showPlayCommand)
		{
			InitializeComponent();
			Loaded += MethodEdit_Loaded;

			_showPlayCommand = showPlayCommand;
			_filterId = filterId;
			lstBox.SelectionChanged += lstBox_SelectionChanged;
			// Re-raises HaveItems whenever ItemsSource is replaced.
			GuiUtils.Subscribe(ItemsControl.ItemsSourceProperty, typeof(ItemsControl), lstBox, ItemsSourceChanged);
			lstBox.ItemTemplate = ASControls.ComboboxItemTemplate;

			CreateCommands();

			if (!_showPlayCommand)
			{
				_saveFileDialog = new Microsoft.Win32.SaveFileDialog();
				_openFileDialog = new Microsoft.Win32.OpenFileDialog();
				FileDialogConfigurator();
			}
		}

		private void MethodEdit_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				RefreshHaveItems();
				RefreshListBox();
			}
			catch (Exception) { }
		}

		private void ItemsSourceChanged(object sender, EventArgs e)
		{
			RefreshHaveItems();
		}

		private void RefreshHaveItems()
		{
			// Raised later through GuiUtils.BeginInvoke rather than inline.
			GuiUtils.BeginInvoke(() => OnPropertyChanged(HaveItemsStr), 1);
		}

		private void lstBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Re-selects the first item whenever the selection drops to none while items remain.
			SelectFirst();
		}

		public void Select(object method)
		{
			lstBox.SelectedItem = method;
			// Also marks the tab as checked, which raises PropertyChanged.
			IsChecked = true;
		}

		private void SelectFirst()
		{
			if (lstBox.SelectedIndex < 0 && lstBox.Items.Count > 0)
			{
				lstBox.SelectedIndex = 0;
			}
		}

		public bool HaveItems
		{
			get
			{
				// Read fresh on each get, so bound views see a change only when HaveItems is
				// raised.
				return lstBox.Items.Count > 0;
			}
		}

		public IMethodStorage MethodStorage
		{
			get { return (IMethodStorage) GetValue(MethodStorageProperty); }
			set { SetValue(MethodStorageProperty, value); }
		}

		public BasePeripheralDevice BasePeripheralDevice
		{
			get { return (BasePeripheralDevice) GetValue(BasePeripheralDeviceProperty); }
			set { SetValue(BasePeripheralDeviceProperty, value); }
		}

		public string TabName
		{
			get { return (string) GetValue(TabNameProperty); }
			set { SetValue(TabNameProperty, value); }
		}

		public VisibilityType VisibilityType { get { return VisibilityType.Always; } }

		public List<IPluginCommand> ExtCommands
		{
			get { return _extCommands; }
		}

		/// <summary>
		/// Order: Play (play mode only), then Add, Remove, Refresh, Copy and Paste, then Save and
		/// Load (non-play mode only), then ExtCommands in list order. Enumeration is lazy, so
		/// commands added to ExtCommands later appear on the next enumeration.
		/// </summary>
		public IEnumerable<IPluginCommand> Commands
		{
			get
			{
				if (_showPlayCommand) yield return Play;

				yield return Add;
				yield return Remove;
				yield return Refresh;

				yield return Copy;
				yield return Paste;

				if (!_showPlayCommand)
				{
					yield return Save;
					yield return Load;
				}

				foreach (var pluginCommand in ExtCommands)
				{
					yield return pluginCommand;
				}
			}
		}

		private bool _isChecked;
		public bool IsChecked
		{
			get { return _isChecked; }
			set
			{
				// Raises the event even when the value is unchanged.
				_isChecked = value;
				OnPropertyChanged("IsChecked");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Everything is accepted unless _filterId is set and the item is a BasePeripheryMethod
		/// with that id; items of other types are always accepted.
		/// </summary>
		private void CollectionViewSourceFilter(object sender, FilterEventArgs e)
		{
			e.Accepted = true;
			if (String.IsNullOrEmpty(_filterId)) return;
			var method = e.Item as BasePeripheryMethod;
			if (method == null) return;
			e.Accepted = method.Id != _filterId;
		}

		public void Dispose()
		{
			// Detaches the list handlers attached in the constructor.
			lstBox.SelectionChanged -= lstBox_SelectionChanged;
			GuiUtils.Subscribe(ItemsControl.ItemsSourceProperty, typeof(ItemsControl), lstBox, ItemsSourceChanged, false);
			MethodViewer.Dispose();
		}
	}
}
