/*
 * Hosts the single state page of the panel: a tab control whose tabs from markup (including the
 * log and maintenance tabs) are joined by user-defined filter tabs held in an
 * AdditionalStateTabsManager. When the DataContext becomes a chromatograph state, the manager is
 * rebuilt from the owning profile's stored value. Setting the manager re-subscribes to it,
 * rebuilds the filter tabs and, through a change tracker, writes the manager back to the active
 * profile whenever it changes. The page also listens weakly for panel log messages, keeps the log
 * grid scrolled to the newest entry and jumps to the log tab on errors. Instances come from the
 * lazy Instance property, and Reset drops it so the next access builds a new page.
 */
namespace Welnovel.Panel.UI.Pages
{
    using System;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Welnovel.Converter.Logger;
    using Welnovel.Panel.Common;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.Primitives.Helpers;
    using Welnovel.Panel.Profile;
    using Welnovel.Panel.UI.Common.Helpers;
    using ChangeTracker = Welnovel.Panel.UI.Common.Helpers.ChangeTracker;
    using Welnovel.Panel.UI.Controls;
    using Welnovel.Panel.UI.Helpers;

    public partial class StatePage : System.Windows.Controls.UserControl, IPanelPage, IWeakEventListener
    {
        /// <summary>
        /// Registered with a change callback, so each assignment unsubscribes the old manager and
        /// subscribes the new one; the default null means no filter tabs.
        /// </summary>
        public static readonly DependencyProperty AdditionalStateTabsManagerProperty =
         DependencyProperty.Register("AdditionalStateTabsManager", typeof (AdditionalStateTabsManager),
                                     typeof (StatePage), new FrameworkPropertyMetadata(null, AdditionalStateTabsManagerChanged));

        /// <summary>
        /// Backing field for the lazily created Instance; Reset sets it back to null.
        /// </summary>
        internal static StatePage _instance;
        /// <summary>
        /// Created on the first read of ExternalControl and reused afterwards.
        /// </summary>
        private UserControl _externalControl;
        /// <summary>
        /// Key under which the serialized manager is stored in, and read back from, the profile.
        /// </summary>
        private const string AdditionalTabsKey = "AdditionalTabsManager";
        /// <summary>
        /// Non-null only while a manager is subscribed; its Changed event triggers saving to the
        /// profile.
        /// </summary>
        private ChangeTracker _additionalTracker;
        /// <summary>
        /// Set once FillTabs has run with the tab control present, so PageLoaded does not rebuild
        /// tabs that were already built.
        /// </summary>
        private bool _filled;

        private static void AdditionalStateTabsManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var page = d as StatePage;
            if (page == null)
                return;

            // The old manager is detached first, so its tracker and collection handler stop firing
            // before the new manager's tabs are built.
            page.UnSubscribeAdditionalManager(e.OldValue as AdditionalStateTabsManager);
            page.SubscribeAdditionalManager(e.NewValue as AdditionalStateTabsManager);
        }

        public AdditionalStateTabsManager AdditionalStateTabsManager
        {
            get { return (AdditionalStateTabsManager)GetValue(AdditionalStateTabsManagerProperty); }
            set { SetValue(AdditionalStateTabsManagerProperty, value); }
        }

        private void SubscribeAdditionalManager(AdditionalStateTabsManager manager)
        {
            if (manager == null)
                return;

            this._additionalTracker = new ChangeTracker(manager, null, 50);
            // Any tracked change of the manager reaches AdditionalTabsManagerPropertyChanged,
            // which serializes it into the active profile.
            this._additionalTracker.Changed += AdditionalTabsManagerPropertyChanged;
            // Tabs are built before subscribing to the collection, so the current contents appear
            // at once and later adds or removes rebuild them.
            FillTabs(manager.Tabs);
            manager.Tabs.CollectionChanged += AdditionalTabsColelctionChanged;
        }

