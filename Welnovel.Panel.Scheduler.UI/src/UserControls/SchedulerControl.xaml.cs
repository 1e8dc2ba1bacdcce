/*
 * Shows a scheduler plan and keeps the tab strip TcScheduler in step with it. The tab strip holds
 * device tabs built from peripheral UI plugins, action tabs for the selected analysis task, tabs
 * for non-analysis tasks, and tabs supplied by the selected event's task list. Handlers expect the
 * DataContext to be a Scheduler whose parent SchedulerManager owns devices, loading and saving,
 * and they return early when either is missing. Each tab group is marked by a constant Tag string
 * and is removed before it is rebuilt. Selecting a tab passes that tab's command list to the
 * nearest ancestor implementing ISchedulerControlHost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Auditing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Communication;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.Profile;
using Welnovel.Panel.Scheduler.Communication;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.Tasks.Analysis;
using Welnovel.Panel.Scheduler.UI.Helpers;
using Welnovel.Panel.Scheduler.UI.Interfaces;
using Welnovel.Panel.Scheduler.UI.Properties;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    public partial class SchedulerControl : UserControl
    {
        #region fields

        /// <summary>
        /// Marker values kept in TabItem.Tag to tell the tab groups apart; rebuilds find their own
        /// tabs by Equals on Tag. A device tab's Tag holds this marker instead of a command list,
        /// which is why SetTabCommands looks into the nested TabControl.
        /// </summary>
        private const string DeviceTabTag = "{26a43e6b-40c9-4771-82e8-865a55cf8188}";
        private const string GroupActionTabTag = "{b3765e05-10e0-45c3-af74-d2500aef17d0}";
        private const string AloneTaskTabTag = "{67c30fd6-cad4-4edb-87ba-623b8089195e}";
        /// <summary>
        /// Used both as the dialog default extension and inside the file filter, for opening and
        /// for saving.
        /// </summary>
        private const string SchedulerFileExtension = ".sch";

        #endregion

        #region properties

        /// <summary>
        /// The ICommandSourceControl whose tabs are currently merged into TcScheduler; when it is
        /// already set, EventSelectorLoaded skips its initial subscription.
        /// </summary>
        internal ICommandSourceControl CommandSourceControl
        {
            get { return (ICommandSourceControl)GetValue(CommandSourceControlProperty); }
            set { SetValue(CommandSourceControlProperty, value); }
        }
        internal static readonly DependencyProperty CommandSourceControlProperty = DependencyProperty.Register("CommandSourceControl", typeof(ICommandSourceControl), typeof(SchedulerControl), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty SelectedTaskProperty = DependencyProperty.Register("SelectedTask", typeof(SchedulerTask), typeof(SchedulerControl), new PropertyMetadata(null));

        public SchedulerTask SelectedTask
        {
            get { return (SchedulerTask)GetValue(SelectedTaskProperty); }
            set { SetValue(SelectedTaskProperty, value); }
        }

        #endregion

        #region ctor

        public SchedulerControl()
        {
            InitializeComponent();

            // Turning GodMode off returns to the first tab, because tabs bound through
            // TabVisibilityConverter in CreateTabItem may become hidden while selected. Any other
            // property except MethodState also triggers a rebuild of the device tabs. The rebuild
            // is queued with BeginInvoke, so it runs later on the UI dispatcher instead of inside
            // the notification.
            GlobalFlagsManager.Instance.PropertyChanged +=
                (sender, args) =>
                {
                    if (args.PropertyName == "GodMode")
                    {
                        if (GlobalFlagsManager.Instance.GodMode == false)
                        {
                            TcScheduler.SelectedIndex = 0;
                        }
                    }

                    if (args.PropertyName != "MethodState")
                    {
                        PanelThreadHelper.BeginInvoke(UpdateDevicesTabs);
                    }
                };
        }

        #endregion

        #region private members

        /// <summary>
        /// Gives a new event one analysis task created from the "AnalysisTask" plugin. The task is
        /// seeded with the scheduler's default plugin, connection and peripheral number, which
        /// ConnectedDeviceSelectionChanged sets. If the plugin is not registered or does not
        /// produce an AnalysisTask, the event is left without tasks.
        /// </summary>
        private void InitEvent(SchedulerEvent source)
        {
            var scheduler = DataContext as Scheduler.Model.Scheduler;

            if (scheduler == null)
            {
                return;
            }

            var task = TaskPluginManager.Instance["AnalysisTask"];

            if (task == null)
            {
                return;
            }

            var exteption = task.CreateInstance() as AnalysisTask;

            if (exteption == null)
            {
                return;
            }

            // The task joins the event before its defaults are assigned, so anything reacting to
            // the Tasks collection sees the values from before the defaults were set.
            source.Tasks.Add(exteption);

            exteption.PeripheralPluginId = scheduler.Settings.DefaultPluginId;
            exteption.PeripheralConnection = scheduler.Settings.DefaultDirectConnection;
            exteption.PeripheralNumber = scheduler.Settings.DefaultPeripheralNumber;
        }

        /// <summary>
        /// Adds a Ready event; unlike AddEventClick, it leaves IsActive at the model's default.
        /// </summary>
        private void AddReadyEventClick(object sender, RoutedEventArgs e)
        {
            var scheduler = DataContext as Scheduler.Model.Scheduler;

            if (scheduler == null)
            {
                return;
            }

            var evt = new SchedulerEvent { EventType = SchedulerEventType.Ready};

            scheduler.Events.Add(evt);

            InitEvent(evt);
        }

        private void AddTimeEventClick(object sender, RoutedEventArgs e)
        {
            var scheduler = DataContext as Scheduler.Model.Scheduler;

            if (scheduler == null)
            {
                return;
            }

            // TimeOfDay starts at the current local time of day, for example 14:05:30 when the
            // button is clicked at that time.
            var evt = new SchedulerEvent { EventType = SchedulerEventType.Time, TimeOfDay = DateTime.Now.TimeOfDay };

            scheduler.Events.Add(evt);

            InitEvent(evt);
        }

        /// <summary>
        /// Handles menu items whose DataContext is a KeyValuePair&lt;SchedulerEventType,
        /// string&gt;; the cast throws if the item carries anything else.
        /// </summary>
        private void AddEventClick(object sender, RoutedEventArgs e)
        {
            var item = sender as FrameworkElement;

            if (item == null)
            {
                return;
            }

            var scheduler = DataContext as Scheduler.Model.Scheduler;

            if (scheduler == null)
            {
                return;
            }

            var pair = (KeyValuePair<SchedulerEventType, string>)item.DataContext;

            var evt = new SchedulerEvent { 
                EventType = pair.Key, 
                TimeOfDay = DateTime.Now.TimeOfDay,
                IsActive = !scheduler.IsBusy
            };

            scheduler.Events.Add(evt);

            InitEvent(evt);
        }

        /// <summary>
        /// Copies the incoming commands so that appending the column-adjust menu does not change
        /// the source collection. The combined list is stored as the analyses tab's Tag and sent to
        /// the host at once, whether or not that tab is selected.
        /// </summary>
        private void UpdateAnalysesCommands(IEnumerable<object> commands)
        {
            var allCommands = commands.ToList();

            // The menu needs this control's DataContext before it is wrapped as a command item.
            AdjustColumnsnMenu.DataContext = DataContext;

            allCommands.Add(CommandItemHelper.PrepareCommandItemElement(AdjustColumnsnMenu));
            
            TiAnalyses.Tag = allCommands;

            SetTabCommands(TiAnalyses);
        }

        private void TabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also bubbles up from list and combo boxes inside the tabs; only tab
            // switches should change the host's commands. The nested device TabControls are
            // subscribed directly and also arrive here.
            if (!(e.OriginalSource is TabControl))
            {
                return;
            }

            SetTabCommands(e.AddedItems.OfType<TabItem>().FirstOrDefault());
        }

        /// <summary>
        /// Sends the commands of the given tab to the host found by walking up the visual tree to a
        /// UserControl implementing ISchedulerControlHost. A Tag that is not an enumerable, or a
        /// device tab whose inner TabControl has nothing selected, sends null to the host.
        /// </summary>
        private void SetTabCommands(TabItem item)
        {
            if (item == null)
            {
                return;
            }

            var host = this.GetVisualParent<UserControl>(control => control is ISchedulerControlHost) as ISchedulerControlHost;

            if (host == null)
            {
                return;
            }

            // Device tabs carry only the marker, so the commands come from the page selected
            // inside their nested TabControl.
            if (Equals(item.Tag, DeviceTabTag))
            {
                var tc = item.Content as TabControl;

                if (tc != null)
                {
                    item = tc.SelectedItem as TabItem;
                }
            }

            host.UpdateCommands(item == null ? null : item.Tag as IEnumerable<object>);
        }

        /// <summary>
        /// Makes sure a task row is selected once the control loads. If no TasksControl already has
        /// a selection, the first row of the first non-empty one is selected. If every list is
        /// empty, the first control is told to update its host with null instead.
        /// </summary>
        private void ControlLoaded(object sender, RoutedEventArgs e)
        {
            var visualChilds = this.GetVisualChildren<TasksControl>();

            if (visualChilds.Any() == false)
            {
                return;
            }

            var selected = visualChilds.Any(tc => tc.GrdSequence.SelectedItems.Count > 0);

            if (selected)
            {
                return;
            }

            var first = visualChilds.FirstOrDefault(tc => tc.GrdSequence.Items.Count > 0);

            if (first != null)
            {
                first.GrdSequence.SelectedIndex = 0;
            }
            else
            {
                var tasksControl = visualChilds.FirstOrDefault();

                if (tasksControl == null)
                {
                    return;
                }

                tasksControl.UpdateHost(null);
            }
        }

        /// <summary>
        /// Called whenever the DataContext changes. Removing the handler before adding it keeps
        /// repeated calls from attaching it twice to the same manager.
        /// </summary>
        private void SubscribeDevices()
        {
            var scheduler = DataContext as Scheduler.Model.Scheduler;

            if (scheduler == null)
            {
                return;
            }

            var manager = SchedulerElementHelper.GetParent<SchedulerManager>(scheduler);

            if (manager == null)
            {
                return;
            }

            manager.PropertyChanged -= ConnectedDevicesChanged;
            manager.PropertyChanged += ConnectedDevicesChanged;

            UpdateDevicesTabs();
        }

        private void ConnectedDevicesChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds every device tab from scratch. Old device tabs are removed, unhooked from
        /// TabSelectionChanged, and their disposable page contents are disposed. A device gets a
        /// tab when any event has an AnalysisTask that uses it, or when its channel is connected. A
        /// device whose plugin has no UI or no tab controls is skipped.
        /// </summary>
        internal void UpdateDevicesTabs()
        {
            var scheduler = DataContext as Scheduler.Model.Scheduler;

            if (scheduler == null)
            {
                return;
            }

            var manager = SchedulerElementHelper.GetParent<SchedulerManager>(scheduler);

            if (manager == null)
            {
                return;
            }

            // Selection is restored by position rather than by item, so after the rebuild the same
            // index may point to a different tab.
            var selectesIndex = TcScheduler.SelectedIndex;

            // ToArray takes a snapshot, so Items can be changed while the old device tabs are
            // being removed.
            TcScheduler.Items.OfType<TabItem>().Where(ti => Equals(ti.Tag, DeviceTabTag)).ToArray().ProcessAll(t =>
            {
                TcScheduler.Items.Remove(t);
                var tabControl = t.Content as TabControl;

                if (tabControl != null)
                {
                    tabControl.SelectionChanged -= TabSelectionChanged;

                    tabControl.Items.OfType<TabItem>().Select(ti => ti.Content).OfType<IDisposable>().ProcessAll(i => i.Dispose());
                }
            });

            var devicesWithTask = manager.Devices.Where(
                d => scheduler.Events.SelectMany(e => e.Tasks).OfType<AnalysisTask>().Any(t => t.PeripheralDevice == d.Device) ||
                     (d.Device.Communication.Channel != null && d.Device.Communication.Channel.IsConnected));

            foreach (var dev in devicesWithTask)
            {
                var ui = UiPluginHelper.GetPluginUi(dev.Plugin);

                if (ui == null)
                {
                    continue;
                }

                // The plugin's pages are reversed and each is inserted at index 0, which restores
                // their original order: pages [x, y, z] become [z], then [y, z], then [x, y, z].
                var tabs = ui.GetTabControls().Reverse().ToArray();

                if (tabs.Length == 0)
                {
                    continue;
                }

                var tab = new TabItem
                {
                    Tag = DeviceTabTag,
                    DataContext = dev.Device,
                };

                // The header is built by TabNameConverter from nine values: device name, channel
                // name, manager entry Id, four config counts, channel serial and plugin Id.
                // Binding "" with a Source passes the source value itself.
                var multiBind = new MultiBinding()
                {
                    Converter = new TabNameConverter()
                };

                multiBind.Bindings.Add(new Binding("Name") { Source = dev.Device });
                multiBind.Bindings.Add(new Binding("Communication.Channel.Name") { Source = dev.Device });
                multiBind.Bindings.Add(new Binding("") { Source = dev.Id });
                multiBind.Bindings.Add(new Binding("Config.MaxVialNumber") { Source = dev.Device });
                multiBind.Bindings.Add(new Binding("Communication.Channel.Serial") { Source = dev.Device });
                multiBind.Bindings.Add(new Binding("Config.CountWashVials") { Source = dev.Device });
                multiBind.Bindings.Add(new Binding("Config.CountSlivVials") { Source = dev.Device });
                multiBind.Bindings.Add(new Binding("Config.ThermostatPositionsCount") { Source = dev.Device });
                multiBind.Bindings.Add(new Binding("") { Source =dev.Plugin.Id});
                tab.SetBinding(HeaderedContentControl.HeaderProperty, multiBind);

                var tabControl = new TabControl();

                foreach (var tabCtrl in tabs)
                {
                    var t = CreateTabItem(tabCtrl, new PperipheralTabContext {PeripheralPlugin = dev.Plugin, PeripheralDevice = dev.Device});

                    t.Style =
                        Application.Current.TryFindResource("TabItemNavigatorStyle") as Style;

                    // Each page's selection is tied to its tab control's IsChecked value.
                    t.SetBinding(TabItem.IsSelectedProperty, new Binding("IsChecked") { Source = tabCtrl });

                    tabControl.Items.Insert(0, t);
                }

                tab.Content = tabControl;
                // The first page is selected before SelectionChanged is hooked, so this initial
                // selection does not reach TabSelectionChanged.
                tabControl.SelectedIndex = 0;

                // Each device tab goes to index 1, after the first tab, so devices A then B end up
                // in the order B, A.
                TcScheduler.Items.Insert(1, tab);
                tabControl.SelectionChanged += TabSelectionChanged;
            }

            if (TcScheduler.Items.Count > selectesIndex)
            {
                TcScheduler.SelectedIndex = selectesIndex;
            }
        }

        /// <summary>
        /// Rebuilds the action tabs for the given task, then the tabs for non-analysis tasks across
        /// all events. Group action ids stored on the analysis task are looked up in its parent
        /// event's GroupActions, and the UI plugin is found by ActionId. Single actions use their
        /// own Id to find the plugin and become the tab's DataContext. When the task is not an
        /// analysis task with a plugin, only the removal of old action tabs takes effect.
        /// </summary>
        internal void UpdateGroupActionsTabs(SchedulerTask task)
        {
            var scheduler = DataContext as Scheduler.Model.Scheduler;

            if (scheduler == null)
            {
                return;
            }

            TcScheduler.Items.OfType<TabItem>()
                       .Where(i => Equals(i.Tag, GroupActionTabTag))
                       .ToArray()
                       .ProcessAll(t => TcScheduler.Items.Remove(t));

            var analysis = task as AnalysisTask;
            if (analysis != null && analysis.PeripheralPlugin != null)
            {
                if (analysis.GroupActions.Any())
                {
                    foreach (var actionId in analysis.GroupActions)
                    {
                        var evt = SchedulerElementHelper.GetParent<SchedulerEvent>(analysis);

                        var action = evt.GroupActions.FirstOrDefault(ga => ga.Id == actionId);

                        if (action != null)
                        {
                            var groupAction = GroupActionsUIPluginManager.Instance[action.ActionId];

                            if (groupAction != null)
                            {
                                groupAction
                                    .GetTabs()
                                    .ProcessAll(t =>
                                    {
                                        var tab = CreateTabItem(t, action);
                                        tab.Tag = GroupActionTabTag;

                                        TcScheduler.Items.Add(tab);
                                    });
                            }
                        }
                    }
                }

                foreach (var action in analysis.SingleActions)
                {
                    var singleAction = SingleActionUIPluginManager.Instance[action.Id];

                    if (singleAction != null)
                    {
                        // The local copy gives the lambda its own variable for each iteration.
                        var actionCopy = action;

                        singleAction
                            .GetTabs()
                            .ProcessAll(t =>
                                    {
                                        var tab = CreateTabItem(t, actionCopy);
                                        tab.Tag = GroupActionTabTag;

                                        TcScheduler.Items.Add(tab);
                                    });
                    }
                }
            }

            TcScheduler.Items.OfType<TabItem>()
                       .Where(i => Equals(i.Tag, AloneTaskTabTag))
                       .ToArray()
                       .ProcessAll(t => TcScheduler.Items.Remove(t));

            // Tasks are grouped by Id, so each task type adds its plugin tabs once. For example,
            // three tasks sharing one Id produce a single set of tabs, whose DataContext is the UI
            // plugin object itself.
            foreach (var groupedTask in scheduler.Events
                                        .SelectMany(se => se.Tasks)
                                        .Where(t => !(t is AnalysisTask))
                                        .GroupBy(t => t.Id)
                                        .ToArray())
            {
                var firstTask = groupedTask.FirstOrDefault();

                if (firstTask == null)
                {
                    continue;
                }

                var ui = TaskUiPluginManager.Instance[firstTask.Id];

                if (ui == null)
                {
                    continue;
                }

                foreach (var t in ui.GetTabs())
                {
                    var tab = CreateTabItem(t, ui);
                    tab.Tag = AloneTaskTabTag;

                    TcScheduler.Items.Add(tab);
                }

                ui.GetTabs();
            }
        }

        /// <summary>
        /// Wraps a plugin page in a TabItem and sets the given context as the page's DataContext.
        /// It returns null when the page is not a FrameworkElement. The header comes from TabName,
        /// and the Tag is bound to Commands so that SetTabCommands can forward them. Visibility is
        /// computed from VisibilityType, the global GodMode flag and the page's own Visibility, so
        /// it updates when GodMode changes.
        /// </summary>
        private TabItem CreateTabItem(Welnovel.Panel.Peripheral.Common.UI.ITabControl tab, Object context)
        {
            var tabCtrl = tab as FrameworkElement;

            if (tabCtrl == null)
            {
                return null;
            }

            tabCtrl.DataContext = context;

            var tabItem = new TabItem { Content = tabCtrl };

            tabItem.SetBinding(HeaderedContentControl.HeaderProperty, new Binding("TabName") { Source = tab });
            tabItem.SetBinding(TagProperty, new Binding("Commands") { Source = tab });
            
            var multiBind = new MultiBinding()
            {
                Converter = new TabVisibilityConverter()
            };

            multiBind.Bindings.Add(new Binding("VisibilityType") { Source = tab });
            multiBind.Bindings.Add(new Binding("GodMode") { Source = GlobalFlagsManager.Instance });
            multiBind.Bindings.Add(new Binding("Visibility") { Source = tab });
            tabItem.SetBinding(VisibilityProperty, multiBind);

            return tabItem;
        }

        /// <summary>
        /// Moves the command and tab subscription to the newly selected event's TasksControl. Only
        /// the last added event is handled. Its container may not exist yet, so a worker thread
        /// waits 100 ms and then goes back to the UI thread with Invoke before looking up the
        /// container and the TasksControl inside it. Deselected events are unsubscribed
        /// immediately, because their container already exists.
        /// </summary>
        private void EventSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selector = e.OriginalSource as EventSelector;

            if (selector == null)
            {
                return;
            }

            if (e.AddedItems.Count > 0)
            {
                PanelThreadHelper.QueueUserWorkItem(
                    () =>
                    {
                        Thread.Sleep(100);
                        PanelThreadHelper.Invoke(
                            () =>
                            {
                                var container = selector.
                                        ItemContainerGenerator.ContainerFromItem(
                                        e.AddedItems.OfType<SchedulerEvent>()
                                         .Last()) as FrameworkElement;

                                if (container == null)
                                {
                                    return;
                                }

                                var evt = container.DataContext as SchedulerEvent;

                                if (evt != null)
                                {
                                    // Marks the model event as selected, in addition to the
                                    // selection held by the list.
                                    evt.IsSelected = true;
                                }

                                var tasksControl = container
                                    .GetVisualChildren<TasksControl>()
                                    .OfType<ICommandSourceControl>().FirstOrDefault();

                                if (tasksControl == null)
                                {
                                    return;
                                }

                                CommandSourceControl = tasksControl;

                                SubscribeEvent(tasksControl);
                            });
                    });
            }

            if (e.RemovedItems.Count > 0)
            {
                var container = selector.ItemContainerGenerator.ContainerFromItem(
                    e.RemovedItems.OfType<SchedulerEvent>()
                     .Last());

                if (container == null)
                {
                    return;
                }

                var tasksControl = container
                    .GetVisualChildren<TasksControl>()
                    .OfType<ICommandSourceControl>().FirstOrDefault();

                if (tasksControl == null)
                {
                    return;
                }

                UnSubscribeEvent(tasksControl);
            }
        }

        /// <summary>
        /// Merges the source's commands and tabs into this control. Tabs are inserted at the index
        /// of the last device tab, or at 1 when there is none. Each tab is inserted at the same
        /// index, so their order is reversed: p then q at index 3 leaves q at 3 and p at 4. After
        /// that, changes to the source's Tabs collection are followed.
        /// </summary>
        private void SubscribeEvent(ICommandSourceControl source)
        {
            if (source == null)
            {
                return;
            }

            UpdateAnalysesCommands(source.Commands);

            var tab = TcScheduler.Items.OfType<TabItem>().LastOrDefault(ti => Equals(ti.Tag, DeviceTabTag));

            var index = tab == null ? 1 : TcScheduler.Items.IndexOf(tab);

            foreach (var commandTab in source.Tabs)
            {
                TcScheduler.Items.Insert(index, commandTab);
            }

            source.Tabs.CollectionChanged += TabsColelctionChanged;

            CommandSourceControl = source;
        }

        /// <summary>
        /// Mirrors changes to the subscribed source's Tabs collection. Added tabs always go to
        /// index 1, not next to the device tabs as in SubscribeEvent.
        /// </summary>
        private void TabsColelctionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

            if (e.NewItems != null)
            {
                foreach (var tab in e.NewItems.OfType<TabItem>())
                {
                    TcScheduler.Items.Insert(1, tab);
                }
            }

            if (e.OldItems != null)
            {
                foreach (var tab in e.OldItems.OfType<TabItem>())
                {
                    TcScheduler.Items.Remove(tab);
                }
            }
        }

        private void UnSubscribeEvent(ICommandSourceControl source)
        {
            // Removes the tabs that the source currently holds, matched by Equals; the snapshot
            // allows removal during the loop.
            TcScheduler.Items.OfType<TabItem>().Where(i => source.Tabs.Any(t => Equals(t, i))).ToArray().ProcessAll(i => TcScheduler.Items.Remove(i));

            source.Tabs.CollectionChanged -= TabsColelctionChanged;
        }

        /// <summary>
        /// On first load, subscribes to the selector's command source only when no source has been
        /// set yet.
        /// </summary>
        private void EventSelectorLoaded(object sender, RoutedEventArgs e)
        {
            if (CommandSourceControl != null)
            {
                return;
            }

            var selector = e.OriginalSource as EventSelector;

            if (selector == null)
            {
                return;
            }

            var source = selector.CommandSourceControl;

            SubscribeEvent(source);
        }

        /// <summary>
        /// Loading is allowed only when a scheduler is present and not busy.
        /// </summary>
        private bool CommandLoadCanExecute(IPluginCommand arg1, object arg2)
        {
            var scheduler = DataContext as Scheduler.Model.Scheduler;

            return scheduler != null && scheduler.IsBusy == false;
        }

        /// <summary>
        /// Asks for a .sch file, records an audit entry and loads the file into the manager.
        /// Failures are logged with a fixed marker id and are not rethrown, so execution continues
        /// to the selection step. Cancelling the dialog or picking a missing file returns before
        /// anything else happens.
        /// </summary>
        private void ComamndLoadExecuted(IPluginCommand arg1, object arg2)
        {
            var scheduler = DataContext as Scheduler.Model.Scheduler;

            if (scheduler == null)
            {
                return;
            }

            var manager = SchedulerElementHelper.GetParent<SchedulerManager>(scheduler);

            if (manager == null)
            {
                return;
            }

            try
            {
                var dialog = new Microsoft.Win32.OpenFileDialog();

                if (!ShowFileDialog(dialog))
                {
                    return;
                }

                if (String.IsNullOrEmpty(dialog.FileName) || File.Exists(dialog.FileName) == false)
                {
                    return;
                }

                TaskManagerAudit.Start(Properties.Resources.PlanLoading, dialog.FileName);

                manager.Load(dialog.FileName);
            }
            catch (Exception exception)
            {
                EventsLogger.Error(this, exception, "{6f4a3012-6e37-47ba-adfd-923b97870ce1}");
            }


            // The first event is read from manager.Scheduler, which reflects the loaded plan, not
            // from the DataContext captured before the load.
            var evt = manager.Scheduler.Events.FirstOrDefault();

            if (evt == null)
            {
                return;
            }

            // Clearing the selection first makes assigning the event raise a selection change even
            // when it is already selected.
            LbEvents.SelectedItem = null;
            LbEvents.SelectedItem = evt;

            // Stores this control's settings under the active profile.
            StoreManager.StoreSettings(this, ProfileManager.Instance.ActiveProfile);
        }

        /// <summary>
        /// Shared by the open and save dialogs. It sets the .sch filter plus an all-files filter
        /// and shows the dialog owned by the main window. A null result from ShowDialog counts as a
        /// cancel.
        /// </summary>
        private static bool ShowFileDialog(Microsoft.Win32.FileDialog dialog)
        {
            dialog.DefaultExt = SchedulerFileExtension;
            dialog.Filter = String.Format("TaskManager files files (*{0})|*{0}|All files (*.*)|*.*", SchedulerFileExtension);

            return dialog.ShowDialog(PanelMainWindowHelper.MainWindow) ?? false;
        }

        /// <summary>
        /// Saving is always allowed, even while the scheduler is busy, unlike loading.
        /// </summary>
        private bool CommandSaveCanExecute(IPluginCommand arg1, object arg2)
        {
            return true;
        }

        private void CommandSaveExecuted(IPluginCommand arg1, object arg2)
        {
            try
            {
                var scheduler = DataContext as Scheduler.Model.Scheduler;

                if (scheduler == null)
                {
                    return;
                }

                var manager = SchedulerElementHelper.GetParent<SchedulerManager>(scheduler);

                var dialog = new Microsoft.Win32.SaveFileDialog();

                if (!ShowFileDialog(dialog))
                {
                    return;
                }

                if (string.IsNullOrEmpty(dialog.FileName))
                {
                    return;
                }

                // An existing target file is recorded as a change and a new one as an addition,
                // before the file is written.
                if (File.Exists(dialog.FileName))
                {
                    TaskManagerAudit.Changed(Properties.Resources.PlanSaving, dialog.FileName);
                }
                else
                {
                    TaskManagerAudit.Added(Properties.Resources.PlanSaving, dialog.FileName);
                }

                manager.Save(dialog.FileName);
            }
            catch (Exception exception)
            {
                EventsLogger.Error(this, exception, "{1348e25c-80c5-4b5a-8496-309acaf6c2a4}");
            }
        }

        /// <summary>
        /// Each time the device list becomes visible, it is re-pointed at the manager's connected
        /// devices and its selection is cleared. Because of this, the next pick always raises a
        /// selection change, even for the same device.
        /// </summary>
        private void ConnectedDevicesVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var list = sender as ListBox;

            if (list == null || (bool)e.NewValue == false)
            {
                return;
            }

            var scheduler = DataContext as Scheduler.Model.Scheduler;

            if (scheduler == null)
            {
                return;
            }

            var manager = SchedulerElementHelper.GetParent<SchedulerManager>(scheduler);

            if (manager == null)
            {
                return;
            }

            list.ItemsSource = manager.ConnectedDevices;
            list.SelectedItem = null;
        }

        /// <summary>
        /// Picking a connected device sets the scheduler defaults that InitEvent gives to new
        /// analysis tasks. When nothing was added, as happens when the selection is cleared,
        /// FirstOrDefault returns a pair with a null Key and nothing changes. Direct-channel
        /// settings and the peripheral number are each updated only for their own channel type.
        /// </summary>
        private void ConnectedDeviceSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems == null)
            {
                return;
            }

            var kvp =
            e.AddedItems.OfType<KeyValuePair<IPeripheralDevice, IPeripheralPlugin>>().FirstOrDefault();

            if (kvp.Key == null)
            {
                return;
            }

            var scheduler = DataContext as Scheduler.Model.Scheduler;

            if (scheduler == null)
            {
                return;
            }

            scheduler.Settings.DefaultPluginId = kvp.Value.Id;

            var directChannel = kvp.Key.Communication.Channel as DirectPeripheralChannel;
            var instrumentChannel = kvp.Key.Communication.Channel as InstrumentPeripheralChannel;

            if (directChannel != null)
            {
                var clientTcp = directChannel.Client as ClientTcp;
                var comPortClient = directChannel.Client as ClientCom;

                if (clientTcp != null)
                {
                    scheduler.Settings.DefaultDirectConnection =
                        new ConnectionParameters
                        {
                            Address = BitConverter.ToUInt32(clientTcp.Ip.GetAddressBytes(), 0),
                            Port = clientTcp.Port,
                            ConnectionType = ConnectionType.Tcp
                        };
                }

                if (comPortClient != null)
                {
                    scheduler.Settings.DefaultDirectConnection =
                        new ConnectionParameters
                        {
                            ComPort = Convert.ToInt32(comPortClient.Port.Replace("COM", "")),
                            ConnectionType = ConnectionType.Serial
                        };
                }
            }

            if (instrumentChannel != null)
            {
                scheduler.Settings.DefaultPeripheralNumber = instrumentChannel.DataParam.Id.DeviceNumber;
            }
        }

        /// <summary>
        /// Uploads firmware through the device's instrument channel. When the DataContext is not a
        /// device/plugin pair, GetValueOrDefault gives a null Key, and the device check that
        /// follows returns early.
        /// </summary>
        private void FirmwareClick(object sender, RoutedEventArgs e)
        {
            var control = sender as FrameworkElement;

            if (control == null)
            {
                return;
            }

            var kvp = (control.DataContext as KeyValuePair<IPeripheralDevice, IPeripheralPlugin>?).GetValueOrDefault();

            var firmwareDevice = kvp.Key as IPeripheralFirmwareRequestingDevice;

            if (firmwareDevice == null)
            {
                return;
            }

            var instrumentChannel = kvp.Key.Communication.Channel as InstrumentPeripheralChannel;

            if (instrumentChannel == null)
            {
                return;
            }

            InstrumentPeripheralFirmwareService
                .Upload(instrumentChannel.DataParam, firmwareDevice.GetFirmwareBytes());
        }

        /// <summary>
        /// Clicking a connected device selects, in the selected event's TasksControl, every task
        /// that uses that plugin and device. The cast throws if the item's DataContext is not a
        /// device/plugin pair.
        /// </summary>
        private void ConnectedDeviceMouseDown(object sender, MouseButtonEventArgs e)
        {
            var item = sender as ListBoxItem;

            if (item == null)
            {
                return;
            }

            var kvp = (KeyValuePair<IPeripheralDevice, IPeripheralPlugin>)item.DataContext;

            var selectedEvent = LbEvents.SelectedItem as SchedulerEvent;

            var selectedContro = LbEvents.GetVisualChildren<TasksControl>()
                .FirstOrDefault(tc => tc.DataContext == selectedEvent);

            if (selectedContro == null)
            {
                return;
            }

            selectedContro.SelectTasks(task => task.PeripheralPluginId == kvp.Value.Id && task.PeripheralDevice == kvp.Key);
        }

        private void SchedulerDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SubscribeDevices();
        }

        /// <summary>
        /// Opens the plugin editor for a task. The device tab is found by its DataContext, which
        /// UpdateDevicesTabs sets to the device. Switching to that tab is queued with BeginInvoke,
        /// while the editor is called at once with the device's page controls.
        /// </summary>
        public void ShowEditor(AnalysisTask task)
        {
            var ui = UiPluginHelper.GetPluginUi(task.PeripheralPlugin);

            if (ui == null)
            {
                return;
            }

            var tab = TcScheduler.Items.OfType<TabItem>().FirstOrDefault(ti => ti.DataContext == task.PeripheralDevice);

            if (tab == null)
            {
                return;
            }

            PanelThreadHelper.BeginInvoke(() => TcScheduler.SelectedItem = tab);

            var tabControl = tab.Content as TabControl;

            if (tabControl == null)
            {
                return;
            }

            var peripheralTabControls = tabControl.Items
                .OfType<TabItem>().Select(ti => ti.Content)
                .OfType<Welnovel.Panel.Peripheral.Common.UI.ITabControl>().ToArray();

            ui.ShowEditor(task.PeripheralSettings, peripheralTabControls);
        }

        /// <summary>
        /// Every drag is accepted without checking the item.
        /// </summary>
        private void AllowDrag(object sender, DragDropListEventArgs e)
        {
            e.CanDo = true;
        }

        /// <summary>
        /// Every drop is accepted without checking the target.
        /// </summary>
        private void AllowDrop(object sender, DragDropListEventArgs e)
        {
            e.CanDo = true;
        }

        private void DropCompleted(object sender, DragDropListEventArgs e)
        {
        }

        #endregion
    }

}
