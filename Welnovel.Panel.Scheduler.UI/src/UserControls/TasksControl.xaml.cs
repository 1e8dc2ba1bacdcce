/*
 * Shows a scheduler event's tasks in the GrdSequence data grid and turns plugin commands, clicks,
 * drags and selection changes into edits of the bound SchedulerEvent and its tasks. Selection
 * drives most flows: selecting analysis tasks marks their sample infos as selected and starts a
 * ChangeTracker per task. It also arms a short timer that refreshes the parent SchedulerControl's
 * tabs, and a tracked edit is then copied to every other selected task while their trackers are
 * paused. Peripheral-plugin columns are added and removed as tasks change plugin, and a static
 * event emitter keeps every control instance's columns in step. Copy and paste share a static
 * buffer across instances, and method-related edits reload sample parameters from chromatogram
 * method files on disk. Several handlers move between the GUI thread and worker threads through
 * PanelThreadHelper, so the order of Invoke and QueueUserWorkItem calls matters.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Project;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Auditing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Communication;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.InterCom;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.Scheduler.Communication;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.Tasks.Analysis;
using Welnovel.Panel.Scheduler.UI.Helpers;
using Welnovel.Panel.UI.Common.Helpers;
using Microsoft.Win32;
using ColumnId = Welnovel.Panel.Scheduler.UI.Helpers.ColumnId;
using ChangeTracker = Welnovel.Panel.UI.Common.Helpers.ChangeTracker;
using DragDropListEventArgs = Welnovel.Panel.UI.Common.Helpers.DragDropListEventArgs;
using Serializer = Welnovel.Panel.Common.Primitives.Helpers.Serializer;
using PropertyChangedEventArgsEx = Welnovel.Panel.Common.Helpers.PropertyChangedEventArgsEx;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    /// <summary>
    ///     Interaction logic for TasksControl.xaml
    /// </summary>
    public partial class TasksControl : ICommandSourceControl, IWeakEventListener
    {
        /// <summary>
        /// Registered with a default of All, so both row and column headers show unless a host sets
        /// another value.
        /// </summary>
        public static readonly DependencyProperty HeadersVisibilityProperty =
            DependencyProperty.Register("HeadersVisibility", typeof (DataGridHeadersVisibility), typeof (TasksControl),
                                        new PropertyMetadata(DataGridHeadersVisibility.All));

        /// <summary>
        /// ControlVisibleChanged sets this to a new 32-hex-digit GUID on every show and every hide,
        /// so anything bound to it sees a changed value each time the visibility flips.
        /// </summary>
        public static readonly DependencyProperty StateGuidProperty = DependencyProperty.Register(
            "StateGuid", typeof (string), typeof (TasksControl), new PropertyMetadata(default(string)));

        /// <summary>
        /// Static and shared by every TasksControl. RaiseUpdateColumns raises on it, and each
        /// instance registered in the constructor receives the event in ReceiveWeakEvent, so a
        /// plugin change seen by one control rebuilds the plugin columns in all of them.
        /// </summary>
        private static readonly TasksControlEventEmitter _columnsEventEmitter = new TasksControlEventEmitter();

        /// <summary>
        /// CreateCommands fills the add, delete, copy, paste and paste-text command fields from the
        /// control's resources; only the delete-event command is constructed in code.
        /// </summary>
        private PluginCommand _addRowsCommand;
        private PluginCommand _deleteRowsCommand;
        private PluginCommand _deleteEventCommand;
        private PluginCommand _copyRowsCommand;
        private PluginCommand _pasteRowsCommand;
        private PluginCommand _pastePasteFromTextClipBoardCommand;

        /// <summary>
        /// Holds one ChangeTracker per task that was selected. StartWatcher disposes and replaces
        /// any existing entry, deleting rows removes and disposes entries, and hiding the control
        /// disposes and clears all of them.
        /// </summary>
        private readonly ConcurrentDictionary<SchedulerTask, ChangeTracker> _watchers =
            new ConcurrentDictionary<SchedulerTask, ChangeTracker>();

        /// <summary>
        /// Static, so rows copied in one control instance can be pasted into any other. It stores
        /// references to the selected task objects, and a paste passes them to the event's
        /// AddCloned.
        /// </summary>
        private static SchedulerTask[] _tasksClipboardBuffer;

        /// <summary>
        /// Both are one-shot timers. Each Change(due, 0) call restarts the countdown, so a burst of
        /// requests collapses into a single callback. The callbacks run on a thread-pool thread and
        /// marshal back to the GUI with PanelThreadHelper.Invoke.
        /// </summary>
        private readonly Timer _adornerInvalidator;
        private readonly Timer _updateHostTimer;

        /// <summary>
        /// Task whose tabs the debounced host update shows. Selection and plugin-combo changes set
        /// it, deselecting that task clears it, and the _updateHostTimer callback reads it.
        /// </summary>
        private SchedulerTask _lastSelectedTask;

        public DataGridHeadersVisibility HeadersVisibility
        {
            get { return (DataGridHeadersVisibility) GetValue(HeadersVisibilityProperty); }
            set { SetValue(HeadersVisibilityProperty, value); }
        }

        public string StateGuid
        {
            get { return (string) GetValue(StateGuidProperty); }
            set { SetValue(StateGuidProperty, value); }
        }

        /// <summary>
        /// Static per-plugin cache of column controls; RemoveColumns indexes it by plugin to learn
        /// which column names each plugin contributes.
        /// </summary>
        internal static readonly ColumnControlsCache Cache = new ColumnControlsCache();

        public static readonly DependencyProperty TasksProperty = DependencyProperty.Register("Tasks",
                                                                                              typeof (
                                                                                                  ObservableCollection
                                                                                                      <SchedulerTask>),
                                                                                              typeof (TasksControl),
                                                                                              new FrameworkPropertyMetadata
                                                                                                  (null));

        /// <summary>
        /// UpdateTaskRow, AllowDrop, CreateAnalyzes, AddRowsCommandExecuted and the expand and
        /// collapse handlers work on this collection, whereas AddTask and the column logic read
        /// GrdSequence.ItemsSource.
        /// </summary>
        public ObservableCollection<SchedulerTask> Tasks
        {
            get { return (ObservableCollection<SchedulerTask>) GetValue(TasksProperty); }
            set { SetValue(TasksProperty, value); }
        }

        public static readonly DependencyProperty SelectedTaskProperty = DependencyProperty.Register("SelectedTask",
                                                                                                     typeof (SchedulerTask
                                                                                                         ),
                                                                                                     typeof (
                                                                                                         TasksControl),
                                                                                                     new PropertyMetadata
                                                                                                         (null));

        public SchedulerTask SelectedTask
        {
            get { return (SchedulerTask) GetValue(SelectedTaskProperty); }
            set { SetValue(SelectedTaskProperty, value); }
        }

        /// <summary>
        /// Filters the grid's selection down to task objects, which drops any non-task item such as
        /// the grid's new-item placeholder.
        /// </summary>
        public IEnumerable<SchedulerTask> SelectedTasks
        {
            get { return GrdSequence.SelectedItems.OfType<SchedulerTask>(); }
        }

        /// <summary>
        /// Exposed through Commands. CreateCommands fills it in a fixed order: the extended
        /// add-task menu, delete rows, sort events, and the add-task menu.
        /// </summary>
        private readonly ObservableCollection<object> _commands = new ObservableCollection<object>();

        /// <summary>
        /// InitializeComponent must run before CreateCommands, because CreateCommands reads the
        /// XAML resources and the named menu elements. The adorner timer created first only
        /// references InvalidateAdornerAction and stays idle until Change is called.
        /// </summary>
        public TasksControl()
        {
            _adornerInvalidator = new Timer(o => PanelThreadHelper.Invoke(InvalidateAdornerAction));
            InitializeComponent();
            CreateCommands();
            // Registers with the weak event manager through IWeakEventListener, so the static
            // emitter does not keep this control alive.
            TasksControlColumnsEventsManager.AddListener(_columnsEventEmitter, this);
            // Created without a due time, so it stays idle until UpdateHostAsync arms it. The
            // callback reads _lastSelectedTask on the timer thread and does nothing if a
            // deselection cleared it in the meantime.
            _updateHostTimer = new Timer(
                o =>
                    {
                        if (_lastSelectedTask != null)
                        {
                            PanelThreadHelper.Invoke(() => UpdateTabs(_lastSelectedTask));
                        }
                    });
        }

        /// <summary>
        /// Resources are looked up with 'as', so a missing or differently typed entry leaves the
        /// field null instead of throwing.
        /// </summary>
        private void CreateCommands()
        {
            PluginCommand commandX;

            _addRowsCommand = Resources["AddRowsCommand"] as PluginCommand;
            _deleteRowsCommand = Resources["DeleteRowsCommand"] as PluginCommand;

            // Built in code with handlers that allow deletion only when the parent scheduler keeps
            // at least one other event.
            _deleteEventCommand = new PluginCommand();
            _deleteEventCommand.CanExecute += DeleteEventCommandCanExecute;
            _deleteEventCommand.Execute += DeleteEventCommandExecuted;

            _copyRowsCommand = Resources["CopyRowsCommand"] as PluginCommand;

            _pasteRowsCommand = Resources["PasteRowsCommand"] as PluginCommand;

            _pastePasteFromTextClipBoardCommand = Resources["PasteFromTextClipBoard"] as PluginCommand;

            // Clearing first keeps the list from growing if CreateCommands runs again.
            _commands.Clear();

            _commands.Add(AddTaskExMenu);
            _commands.Add(DeleteRowsCommand);

            commandX = Resources["SortEventsCommand"] as PluginCommand;
            _commands.Add(commandX);

            _commands.Add(AddTaskMenu);
        }

        public PluginCommand AddRowsCommand
        {
            get { return _addRowsCommand; }
        }

        public PluginCommand DeleteRowsCommand
        {
            get { return _deleteRowsCommand; }
        }

        public PluginCommand DeleteEventCommand
        {
            get { return _deleteEventCommand; }
        }

        public PluginCommand CopyRowsCommand
        {
            get { return _copyRowsCommand; }
        }

        public PluginCommand PasteRowsCommand
        {
            get { return _pasteRowsCommand; }
        }

        public PluginCommand PasteFromTextClipBoardCommand
        {
            get { return _pastePasteFromTextClipBoardCommand; }
        }

        /// <summary>
        /// Inserts the buffered tasks at the selected row index; with no selection, SelectedIndex
        /// is -1 and that value is passed on to AddCloned as is.
        /// </summary>
        private void PasteRowsCommandExecuted(IPluginCommand arg1, object arg2)
        {
            var evnt = DataContext as SchedulerEvent;
            if (evnt == null)
            {
                return;
            }
            if (_tasksClipboardBuffer != null)
            {
                if (_tasksClipboardBuffer != null) evnt.AddCloned(_tasksClipboardBuffer, GrdSequence.SelectedIndex);
            }
        }

        /// <summary>
        /// Stays enabled after any copy in any instance, because the buffer is static and nothing
        /// here resets it to null.
        /// </summary>
        private bool PasteRowsCommandCanExecute(IPluginCommand arg1, object arg2)
        {
            return _tasksClipboardBuffer != null;
        }

        /// <summary>
        /// Walks Items rather than SelectedItems so the buffer keeps grid order instead of click
        /// order; for example, selecting row 5 and then row 2 stores them as 2, 5. Contains is a
        /// linear search over the selection for each row.
        /// </summary>
        private void CopyRowsCommandExecuted(IPluginCommand arg1, object arg2)
        {
            _tasksClipboardBuffer = GrdSequence.Items.Cast<object>().ToList().Where((item) => GrdSequence.SelectedItems.Contains(item)).OfType<SchedulerTask>().ToArray();               
        }

        private bool CopyRowsCommandCanExecute(IPluginCommand arg1, object arg2)
        {
            return GrdSequence.SelectedItems.OfType<SchedulerTask>().ToArray().Length > 0;
        }

        /// <summary>
        /// Only the confirm callback deletes anything. After removing the event it calls
        /// UpdateHost(null), which refreshes the parent's tabs with no task.
        /// </summary>
        private void DeleteEventCommandExecuted(IPluginCommand command, object arg2)
        {
            MessageHelper.Confirm(Properties.Resources.RemoveEvent, Ph.P(),
                                  () =>
                                      {
                                          DeleteEvent(DataContext as SchedulerEvent);
                                          UpdateHost(null);
                                      }, () => { });
        }

        /// <summary>
        /// Requires the event to belong to a Scheduler that has more than one event, so this
        /// command can never leave the scheduler with zero events.
        /// </summary>
        private bool DeleteEventCommandCanExecute(IPluginCommand command, object arg2)
        {
            var evnt = DataContext as SchedulerEvent;
            if (evnt == null)
            {
                return false;
            }
            var parent = evnt.GetParent<Model.Scheduler>();
            if (parent == null)
            {
                return false;
            }
            return parent.Events.Count > 1;
        }

        /// <summary>
        /// Selected analysis tasks in Processing status are left out without notice; for example,
        /// selecting three rows where one is processing removes only two.
        /// </summary>
        private void DeleteRowsCommandExecuted(IPluginCommand command, object arg2)
        {
            MessageHelper.Confirm(Properties.Resources.RemoveSelectedTasks, Ph.P(),
                                  () =>
                                      {
                                          var tasks =
                                              GrdSequence.SelectedItems.OfType<SchedulerTask>().Where(
                                                  i =>
                                                  !(i is AnalysisTask) ||
                                                  ((AnalysisTask) i).Status != SchedulerTaskStatus.Processing).ToArray();

                                          var evnt = DataContext as SchedulerEvent;
                                          if (evnt == null)
                                          {
                                              return;
                                          }

                                          // Trackers are removed and disposed before the rows go,
                                          // so no change notification from a leaving task is
                                          // copied onto the remaining selection.
                                          tasks.ProcessAll(i =>
                                              {
                                                  ChangeTracker watcher;
                                                  if (_watchers.TryRemove(i, out watcher))
                                                  {
                                                      StopWatcher(watcher);
                                                  }
                                              });

                                          tasks.ProcessAll(i => evnt.Tasks.Remove(i));

                                          // Selects the new last task, or clears the selection
                                          // when the event has no tasks left.
                                          GrdSequence.SelectedItem = evnt.Tasks.LastOrDefault();

                                          var control = this.GetVisualParent<SchedulerControl>();
                                          if (control != null)
                                          {
                                              control.UpdateDevicesTabs();
                                          }
                                      }, () => { });
        }

        /// <summary>
        /// Requires a bound event and a non-empty selection. While the scheduler is busy, editing
        /// is refused only when its settings ask for the sequence to be frozen during processing.
        /// </summary>
        private bool DeleteRowsCommandCanExecute(IPluginCommand command, object arg2)
        {
            var evnt = DataContext as SchedulerEvent;
            if (evnt == null)
            {
                return false;
            }
            var scheduler = evnt.GetParent<Model.Scheduler>();
            if (scheduler.Settings.DisableSequenceEditingWhenProcessing && scheduler.IsBusy)
            {
                return false;
            }
            return GrdSequence.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Commits a pending row edit and leaves edit mode as the grid unloads, so a value typed
        /// into a cell is not lost when the grid goes away.
        /// </summary>
        private void TasksGridUnloaded(object sender, RoutedEventArgs e)
        {
            var grididdgrd = sender as DataGrid;
            if (grididdgrd != null)
            {
                grididdgrd.CommitEdit( DataGridEditingUnit.Row, true);
            }
        }

        /// <summary>
        /// Loaded can fire more than once. SubscribeTasks and the width handlers detach before they
        /// attach, so repeated loads leave a single handler of each kind per column and per task.
        /// </summary>
        private void ControlLoaded(object o, RoutedEventArgs e)
        {
            if (GrdSequence == null)
            {
                return;
            }
            // ItemsSource replacement raises no routed event; a DependencyPropertyDescriptor
            // value-changed handler lets the control notice a new list and hook it through
            // SubscribeTasks.
            var source = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty,
                                                                   typeof (DataGrid));
            source.AddValueChanged(GrdSequence, GrdSequenceSourceChanged);
            SubscribeTasks();

            // A column width change redraws the adorners at once, without going through the 500 ms
            // debounce timer.
            var widthProperty = DependencyPropertyDescriptor.FromProperty(DataGridColumn.ActualWidthProperty, typeof(DataGridColumn));
            foreach(var column in GrdSequence.Columns)
            {
                widthProperty.RemoveValueChanged(column, ColumnWidthPropertyChanged);
                widthProperty.AddValueChanged(column, ColumnWidthPropertyChanged);
            }
            
            InvalidateAdorner();
        }

        private void ColumnWidthPropertyChanged(object sender, EventArgs e)
        {
            InvalidateAdornerAction();
        }

        /// <summary>
        /// Debounced: each call pushes the due time 500 ms ahead, so the adorners repaint once,
        /// half a second after the last request.
        /// </summary>
        private void InvalidateAdorner()
        {
            _adornerInvalidator.Change(500, 0);
        }

        /// <summary>
        /// Broadcasts a column update for the current source, hooks each analysis task's
        /// PropertyChanged to follow plugin switches, and hooks the collection to follow added and
        /// removed rows. Removing each handler before adding it makes repeated calls idempotent.
        /// </summary>
        private void SubscribeTasks()
        {
            if (GrdSequence.ItemsSource == null)
            {
                return;
            }

            RaiseUpdateColumns();
            GrdSequence.ItemsSource.OfType<AnalysisTask>().ToArray().ProcessAll(t =>
            {
                t.PropertyChanged -= TaskPropertyChanged;
                t.PropertyChanged += TaskPropertyChanged;
            });

            var incc = GrdSequence.ItemsSource as INotifyCollectionChanged;
            if (incc != null)
            {
                incc.CollectionChanged -= AnalysisCollectionChanged;
                incc.CollectionChanged += AnalysisCollectionChanged;
            }
        }

        /// <summary>
        /// Counterpart of SubscribeTasks that detaches the same handlers but broadcasts no column
        /// update.
        /// </summary>
        private void UnsubscribeTasks()
        {
            if (GrdSequence.ItemsSource == null)
            {
                return;
            }

            GrdSequence.ItemsSource.OfType<AnalysisTask>().ToArray().ProcessAll(t =>
            {
                t.PropertyChanged -= TaskPropertyChanged;
            });

            var incc = GrdSequence.ItemsSource as INotifyCollectionChanged;
            if (incc != null)
            {
                incc.CollectionChanged -= AnalysisCollectionChanged;
            }
        }

        /// <summary>
        /// Runs for every add, remove, move or replace on the row collection. RaiseUpdateColumns is
        /// called once per affected analysis task, so adding three tasks broadcasts three column
        /// rebuilds before the single debounced adorner repaint.
        /// </summary>
        private void AnalysisCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                e.OldItems.OfType<AnalysisTask>().ProcessAll(t =>
                    {
                        RaiseUpdateColumns();
                        t.PropertyChanged -= TaskPropertyChanged;
                    });
            }
            if (e.NewItems != null)
            {
                e.NewItems.OfType<AnalysisTask>().ProcessAll(t =>
                                {
                                    RaiseUpdateColumns();
                                    t.PropertyChanged -= TaskPropertyChanged;
                                    t.PropertyChanged += TaskPropertyChanged;
                                });
            }
            InvalidateAdorner();
        }

        /// <summary>
        /// Only PropertyChangedEventArgsEx carries the previous value, so plain notifications are
        /// ignored, and among extended ones only "PeripheralPlugin" matters. A newly assigned
        /// plugin triggers a full column broadcast, and the old plugin's columns are then dropped
        /// if no remaining task uses them.
        /// </summary>
        private void TaskPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var args = e as PropertyChangedEventArgsEx;
            if (args == null)
            {
                return;
            }
            if (args.PropertyName != "PeripheralPlugin")
            {
                return;
            }
            var task = sender as AnalysisTask;
            if (task != null && task.PeripheralPlugin != null)
            {
                RaiseUpdateColumns();
            }
            var plugin = args.OldValue as IPeripheralPlugin;
            if (plugin != null)
            {
                RemoveColumns(plugin);
            }
        }

        private void GrdSequenceSourceChanged(object sender, EventArgs e)
        {
            SubscribeTasks();
        }

        /// <summary>
        /// Runs on the GUI thread. Each column the old plugin offered is checked by name against
        /// the cached column lists of every plugin still assigned to a task. For example, if
        /// plugins A and B both offer a column named "Tray", switching a task from A to C keeps
        /// "Tray" while any task still uses B, and removes it otherwise.
        /// </summary>
        private void RemoveColumns(IPeripheralPlugin plugin)
        {
            PanelThreadHelper.Invoke(() =>
                {
                    if (plugin == null)
                    {
                        return;
                    }
                    var currentColumns = Cache[plugin].ToArray();

                    var allPlugins =
                        GrdSequence.ItemsSource.OfType<AnalysisTask>().ToArray().Where(t => t.PeripheralPlugin != null)
                                   .Select(t => t.PeripheralPlugin).ToArray();

                    foreach (IColumnControl columnControl in currentColumns)
                    {
                        if (!allPlugins.Any(p => Cache[p].Any(c => c.Name == columnControl.Name)))
                        {
                            RemoveColumn(columnControl.Name);
                        }
                    }
                });
        }

        /// <summary>
        /// Columns are matched by header text, which is the name AddColumns uses as the header.
        /// </summary>
        private void RemoveColumn(string name)
        {
            var column = GrdSequence.Columns.FirstOrDefault(c => Equals(c.Header, name));
            if (column == null)
            {
                return;
            }
            GrdSequence.Columns.Remove(column);
        }
               
        /// <summary>
        /// Visits every analysis task that has a plugin; because AddColumns skips headers that
        /// already exist, tasks sharing a plugin add nothing after the first.
        /// </summary>
        private void AddColumns()
        {
            if (GrdSequence == null || GrdSequence.ItemsSource == null)
            {
                return;
            }
            foreach (var task in GrdSequence.ItemsSource.OfType<AnalysisTask>().ToArray().Where(t => t.PeripheralPlugin != null))
            {
                AddColumns(task.PeripheralPlugin);
            }
        }

        /// <summary>
        /// Runs on the GUI thread and asks the plugin's UI part, looked up by plugin id, for its
        /// column controls. Each name not already present as a header becomes a new SchedulerColumn
        /// tagged with the control's id through the ColumnId attached property. Nothing is added
        /// when no UI is registered for the id.
        /// </summary>
        private void AddColumns(IPeripheralPlugin plugin)
        {
            if (plugin == null)
            {
                return;
            }

            PanelThreadHelper.Invoke(() =>
                {
                    var pluginUI = PeripheralPluginUIManager.Instance[plugin.Id];
                    if (pluginUI == null)
                    {
                        return;
                    }
                    foreach (IColumnControl columnControl in pluginUI.GetColumnsControl().ToArray())
                    {
                        DataGridColumn column =
                            GrdSequence.Columns.FirstOrDefault(c => (c.Header as string) == columnControl.Name);
                        if (column == null)
                        {
                            column = new SchedulerColumn {Header = columnControl.Name};
                            column.SetValue(ColumnId.IdProperty, columnControl.Id);
                            GrdSequence.Columns.Add(column);
                        }
                    }
                });
        }

      
        /// <summary>
        /// Selection changes from selectors nested in cells, such as combo boxes, bubble up with a
        /// different OriginalSource and are ignored here.
        /// </summary>
        private void AnalysisSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!Equals(e.OriginalSource, GrdSequence))
            {
                return;
            }
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                var tasks = e.AddedItems.OfType<SchedulerTask>().ToArray();

                // The extra delegates log any exception under a fixed identifier, one for marking
                // sample infos and one for the whole per-task step.
                tasks.OfType<AnalysisTask>().ProcessAll(t =>
                                                          {
                                                              t.SampleInfos.ProcessAll(s =>
                                                                                       s.IsSelected = true,
                                                                                       exception =>
                                                                                       EventsLogger.Error(this, exception,
                                                                                                          "{2dad5a96-a4cd-473a-93f8-04195bf5fffd}"));
                                                              // Each newly selected analysis task gets a tracker,
                                                              // so later edits to it are copied to the rest of the
                                                              // selection by WatcherChanged.
                                                              StartWatcher(t);
                                                          },
                                                    exception => EventsLogger.Error(this, exception,
                                                                                    "{2fd8a3f3-bd9f-4d9e-800c-07b755b25871}"));

                // The last added item becomes the task whose tabs are shown; the refresh waits 50
                // ms, so rapid selection changes update the tabs only once.
                _lastSelectedTask = tasks.LastOrDefault();

                UpdateHostAsync();
            }
            // Deselected analysis tasks lose their IsSelected marks and stop forwarding changes;
            // their tracker objects stay in _watchers until replaced or until the control hides.
            if (e.RemovedItems != null && e.RemovedItems.Count > 0)
            {
                e.RemovedItems.OfType<AnalysisTask>().ToArray().ProcessAll(t =>
                {
                    t.SampleInfos.ProcessAll(s =>
                        s.IsSelected = false);
                    StopWatcher(t);
                    if (t == _lastSelectedTask)
                    {
                        _lastSelectedTask = null;
                    }
                });
            }
            var evnt = DataContext as SchedulerEvent;
            if (evnt == null)
            {
                return;
            }
            // Device state is recomputed on every grid selection change while an event is bound,
            // whether rows were added or removed.
            evnt.UpdateDevices();
        }

        /// <summary>
        /// Any previous tracker for the same task is disposed first, so a task never has two
        /// trackers raising Changed into this control.
        /// </summary>
        private void StartWatcher(SchedulerTask task)
        {
            ChangeTracker watcher;
            if (_watchers.TryGetValue(task, out watcher))
            {
                StopWatcher(watcher);
            }
            watcher = new ChangeTracker(task, null, 3);
            _watchers[task] = watcher;
            watcher.Changed += WatcherChanged;
        }

        /// <summary>
        /// Detaches before disposing, so a notification raised during disposal is not handled.
        /// </summary>
        private void StopWatcher(ChangeTracker watcher)
        {
            watcher.Changed -= WatcherChanged;
            watcher.Dispose();
        }

        /// <summary>
        /// Only rows whose containers have already been generated are touched, so with row
        /// virtualization off-screen rows keep their current selection. Generated non-analysis rows
        /// are deselected, and analysis rows take the filter's answer.
        /// </summary>
        public void SelectTasks(Func<AnalysisTask, bool> filter)
        {
            for (var i = 0; i < GrdSequence.Items.Count; i++)
            {
                var container = (DataGridRow)GrdSequence.ItemContainerGenerator.ContainerFromIndex(i);
                if(container != null)
                {
                    container.IsSelected = false;
                    var task = container.DataContext as AnalysisTask;
                    if(task != null)
                    {
                        container.IsSelected = filter(task);
                    }
                }
            }
        }

        /// <summary>
        /// Pauses forwarding without disposing: the handler is detached while the tracker stays in
        /// _watchers, and a later StartWatcher disposes and replaces it.
        /// </summary>
        private void StopWatcher(SchedulerTask task)
        {
            ChangeTracker watcher;
            if (_watchers.TryGetValue(task, out watcher))
            {
                watcher.Changed -= WatcherChanged;
            }
        }

        /// <summary>
        /// Copies an edit to the whole selection. It acts only on the GUI thread, only while
        /// visible, and only for property-change notifications other than IsSelected. Sample-info
        /// edits are copied by reflection to every sample info of the other selected tasks and may
        /// reload method data; any other edit is copied through ChangeTracker, using path arg3, to
        /// every selected task.
        /// </summary>
        private void WatcherChanged(object sender, EventArgs e, string arg3)
        {
            if (!PanelThreadHelper.IsGuiThread())
            {
                return;
            }
            if (!IsVisible)
            {
                return;
            }
            var ex = e as PropertyChangedEventArgs;
            if (ex == null)
            {
                return;
            }
            // This control sets IsSelected on sample infos itself during selection, so that
            // property is not copied across the selection.
            if (ex.PropertyName == "IsSelected")
            {
                return;
            }
            var evnt = DataContext as SchedulerEvent;
            if (evnt != null)
            {
                evnt.UpdateDevices();
            }

            var info = sender as AnalysisSampleInfo;

            // Every selected task's tracker is paused during the copy, so the writes made here do
            // not re-enter this handler and cascade; the finally block restarts them even when a
            // copy throws.
            var patients = GrdSequence.SelectedItems.OfType<SchedulerTask>().ToArray();

            patients.ProcessAll(StopWatcher);
            try
            {
                if (info != null)
                {
                    // Leaves out the task that owns the edited info. For example, changing
                    // SampleName on an info of task A copies it to every info of selected tasks B
                    // and C, but not to A's other infos.
                    CopyValue(info, patients.OfType<AnalysisTask>()
                                            .Where(t => !t.SampleInfos.Contains(info))
                                            .SelectMany(t => t.SampleInfos)
                                            .Cast<object>().ToArray(), ex.PropertyName);

                    var ownerTask = info.Owner as AnalysisTask;
                    // Method parameter loading applies only when the info belongs to an analysis
                    // task and names a project.
                    if (ownerTask != null && !string.IsNullOrEmpty(info.Project))
                    {
                        if (ex.PropertyName == "Method" && !string.IsNullOrEmpty(info.Method) && evnt != null)
                        {
                            var scheduler = evnt.GetParent<Model.Scheduler>();
                            if (scheduler != null)
                            {
                                int settings;
                                // The chosen copy settings are kept in scheduler storage under a
                                // fixed key; when the entry is absent or not an integer,
                                // SampleInfoCopySettings.All is the starting choice.
                                if (!int.TryParse(scheduler.Storage["{97cd5e18-441d-42b5-8ccc-c8bd04a90b2f}"], out settings))
                                {
                                    settings = (int) SampleInfoCopySettings.All;
                                }
                                // The dialog runs on a worker thread. The local settings variable
                                // is captured by the getter and setter lambdas, so the editable
                                // items read and write the same value, and it is saved back to
                                // storage only when the dialog is accepted.
                                PanelThreadHelper.QueueUserWorkItem(() =>
                                    {
                                        Func<SampleInfoCopySettings> getValue = () => (SampleInfoCopySettings)settings;
                                        Action<SampleInfoCopySettings> setValue = s => settings = (int)s;
                                        if (MessageHelper.Edit(Properties.Resources.TransferPassportParameters,
                                            Enum.GetValues(typeof(SampleInfoCopySettings)).OfType<SampleInfoCopySettings>().Where(v => (int) v != 0xFFFF).Select(
                                                s => new SampleInfoCopyEditableItem(getValue, setValue, s)).ToArray()))
                                        {
                                            // The owner's method file is loaded once and the
                                            // returned package is reused for each selected task's
                                            // first info that names the same method, so the file
                                            // is not read again per task.
                                            var package = CopyMethodParamsToAnalysis(ownerTask, info, true, (SampleInfoCopySettings) settings);
                                            patients.OfType<AnalysisTask>().Select(
                                                    t => new { Task = t, Info = t.SampleInfos.FirstOrDefault(si => si.Method == info.Method) }).Where(t => t.Info != null).ToArray().
                                                    ProcessAll(t => CopyMethodParamsToAnalysis(t.Task, t.Info, package, (SampleInfoCopySettings)settings));
                                            scheduler.Storage["{97cd5e18-441d-42b5-8ccc-c8bd04a90b2f}"] = settings.ToString();
                                        } 
                                    });
                            }
                        }
                        // A name that exists as a file is used as is, and otherwise it is resolved
                        // inside the project; only the analysis time is taken from the instrument
                        // method file.
                        if (ex.PropertyName == "InstrumentMethod")
                        {
                            var instrumentMethod = info.InstrumentMethod;
                            var methodFileName = File.Exists(instrumentMethod)? instrumentMethod : Project.GetMethodFullName(info.Project, instrumentMethod);
                            if (!string.IsNullOrEmpty(methodFileName) && File.Exists(methodFileName))
                            {
                                SampleInfoHelper.LoadFromChromatogram(info, methodFileName, s => s, s => 0,
                                                                      SampleInfoCopySettings.AnalysisTime);
                            }
                        }
                    }

                    // Returning here skips the generic copy below for sample-info edits; the
                    // finally block still restarts the trackers.
                    return;
                }

                // The value is read once from the sender using the notification's property name
                // and written to each selected task using the tracker's path argument arg3.
                var value = ChangeTracker.GetValue(sender, ex.PropertyName);
                patients.ProcessAll(s =>
                                        ChangeTracker.SetValue(s, arg3, value));
            }
            finally
            {
                patients.ProcessAll(StartWatcher);
            }
        }

        /// <summary>
        /// Returns the loaded package so callers can reuse it. It returns null when the task has no
        /// SchedulerManager parent, when loadFromFile is false, or when the method file cannot be
        /// found. Per-mode analysis times come from the manager's instrument for the task's start
        /// channel.
        /// </summary>
        private ChromatogramPackage CopyMethodParamsToAnalysis(AnalysisTask task, AnalysisSampleInfo sampleInfo, bool loadFromFile = true, SampleInfoCopySettings settings = SampleInfoCopySettings.All)
        {
            var manager = task.GetParent<SchedulerManager>();
            if (manager == null)
            {
                return null;
            }
            if (loadFromFile)
            {
                var methodFileName = sampleInfo.GetMethodName();
                // A method name that exists as a file is used directly; otherwise it is resolved
                // as a method within the sample info's project.
                var methodFullName = File.Exists(methodFileName) ? methodFileName : Project.GetMethodFullName(sampleInfo.Project, methodFileName);
                if (string.IsNullOrEmpty(methodFullName) || !File.Exists(methodFullName))
                {
                    return null;
                }
                return SampleInfoHelper.LoadFromChromatogram(sampleInfo, methodFullName, s => s,
                                                             s => manager.Instrument.GetModeAnalysisTime(s, task.StartChannel), settings);
            }
            return null;
        }

        /// <summary>
        /// Applies an already loaded package without reading the disk, and does nothing when the
        /// package is null, for example because the source method file was missing.
        /// </summary>
        private void CopyMethodParamsToAnalysis(AnalysisTask task, AnalysisSampleInfo info, ChromatogramPackage package, SampleInfoCopySettings settings = SampleInfoCopySettings.All)
        {
            var manager = task.GetParent<SchedulerManager>();
            if (manager == null || package == null)
            {
                return;
            }
            SampleInfoHelper.LoadFromChromatogram(info, package.Chromatogram, s => s,
                                                  s => manager.Instrument.GetModeAnalysisTime(s, task.StartChannel), settings);
        }

        /// <summary>
        /// Returns early when the task has no manager, the info has no instrument method, or the
        /// method file does not exist on disk.
        /// </summary>
        private void CopyAnalysisTime(AnalysisTask task, AnalysisSampleInfo sampleInfo)
        {
            var manager = task.GetParent<SchedulerManager>();
            if (manager == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(sampleInfo.InstrumentMethod))
            {
                return;
            }

            var methodFileName = MethodHelper.GetInstrumentMethodFileName(sampleInfo);
            if (string.IsNullOrEmpty(methodFileName) || !File.Exists(methodFileName))
            {
                return;
            }

            SampleInfoHelper.LoadFromChromatogram(new AnalysisSampleInfo(), methodFileName, s => s,
                                                  s => manager.Instrument.GetModeAnalysisTime(s, task.StartChannel), SampleInfoCopySettings.AnalysisTime | SampleInfoCopySettings.Extras );
        }

        /// <summary>
        /// Copies one property, found by name on the source's runtime type, to each target; names
        /// that are unknown, read-only or write-only are skipped. The same source value is written
        /// to every target.
        /// </summary>
        private void CopyValue(object source, object[] target, string path)
        {
            var prop = source.GetType().GetProperty(path);
            if(!(prop != null && prop.CanWrite && prop.CanRead))
            {
                return;
            }
            foreach (object item in target)
            {
                prop.SetValue(item, prop.GetValue(source, null), null);
            }
        }

        /// <summary>
        /// Synchronous refresh of the parent SchedulerControl's group-action and device tabs.
        /// </summary>
        internal void UpdateHost(SchedulerTask task)
        {
            UpdateTabs(task);
        }

        /// <summary>
        /// Arms the 50 ms one-shot timer; calls made within 50 ms of each other restart it, so only
        /// one refresh runs, for the latest _lastSelectedTask.
        /// </summary>
        internal void UpdateHostAsync()
        {
            _updateHostTimer.Change(50, 0);
        }

        /// <summary>
        /// Does nothing when the control is not inside a SchedulerControl.
        /// </summary>
        private void UpdateTabs(SchedulerTask task)
        {
            var control = this.GetVisualParent<SchedulerControl>();
            if (control == null)
            {
                return;
            }
            control.UpdateGroupActionsTabs(task);
            control.UpdateDevicesTabs();
        }
                   
        /// <summary>
        /// Group actions are shared per event: the event holds one instance per ActionId, created
        /// from the matching plugin on first use, and each selected task stores only that
        /// instance's Id, added once. For example, applying the same action to row 1 and later to
        /// row 2 still creates a single event-level instance.
        /// </summary>
        private void AddGroupAction(SchedulerGroupAction action)
        {
            var @event = DataContext as SchedulerEvent;
            if (@event == null)
            {
                return;
            }
            var clone = @event.GroupActions.FirstOrDefault(ga => ga.ActionId == action.ActionId);
            if (clone == null)
            {
                var source =
                    GroupActionsPluginManager.Instance.Plugins.FirstOrDefault(p => p.ActionId == action.ActionId);
                @event.GroupActions.Add(clone = source.CreateInstance());
            }
            foreach (var task in GrdSequence.SelectedItems.OfType<SchedulerTask>().ToArray())
            {
                if (!task.GroupActions.Contains(clone.Id))
                {
                    task.GroupActions.Add(clone.Id);
                }
            }
            InvalidateAdorner();
            UpdateHost(GrdSequence.SelectedItem as SchedulerTask);
        }

        /// <summary>
        /// Only unlinks the selected tasks; the event-level instance remains for any other task
        /// that refers to it.
        /// </summary>
        private void RemoveGroupAction(SchedulerGroupAction action)
        {
            var @event = DataContext as SchedulerEvent;
            if (@event == null)
            {
                return;
            }
            var eventGroupAction = @event.GroupActions.FirstOrDefault(ga => ga.ActionId == action.ActionId);
            if (eventGroupAction == null)
            {
                return;
            }
            foreach (var task in GrdSequence.SelectedItems.OfType<SchedulerTask>().ToArray())
            {
                task.GroupActions.Remove(eventGroupAction.Id);
            }
            InvalidateAdorner();
            UpdateHost(GrdSequence.SelectedItem as SchedulerTask);
        }

        /// <summary>
        /// Repaints every adorner on the enclosing SchedulerEventControl, and ends quietly when
        /// there is no such parent, adorner layer or adorner.
        /// </summary>
        private void InvalidateAdornerAction()
        {
            var view = this.GetVisualParent<SchedulerEventControl>();
            if (view == null)
            {
                return;
            }
            var layer = AdornerLayer.GetAdornerLayer(view);
            if (layer == null)
            {
                return;
            }
            var adorners = layer.GetAdorners(view);
            if (adorners == null)
            {
                return;
            }
            adorners.ProcessAll((Adorner a) => a.InvalidateVisual());
        }

        /// <summary>
        /// Removes the event from its parent Scheduler's list; an event without a Scheduler parent
        /// is left in place.
        /// </summary>
        private void DeleteEvent(SchedulerEvent @event)
        {
            var scheduler = @event.GetParent<Model.Scheduler>();
            if (scheduler == null)
            {
                return;
            }
            scheduler.Events.Remove(@event);
        }

        /// <summary>
        /// The button works as a toggle: clicking it again in the cell where the popup is open
        /// closes the popup. DataContext is cleared before it is set, so the popup rebinds even
        /// when the same object is set again. Tag receives the selected items of type
        /// AnalysisSampleInfo, which ChannelsSelectorClosed later updates.
        /// </summary>
        private void ChannelsEditorClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn == null)
            {
                return;
            }
            // Handled stays false, so the click still reaches the grid, which lets it select the
            // row.
            e.Handled = false;

            if (Equals(PopChannelsSelector.PlacementTarget, btn.GetVisualParent<DataGridCell>()))
            {
                PopChannelsSelector.IsOpen = false;
                PopChannelsSelector.PlacementTarget = null;
                return;
            }

            PopChannelsSelector.DataContext = null;
            PopChannelsSelector.DataContext = btn.DataContext;
            PopChannelsSelector.PlacementTarget = ((Button)sender).GetVisualParent<DataGridCell>();
            PopChannelsSelector.IsOpen = true;
            PopChannelsSelector.Tag = GrdSequence.SelectedItems.OfType<AnalysisSampleInfo>().ToArray();
        }

        private void MethodEditorClosed(object sender, EventArgs e)
        {
            var popup = sender as Popup;
            if (popup == null)
            {
                return;
            }
            popup.PlacementTarget = null;
        }

        /// <summary>
        /// On close, the channels picked for the edited info are copied to every info stored in
        /// Tag, and PlacementTarget is reset so that the next click opens the popup instead of
        /// toggling it closed.
        /// </summary>
        private void ChannelsSelectorClosed(object sender, EventArgs e)
        {
            var popup = sender as Popup;
            if (popup == null)
            {
                return;
            }
            var info = popup.DataContext as AnalysisSampleInfo;
            if (info != null)
            {
                var items = popup.Tag as IEnumerable<AnalysisSampleInfo>;
                if (items != null)
                {
                    foreach (var si in items)
                    {
                        si.Channels = info.Channels;
                    }
                }
            }
            popup.PlacementTarget = null;
        }

        private void MethodEditorClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn == null)
            {
                return;
            }
            e.Handled = false;

            if (Equals(PopMethodEditor.PlacementTarget, btn.GetVisualParent<DataGridCell>()))
            {
                PopMethodEditor.IsOpen = false;
                PopMethodEditor.PlacementTarget = null;
                return;
            }

            PopMethodEditor.DataContext = null;
            PopMethodEditor.DataContext = btn.DataContext;
            PopMethodEditor.PlacementTarget = ((Button)sender).GetVisualParent<DataGridCell>();
            PopMethodEditor.IsOpen = true;
        }

        /// <summary>
        /// Clears the method on all of the owning task's sample infos, not only on the one that was
        /// clicked.
        /// </summary>
        private void ClearMethodClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as FrameworkElement;
            if (btn == null)
            {
                return;
            }
            var info = btn.DataContext as AnalysisSampleInfo;
            if (info == null)
            {
                return;
            }
            var task = info.Owner as AnalysisTask;
            if (task == null)
            {
                return;
            }
            task.SampleInfos.ProcessAll(si => si.Method = null);
        }

        private void InstrumentMethodEditorClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn == null)
            {
                return;
            }
            e.Handled = false;

            if (Equals(PopInstrumentMethodEditor.PlacementTarget, btn.GetVisualParent<DataGridCell>()))
            {
                PopInstrumentMethodEditor.IsOpen = false;
                PopInstrumentMethodEditor.PlacementTarget = null;
                return;
            }

            PopInstrumentMethodEditor.DataContext = null;
            PopInstrumentMethodEditor.DataContext = btn.DataContext;
            PopInstrumentMethodEditor.PlacementTarget = ((Button)sender).GetVisualParent<DataGridCell>();
            PopInstrumentMethodEditor.IsOpen = true;
        }

        /// <summary>
        /// Each selected analysis task gets a copy of its last sample info, or of a new empty one,
        /// made by a serialize-and-deserialize round trip so the new info shares no objects with
        /// the old. UpdateTaskRow then forces the row to rebuild.
        /// </summary>
        private void AddSampleInfoCommandExecuted(IPluginCommand pluginCommand, object o)
        {
            foreach (var task in GrdSequence.SelectedItems.OfType<AnalysisTask>().ToArray())
            {
                if (task == null)
                {
                    return;
                }
                var info = task.SampleInfos.LastOrDefault() ?? new AnalysisSampleInfo();
                info = Serializer.DeserializeFromString<AnalysisSampleInfo>(Serializer.SerializeToStrig(info));
                task.SampleInfos.Add(info);
                UpdateTaskRow(task);
            }
        }

        /// <summary>
        /// Removing and reinserting the task at the same index makes the grid regenerate the row,
        /// for example to show a changed number of sample infos. The remove and add notifications
        /// also reach AnalysisCollectionChanged like a real insertion.
        /// </summary>
        private void UpdateTaskRow(SchedulerTask task)
        {
            var index = Tasks.IndexOf(task);
            Tasks.RemoveAt(index);
            Tasks.Insert(index, task);
        }

        private bool AddSamleInfoCommandCanExecute(IPluginCommand pluginCommand, object o)
        {
            return GrdSequence.SelectedItems.OfType<AnalysisTask>().Any();
        }

        /// <summary>
        /// Every task keeps at least one sample info, so tasks with only one are skipped and the
        /// last info is removed from the others.
        /// </summary>
        private void RemoveSampleInfoCommandExecuted(IPluginCommand pluginCommand, object o)
        {
            foreach (var task in GrdSequence.SelectedItems.OfType<AnalysisTask>().ToArray())
            {
                if (task == null || task.SampleInfos.Count < 2)
                {
                    continue;
                }
                task.SampleInfos.Remove(task.SampleInfos.Last());
                UpdateTaskRow(task);
            }
        }

        /// <summary>
        /// Enabled only when every selected analysis task has more than one info, which is stricter
        /// than the execute path, where single-info tasks are skipped.
        /// </summary>
        private bool RemoveSamleInfoCommandCanExecute(IPluginCommand pluginCommand, object o)
        {
            var tasks = GrdSequence.SelectedItems.OfType<AnalysisTask>().ToArray();
            if (tasks.Any())
            {
                return tasks.All(t => t.SampleInfos.Count > 1);
            }
            return false;
        }

        /// <summary>
        /// Creates a new task from the clicked template, inserts it above the selected row (or
        /// appends it when nothing is selected), and selects it. It does nothing unless ItemsSource
        /// is an ObservableCollection&lt;SchedulerTask&gt;.
        /// </summary>
        private void AddTask(object sender, RoutedEventArgs e)
        {
            var btn = sender as FrameworkElement;
            if (btn == null)
            {
                return;
            }
            var task = btn.DataContext as SchedulerTask;
            if (task == null)
            {
                return;
            }

            var clone = task.CreateInstance();

            var tasks = GrdSequence.ItemsSource as ObservableCollection<SchedulerTask>;
            if (tasks == null)
            {
                return;
            }

            var index = GrdSequence.SelectedIndex;
            if (index >= 0)
            {
                tasks.Insert(index, clone);
            } else
            {
                tasks.Add(clone);
            }
            

            GrdSequence.SelectedItem = clone;
        }

        private readonly ObservableCollection<TabItem> _tabs = new ObservableCollection<TabItem>();

        /// <summary>
        /// Menu items that carry a Command are left to that command. The Tag gives the number of
        /// tasks to add: below 100 they are added directly, and at 100 or more a dialog starting at
        /// 10 asks for the count. The whole step runs on a worker thread.
        /// </summary>
        private void AddAnalysisTask(object sender, RoutedEventArgs e)
        {
            var mitem = sender as MenuItem;
            if (mitem == null || mitem.Command != null)
            {
                return;
            }
            var count = Convert.ToInt32(mitem.Tag);
            PanelThreadHelper.QueueUserWorkItem(() =>
                {
                    if (count < 100)
                    {
                        CreateAnalyzes(count, (i, task) => { });
                    }
                    else
                    {
                        count = 10;
                        if (MessageHelper.Edit(
                            Properties.Resources.TasksControl_AddAnalysisTask_AddTasks,
                            new[]
                                {
                                    new EditableItem<int>(
                                        Properties.Resources.TasksControl_AddAnalysisTask_Add,
                                        () => count, i => count = i, Properties.Resources.TasksControl_AddAnalysisTask_Analyzes)
                                }))
                        {
                            CreateAnalyzes(count, (i, task) => { }); 
                        }
                        
                    }
                });
        }

        /// <summary>
        /// Works in three stages. A GUI-thread Invoke gathers the event, a template task and an
        /// empty list. A worker thread builds count tasks into that private list, and a final
        /// Invoke adds them to the event on the GUI thread with IsNew set. Building into a private
        /// list keeps the bound collection untouched off the GUI thread.
        /// </summary>
        private void CreateAnalyzes(int count, Action<int, AnalysisTask> action)
        {
            if (count <= 0)
            {
                return;
            }
            SchedulerEvent evnt = null;
            AnalysisTask current = null;
            IList<SchedulerTask> tasks = null;          
            PanelThreadHelper.Invoke(() =>
                {
                    evnt = DataContext as SchedulerEvent;
                    // The template is the selected analysis task, or else the last analysis task;
                    // with neither, CreateAnalysis makes default tasks.
                    current = GrdSequence.SelectedItem as AnalysisTask ??
                              Tasks.OfType<AnalysisTask>().LastOrDefault();
                    tasks = new List<SchedulerTask>();
                });
            if (evnt == null)
            {
                return;
            }
            PanelThreadHelper.QueueUserWorkItem(() =>
                {
                    // Integer division: for example, a count of 3 gives 33 per step, so progress
                    // reaches 99 before the reset to 0, and a count above 100 gives 0 per step.
                    var currentPercent = 100/count;
                    ProgressHelper.Percents = 0;
                    try
                    {
                        using (var stream = new MemoryStream())
                        {
                            if (current != null)
                            {
                                // The template is serialized once; each iteration rewinds the
                                // stream and deserializes a fresh copy, so every new task is a
                                // separate object.
                                SchedulerSerializer.Serialize(current, stream);
                            }
                            for (var i = 0; i < count; i++)
                            {
                                stream.Position = 0;

                                // Since tasks is the private list, each new task serves as 'last'
                                // for the next one, so vial numbers keep climbing within a batch.
                                var task = CreateAnalysis(evnt, current == null ? null : stream, tasks);
                                if (task != null)
                                {
                                    action(i, task);
                                }

                                ProgressHelper.Percents = currentPercent*(i + 1);
                            }
                        }
                        PanelThreadHelper.Invoke(() =>
                            {
                                tasks.ProcessAll(t =>
                                    {
                                        t.IsNew = true;
                                        evnt.Tasks.Add(t);
                                    });
                            });
                    }
                    finally
                    {
                        // Progress returns to 0 even when creating or adding the tasks throws.
                        ProgressHelper.Percents = 0;
                    }               
                });
        }

        private void AddGroupActionClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as FrameworkElement;
            if (btn == null)
            {
                return;
            }
            var action = btn.DataContext as SchedulerGroupAction;
            if (action == null)
            {
                return;
            }
            AddGroupAction(action);
        }

        private void RemoveGroupActionClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as FrameworkElement;
            if (btn == null)
            {
                return;
            }
            var action = btn.DataContext as SchedulerGroupAction;
            if (action == null)
            {
                return;
            }
            RemoveGroupAction(action);
        }

        private void ColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            UpdateHost(GrdSequence.SelectedItem as SchedulerTask);
        }

        /// <summary>
        /// Waits 100 ms on a worker thread before asking for the debounced repaint, giving the grid
        /// time to lay out the reordered columns.
        /// </summary>
        private void DataGridColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
        {
            PanelThreadHelper.QueueUserWorkItem(() =>
                {
                    Thread.Sleep(100);
                    PanelThreadHelper.BeginInvoke(InvalidateAdorner);
                });
        }

        #region Dragging events

        /// <summary>
        /// Refuses to drag tasks that are processing and analysis tasks with any sync point on a
        /// sync line, so a synchronized group cannot be broken up by reordering.
        /// </summary>
        private void AllowDrag(object sender, DragDropListEventArgs e)
        {
            var task = e.DragItem as SchedulerTask;
            var at = task as AnalysisTask;

            e.CanDo = task != null && task.Status != SchedulerTaskStatus.Processing &&
                      (at == null || at.SyncPoints.All(sp => sp.SyncLineId == null));
        }

        /// <summary>
        /// Drops are refused inside a synchronized block unless the target row is the first of the
        /// tasks sharing its sync lines; for example, with rows 3 to 5 synchronized, a drop at row
        /// 3 is allowed while one at 4 or 5 is refused. Position 0 and positions at or beyond Count
        /// - 1 skip this check.
        /// </summary>
        private void AllowDrop(object sender, DragDropListEventArgs e)
        {
            var dragTask = e.DragItem as SchedulerTask;

            e.CanDo = false;
            e.Handled = true;

            if (e.InsertPosition != 0 && e.InsertPosition < Tasks.Count - 1)
            {
                var insertPosTask = Tasks[e.InsertPosition];
                // Collects every task that shares a sync line with the task at the insert
                // position, ordered by row index, so tasks[0] is the top row of that synchronized
                // block.
                var tasks = Tasks.Where(t => t.SyncPoints.Any(sp => sp.SyncLineId != null && insertPosTask.SyncPoints.Any(s => s.SyncLineId == sp.SyncLineId))).OrderBy(t => Tasks.IndexOf(t)).ToArray();
                if (tasks.Length > 0 && tasks[0] != insertPosTask)
                {
                    return;
                }
            }
            e.CanDo = dragTask != null;
        }
        #endregion

        #region Command

      
        /// <summary>
        /// Enabled for any non-empty selection; execution passes the selected tasks to the event's
        /// AddCloned without a position, unlike paste.
        /// </summary>
        private bool CloneCommandCanExecute(IPluginCommand arg1, object arg2)
        {
            return GrdSequence.SelectedItems.Count > 0;
        }

        private void CloneCommandExecuted(IPluginCommand arg1, object arg2)
        {
            var @event = DataContext as SchedulerEvent;
            if (@event == null)
            {
                return;
            }
            var tasks = GrdSequence.SelectedItems.OfType<SchedulerTask>().ToArray();
            @event.AddCloned(tasks);
        }

        private bool AddRowsCommandCanExecute(IPluginCommand arg1, object arg2)
        {
            return true;
        }

        /// <summary>
        /// Adds one default analysis task straight into Tasks on the GUI thread, then refreshes the
        /// parent's device tabs.
        /// </summary>
        private void AddRowsCommandExecuted(IPluginCommand arg1, object arg2)
        {
            CreateAnalysis(DataContext as SchedulerEvent, null, Tasks);

            var control = this.GetVisualParent<SchedulerControl>();
            if (control != null)
            {
                control.UpdateDevicesTabs();
            }
        }

        /// <summary>
        /// Builds one analysis task: a fresh default instance without a template stream, otherwise
        /// a copy deserialized from it. If the target list already holds an analysis task, the vial
        /// is advanced from the last one, and an auto-incrementing device shared with that task
        /// advances its settings. Sync points and connections are then cleared so the new task
        /// never joins the template's sync lines, and the task is appended to tasks.
        /// </summary>
        private AnalysisTask CreateAnalysis(SchedulerEvent @event, MemoryStream current, ICollection<SchedulerTask> tasks)
        {
            // Times each creation for the info log written at the end.
            _testWatch.Reset();
            _testWatch.Start();
            if (@event == null || tasks == null)
            {
                return null;
            }
            var last = tasks.OfType<AnalysisTask>().LastOrDefault();
            AnalysisTask value = null;
            value = current == null
                        ? TaskPluginManager.Instance["AnalysisTask"].CreateInstance() as AnalysisTask
                        : SchedulerSerializer.Deserialize<AnalysisTask>(current);
            if (value == null)
            {
                return null;
            }

            // Only fresh default instances take the scheduler's default plugin id, direct
            // connection and peripheral number; template copies keep the template's values.
            if (current == null)
            {
                var scheduler = value.GetParent<Model.Scheduler>();
                if (scheduler != null)
                {
                    value.PeripheralPluginId = scheduler.Settings.DefaultPluginId;
                    value.PeripheralConnection = scheduler.Settings.DefaultDirectConnection;
                    value.PeripheralNumber = scheduler.Settings.DefaultPeripheralNumber;
                }
            }

            if (last != null)
            {
                // Vial.Compile expands the previous task's vial text, and the new task's Vials
                // becomes the last compiled vial's number plus one.
                var vial = Vial.Compile(last.Vials).LastOrDefault();

                if (vial != null)
                {
                    value.Vials = (vial.Number + 1).ToString() ?? "";
                }
                // The device increment applies only when both tasks refer to the same peripheral
                // device object.
                if (last.PeripheralDevice == value.PeripheralDevice)
                {
                    var incrDevice = last.PeripheralDevice as IPeripheralAutoIncrementingDevice;
                    if (incrDevice != null)
                    {
                        incrDevice.Increment(last.PeripheralSettings, value.PeripheralSettings);
                    }
                }
            }
            value.SyncPoints.ProcessAll(sp =>
                {
                    sp.SyncLineId = null;
                    sp.SyncLine = null;
                });

            // Clearing the connections together with the sync line ids leaves the new task with no
            // links to other tasks.
            value.SyncPointsConnections.Items.Clear();

            tasks.Add(value);
            _testWatch.Stop();
            EventsLogger.Info(this, "Add Task Time {0}", _testWatch.Elapsed.TotalMilliseconds);
            return value;
        }

        #endregion

        public ObservableCollection<object> Commands
        {
            get { return _commands; }
        }

        public ObservableCollection<TabItem> Tabs
        {
            get { return _tabs; }
        }

        /// <summary>
        /// A plugin chosen inside a row makes that row's task the one whose tabs the debounced
        /// refresh shows.
        /// </summary>
        private void PluginSelected(object sender, SelectionChangedEventArgs e)
        {
            var fe = sender as FrameworkElement;
            if (fe == null)
            {
                return;
            }
            _lastSelectedTask = fe.DataContext as SchedulerTask;
            UpdateHostAsync();
        }

        /// <summary>
        /// Every show or hide gives a new StateGuid. On hide, all trackers are disposed and
        /// dropped, so no edits are copied across the selection while the control is hidden;
        /// selections made after showing again start new trackers.
        /// </summary>
        private void ControlVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            StateGuid = Guid.NewGuid().ToString("N");
            if (!true.Equals(e.NewValue))
            {
                _watchers.ProcessAll(w => StopWatcher(w.Value));
                _watchers.Clear();
            }
        }

        /// <summary>
        /// The connected devices list comes from the task's SchedulerManager when the combo's
        /// visibility changes, so it reflects the devices known at that moment.
        /// </summary>
        private void ConnectedDevicesComboVisibleChanged(object sender, RoutedEventArgs routedEventArgs)
        {
            var combo = sender as ComboBox;
            if (combo == null)
            {
                return;
            }

            var task = combo.DataContext as AnalysisTask;
            if(task == null)
            {
                return;
            }
            var manager = task.GetParent<SchedulerManager>();
            if (manager == null)
            {
                return;
            }
            combo.ItemsSource = manager.ConnectedDevices;
        }                   

        /// <summary>
        /// Only picks made with the drop-down open count, so a selection set by binding does not
        /// rewrite the task. Direct channels set TCP or serial connection parameters, instrument
        /// channels set the device number, and the plugin id is set in every accepted case.
        /// </summary>
        private void ConnectedDevicesComboxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combo = sender as ComboBox;
            if(combo == null || !combo.IsDropDownOpen)
            {
                return;
            }
            var kv = e.AddedItems.OfType<KeyValuePair<IPeripheralDevice, IPeripheralPlugin>>().FirstOrDefault();
            
            if(kv.Key == null)
            {
                return;
            }

            var task = combo.DataContext as AnalysisTask;
            if(task == null)
            {
                return;
            }

            var cc = kv.Key.Communication.Channel as DirectPeripheralChannel;
            var icc = kv.Key.Communication.Channel as InstrumentPeripheralChannel;
            if (cc != null)
            {
                var clientTcp = cc.Client as ClientTcp;
                var clientCom = cc.Client as ClientCom;
                if (clientTcp != null)
                {
                    task.PeripheralConnection = new ConnectionParameters
                        {
                            Address = BitConverter.ToUInt32(clientTcp.Ip.GetAddressBytes(), 0),
                            Port = clientTcp.Port,
                            ConnectionType = ConnectionType.Ethernet
                        };
                }
                if (clientCom != null)
                {
                    task.PeripheralConnection = new ConnectionParameters
                        {
                            ComPort = Convert.ToInt32(clientCom.Port.Replace("COM", "")),
                            ConnectionType = ConnectionType.Serial
                        };
                }
            }
            if(icc != null)
            {
                task.PeripheralNumber = icc.DataParam.Id.DeviceNumber;
            }
            task.PeripheralPluginId = kv.Value.Id;
            UpdateHost(GrdSequence.SelectedItem as AnalysisTask);
        }

        private bool CommandRunImmediatelyCanExecute(IPluginCommand sender, object arg2)
        {
            return true;
        }

        /// <summary>
        /// Flags only the grid's SelectedItem as high priority, even when several rows are
        /// selected.
        /// </summary>
        private void CommandRunImmediatelyExecuted(IPluginCommand sender, object arg2)
        {
            var at = GrdSequence.SelectedItem as AnalysisTask;
            if (at == null)
            {
                return;
            }

            at.IsHighPriority = true;
        }

        /// <summary>
        /// Synchronizing needs at least two analysis tasks, none already on a sync line, all with
        /// the same plugin id and the same number of sync points, each on a different peripheral
        /// device, and together forming a contiguous block of rows.
        /// </summary>
        private bool CommandSynchronizeCanExecute(IPluginCommand command, object param)
        {
            var selectedItems = GrdSequence.SelectedItems.OfType<AnalysisTask>().ToArray();
            if (selectedItems.Length < 2)
            {
                return false;
            }
            if (selectedItems.SelectMany(sp => sp.SyncPoints).Any(sp => sp.SyncLineId != null))
            {
                return false;
            }
            if (selectedItems.Any(i => i.PeripheralPluginId != selectedItems[0].PeripheralPluginId))
            {
                return false;
            }
            if(selectedItems.Any(i => i.SyncPoints.Count != selectedItems[0].SyncPoints.Count))
            {
                return false;
            }

            if (selectedItems.GroupBy(i => i.PeripheralDevice).Any(g => g.Count() > 1))
            {
                return false;
            }

            // Contiguity check: the span between the highest and lowest row must equal the count;
            // for example, rows 2, 3 and 4 give 4 - 2 + 1 = 3 and pass, while rows 2 and 4 give 3
            // against 2 and fail.
            var minIndex = selectedItems.Select(i => GrdSequence.Items.IndexOf(i)).Min();
            var maxIndex = selectedItems.Select(i => GrdSequence.Items.IndexOf(i)).Max();

            if((maxIndex - minIndex + 1) != selectedItems.Length)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gives every task the first task's instrument method, then adds one sync line per
        /// StageSchedulerSyncPoint Id that gathers the matching points of all tasks, plus a final
        /// line joining each task's last sync point; the enclosing event control's adorner is
        /// redrawn afterwards.
        /// </summary>
        private void CommandSynchronizeExecuted(IPluginCommand command, object param)
        {
            var selectedItems = GrdSequence.SelectedItems.OfType<AnalysisTask>().ToArray();
            if (selectedItems.Length < 2)
            {
                return;
            }
            var conf = selectedItems[0].GetParent<SchedulerEvent>();
            if(conf == null)
            {
                return;
            }
            foreach (var item in selectedItems)
            {
                item.SampleInfos[0].InstrumentMethod = selectedItems[0].SampleInfos[0].InstrumentMethod;
            }
            foreach(var sp in selectedItems.SelectMany(t => t.SyncPoints.OfType<StageSchedulerSyncPoint>()).GroupBy(sp => sp.Id))
            {
                var sm = new SchedulerSyncLine();
                conf.SyncLines.Add(sm);
                foreach(var sps in sp)
                {
                    sm.SyncPoints.Add(sps);
                }
            }
            var last = new SchedulerSyncLine();
            conf.SyncLines.Add(last);
            foreach(var item in selectedItems)
            {
                last.SyncPoints.Add(item.SyncPoints.Last());
            }

            var selectedEvent = this.GetVisualParent<SchedulerEventControl>();
            if(selectedEvent == null)
            {
                return;
            }
            selectedEvent.UpdateAdorner();
        }

        private bool CommandDesynchronizeCanExecute(IPluginCommand arg1, object arg2)
        {
            var selectedItems = GrdSequence.SelectedItems.OfType<AnalysisTask>().ToArray();
            if (selectedItems.Length < 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// For every sync point of the selected tasks, clears the line id and removes that line
        /// from the event when it is still there, then redraws the enclosing event control's
        /// adorner.
        /// </summary>
        private void CommandDesynchronizeExecuted(IPluginCommand arg1, object arg2)
        {
            var selectedItems = GrdSequence.SelectedItems.OfType<AnalysisTask>().ToArray();
            var conf = selectedItems[0].GetParent<SchedulerEvent>();
            if (conf == null)
            {
                return;
            }

            foreach (var sp in selectedItems.SelectMany(t => t.SyncPoints))
            {
                var sl = conf.SyncLines.FirstOrDefault(s => s.Id == sp.SyncLineId);                
                sp.SyncLineId = null;
                if(sl != null)
                {
                    conf.SyncLines.Remove(sl);
                }
            }
            var selectedEvent = this.GetVisualParent<SchedulerEventControl>();
            if (selectedEvent == null)
            {
                return;
            }
            selectedEvent.UpdateAdorner();
        }

        #region Style

        /// <summary>
        /// Mirrors the device-combo selection handler but runs on a mouse press over an item, so
        /// choosing the device already selected still applies it. The combo and its task are found
        /// from the item container.
        /// </summary>
        private void ConnectedDeviceMouseDown(object sender, MouseButtonEventArgs e)
        {
            var fe = sender as FrameworkElement;
            if(fe == null)
            {
                return;
            }
            var pair = (KeyValuePair<IPeripheralDevice, IPeripheralPlugin>)fe.DataContext;
            if (pair.Key == null)
            {
                return;
            }

            var combo = ItemsControl.ItemsControlFromItemContainer(fe.GetVisualParent<ComboBoxItem>()) as ComboBox;
            if(combo == null)
            {
                return;
            }

            var task = combo.DataContext as AnalysisTask;
            if (task == null)
            {
                return;
            }

            var cc = pair.Key.Communication.Channel as DirectPeripheralChannel;
            var icc = pair.Key.Communication.Channel as InstrumentPeripheralChannel;
            if (cc != null)
            {
                var clientTcp = cc.Client as ClientTcp;
                var clientCom = cc.Client as ClientCom;
                if (clientTcp != null)
                {
                    task.PeripheralConnection = new ConnectionParameters
                    {
                        Address = BitConverter.ToUInt32(clientTcp.Ip.GetAddressBytes(), 0),
                        Port = clientTcp.Port,
                        ConnectionType = ConnectionType.Ethernet
                    };
                }
                if (clientCom != null)
                {
                    task.PeripheralConnection = new ConnectionParameters
                    {
                        ComPort = Convert.ToInt32(clientCom.Port.Replace("COM", "")),
                        ConnectionType = ConnectionType.Serial
                    };
                }
            }
            if (icc != null)
            {
                task.PeripheralNumber = icc.DataParam.Id.DeviceNumber;
            }
            task.PeripheralPluginId = pair.Value.Id;
            UpdateHost(GrdSequence.SelectedItem as AnalysisTask);
        }

        /// <summary>
        /// A double-click opens the parent's editor only for analysis tasks, and not while the row
        /// is in edit mode.
        /// </summary>
        private void RowDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var grdRow = sender as DataGridRow;
            if (grdRow == null)
            {
                return;
            }
            if (grdRow.IsEditing)
            {
                return;
            }
            var task = grdRow.DataContext as AnalysisTask;
            if (task == null)
            {
                return;
            }
            var control = this.GetVisualParent<SchedulerControl>();
            if (control == null)
            {
                return;
            }
            control.ShowEditor(task);
        }
   
        #endregion

        private void DropCompleted(object sender, DragDropListEventArgs e)
        {
        }

        private void InstrumentMethodClearClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as FrameworkElement;
            if (btn == null)
            {
                return;
            }
            var task = btn.DataContext as AnalysisTask;
            if (task == null)
            {
                return;
            }
            task.SampleInfos.ProcessAll(si => si.InstrumentMethod = null);
        }

        /// <summary>
        /// Enabled only while the parent SchedulerManager is busy; execution checks the same
        /// condition again before calling RepeatCurrentTask(1).
        /// </summary>
        private bool CommandRepeatCurrentCanExecute(IPluginCommand command, object parameter)
        {
            var evnt = DataContext as SchedulerEvent;
            if (evnt == null)
            {
                return false;
            }
            var scheduler = evnt.GetParent<SchedulerManager>();
            if (scheduler == null || !scheduler.IsBusy)
            {
                return false;
            }
            return true;
        }

        private void CommandRepeatCurrentExecuted(IPluginCommand command, object parameter)
        {
            var evnt = DataContext as SchedulerEvent;
            if (evnt == null)
            {
                return;
            }

            var scheduler = evnt.GetParent<SchedulerManager>();
            if (scheduler == null || !scheduler.IsBusy)
            {
                return;
            }
            scheduler.RepeatCurrentTask(1);
        }

        /// <summary>
        /// Levels are loaded each time the drop-down opens, so they reflect the method at that
        /// moment, and the selected index is set to the info's CalibrationLevel.
        /// </summary>
        private void CalibrationLevelDropDownOpened(object sender, EventArgs e)
        {
            var evnt = DataContext as SchedulerEvent;
            if (evnt == null)
            {
                return;
            }
            var scheduler = evnt.GetParent<Model.Scheduler>();
            if (scheduler == null)
            {
                return;
            }
            var combo = sender as ComboBox;
            if (combo == null)
            {
                return;
            }
            var info = combo.DataContext as IAnalysisSampleInfo;
            if (info == null)
            {
                return;
            }
            combo.ItemsSource = GraduationLevelsProvider.GetGraduationLevels(info, scheduler);
            combo.SelectedIndex = info.CalibrationLevel;
        }

        private void CalibrationLevelDropDownClosed(object sender, EventArgs e)
        {
            var combo = sender as ComboBox;
            if (combo == null)
            {
                return;
            }
            var info = combo.DataContext as IAnalysisSampleInfo;
            if (info == null)
            {
                return;
            }
            // A close with nothing selected (index -1) stores level 0.
            info.CalibrationLevel = Math.Max(combo.SelectedIndex, 0);
        }

        /// <summary>
        /// Opens the graduation level window for the info's method, starting at the info's
        /// calibration level, and copies the chosen level back to the info. If the tracker saw any
        /// change, the chromatogram's level number is restored to its earlier value before the
        /// method is saved, so the file keeps its own current level while the other edits are
        /// stored.
        /// </summary>
        private void EditCalibrationClick(object sender, RoutedEventArgs e)
        {
            var evnt = DataContext as SchedulerEvent;
            if (evnt == null)
            {
                return;
            }
            if (evnt.GetParent<Model.Scheduler>() == null)
            {
                return;
            }

            var button = sender as Button;
            if (button == null)
            {
                return;
            }
            var info = button.DataContext as IAnalysisSampleInfo;
            if (info == null)
            {
                return;
            }
            var analytic = CalibrationLevelsCache.Instance[Project.GetMethodFullName(info.Project ?? "", info.Method ?? "")].Analytic;
            if (analytic == null)
            {
                return;
            }
            var gl = analytic.ChromatogramPackage.Chromatogram.GraduationLevelNumber;
            using (var watcher = new ChangeTracker(analytic.ChromatogramPackage.Chromatogram, null, 50))
            {
                analytic.ChromatogramPackage.Chromatogram.GraduationLevelNumber = info.CalibrationLevel;

                var wnd =
                    new Welnovel.Analytic31.UserControls.Windows.GraduationLevelWindow {DataContext = analytic,
                        Owner = this.GetVisualParent<Window>()
                    };
                GuiUtils.RegisterInStorage(wnd, Storage.UniversalStorage, "Scheduler");
                wnd.ShowDialog();
                info.CalibrationLevel = analytic.ChromatogramPackage.Chromatogram.GraduationLevelNumber;

                if (watcher.IsDirty)
                {
                    analytic.ChromatogramPackage.Chromatogram.GraduationLevelNumber = gl;
                    SaveMethod(analytic.ChromatogramPackage, GraduationLevelsProvider.GetMethodFullPath(info));
                }
            }
        }

        /// <summary>
        /// Extra key written into a method saved by this control; its presence means the backup
        /// copy was already made.
        /// </summary>
        private const string MethodSavedExtraKey = "MethodIsChangedByScheduler";

        /// <summary>
        /// The first save of a method copies the file to fileName + ".bac", and any error from that
        /// copy, such as an existing backup, is ignored. Later saves skip the copy because the
        /// extra is present. Every save stamps the extra with the current time, writes the package
        /// and records an audit entry, all inside TryImpersonate.
        /// </summary>
        private void SaveMethod(ChromatogramPackage package, string fileName)
        {
            EventsLogger.Debug(this, "Изменения в градуировке.\r\n Сохраняю метод " + fileName);
            var mediarityCorrectionApplied = package.Chromatogram.Extras[MethodSavedExtraKey];
            if (mediarityCorrectionApplied == null)
            {
                using (SecureUser.TryImpersonate())
                {
                    try
                    {
                        File.Copy(fileName, fileName + ".bac");
                    }
                    catch
                    {
                    }
                }
            }
            using (SecureUser.TryImpersonate())
            {
                mediarityCorrectionApplied = new Extra
                                                 {
                                                     Key = MethodSavedExtraKey
                                                 };
                package.Chromatogram.Extras.Item(mediarityCorrectionApplied).Value = String.Format(
                    "{0} Modified by scheduler", DateTime.Now);
                MethodHelper.SavePackage(package, fileName);
                InstrumentAudit.Changed(Properties.Resources.TasksControl_MethodChanged, fileName);
            }
        }

        /// <summary>
        /// Resolves the method chromatogram for the sample info bound to the element, or null when
        /// the element or info is missing.
        /// </summary>
        private ChromatogramPackage GetMethodChromatogram(object sender)
        {
            var dt = sender as FrameworkElement;
            if (dt == null)
            {
                return null;
            }
            var info = dt.DataContext as IAnalysisSampleInfo;
            if (info == null)
            {
                return null;
            }
            return GraduationLevelsProvider.GetMethodChromatogram(info);
        }

        private void CalibrationLevelsClosed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A right click anywhere on the popup closes it; other buttons pass through.
        /// </summary>
        private void CalibrationsPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if(e.ChangedButton != MouseButton.Right)
            {
                return;
            }
            var popup = sender as Popup;
            if (popup == null)
            {
                return;
            }
            popup.IsOpen = false;
        }

        private void CalibrationsOkClick(object sender, RoutedEventArgs e)
        {
            PopCalibrationLevel.IsOpen = false;
        }
       
        /// <summary>
        /// Prepares the passport popup for a sample info: loads the project's settings file, hides
        /// fields whose path contains Volume or AnalyseDate, lists the visible editable fields for
        /// template insertion, and edits a temporary chromatogram filled from the info.
        /// PopPassportClosed copies the result back.
        /// </summary>
        private void PassportSettingsClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn == null)
            {
                return;
            }
            PopPassport.PlacementTarget = btn.GetVisualParent<DataGridCell>();
            var info = btn.DataContext as AnalysisSampleInfo;
            if (info == null)
            {
                return;
            }
            PopPassport.Tag = info;
            var task = info.Owner as AnalysisTask;
            if (task == null)
            {
                return;
            }
            var storage = new UniversalStorage();
            storage.LoadFromFile(GetConfigFileName(info.Project));
            var ch = new Chromatogram.Model.Chromatogram();
            PnPassport.ProjectSettings = new ProjectSettings(storage);

            PnPassport.ProjectSettings.PassportFields.Fields.Where(
                f => f.Path.Contains("Volume") || f.Path.Contains("AnalyseDate")).ProcessAll(f => f.IsVisible = false);

            CbPassportFields.ItemsSource = PnPassport.ProjectSettings.PassportFields.Fields.Where(
                f => f.IsVisible && !f.IsReadOnly);

            SampleInfoHelper.CopyToChromatogram(info, ch);

            PnPassport.DataContext = ch;
            PopPassport.IsOpen = true;
        }

        /// <summary>
        /// Returns null for a rooted path that ProjectManager does not treat as a project;
        /// otherwise returns settings.xml inside the project's config directory.
        /// </summary>
        public static string GetConfigFileName(string projectName)
        {
            if (Path.IsPathRooted(projectName) && !ProjectManager.IsTrueProject(projectName))
            {
                return null;
            }
            return Path.Combine(ProjectManager.GetConfigDirectory(projectName), "settings.xml");
        }

        private void PassportClose()
        {
            PopPassport.IsOpen = false;
        }

        /// <summary>
        /// On close, the temporary chromatogram's passport values are copied back into the info
        /// with SampleInfoCopySettings.All, and analysis times come from the instrument for the
        /// task's start channel.
        /// </summary>
        private void PopPassportClosed(object sender, EventArgs e)
        {
            var popup = sender as Popup;
            if (popup == null)
            {
                return;
            }
            var info = popup.Tag as AnalysisSampleInfo;
            if (info == null)
            {
                return;
            }

            var task = info.Owner as AnalysisTask;
            if (task == null)
            {
                return;
            }        
            var scheduler = task.GetParent<SchedulerManager>();
            if(scheduler == null)
            {
                return;
            }
            SampleInfoHelper.LoadFromChromatogram(info, PnPassport.DataContext as Chromatogram.Model.Chromatogram, s => s,
                                                  s => scheduler.Instrument.GetModeAnalysisTime(s, task.StartChannel), SampleInfoCopySettings.All);

            CopyMethodParamsToAnalysis(task, info, false, SampleInfoCopySettings.All);
        }

        /// <summary>
        /// Inserts a %Name% placeholder at the caret in place of any selected text; for example,
        /// text "ab|c" with field Sample becomes "ab%Sample%c" with the caret after the
        /// placeholder. UpdateSource pushes the new text to the source at once instead of waiting
        /// for the binding's trigger.
        /// </summary>
        private void CbPassportFieldsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combo = sender as ComboBox;
            if (combo == null || !combo.IsDropDownOpen)
            {
                return;
            }

            var pf = e.AddedItems.OfType<PassportField>().FirstOrDefault();
            string template = String.Format("%{0}%", pf.OriginalName);

            var temp = TbxViewTemplate.SelectionStart;
            TbxViewTemplate.Text = TbxViewTemplate.Text.Remove(TbxViewTemplate.SelectionStart, TbxViewTemplate.SelectionLength);
            TbxViewTemplate.Text = TbxViewTemplate.Text.Insert(temp, template);
            TbxViewTemplate.SelectionStart = temp + template.Length;
            combo.IsDropDownOpen = false;
            combo.SelectedItem = null;
            var exp = TbxViewTemplate.GetBindingExpression(TextBox.TextProperty);
            if (exp == null)
            {
                return;
            }
            exp.UpdateSource();
        }

        private bool CommandUpdateMethodCanExecute(IPluginCommand command, object o)
        {
            return GrdSequence.SelectedItems.OfType<AnalysisTask>().Any();
        }

        /// <summary>
        /// Reloads method parameters from disk for every info that names a method, on each selected
        /// task, with the trackers paused so the reloaded values are not copied across the
        /// selection.
        /// </summary>
        private void CommandUpdateMethodExecuted(IPluginCommand command, object o)
        {
            var tasks = GrdSequence.SelectedItems.OfType<AnalysisTask>().ToArray();
            tasks.ProcessAll(StopWatcher);
            foreach(var task in tasks)
            {
                foreach(var si in task.SampleInfos.Where(s => !string.IsNullOrEmpty(s.Method)))
                {
                    CopyMethodParamsToAnalysis(task, si, true, SampleInfoCopySettings.All);
                }
            }
            tasks.ProcessAll(StartWatcher);
        }

        /// <summary>
        /// Copies the right-clicked cell's value from the selected row to every row below it. For
        /// the method and instrument-method columns, identified by fixed column ids, the source
        /// row's method file is also loaded once and applied to each target row's first info.
        /// </summary>
        private void FillDownExecuted(IPluginCommand pluginCommand, object o)
        {
            if (_currentCell == null)
            {
                return;
            }

            var isMethodColumn = ColumnId.GetColumnId(_currentCell.Column) == "b9f88d9c-c3aa-4f0a-b4fd-1af8485bd5d3";
            var isInstrumentMethodColumn = ColumnId.GetColumnId(_currentCell.Column) == "1faea5ae-aac2-45fe-8f2f-25390498a8d6123";

            var binding = AutoFillHelper.GetBinding(_currentCell);
            if(binding == null)
            {
                return;
            }

            var cells = GetCells();
            if(cells.Count < 2)
            {
                return;
            }

            var sourceTask = cells[0].DataContext as AnalysisTask;
            ChromatogramPackage package = null;
            if (isMethodColumn)
            {
                package = MethodHelper.GetPackage(MethodHelper.GetMethodFileName(sourceTask.SampleInfos[0],
                                                                            info => info.GetMethodName()));
            }

            ChromatogramPackage instrumentPackage = null;
            if(isInstrumentMethodColumn)
            {
                instrumentPackage = MethodHelper.GetPackage(MethodHelper.GetMethodFileName(sourceTask.SampleInfos[0],
                                                                            info => info.InstrumentMethod));
            }
            // cells[0] is the source row; only the rows after it are written.
            cells.Skip(1).ProcessAll(c =>
                {
                    c.Value = cells[0].Value;
                    var task = c.DataContext as AnalysisTask;
                    if (isMethodColumn)
                    {
                        CopyMethodParamsToAnalysis(task, task.SampleInfos[0], package, sourceTask.SampleInfos[0].CopySettings);
                    }
                    if(isInstrumentMethodColumn)
                    {
                        CopyMethodParamsToAnalysis(task, task.SampleInfos[0], instrumentPackage, SampleInfoCopySettings.AnalysisTime);
                    }
                });
        }

        /// <summary>
        /// Collects the cells of _currentCell's column from the selected row down to the last row.
        /// Rows or cells not yet generated are scrolled into view to force their creation, and each
        /// cell is wrapped with the binding found on the right-clicked cell.
        /// </summary>
        private IList<CellWrapper> GetCells()
        {
            var list = new List<CellWrapper>();
            if(_currentCell == null)
            {
                return list;
            }
            var binding = AutoFillHelper.GetBinding(_currentCell);
            if (binding == null)
            {
                return list;
            }
            for (var i = GrdSequence.SelectedIndex; i < GrdSequence.Items.Count; i++)
            {
                var row = GetRow(i);
                if(row == null)
                {
                    continue;
                }
                var cellsPresenter = row.GetVisualChild<DataGridCellsPresenter>();
                if(cellsPresenter == null)
                {
                    continue;
                }
                var item = GrdSequence.Columns.IndexOf(_currentCell.Column);
                var cell = (DataGridCell)cellsPresenter.ItemContainerGenerator.ContainerFromIndex(item);
                if(cell == null)
                {
                    GrdSequence.ScrollIntoView(row, GrdSequence.Columns[item]);
                    cell = (DataGridCell)cellsPresenter.ItemContainerGenerator.ContainerFromIndex(item);
                }
                list.Add(new CellWrapper(cell, binding));
            }
            return list;
        }

        /// <summary>
        /// When virtualization has not created the row, scrolls to it to force creation; the result
        /// can still be null.
        /// </summary>
        public DataGridRow GetRow(int index)
        {
            var row = (DataGridRow)GrdSequence.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                GrdSequence.ScrollIntoView(GrdSequence.Items[index]);
                row = (DataGridRow)GrdSequence.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }

       
        /// <summary>
        /// Column ids whose cells support incremental fill; IsFillIncrementColunm also accepts any
        /// cell whose content element has the Tag "FillIncrement".
        /// </summary>
        private static readonly string[] _fillIncrementColumns = new[]
                                                                     {
                                                                         "20c5bc86-2be3-4008-901f-030cbb301309",
                                                                         "3c06f26a-befa-418d-92b4-30eea7e76553",
                                                                         "045bf467-c5ef-46d2-b0c0-914199ad93a8",
                                                                         "6789ebfb-b690-4b04-b3b9-3ec274f7f391"
                                                                     };

        /// <summary>
        /// Fill down needs exactly one selected row, which serves as the starting row.
        /// </summary>
        private bool FillDownCanExecute(IPluginCommand pluginCommand, object o)
        {
            return GrdSequence.SelectedItems.Count == 1;
        }

        private bool FillIncrementCanExecute(IPluginCommand arg1, object arg2)
        {
            return GrdSequence.SelectedItems.Count == 1 && IsFillIncrementColunm(_currentCell);
        }

        private static bool IsFillIncrementColunm(DataGridCell cell)
        {
            if (cell == null)
            {
                return false;
            }
            var fe = cell.Content as FrameworkElement;
            return _fillIncrementColumns.Contains(cell.Column.GetValue(ColumnId.IdProperty)) || fe != null && "FillIncrement".Equals(fe.Tag);
        }

        /// <summary>
        /// Applies only to int, string or double source values. The fill function is built from the
        /// first cell and then called with each cell's index, index 0 being the source cell itself.
        /// </summary>
        private void FillIncrementExecuted(IPluginCommand arg1, object arg2)
        {
            var cells = GetCells();
            if(cells.Count < 2)
            {
                return;
            }

            var value = cells[0].Value;

            if(value is int || value is string || value is double)
            {
                var fillAction = AutoFillHelper.GetFillFunction(cells.Take(1).ToList());
                for(var i = 0; i < cells.Count; i++)
                {
                    fillAction(i, cells[i]);
                }
            }
        }

        #region CellMouseDown

        /// <summary>
        /// A right click records the cell the fill commands act on and commits any pending edit, so
        /// the grid holds its current value before a fill runs.
        /// </summary>
        private void CellMouseDown(object sender, MouseButtonEventArgs e)
        {
            if(e.ChangedButton != MouseButton.Right)
            {
                return;
            }
            var cell = sender as DataGridCell;
            if(cell == null)
            {
                return;
            }
            _currentCell = cell;
            GrdSequence.CommitEdit();
        }

        #endregion

        private DataGridCell _currentCell;

        /// <summary>
        /// Adds a new instance of the action to each selected analysis task that has no action with
        /// the same Id; unlike group actions, each task gets its own instance.
        /// </summary>
        private void AddSingleActionClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as FrameworkElement;
            if (btn == null)
            {
                return;
            }

            var action = btn.DataContext as SchedulerSingleAction;
            if (action == null)
            {
                return;
            }

            GrdSequence.SelectedItems.OfType<AnalysisTask>().ProcessAll(t =>
                {
                    if (t.SingleActions.Any(sa => sa.Id == action.Id))
                    {
                        return;
                    }
                    t.SingleActions.Add(action.CreateInstance());
                });

            UpdateHost(GrdSequence.SelectedItem as SchedulerTask);
        }

        /// <summary>
        /// Removes every matching action from each selected analysis task; ToArray takes a snapshot
        /// first so the list is not changed while being enumerated.
        /// </summary>
        private void RemoveSingleActionClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as FrameworkElement;
            if (btn == null)
            {
                return;
            }

            var action = btn.DataContext as SchedulerSingleAction;
            if (action == null)
            {
                return;
            }

            GrdSequence.SelectedItems.OfType<AnalysisTask>().ProcessAll(t =>
            {
                t.SingleActions.Where(sa => sa.Id == action.Id).ToArray().ProcessAll(sa =>
                    {
                        t.SingleActions.Remove(sa);
                    });
            });

            UpdateHost(GrdSequence.SelectedItem as SchedulerTask);
        }

        private bool PasteFromTextClipBoardCanExecute(IPluginCommand arg1, object arg2)
        {
            return Clipboard.ContainsText();
        }

        /// <summary>
        /// Creates one analysis task per non-empty line of clipboard text, split on CRLF only, and
        /// names all sample infos of each task with that line; for example, "A\r\n\r\nB" gives two
        /// tasks, A and B. The callback runs on the worker thread before the tasks are added to the
        /// event.
        /// </summary>
        private void PasteFromTextClipBoardExecuted(IPluginCommand arg1, object arg2)
        {
            var text = Clipboard.GetText();
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            var splitted = text.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToArray();
            CreateAnalyzes(splitted.Length, (i, task) =>
                {
                    task.SampleInfos.ProcessAll(si => si.SampleName = splitted[i]);
                });
        }

        private void ScrollViewerPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            
        }

        private readonly Stopwatch _testWatch = new Stopwatch();

        #region Implementation of IWeakEventListener

        /// <summary>
        /// Every SchedulerColumn is removed before columns are added back for each plugin in the
        /// arguments, so plugin columns are rebuilt from scratch while built-in columns stay. An
        /// empty plugin list leaves the columns as they are, and AddColumns ignores null entries.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            foreach (var plugin in ((TasksControlEventArgs) e).Plugins)
            {
                foreach (var col in GrdSequence.Columns.OfType<SchedulerColumn>().ToArray())
                {
                    GrdSequence.Columns.Remove(col);
                }
            }
            foreach (var plugin in ((TasksControlEventArgs) e).Plugins)
            {
                AddColumns(plugin);
            }       
            return true;
        }

        #endregion

        /// <summary>
        /// Gathers the distinct plugins of every analysis task in every event of the scheduler, not
        /// just this event, and broadcasts them so every TasksControl rebuilds the same columns;
        /// tasks without a plugin add a single null entry. Nothing is broadcast unless DataContext
        /// is a SchedulerElement.
        /// </summary>
        private void RaiseUpdateColumns()
        {
            var task = DataContext as SchedulerElement;
            if (task == null)
            {
                return;
            }
            var scheduler = task.GetParent<SchedulerManager>();
            _columnsEventEmitter.RaiseNeedUpdateColumns(
                scheduler.Scheduler.Events.SelectMany(e => e.Tasks).OfType<AnalysisTask>().Select(
                    t => t.PeripheralPlugin).Distinct());
        }

        /// <summary>
        /// Collapses every task whose runtime type exactly matches the clicked task's type;
        /// ExpandAllClick does the same to expand.
        /// </summary>
        private void CollapseAllClick(object sender, RoutedEventArgs e)
        {
            var fe = sender as FrameworkElement;
            if(fe == null)
            {
                return;
            }
            var task = fe.DataContext as SchedulerTask;
            if(task == null)
            {
                return;
            }
            Tasks.Where(t => t.GetType() == task.GetType()).ToArray().ProcessAll(t => t.IsExpanded = false);
        }

        private void ExpandAllClick(object sender, RoutedEventArgs e)
        {
            var fe = sender as FrameworkElement;
            if (fe == null)
            {
                return;
            }
            var task = fe.DataContext as SchedulerTask;
            if (task == null)
            {
                return;
            }
            Tasks.Where(t => t.GetType() == task.GetType()).ToArray().ProcessAll(t => t.IsExpanded = true);
        }

        private bool SortEventsCommandCanExecute(IPluginCommand arg1, object arg2)
        {
            return true;
        }

        /// <summary>
        /// Hands event ordering to the scheduler engine; the command is always enabled and does
        /// nothing without a parent Scheduler.
        /// </summary>
        private void SortEventsCommandExecuted(IPluginCommand arg1, object arg2)
        {
            var evnt = DataContext as SchedulerEvent;
            if (evnt == null)
            {
                return;
            }
            var scheduler = evnt.GetParent<Model.Scheduler>();
            if (scheduler == null)
            {
                return;
            }
            scheduler.Engine.SortEvents();
        }
    }
}
