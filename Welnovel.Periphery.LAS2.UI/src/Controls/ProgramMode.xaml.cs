/*
 * Provides a WPF tab for editing program modes: a list of modes (LasUserModes) and, for the
 * selected mode, a tree of AsModeCommand steps nested through their ModeElements collections.
 * Palette items start drags that CreateFromEvent turns into new commands by reflection, and
 * HandleTypedElement places, moves or removes them by walking the tree with one of three
 * ElementOperation delegates. The Commands property hands the host six toolbar commands:
 * start/stop the device, save/open a mode as XML, and add/remove modes. Device is read from the
 * DataContext whenever it changes. Selecting a mode copies it into Device.LasModel.ProgMode, which
 * is what SaveMode writes to disk.
 */
namespace Welnovel.Periphery.LAS2.UI.Controls
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Peripheral.Common.UI;
    using Welnovel.Panel.Periphery.Common.Ui.Helpers;
    using Welnovel.PeripheryPlugin.Common;
    using Welnovel.Periphery.LAS2.Helpers;
    using Welnovel.Periphery.LAS2.UI.Helpers;
    using PluginCommand = Welnovel.Periphery.LAS2.UI.Helpers.PluginCommand;
    using MethodHelper = Welnovel.Periphery.LAS2.Helpers.MethodHelper;
    using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2;
    using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;
    using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData;

    using Microsoft.Win32;

    /// <summary>
    /// Interaction logic for ProgramMode.xaml
    /// </summary>
    public partial class ProgramMode : ITabControl
    {
        // ReSharper disable once InconsistentNaming
        private static readonly string ControlName = "Конструктор режима";

        /// <summary>
        /// Registered under the name "SelectedUserModeId", which differs from the field name; the
        /// SelectedUserModeId CLR wrapper reads and writes through this field, and AddOrUpdateMode
        /// sets it to the MethodId of a mode loaded from file.
        /// </summary>
        public static readonly DependencyProperty SelectedModeIdProperty =
            DependencyProperty.Register("SelectedUserModeId", 
                typeof(string), 
                typeof(ProgramMode),
                new PropertyMetadata(null));

        /// <summary>
        /// Full path of the last file saved in this control; it stays empty until the first save,
        /// and OpenMode uses it to prefill the open dialog.
        /// </summary>
        private string _saveDirectory = "";
        private readonly SaveFileDialog _saveFileDialog;
        private readonly OpenFileDialog _openFileDialog;
        /// <summary>
        /// Background run started by StartModeExecute; StopModeExecute blocks on it after stopping
        /// the device.
        /// </summary>
        private Task task;

        #region Constructors

        /// <summary>
        /// InitializeComponent runs first so that resources declared in the XAML are reachable when
        /// CommandsInitialization calls TryFindResource for the icons; the dialogs must exist
        /// before FileDialogConfigurator sets their properties.
        /// </summary>
        public ProgramMode()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
            CommandsInitialization();
            _saveFileDialog = new SaveFileDialog();
            _openFileDialog = new OpenFileDialog();
            FileDialogConfigurator();
        }

        /// <summary>
        /// One step applied to a single list level of the command tree; returning true tells
        /// HandleTypedElement the job is done and ends its walk.
        /// </summary>
        private delegate bool ElementOperation<in T, in TE, in TC>(T elements, TE element, TC criteria, string option);
        
        /// <summary>
        /// Detaches every handler that CommandsInitialization attached, pair by pair for each of
        /// the six commands.
        /// </summary>
        ~ProgramMode()
        {
            StartModeCommand.OnCanExecute -= StartModeCanExecute;
            StartModeCommand.OnExecute -= StartModeExecute;

            AddModeCommand.OnCanExecute -= AddModeCanExecute;
            AddModeCommand.OnExecute -= AddModeExecute;

            RemoveModeCommand.OnCanExecute -= RemoveModeCanExecute;
            RemoveModeCommand.OnExecute -= RemoveModeExecute;

            StopModeCommand.OnCanExecute -= StopModeCanExecute;
            StopModeCommand.OnExecute -= StopModeExecute;

            SaveModeCommand.OnCanExecute -= SaveModeCanExecute;
            SaveModeCommand.OnExecute -= SaveModeExecuted;

            ReadModeCommand.OnCanExecute -= OpenModeCanExecute;
            ReadModeCommand.OnExecute -= OpenModeExecuted;
        }
        #endregion
        
        #region Commands

        private void SaveModeExecuted(object obj)
        {
            SaveMode();
        }

        private bool SaveModeCanExecute(object obj)
        {
            return true;
        }

        private void OpenModeExecuted(object obj)
        {
            OpenMode();
        }

        private bool OpenModeCanExecute(object obj)
        {
            return true;
        }

        /// <summary>
        /// Both dialogs share the default extension and filter; the save dialog's FileName set here
        /// is replaced by the current mode name each time SaveMode runs.
        /// </summary>
        private void FileDialogConfigurator()
        {
            _saveFileDialog.FileName = Properties.Resources.Mode;
            _saveFileDialog.DefaultExt = Properties.Resources.DefaultFileExtension;
            _saveFileDialog.Filter = Properties.Resources.FilterFilesByExtension;
            _saveFileDialog.Title = Properties.Resources.SavingMethod;
            _openFileDialog.DefaultExt = Properties.Resources.DefaultFileExtension;
            _openFileDialog.Filter = Properties.Resources.FilterFilesByExtension;
            _openFileDialog.Title = Properties.Resources.OpeningMethod;
        }

        public PluginCommand SaveModeCommand { get; private set; }

        public PluginCommand ReadModeCommand { get; set; }

        /// <summary>
        /// Prefills the dialog with the current mode name; after confirmation the chosen path and a
        /// name cut at the first dot are stored on the mode before it is serialized, so the file
        /// holds its own path and name. Example: choosing "Wash.v2.xml" gives MethodName "Wash".
        /// </summary>
        private void SaveMode()
        {
            _saveFileDialog.FileName = Device.LasModel.ProgMode.MethodName;
            if (_saveFileDialog.ShowDialog() == true)
            {
                _saveDirectory = _saveFileDialog.FileName;
                Device.LasModel.ProgMode.MethodPath = _saveDirectory;
                Device.LasModel.ProgMode.MethodName = _saveFileDialog.SafeFileName.Substring(0, _saveFileDialog.SafeFileName.IndexOf(".", StringComparison.Ordinal));
                System.IO.File.WriteAllText(_saveDirectory, SerializerHelper.ToXmlString<LasProgMode>(Device.LasModel.ProgMode));
                ReloadMode(Device.LasModel.ProgMode.MethodName, Device.LasModel.ProgMode.MethodPath);
            }

        }
        
        /// <summary>
        /// Parses the file only when it exists and Device.ProgModes already holds a mode with that
        /// name.
        /// </summary>
        private void ReloadMode(string modeName, string modePath)
        {
            if (System.IO.File.Exists(modePath) && Device.ProgModes.FirstOrDefault(m => m.MethodName == modeName) != null)
            {
                var oldMode = SerializerHelper.FromXmlString<LasProgMode>(System.IO.File.ReadAllText(modePath));
            }
        }

        /// <summary>
        /// Hands the whole ProgModes collection and the loaded mode to Device.UploadingMode, then
        /// points SelectedUserModeId at the loaded mode; a null mode changes nothing.
        /// </summary>
        private void AddOrUpdateMode(LasProgMode mode)
        {
            var selectedMode = Device.ProgModes;
            if (mode == null)
            {
                return;
            }

            Device.UploadingMode(selectedMode, mode);
            SelectedUserModeId = mode.MethodId;
        }

        /// <summary>
        /// Prefills the dialog with the last saved path. Any exception from reading or parsing is
        /// shown in a message box titled with the OpeningMethod resource, and the method returns
        /// without touching the mode list.
        /// </summary>
        private void OpenMode()
        {
            _openFileDialog.FileName = _saveDirectory != string.Empty ? _saveDirectory : string.Empty;
            if (_openFileDialog.ShowDialog() == true)
            {
                LasProgMode mode;
                try
                {
                    mode = SerializerHelper.FromXmlString<LasProgMode>(System.IO.File.ReadAllText(_openFileDialog.FileName));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Properties.Resources.OpeningMethod, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                AddOrUpdateMode(mode);
            }

        }

        /// <summary>
        /// Each command receives an icon, a disabled icon, a display name and its
        /// CanExecute/Execute pair; save, read and start use the same brush for both states, the
        /// others have a separate disabled brush.
        /// </summary>
        private void CommandsInitialization()
        {
            SaveModeCommand = new PluginCommand
                                  {
                                      Icon = TryFindResource("SaveRegimeIcon") as Brush,
                                      DisabledIcon = TryFindResource("SaveRegimeIcon") as Brush,
                                      Name = Properties.Resources.SaveMode
                                  };

            SaveModeCommand.OnCanExecute += SaveModeCanExecute;
            SaveModeCommand.OnExecute += SaveModeExecuted;

            ReadModeCommand = new PluginCommand
                                  {
                                      Icon = TryFindResource("OpenRegimeIcon") as Brush,
                                      DisabledIcon = TryFindResource("OpenRegimeIcon") as Brush,
                                      Name = Properties.Resources.ReadMode
                                  };

            ReadModeCommand.OnCanExecute += OpenModeCanExecute;
            ReadModeCommand.OnExecute += OpenModeExecuted;

            StartModeCommand = new PluginCommand
                                   {
                                       Icon = TryFindResource("PanelStartIcon") as Brush, 
                                       DisabledIcon = TryFindResource("PanelStartIcon") as Brush, 
                                       Name = Properties.Resources.Mode_Apply
                                   };

            StartModeCommand.OnCanExecute += StartModeCanExecute;
            StartModeCommand.OnExecute += StartModeExecute;


            StopModeCommand = new PluginCommand
                                  {
                                      Icon = TryFindResource("PanelStopIcon") as Brush, 
                                      DisabledIcon = TryFindResource("PanelStopDisabledIcon") as Brush, 
                                      Name = Properties.Resources.Mode_Stop
                                  };

            StopModeCommand.OnCanExecute += StopModeCanExecute;
            StopModeCommand.OnExecute += StopModeExecute;

            AddModeCommand = new PluginCommand
                                 {
                                     Icon = TryFindResource("AddInstrSmallIcon") as Brush, 
                                     DisabledIcon = TryFindResource("AddInstrSmallDisabledIcon") as Brush, 
                                     Name = Properties.Resources.Mode_Add
                                 };

            AddModeCommand.OnCanExecute += AddModeCanExecute;
            AddModeCommand.OnExecute += AddModeExecute;

            RemoveModeCommand = new PluginCommand
                                    {
                                        Icon = TryFindResource("DeleteRowSmallIcon") as Brush,
                                        DisabledIcon = TryFindResource("DeleteRowSmallDisabledIcon") as Brush,
                                        Name = Properties.Resources.Mode_Delete
                                    };

            RemoveModeCommand.OnCanExecute += RemoveModeCanExecute;
            RemoveModeCommand.OnExecute += RemoveModeExecute;
        }
        
        /// <summary>
        /// Appends to the end of the given list and always reports success, ignoring criteria and
        /// option, so it only ever touches the list it is handed.
        /// </summary>
        private readonly ElementOperation<ObservableCollection<AsModeCommand>, AsModeCommand, string> _simpleAddOperation 
            = (list, listItem, criteria, option) =>
                  {
                      list.Add(listItem); 
                      return true;
                  };

        /// <summary>
        /// Looks for the target (Id equal to criteria) in this list level only and returns false if
        /// it is absent, so HandleTypedElement goes on searching deeper. "AddModeElement" inserts
        /// the new item in front of the target: with [A, B, C] and criteria B the result is [A,
        /// new, B, C].
        /// </summary>
        private readonly ElementOperation<ObservableCollection<AsModeCommand>, AsModeCommand, string> _addOrInsertOperation 
            = (list, listItem, criteria, option) =>
                  {
                      var index = list.IndexOf(list.FirstOrDefault(x => x.Id == criteria));
                      if (index == -1)
                      {
                          return false;
                      }

                      if (option == "AddModeElement")
                      {
                          list.Insert(index, listItem);
                          return true;
                      }

                      // Nesting only works when the target is a RepeatCommand step. Any other target
                      // returns false, so the walk goes on into deeper levels.
                      if (option == "InsertModeElement" && list[index].CommandId == AsModeCommandId.RepeatCommand)
                      {
                          list[index].ModeElements.Add(listItem);
                          return true;
                      }

                      return false;
                  };

        /// <summary>
        /// Works on one list level only: criteria names the dragged or deleted item, option names
        /// the drop target. An empty or null option removes the item; otherwise both must sit in
        /// the same list, and Move places the item at the target's index. Example: [A, B, C],
        /// criteria A, option C gives Move(0, 2) and [B, C, A].
        /// </summary>
        private readonly ElementOperation<ObservableCollection<AsModeCommand>, AsModeCommand, string> _moveOrRemoveOperation 
            = (list, listItem, criteria, option) =>
                  {
                      var selectedIndex = list.IndexOf(list.FirstOrDefault(x => x.Id == criteria));
                      if (selectedIndex == -1)
                      {
                          return false;
                      }

                      AsModeCommand selectedCommand;

                      if (string.IsNullOrEmpty(option))
                      {
                          selectedCommand = list.FirstOrDefault(x => x.Id == criteria);
                          list.Remove(selectedCommand);
                          return true;
                      }
                      
                      var index = list.IndexOf(list.FirstOrDefault(x => x.Id == option));
                      if (index == -1)
                      {
                          return false;
                      }

                      list.Move(selectedIndex, index);
                      return true;
                  };
        #endregion
        #region Start/Stop mode commands

        public PluginCommand StopModeCommand { get; private set; }

        /// <summary>
        /// Stop is offered only while a device exists, is working, has program mode on and its
        /// channel is connected.
        /// </summary>
        private bool StopModeCanExecute(PluginCommand arg)
        {
            if (Device != null && Device.Work && Device.IsProgModeOn && this.Device.Communication.Channel.IsConnected)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stops the device, then blocks the calling thread until the background run started in
        /// StartModeExecute finishes.
        /// </summary>
        private void StopModeExecute(PluginCommand obj)
        {
            this.Device.Stop();
            task.Wait();
        }

        public PluginCommand StartModeCommand { get; private set; }

        // Определяет условия при которых включается режим
        private bool StartModeCanExecute(PluginCommand arg)
        {
            // Start needs a free scheduler, a connected channel, a device that is not already
            // working, and the device in the Waiting stage.
            if (Device == null || SchedulerFlags.Instance.IsBusy || !Device.Communication.Channel.IsConnected || Device.Work || Device.LasModel.Status.DeviceStage != (int)MethodStage.Waiting)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The selected mode is read here on the UI thread, because WPF controls may only be
        /// accessed from the thread that owns them; only ProgExecute runs on the background task.
        /// If nothing is selected, the device is still started but no mode is executed.
        /// </summary>
        private void StartModeExecute(PluginCommand obj)
        {
            this.Device.Start();
            var userMode = LasUserModes.SelectedItem as LasProgMode;
            task = Task.Factory.StartNew(
                () =>
                    {
                        // Устанавливает режим.
                        if (userMode != null)
                        {
                            this.Device.ProgExecute(userMode.MethodId);
                        }
                    }
                    );
        }

        #endregion
        #region Add/Remove mode commands

        public PluginCommand RemoveModeCommand { get; private set; }

        /// <summary>
        /// Removal needs at least two modes, a LASUserModes item source and a selected mode whose
        /// MethodId differs from the fixed id literal below.
        /// </summary>
        private bool RemoveModeCanExecute(PluginCommand arg)
        {
            if (LasUserModes.Items.Count < 2)
            {
                return false;
            }

            if (!(LasUserModes.ItemsSource is LASUserModes))
            {
                return false;
            }

            var selectedMode = LasUserModes.SelectedItem as LasProgMode;
            return selectedMode != null && selectedMode.MethodId != "{DB35C1C1-DE71-47C6-9F7B-DC33FB22FC0D}";
        }

        /// <summary>
        /// After removal the selection moves to the last remaining mode: with three modes, removing
        /// one leaves Count 2 and SelectedIndex 1.
        /// </summary>
        private void RemoveModeExecute(PluginCommand obj)
        {
            if (LasUserModes.Items.Count < 2)
            {
                return;
            }

            var  selectedModes = LasUserModes.ItemsSource as LASUserModes;
            if (selectedModes == null)
            {
                return;
            }

            var selectedMode = LasUserModes.SelectedItem as LasProgMode;
            if (selectedMode == null)
            {
                return;
            }
            selectedModes.Remove(selectedMode);
            
            LasUserModes.SelectedIndex = selectedModes.Count - 1;
        }

        public PluginCommand AddModeCommand { get; private set; }

        private bool AddModeCanExecute(PluginCommand arg)
        {
            return true;
        }

        /// <summary>
        /// Appends a mode carrying the default name, then passes the whole collection to
        /// MethodHelper.CheckMethodNames.
        /// </summary>
        private void AddModeExecute(PluginCommand obj)
        {
            var selectedModes = LasUserModes.ItemsSource as LASUserModes;
            if (selectedModes == null)
            {
                return;
            }

           selectedModes.Add(new LasProgMode{ MethodName =Properties.Resources.DefaultModeName});

            MethodHelper.CheckMethodNames(selectedModes);
        }
        #endregion
        #region ITabControl

        /// <summary>
        /// Example: with plugin name "LAS" the tab reads the control name followed by " [LAS]".
        /// </summary>
        public string TabName
        {
            get { return $"{ControlName} [{Plugin.PluginName}]"; }
        }

        public VisibilityType VisibilityType
        {
            get { return VisibilityType.Always; }
        }

        Visibility ITabControl.Visibility
        {
            get { return Visibility; }
        }

        /// <summary>
        /// The order of the yields is the order in which the host receives the commands.
        /// </summary>
        public System.Collections.Generic.IEnumerable<IPluginCommand> Commands
        {
            get
            {
                yield return StartModeCommand;
                yield return StopModeCommand;
                yield return SaveModeCommand;
                yield return ReadModeCommand;
                yield return AddModeCommand;
                yield return RemoveModeCommand;
            }
        }

        public bool IsChecked { get; set; }
        #endregion

        #region Properties

        public string SelectedUserModeId
        {
            get { return (string)GetValue(SelectedModeIdProperty); }
            set { SetValue(SelectedModeIdProperty, value); }
        }

        public LASDevice Device { get; private set; }
        #endregion
        #region EventHandlers

        /// <summary>
        /// Device becomes null when the DataContext's "PeripheralDevice" value is not a LASDevice;
        /// most handlers below dereference Device without checking.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.Device = this.DataContext.GetValue("PeripheralDevice") as LASDevice;
        }

        /// <summary>
        /// Palette drag: the TextBlock's Tag holds the AsModeCommandId and its text becomes the
        /// command name. A left-button drag asks for insertion before a target, a right-button drag
        /// for nesting into a target. A StartAnalysisCommand is not offered once the selected mode
        /// is already flagged IsAnalysis.
        /// </summary>
        private void AsCommand_OnMouseMove(object sender, MouseEventArgs e)
        {
            var textBlock = sender as TextBlock;
            if (textBlock != null)
            {
                var selectedMode = this.LasUserModes.SelectedItem as LasProgMode;
                if (selectedMode != null)
                {
                    var id = (AsModeCommandId)textBlock.Tag;
                    if (selectedMode.IsAnalysis && id == AsModeCommandId.StartAnalysisCommand)
                    {
                        return;
                    }
                }

                var data = new DataObject();

                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    data.SetData("CommandId", textBlock.Tag);
                    data.SetData("Name", textBlock.Text);
                    data.SetData("Operation", "AddModeElement");
                    DragDrop.DoDragDrop(textBlock, data, DragDropEffects.Copy);
                }
                else if (e.RightButton == MouseButtonState.Pressed)
                {
                    data.SetData("CommandId", textBlock.Tag);
                    data.SetData("Name", textBlock.Text);
                    data.SetData("Operation", "InsertModeElement");
                    DragDrop.DoDragDrop(textBlock, data, DragDropEffects.Copy);
                }
            }
        }

        /// <summary>
        /// Drop on the general area appends the new command to the top level of the selected mode,
        /// whatever Operation the drag carried. Drop is a bubbling routed event, and
        /// CommandPosition_OnDrop marks it handled, so a drop already placed on a step is not
        /// appended a second time here.
        /// </summary>
        private void AsCommand_OnDrop(object sender, DragEventArgs e)
        {
            if (!e.Handled)
            {
                var command = (AsModeCommand)CreateFromEvent(e);

                if (command != null)
                {
                    var selectedMode = this.LasUserModes.SelectedItem as LasProgMode;
                    if (selectedMode != null)
                    {
                        // Empty criteria and the option are ignored by _simpleAddOperation.
                        _simpleAddOperation(selectedMode.Commands, command, "", "AddModeElement");
                        SetModeAnalysisFlag(command, selectedMode, true);
                    }
                }
            }
        }

        /// <summary>
        /// Releasing the middle button over a step deletes the command whose Id is stored in the
        /// TextBlock's Tag.
        /// </summary>
        private void ModeElement_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            var textBlock = sender as TextBlock;
            if (textBlock != null && e.ChangedButton == MouseButton.Middle && e.MiddleButton == MouseButtonState.Released)
            {
                var id = textBlock.Tag as string;
                this.DeleteCommandById(id);
            }
        }

        private void DeleteCommandById(string id)
        {
            var selectedMode = this.LasUserModes.SelectedItem as LasProgMode;
            if (selectedMode == null)
            {
                return;
            }

            var commands = selectedMode.Commands;
            DeleteCommand(commands, selectedMode, id);
        }

        /// <summary>
        /// Depth-first search: if the id is not at this level, each command's ModeElements is
        /// searched in turn. On a match, the mode's analysis flag is cleared when the removed
        /// subtree contains a StartAnalysisCommand, and the removal itself restarts from the mode's
        /// top-level list, because _moveOrRemoveOperation only acts on the list that holds the
        /// item.
        /// </summary>
        private void DeleteCommand(AsModeCommands commands, LasProgMode mode, string id)
        {
            if (commands == null || mode == null || id == null)
            {
                return;
            }

            var deleted = commands.FirstOrDefault(x => x.Id == id);
            if (deleted == null)
            {
                foreach (var command in commands)
                {
                    this.DeleteCommand(command.ModeElements, mode, id);
                }
            }
            else
            {
                if (ContainsAnalysis(deleted))
                {
                    mode.IsAnalysis = false;
                }
                // The item argument is ignored by the remove operation; Commands[0] exists because
                // the match was found inside this tree. A null option selects removal.
                this.HandleTypedElement(mode.Commands, mode.Commands[0], id, this._moveOrRemoveOperation, "ModeElements", null);
            }
        }

        /// <summary>
        /// Reorder drag: carries the step's Id and the "Position"/"Change" marker; it has no
        /// CommandId, so CreateFromEvent yields null for it.
        /// </summary>
        private void CommandPosition_OnMouseMove(object sender, MouseEventArgs e)
        {
            var textBlock = sender as TextBlock;
            if (textBlock != null && e.LeftButton == MouseButtonState.Pressed)
            {
                var data = new DataObject();
                data.SetData("Id", textBlock.Tag);
                data.SetData("Position", "Change");

                DragDrop.DoDragDrop(textBlock, data, DragDropEffects.Copy);
            }
        }

        /// <summary>
        /// The drop target's Tag is its command Id and becomes the operation's target. Palette
        /// drags with "AddModeElement" insert before the target anywhere in the tree,
        /// "InsertModeElement" nests inside the target only when it is a RepeatCommand, and reorder
        /// drags move the dragged step to the target's position within the same list.
        /// </summary>
        private void CommandPosition_OnDrop(object sender, DragEventArgs e)
        {
            if (!e.Handled)
            {
                var textBlock = sender as TextBlock;
                var criteria = e.Data.GetData("Id") as string;
                var position = e.Data.GetData("Position") as string;
                var operation = e.Data.GetData("Operation") as string;

                if (textBlock == null)
                {
                    e.Handled = true;
                    return;
                }

                var option = (string)textBlock.Tag;

                var selectedMode = this.LasUserModes.SelectedItem as LasProgMode;
                if (selectedMode == null)
                {
                    return;
                }

                var asModeCommand = this.CreateFromEvent(e) as AsModeCommand;
                if (operation == "AddModeElement")
                {
                    this.HandleTypedElement(selectedMode.Commands, asModeCommand, option, _addOrInsertOperation, "ModeElements", "AddModeElement");
                    SetModeAnalysisFlag(asModeCommand, selectedMode, true);
                }
                else if (operation == "InsertModeElement")
                {
                    if (asModeCommand != null)
                    {
                        // HandleTypedElement returns nothing, so this wrapper records whether any
                        // call succeeded; the analysis flag is set only when the command was
                        // really nested.
                        var inserted = false;
                        ElementOperation<ObservableCollection<AsModeCommand>, AsModeCommand, string> insertOperation = (list, item, crit, opt) =>
                            {
                                var done = _addOrInsertOperation(list, item, crit, opt);
                                inserted |= done;
                                return done;
                            };
                        this.HandleTypedElement(selectedMode.Commands, asModeCommand, option, insertOperation, "ModeElements", "InsertModeElement");
                        if (inserted)
                        {
                            SetModeAnalysisFlag(asModeCommand, selectedMode, true);
                        }
                    }
                }
                else if (criteria != null && position == "Change")
                {
                    // Here criteria is the dragged step's Id and option the target's Id;
                    // asModeCommand is null for reorder drags and unused by the move.
                    this.HandleTypedElement(selectedMode.Commands, asModeCommand, criteria, _moveOrRemoveOperation, "ModeElements", option);
                }
            }

            // Marked handled so the outer AsCommand_OnDrop skips this drop as it bubbles.
            e.Handled = true;
        }

        /// <summary>
        /// True when the command or any command nested below it, at any depth, is a
        /// StartAnalysisCommand.
        /// </summary>
        private static bool ContainsAnalysis(AsModeCommand command)
        {
            return command.CommandId == AsModeCommandId.StartAnalysisCommand
                || (command.ModeElements != null && command.ModeElements.Any(x => ContainsAnalysis(x)));
        }

        /// <summary>
        /// Only a StartAnalysisCommand changes the flag; any other command leaves IsAnalysis as it
        /// was.
        /// </summary>
        private void SetModeAnalysisFlag(AsModeCommand command, LasProgMode mode, bool value)
        {
            if (command.CommandId == AsModeCommandId.StartAnalysisCommand)
            {
                mode.IsAnalysis = value;
            }
        }

        /// <summary>
        /// Looks the name up in the assembly that defines tp; it yields null when no such type
        /// exists there.
        /// </summary>
        public Type GetType(Type tp, string strFullyQualifiedName)
        {
            return Assembly.GetAssembly(tp).GetType(strFullyQualifiedName);
        }

        /// <summary>
        /// Requires the type to have a public constructor taking the name and the id, in that
        /// order.
        /// </summary>
        public IAsModeCommand GetAsModeCommandInstance(Type type, string name, string id)
        {
            return (IAsModeCommand) Activator.CreateInstance(type, name, id);
        }

        /// <summary>
        /// For each element of the list the operation is tried on the whole list, and the walk
        /// returns as soon as it succeeds. Returning right after the change also keeps this foreach
        /// from continuing over a collection it has just modified. Otherwise the collection named
        /// by field is read from the element by reflection and searched recursively. An empty
        /// top-level list runs no operation at all, so nothing is inserted.
        /// </summary>
        private void HandleTypedElement<T>(ObservableCollection<T> elements, T el, string criteria, ElementOperation<ObservableCollection<T>, T, string> modeElementOperation, string field, string option)
        {
            foreach (var element in elements)
            {
                if (modeElementOperation(elements, el, criteria, option))
                {
                    return;
                }

                var prop = element.GetType().GetProperty(field);
                if (prop != null)
                {
                    var nestedCollection = prop.GetValue(element, null);
                    this.HandleTypedElement(nestedCollection as ObservableCollection<T>, el, criteria, modeElementOperation, field, option);
                }
            }
        }

        /// <summary>
        /// Maps the enum member's name to a class of the same name in the Helpers namespace of
        /// AsModeCommand's assembly; for example RepeatCommand resolves to
        /// "...Helpers.RepeatCommand". Each new command gets a fresh Guid as its Id, and the method
        /// returns null when the id or the name is missing or no class matches.
        /// </summary>
        private IAsModeCommand CreateFromEvent(DragEventArgs e)
        {
            var id = e.Data.GetData("CommandId") as AsModeCommandId?;
            var name = e.Data.GetData("Name") as string;
            if (id != null && !string.IsNullOrEmpty(name))
            {
                var typeName = Enum.GetName(typeof(AsModeCommandId), id);
                Type itemType = GetType(typeof(AsModeCommand), "Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers." + typeName);
                if (itemType == null)
                {
                    return null;
                }
               
                var item = GetAsModeCommandInstance(itemType, name, Guid.NewGuid().ToString());
                return item;
            }

            return null;
        }

        /// <summary>
        /// Fires on both hide and show; only becoming visible selects a mode.
        /// </summary>
        private void ProgramMode_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!true.Equals(e.NewValue))
            {
                return;
            }

            this.SelectFirstMode();
        }

        private void SelectFirstMode()
        {
            // Selects the first mode only when nothing is selected yet and the list is not empty.
            if (this.LasUserModes.SelectedIndex < 0 && this.LasUserModes.Items.Count > 0)
            {
                this.LasUserModes.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Copies the selection into Device.LasModel.ProgMode, which SaveMode serializes; a cleared
        /// selection keeps the previous mode.
        /// </summary>
        private void LasUserModes_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selector = sender as ListBox;
            if (selector == null)
            {
                return;
            }

            var selectedMode = selector.SelectedItem as LasProgMode;
            if (selectedMode == null)
            {
                return;
            }

            this.Device.LasModel.ProgMode = selectedMode;
        }

        /// <summary>
        /// Button handler that shares its name with the recursive DeleteCommand; the compiler picks
        /// the right one by parameter types. The Id comes from the button's Tag.
        /// </summary>
        private void DeleteCommand(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                var id = button.Tag as string;
                this.DeleteCommandById(id);
            }
        }
        #endregion
    }
}
