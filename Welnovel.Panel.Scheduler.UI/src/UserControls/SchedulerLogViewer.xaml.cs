/*
 * Log view that mirrors messages from the SchedulerLogWriter set as its DataContext into its own
 * Messages collection. OnDataContextChanged moves the CollectionChanged subscription from the old
 * writer to the new one. Each batch of new SmartMessages is copied over, can bring the hosting tab
 * forward on an error, triggers pruning of entries older than a week and then scrolls the grid to
 * the newest entry.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Scheduler.Log;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    /// <summary>
    /// Логика взаимодействия для SchedulerLogViewer.xaml
    /// </summary>
    public partial class SchedulerLogViewer
    {
        #region DependencyProperties

        /// <summary>
        /// Holds the control's own copy of the messages, not the writer's collection.
        /// </summary>
        public static readonly DependencyProperty MessagesProperty = DependencyProperty.Register("Messages",
            typeof(ObservableCollection<Message>),
            typeof(SchedulerLogViewer), 
            new PropertyMetadata(default(ObservableCollection<Message>)));

        #endregion

        #region Properties

        public ObservableCollection<Message> Messages
        {
            get { return (ObservableCollection<Message>) GetValue(MessagesProperty); }
            set { SetValue(MessagesProperty, value); }
        }

        #endregion
 
        public SchedulerLogViewer()
        {
            InitializeComponent();
            // Each instance gets its own collection here, since the metadata default is null.
            Messages = new ObservableCollection<Message>();
        }

        /// <summary>
        /// Unsubscribing from the old writer first keeps a replaced writer from still feeding this
        /// control; a non-writer context is simply skipped.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ProcessWriter(e.OldValue, writer => writer.Messages.CollectionChanged -= MessagesColelctionChanged);
            ProcessWriter(e.NewValue, writer => writer.Messages.CollectionChanged += MessagesColelctionChanged);
        }

        /// <summary>
        /// NewItems is null for resets and removals, so only additions are handled, and only
        /// SmartMessage items are copied.
        /// </summary>
        private void MessagesColelctionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
            {
                return;
            }


            var messages = e.NewItems.OfType<SmartMessage>().ToArray();
            if (messages.Any(sm => sm.IsError))
            {
                var tabItem = Parent as TabItem;
                if (tabItem != null)
                {
                    // Only a control hosted directly in a TabItem brings its tab forward on an
                    // error.
                    tabItem.IsSelected = true;
                }
            }

            foreach (var message in messages)
            {
                Messages.Add(message);
            }

            // The stale entries are snapshotted with ToArray before removal, because removing from
            // Messages while enumerating it would throw; e.g. a message stamped eight days ago is
            // dropped.
            EnumerableHelper.ProcessAll(Messages.Where(m => (DateTime.Now - m.Time) > TimeSpan.FromDays(7)).ToArray(),
                d => Messages.Remove(d));

            // Called directly with a default args value, which the method ignores, so each new
            // batch scrolls into view.
            LogIsVisibleChanged(GrdMessages, default(DependencyPropertyChangedEventArgs));
        }

        private static void ProcessWriter(object source, Action<SchedulerLogWriter> action)
        {
            var writer = source as SchedulerLogWriter;
            if (writer == null)
            {
                return;
            }
            action(writer);
        }

        /// <summary>
        /// Scrolls to the newest message only when sender is a visible DataGrid, the DataContext is
        /// a SchedulerLogWriter and Messages is not empty.
        /// </summary>
        private void LogIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var dg = sender as DataGrid;
            if ((dg == null) || (!dg.IsVisible))
            {
                return;
            }
            if (!(DataContext is SchedulerLogWriter))
            {
                return;
            }
            var lastMessage = Messages.LastOrDefault();
            if (lastMessage == null)
            {
                return;
            }

            dg.ScrollIntoView(lastMessage);
        }
    }
}