        private void AdditionalTabsColelctionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The sender is the manager's tab collection; the whole set is rebuilt rather than
            // applying the single change described by the event.
            var tabs = sender as System.Collections.Generic.IEnumerable<AdditionalStateTab>;
            if (tabs == null) return;
            FillTabs(tabs);
        }

        private void FillTabs(System.Collections.Generic.IEnumerable<AdditionalStateTab> tabs)
        {
            // If this is called before the tab control exists, it returns without setting _filled,
            // so PageLoaded can build the tabs later.
            if (TcTables == null)
                return;
            _filled = true;

            // Only tabs whose DataContext is an AdditionalStateTab are removed, leaving the markup
            // tabs in place; ToArray copies them first so Items is not changed while it is being
            // enumerated.
            TcTables.Items.OfType<TabItem>()
                                     .Where(ti => ti.DataContext is AdditionalStateTab)
                                     .ToArray()
                                     .ProcessAll(t => TcTables.Items.Remove(t));

            // Tabs are visited in reverse and each is inserted at index 2, so they keep their
            // original order after the first two tabs. For example, with tabs A and B, B goes to
            // 2, then A goes to 2 and pushes B to 3.
            foreach (AdditionalStateTab tab in tabs.Reverse())
            {
                var ctrl = new AdditionalStateFilterControl
                    {
                        DataContext = tab
                    };

                var tabItem = new TabItem
                    {
                        DataContext = tab,
                        Header = tab,
                        HeaderTemplate = TryFindResource("TabHeaderTemplate") as DataTemplate
                    };

                tabItem.Content = ctrl;
                TcTables.Items.Insert(2, tabItem);
            }
        }

        /// <summary>
        /// This returns when there is no tracker or no old manager. The tracker is cleared after
        /// unsubscribing.
        /// </summary>
        private void UnSubscribeAdditionalManager(AdditionalStateTabsManager manager)
        {
            if (_additionalTracker == null || manager == null)
                return;

            this._additionalTracker.Changed -= AdditionalTabsManagerPropertyChanged;
            manager.Tabs.CollectionChanged -= AdditionalTabsColelctionChanged;
            this._additionalTracker = null;
        }

        private void AdditionalTabsManagerPropertyChanged(object arg1, EventArgs arg2, string arg3)
        {
            // The event arguments are ignored and the whole manager is re-serialized under
            // AdditionalTabsKey; nothing is saved without an active profile or a manager.
            var profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null || AdditionalStateTabsManager == null)
                return;

            profile[AdditionalTabsKey] = AdditionalStateTabsManager.Save();
        }

        private StatePage()
        {
            this.InitializeComponent();
            // The gas scheme's own panel is the main one that its devices and connectors look up.
            MnemoPanel.Panel.IsMain = true;
        }

        #region IWeakEventListener Members

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Only PanelLogEventManager events are handled, and they report true even when the
            // arguments carry no log message; any other manager gets false.
            if (managerType == typeof (PanelLogEventManager))
            {
                var args = e as LogMessageEventArgs;
                if (args == null) return true;
                LogLastMessageChanged(args.LogMessage);
                return true;
            }

            return false;
        }

        private void LogLastMessageChanged(LogMessage message)
        {
            if (message == null)
                return;
            try
            {
                // Scrolls to the last message in PanelLog rather than the one passed in; any
                // exception from queuing the scroll is swallowed, so the error handling below
                // still runs.
                PanelThreadHelper.BeginInvoke(new Action(() => GrdLog.ScrollIntoView(PanelLog.LogMessages.Last())));
            }
            catch (Exception)
            {
            }

            // On an error, the log tab is selected and the state page is navigated to, so the
            // error becomes visible from wherever the user is.
            if (message.MessageType == LogMessageType.Error)
            {
                PanelThreadHelper.BeginInvoke(new Action(() =>
                {
                    TcTables.SelectedItem = TiLog;
                    GlobalCommands.NavigateToState.Execute(this);
                }));
            }
        }

        #endregion

        #region IPanelPage Members

        public static StatePage Instance
        {
            get { return _instance ?? (_instance = new StatePage()); }
        }

        public FrameworkElement ExternalControl
        {
            get { return _externalControl ?? (_externalControl = new StatePageExternalControl()); }
        }

        public string CurrentHelpKey
        {
            get
            {
                var item = TcTables.SelectedItem as TabItem;
                // The help key is State_ followed by the selected tab's Tag, so a Tag of X gives
                // State_X; with no TabItem selected the key is null.
                return item != null ? string.Format("State_{0}", item.Tag) : null;
            }
        }

        public void Reset()
        {
            // The DataContext is cleared on the panel thread, and the singleton is dropped right
            // away so the next Instance read creates a new page.
            PanelThreadHelper.BeginInvoke(new Action(() => DataContext = null));
            _instance = null;
        }

        #endregion

        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps a page that is loaded several times from being
            // registered as a listener more than once.
            PanelLogEventManager.RemoveListener(this);
            PanelLogEventManager.AddListener(this);

            // Covers a manager that was set before the tab control existed, when FillTabs returned
            // early.
            if (AdditionalStateTabsManager != null && !_filled)
                FillTabs(AdditionalStateTabsManager.Tabs);
        }

        public void ActivateMaintenance()
        {
            // Selection and focus are deferred through the page's own dispatcher.
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    TiMaintenance.IsSelected = true;
                    TiMaintenance.Focus();
                }));
        }

        private void MethodSelected(FrameworkElement sender, string method)
        {
            try
            {
                // The method loads on a worker item, so the catch covers only queuing it, not
                // failures inside LoadMethod.
                PanelThreadHelper.QueueUserWorkItem(() => MethodLoader.LoadMethod(method, true));
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{B813C472-0099-4E8E-AB0B-954E1B273698}");
            }
        }

        public TabItem MaintenanceTabItem
        {
            get { return TiMaintenance; }
        }

        public System.Collections.Generic.IEnumerable<string> VersionInfo
        {
            // The platform newline is turned into \n before splitting, so each resource line
            // becomes one entry.
            get{ return Properties.Resources.VersionInfo.Replace(Environment.NewLine, "\n").Split('\n');}
        }

        private void CopyLogExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Only selected rows are copied, each as its time then its message on its own
                // line; with nothing selected the copied text is empty.
                var items = GrdLog.SelectedItems.OfType<LogMessage>().ToArray();
                var accum = new StringBuilder();
                foreach (var item in items)
                    accum.AppendLine(string.Format("{0} {1}",item.Time,item.Message));

                Clipboard.SetText(accum.ToString());
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{4E09EF83-2946-439E-9EE3-BF2A732FD08E}");
            }
        }

        private void StateDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other kind of DataContext, or a state without an owner, leaves the current
            // manager unchanged.
            var state = DataContext as Welnovel.Panel.Analysing.ChromatographState<Welnovel.Panel.Profile.Profile>;
            if (state == null)
                return;
            var profile = state.Owner;
            if (profile == null)
                return;
            // Setting the property runs its change callback, which swaps subscriptions and
            // rebuilds the filter tabs.
            AdditionalStateTabsManager = AdditionalStateTabsManager.Create(profile[AdditionalTabsKey]);
        }

        private void CommandADdFilterCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Adding a filter tab is enabled unconditionally.
            e.CanExecute = true;
        }

        private void CommandAddFilterExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Adding to the collection raises CollectionChanged, which rebuilds the filter tabs.
            AdditionalStateTabsManager.Tabs.Add(new AdditionalStateTab());
        }

        private void LogIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var grd = sender as DataGrid;
            if (grd == null)
                return;
            // Scrolling happens only when the grid becomes visible, so the newest message is shown
            // each time the log grid appears.
            if (!grd.IsVisible)
                return;
            // Nothing is scrolled while the log is empty.
            var last = PanelLog.LogMessages.LastOrDefault();
            if (last == null)
                return;
            this.GrdLog.ScrollIntoView(last);
        }
    }
}
