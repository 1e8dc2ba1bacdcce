/*
 * Shows a chromatogram's channels in a data grid, either grouped by channel group or as a flat
 * list. When the DataContext changes, the chromatogram bind picks up the chromatogram and the
 * channels bind is attached to watch IsIntegrable. CreateChannels then refills the per-group lists
 * and publishes a new ListCollectionView through Items. Each channel's settings object is watched
 * through weak PropertyChanged listeners, so toggling visibility on one selected row spreads to
 * the rest of the selection. Copy, paste, delete and view switching are commands placed in a
 * context menu rebuilt on each right-click. Paste and delete set a flag that suppresses rebuilds
 * while the chromatogram's channel collection changes.
 */
namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ChannelsControl
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using Welnovel.Analytic31.CommonClasses;
    using static Welnovel.Analytic31.CommonClasses.Storage;
    using Welnovel.Analytic31.CommonClasses.UI;
    using Welnovel.Analytic31.UserControls.Classes;
    using Welnovel.Analytic31.UserControls.ThirdPartyClasses;
    using Welnovel.Chromatogram.Model;
    using Welnovel.A4MSD.UI.Classes;

    /// <summary>
    /// Interaction logic for ChannelTable.xaml
    /// </summary>
    public partial class ChannelTable : IAnalytic31ViewControl, INotifyPropertyChanged, IWeakEventListener, IChannelTable
    {
        /// <summary>
        /// Expansion state per channel group, created lazily in Expander_Loaded and never cleared
        /// here, so an expander recreated for a group binds back to the same stored state.
        /// </summary>
        readonly List<StoredExpanders> _listExpanders = new List<StoredExpanders>();
        protected readonly ChromatogramBind _chromatogramBind = new ChromatogramBind();
        protected readonly ChannelsBind _channelsBind = new ChannelsBind();
        /// <summary>
        /// Built in the constructor around RefreshChannels with arguments true and 100; used to
        /// defer the rebuild triggered by IsIntegrable changes.
        /// </summary>
        private AsyncRuner _asyncRuner = null;

        public IAnalytic31Command DeleteChannels { get; private set; }
        public IAnalytic31Command ChangeView { get; private set; }
        public IAnalytic31Command CopyChannels { get; private set; }
        public IAnalytic31Command PasteChannels { get; private set; }

        /// <summary>
        /// Setting a new value rebuilds the channel view so grouping is added or dropped; an equal
        /// value returns early with no rebuild and no notification. ProjectStorage restores a saved
        /// value through this setter.
        /// </summary>
        public ChannelViewGroupType ViewType
        {
            get { return _viewType; }
            set
            {
                if (_viewType == value) return;

                _viewType = value;
                CreateChannels();
                OnPropertyChanged(nameof(ViewType));
            }
        }

        private ChannelViewGroupType _viewType = ChannelViewGroupType.Group;

        private bool _needAddSeparator = true;
        /// <summary>
        /// Menu items supplied through AddToContextMenu and moved into every context menu built on
        /// right-click.
        /// </summary>
        private List<MenuItem> _addItems = new List<MenuItem>();
        /// <summary>
        /// One GroupChannel per ChannelGroup enum value, so the First lookup in CreateChannels
        /// finds a match for any channel group.
        /// </summary>
        private GroupChannel[] groupChannels;

        /// <summary>
        /// Groups are built before commands and event subscriptions, and the same array is handed
        /// to the GroupToGroupChannelConverter resource. The local list shadows the field until it
        /// is copied in.
        /// </summary>
        public ChannelTable()
        {
            InitializeComponent();

            var groupChannels = new List<GroupChannel>();

            foreach (ChannelGroup group in Enum.GetValues(typeof(ChannelGroup)))
            {
                var addItem = new GroupChannel(@group);
                groupChannels.Add(addItem);
                // A group raises Update while it applies its own change; the flag it sets makes
                // ReceiveWeakEvent skip visibility propagation meanwhile.
                addItem.Update += this.addItem_Update;
            }

            this.groupChannels = groupChannels.ToArray();

            CreateCommands();

            _chromatogramBind.Changed += ChromatogramBindChanged;

            _channelsBind.CollectionChanged += CollectionBindCollectionChanged;
            _channelsBind.PropChanged += _channelsBind_PropChanged;

            _asyncRuner = new AsyncRuner(RefreshChannels, true, 100);
            this.Loaded += ChannelTable_Loaded;

            (this.TryFindResource("GroupToGroupChannelConverter") as GroupToGroupChannelConverter).GroupChannels = this.groupChannels;
        }

        private void RefreshChannels(object value)
        {
            CreateChannels();
        }

        /// <summary>
        /// Only IsIntegrable changes lead to a rebuild, and that rebuild goes through the async
        /// runner rather than running here.
        /// </summary>
        private void _channelsBind_PropChanged(object arg1, string propertyName)
        {
            if(propertyName == "IsIntegrable")
                _asyncRuner.AsyncExecute(null);
        }

        /// <summary>
        /// Set during paste and delete so collection-change events from the chromatogram don't
        /// rebuild Items in the middle of the change.
        /// </summary>
        private bool _blockCreateChannels;
        private bool _blockGroupChange;

        private void addItem_Update(bool value)
        {
            _blockGroupChange = value;
        }

        /// <summary>
        /// The menu is rebuilt on each right-click, with default items for the column under the
        /// clicked element. Clearing the old menu first detaches it before the new one is assigned
        /// and opened.
        /// </summary>
        private void ChannelTable_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Right)
                return;

            dataGrid.ContextMenu = null;

            var menu = CreateContextMenu(
                dataGrid.CreateDefaultDataGridContextMenu(
                    VisualHelper.FindDataGridColumn(e.OriginalSource as UIElement),
                    CopyChannels, PasteChannels, new Separator(),
                    DeleteChannels, new Separator()));

            dataGrid.ContextMenu = menu;

            menu.IsOpen = true;
        }

        /// <summary>
        /// Inserting the separator at 0 and then the View item at 0 yields View, separator, then
        /// the default items. Each view type gets a checkable item carrying its value as the
        /// ChangeView parameter, checked if it matches ViewType.
        /// </summary>
        private ContextMenu CreateContextMenu(ContextMenu menu)
        {
            var viewItem = new MenuItem { Header = Properties.Resources.ChannelTable_Вид };

            menu.Items.Insert(0, new Separator());
            menu.Items.Insert(0, viewItem);

            foreach (ChannelViewGroupType ChannelViewGroupType in Enum.GetValues(typeof(ChannelViewGroupType)))
            {
                var menuItem = new MenuItem
                {
                    Header = Classes.Converters.EnumConverter.Convert((Enum)ChannelViewGroupType),
                    IsCheckable = true,
                    IsChecked = (ChannelViewGroupType == ViewType),
                    Command = ChangeView,
                    CommandParameter = ChannelViewGroupType
                };
                viewItem.Items.Add(menuItem);
            }

            AppendAdditionalMenuItems(menu);

            return menu;
        }

        /// <summary>
        /// The index is fixed at the last position, so each insert pushes earlier ones down. For
        /// example, with [A, B, Sep] and extras X1, X2 the result is [A, B, X2, X1, Sep]. An item
        /// still parented by a previous menu is removed from it first, since a WPF element can have
        /// only one logical parent.
        /// </summary>
        private void AppendAdditionalMenuItems(ContextMenu menu)
        {
            if (!_addItems.Any()) return;

            var index = menu.Items.Count - 1;

            foreach (var additionalItem in _addItems)
            {
                var contextMenu = additionalItem.Parent as ContextMenu;
                if (contextMenu != null)
                    contextMenu.Items.Remove(additionalItem);

                menu.Items.Insert(index, additionalItem);
            }
        }

        private void ChannelTable_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs once; the handler removes itself before setting up the initial context menu.
            Loaded -= ChannelTable_Loaded;

            UserControlClasses.SetupContextMenu(dataGrid.ContextMenu);
        }

        /// <summary>
        /// Returns this so configuration calls can be chained.
        /// </summary>
        public ChannelTable SetDataGridProps(string id, string name, StorageType storage)
        {
            dataGrid.SetStorage(storage);
            dataGrid.SetName(name);
            dataGrid.SetId(id);

            return this;
        }

        public ListCollectionView Items
        {
            get { return _items; }
            private set
            {
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        ListCollectionView _items;

        void CollectionBindCollectionChanged(object sender, EventArgs e)
        {
            CreateChannels();
        }

        /// <summary>
        /// A null chromatogram clears Items. Otherwise the channels bind is attached with
        /// IsIntegrable as the watched property, and the view is rebuilt.
        /// </summary>
        void ChromatogramBindChanged(object obj, string name)
        {
            var chromatogram = _chromatogramBind.Chromatogram;

            if (chromatogram == null)
            {
                Items = null;
                return;
            }

            _channelsBind.Bind(chromatogram, nameof(Channel.IsIntegrable));

            CreateChannels();
        }

        /// <summary>
        /// Virtual so derived tables can supply a different channel list; this version reads from
        /// the currently bound chromatogram.
        /// </summary>
        protected virtual List<ChannelEx> GetChannelEx()
        {
            return _chromatogramBind.Chromatogram.GetChannelsEx();
        }

        /// <summary>
        /// Every group list is emptied first so channels from a previous build don't linger. If no
        /// channel list is returned, Items becomes null and the groups stay empty.
        /// </summary>
        void CreateChannels()
        {
            if (_blockCreateChannels)
                return;

            foreach (var groupChannel in groupChannels)
                groupChannel.Channels.Clear();

            var channels = GetChannelEx();

            if (channels == null)
            {
                Items = null;
                return;
            }

            // Subscribe removes any existing listener before adding, so repeated rebuilds don't
            // stack duplicate listeners on the same settings object.
            foreach (var ch in channels)
                Subscribe(ch.Settings, true);

            foreach (var channelEx in channels)
                groupChannels.First(a => a.Group == channelEx.Group).Channels.Add(channelEx);

            RecalcGroupVisibility();

            // Ordering by Group happens in every view type; grouped views also get a group
            // description and a matching sort description.
            var collectionView = new ListCollectionView(channels.OrderBy(a => a.Group).ToList());

            if (_viewType != ChannelViewGroupType.None)
            {
                collectionView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(ChannelEx.Group)));
                AddDefaultSortDescriptionTo(collectionView);
            }

            Items = collectionView;
        }

        private void RecalcGroupVisibility()
        {
            foreach (var groupChannel in groupChannels)
                groupChannel.RecalcVisibility();
        }

        [Localizable(false)]
        public ChannelTable PermanentHideColumns(params string[] columnKeys)
        {
            dataGrid.PermanentHideColumns(columnKeys);

            return this;
        }

        void AddDefaultSortDescriptionTo(ListCollectionView collectionView)
        {
            collectionView.SortDescriptions.Add(new SortDescription(nameof(ChannelEx.Group), ListSortDirection.Ascending));
        }

        /// <summary>
        /// A null DataContext is ignored, leaving the previous chromatogram bound.
        /// </summary>
        void UserControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext == null)
                return;

            _chromatogramBind.Bind(DataContext);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Cycles the sort direction: null becomes Ascending, Ascending becomes Descending,
        /// Descending becomes null.
        /// </summary>
        ListSortDirection? GetNext(ListSortDirection? value)
        {
            if (value == null)
                return ListSortDirection.Ascending;
            if (value == ListSortDirection.Ascending)
                return ListSortDirection.Descending;

            return null;
        }

        void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
        }

        /// <summary>
        /// The expander's Tag must be a ChannelGroup or the cast throws. A new store starts
        /// expanded only for the Detector group, and the two-way binding writes user toggles back
        /// to the store.
        /// </summary>
        private void Expander_Loaded(object sender, RoutedEventArgs e)
        {
            var expander = sender as Expander;
            if (expander == null)
                return;

            expander.Loaded -= Expander_Loaded;

            var group = (ChannelGroup)expander.Tag;

            var store = _listExpanders.FirstOrDefault(a => a.Group == group);
            if (store == null)
            {
                store = new StoredExpanders(group) { IsExpanded = group == ChannelGroup.Detector };
                _listExpanders.Add(store);
            }

            BindingOperations.SetBinding(expander, System.Windows.Controls.Expander.IsExpandedProperty,
                new Binding(nameof(StoredExpanders.IsExpanded)) { Source = store, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }

        /// <summary>
        /// Marking the event handled stops the routed command from travelling further.
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DoDelete();
            e.Handled = true;
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanDelete();
            e.Handled = true;
        }

        /// <summary>
        /// Hook for derived tables, called for each property change from any subscribed settings
        /// object, after visibility propagation.
        /// </summary>
        protected virtual void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// An empty property name means the listener receives changes to all properties. Passing
        /// false only removes the listener.
        /// </summary>
        protected void Subscribe(INotifyPropertyChanged obj, bool flg)
        {
            PropertyChangedEventManager.RemoveListener(obj, this, string.Empty);

            if (flg)
                PropertyChangedEventManager.AddListener(obj, this, string.Empty);
        }

        /// <summary>
        /// Example: three rows are selected and the user unchecks IsVisible on one. NeedGroupChange
        /// is true, so the other two settings get IsVisible false. Their own change events re-enter
        /// here but are skipped because the flag is already set. Returns true for every event.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(PropertyChangedEventManager))
            {
                var pe = (PropertyChangedEventArgs)e;

                if (!_blockGroupChange && pe.PropertyName == nameof(ChannelSettings.IsVisible))
                {
                    _blockGroupChange = true;

                    var isVisible = (bool)Welnovel.Analytic31.CommonClasses.Common.GetValue(sender, pe.PropertyName);

                    if (NeedGroupChange(dataGrid.SelectedItems, sender))
                        foreach (var selectedItem in dataGrid.SelectedItems)
                        {
                            var channelSettings = selectedItem as ChannelEx;
                            if (channelSettings != null)
                            {
                                var objForChange = channelSettings.Settings;
                                if (objForChange != sender)
                                    objForChange.IsVisible = isVisible;
                            }
                        }

                    RecalcGroupVisibility();

                    _blockGroupChange = false;
                }

                ProcessPropertyChanged(sender, pe);
            }

            return true;
        }

        /// <summary>
        /// False for a null list or fewer than two items; otherwise true only if the changed
        /// settings object belongs to one of the selected rows. A single-row selection therefore
        /// never propagates.
        /// </summary>
        private bool NeedGroupChange(IList items, object settings)
        {
            if (items == null)
                return false;

            if (items.Count < 2)
                return false;

            foreach (var item in items)
            {
                var channelSettings = item as ChannelEx;
                if (channelSettings == null)
                    continue;
                if (channelSettings.Settings == settings)
                    return true;
            }

            return false;
        }

        private void Delete_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanDelete();
        }

        private void Delete_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DoDelete();
        }

        /// <summary>
        /// AdditionInfo is split on '|'. For "substraction=X|A|B" the channel info is X and the two
        /// chromatogram parts are A and B. Missing parts fall back to the channel name, and fewer
        /// than two parts uses the simple format. Text matching neither pattern is shown unchanged.
        /// </summary>
        private void AdditionalInfoOnClick(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            var channel = button.DataContext as Channel;

            if (string.IsNullOrEmpty(channel.AdditionInfo))
                return;

            var componentsInfo = channel.AdditionInfo.Split('|');
            var text = channel.AdditionInfo;
            if (text.Contains("copy="))
                text = Properties.Resources.AdditionalInfoChannelCopyPreview + "\n" + componentsInfo[0].Replace("copy=", "");
            else if (text.Contains("substraction=") || text.Contains(".chrx"))
            {
                var channelInfo = componentsInfo[0].Replace("substraction=", "");
                var name = channel.Name;
                var chromatoogram1Info = componentsInfo.Length > 1 ? componentsInfo[1] : name;
                var chromatoogram2Info = componentsInfo.Length > 2 ? componentsInfo[2] : name;

                text = (componentsInfo.Length < 2)
                    ? string.Format(Properties.Resources.AdditionalInfoChannelSubstractiionInfoSimple, name, channelInfo)
                    : string.Format(Properties.Resources.AdditionalInfoChannelSubstractiionInfo, name, 
                        chromatoogram1Info, chromatoogram2Info, channelInfo);
            }

            // The popup opens 100 to the left of and 20 above the mouse position in screen
            // coordinates, and closes when the mouse leaves it.
            var pointToWindow = Mouse.GetPosition(this);
            var pointToScreen = PointToScreen(pointToWindow);
            var popup = new System.Windows.Controls.Primitives.Popup();
            popup.HorizontalOffset = pointToScreen.X - 100;
            popup.VerticalOffset = pointToScreen.Y - 20;
            var textBox = new TextBox
                {
                    Text = text,
                    IsReadOnly = true,
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                    TextWrapping = TextWrapping.WrapWithOverflow,
                    Width = 300,
                    Height = 80
                };
            popup.MouseLeave += (s, args) => { popup.IsOpen = false; };
            popup.Child = textBox;
            popup.IsOpen = true;
        }

        void CreateCommands()
        {
            // ChangeView casts its parameter to ChannelViewGroupType and is always executable.
            ChangeView = Analytic31Command.CreateCommand(a => ViewType = (ChannelViewGroupType)a, a => true);

            CopyChannels = Analytic31Command.CreateCommand(a => DoCopyChannels(), a => CanDoCopyChannels(), Properties.Resources.ChannelTable_CreateCommands_Копировать);
            PasteChannels = Analytic31Command.CreateCommand(a => DoPasteChannels(), a => CanPasteChannels(), Properties.Resources.ChannelTable_CreateCommands_Вставить);

            DeleteChannels = Analytic31Command.CreateCommand(a => DoDelete(), a => CanDelete(), Properties.Resources.ChannelTable_CreateCommands_Удалить);

            // Registers the view type under a storage key so it can be saved and restored through
            // the ViewType setter.
            ProjectStorage.Register("ChannelViewGroupType", () => ViewType, a => ViewType = (ChannelViewGroupType)a);
        }
        
        void DoCopyChannels()
        {
            ClipboardChannelUtils.CopyChannels(GetSelectedItems().Select(a => a.Channel));
        }

        bool CanDoCopyChannels()
        {
            return GetSelectedItems().Any();
        }

        /// <summary>
        /// If any selected item is not a ChannelEx, the cast throws and the result is an empty list
        /// rather than a partial one.
        /// </summary>
        IList<ChannelEx> GetSelectedItems()
        {
            try
            {
                var items = dataGrid.SelectedItems;

                if (items == null)
                    return new List<ChannelEx>();

                return items.Cast<ChannelEx>().ToList();
            }
            catch (Exception)
            {
                return new List<ChannelEx>();
            }
        }

        /// <summary>
        /// Needs a bound chromatogram and channels available on the clipboard.
        /// </summary>
        bool CanPasteChannels()
        {
            return _chromatogramBind.Chromatogram.IsNotNull() && ClipboardChannelUtils.CanPasteChannels();
        }

        /// <summary>
        /// Rebuilds are blocked while channels are pasted, so the additions don't each trigger one;
        /// a single rebuild follows if anything was pasted.
        /// </summary>
        [Localizable(false)]
        void DoPasteChannels()
        {
            _blockCreateChannels = true;
            var pasted = ClipboardChannelUtils.PasteChannels(_chromatogramBind.Chromatogram);
            _blockCreateChannels = false;

            if (pasted)
                CreateChannels();
        }

        /// <summary>
        /// True when at least one selected channel is not permanent.
        /// </summary>
        bool CanDelete()
        {
            return GetSelectedItems().Any(a => !a.Channel.IsPermanent);
        }

        /// <summary>
        /// Pending grid edits are cancelled before any rows are removed. Permanent channels are
        /// skipped.
        /// </summary>
        void DoDelete()
        {
            var chromatogram = _chromatogramBind.Chromatogram;

            dataGrid.CancelEdit();
            dataGrid.CancelEdit();

            if (chromatogram == null)
                return;

            var selected = GetSelectedItems().Where(a => !a.Channel.IsPermanent).ToList();

            _blockCreateChannels = true;

            // Removal runs under a lock on the channel collection with SyncChange set, and the
            // finally block resets it. Rows are removed from Items directly, because the blocked
            // flag prevents a rebuild. An exception is logged, and channels removed before it stay
            // removed.
            lock (chromatogram.Channels)
            {
                try
                {
                    chromatogram.Channels.SyncChange = true;
                    foreach (var item in selected)
                    {
                        chromatogram.Channels.Remove(item.Channel);
                        Items.Remove(item);
                    }
                }
                catch (Exception err)
                {
                    StaticLog.Log(err);
                }
                finally
                {
                    chromatogram.Channels.SyncChange = false;
                }
            }

            _blockCreateChannels = false;
            dataGrid.Focus();
        }

        /// <summary>
        /// Unlike GetSelectedItems, this skips rows that are not ChannelEx. If enumeration throws,
        /// the error is logged and the channels collected so far are returned.
        /// </summary>
        public IList<Channel> GetSelectedChannels()
        {
            var result = new List<Channel>();

            try
            {
                var items = dataGrid.SelectedItems;

                if (items == null) return result;

                foreach (var item in items)
                {
                    var channel = item as ChannelEx;
                    if (channel != null)
                        result.Add(channel.Channel);
                }          

                return result;
            }
            catch (Exception err)
            {
                StaticLog.Log(err);
            }

            return result;
        }

        /// <summary>
        /// The item is moved into each context menu built on right-click, just before that menu's
        /// last item.
        /// </summary>
        public void AddToContextMenu(MenuItem menuItem)
        {
            _addItems.Add(menuItem);
        }
    }
}
