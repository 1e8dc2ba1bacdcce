/*
 * Keeps a filtered copy of a source ObservableCollection, rebuilding it on a background thread and
 * running each change to itself through GuiDispatcher.Invoke. A full rebuild is scheduled through
 * a one-shot timer, and the fill thread locks the instance so only one rebuild runs at a time.
 * Raising the cancel flag makes a running rebuild stop early. After each rebuild, progress goes
 * back to zero and Filled is raised. Between rebuilds, the source's CollectionChanged
 * notifications are applied one by one, and items the Filter event rejects are left out.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Converter.CommonTypes.Helpers;

namespace Welnovel.Converter.Common.Helpers
{
    public class AsyncCollection<T> : ObservableCollection<T>, IDisposable
    {
        /// <summary>
        /// The collection being mirrored; its items are read as a snapshot by each rebuild.
        /// </summary>
        internal readonly ObservableCollection<T> Source;
        /// <summary>
        /// Set when a new rebuild is scheduled and on Dispose, and checked once per item by the
        /// fill loop, which then stops adding.
        /// </summary>
        private bool _isCancelled;
        private readonly Timer _fillTimer;
        /// <summary>
        /// Captured on the constructing thread and given to each fill thread, so filters and
        /// logging there use the same culture as the creator.
        /// </summary>
        private readonly CultureInfo _currentCulture;
        /// <summary>
        /// True only while a rebuild is clearing this collection, so handlers of its
        /// CollectionChanged can tell that Reset apart from other clears.
        /// </summary>
        public bool IsClearing;

        public AsyncCollection(ObservableCollection<T> source)
        {
            _currentCulture = Thread.CurrentThread.CurrentCulture;
            Source = source;
            source.CollectionChanged += SourceCollectionChanged;
            _fillTimer = new Timer(Fill);
            // The first fill runs about 100 ms later on a separate thread, so the collection
            // starts empty and fills afterwards.
            FillAsync();
        }

        /// <summary>
        /// Метод спользует безопасное добавление элемента в коллекцию. Если по индексу добавление невозможно, то вставляет в конец.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        private void InsertEx(int index, T item)
        {
            try
            {
                Insert(index, item);
            }
            catch
            {
                Add(item);
            }
        }

        /// <summary>
        /// Timer callback. It flags any running fill to stop, then starts a new background thread
        /// that waits on the instance lock, so it begins only after an earlier fill has exited.
        /// </summary>
        private void Fill(object state)
        {
            _isCancelled = true;
            var fillThread = new Thread(() =>
                {
                    lock (this)
                    {
                        try
                        {
                            IsClearing = true;
                            Percents = 0;
                            try
                            {
                                // Clearing happens before the cancel flag is reset, so a fill that
                                // is still running sees the flag and breaks out before this one
                                // adds items.
                                SyncAction(Clear);
                            }
                            finally
                            {
                                IsClearing = false;
                            }
                            try
                            {
                                _isCancelled = false;
                                // The snapshot lets source changes during the loop leave the
                                // iteration intact; those changes reach this collection through
                                // SourceCollectionChanged.
                                var sourceItems = Source.ToArray();
                                // Each item adds an equal share of progress, such as 25 per item
                                // for 4 items. Math.Max keeps an empty source from dividing by
                                // zero, and the loop then does not run.
                                var percent = 100d/Math.Max(sourceItems.Length,1);
                                var count = 0;
                                foreach (var item in sourceItems)
                                {
                                    // Progress is advanced before the cancel check, so it can
                                    // reach the item count's share even on a cancelled run.
                                    Percents += percent;
                                    if (_isCancelled)
                                        break;
                                    if (RaiseFilter(item))
                                    {
                                        var tmpItem = item;
                                        // Accepted items go in at increasing positions 0, 1, 2… in
                                        // source order. tmpItem gives each lambda its own copy of
                                        // the loop value.
                                        SyncAction(() => InsertEx(count++, tmpItem));
                                    }
                                }
                            }
                            finally
                            {
                                Percents = 0;
                                // Runs even after cancellation or an error, so Filled is raised
                                // once per fill thread.
                                GuiDispatcher.Invoke(new Action(() => RaiseFilled(this)), DispatcherPriority.Normal);
                            }
                        }
                        catch (Exception exception)
                        {
                            EventsLogger.Error(this, exception, "{5F4D856E-FE05-4ED6-88AB-7A718ED361C0}");
                        }
                    }
                });
            fillThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            fillThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            fillThread.IsBackground = true;
            // These culture assignments override the two above with the culture captured at
            // construction.
            fillThread.CurrentCulture = _currentCulture;
            fillThread.CurrentUICulture = _currentCulture;
            fillThread.Name = "AsyncCollection";
            fillThread.Start();
        }

        public void Refresh()
        {
            EventsLogger.Debug(this, "Refresh");
            // Only reschedules the timer, so several calls within 100 ms lead to a single rebuild.
            FillAsync();
        }

        private double _rercents;
        /// <summary>
        /// Fill progress from 0 to 100. Each assignment raises PropertyChanged, even when the value
        /// is unchanged.
        /// </summary>
        public double Percents
        {
            get { return _rercents; }
            set
            {
                _rercents = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Percents"));
            }
        }

        private void FillAsync()
        {
            // Due time 100 ms and period 0 make the timer fire once, and each call restarts that
            // delay.
            _fillTimer.Change(100, 0);
        }

        public event Predicate<T> Filter;

        /// <summary>
        /// With no handlers every item passes. With several handlers, only the last one's result is
        /// used, because a multicast delegate returns its final return value.
        /// </summary>
        protected virtual bool RaiseFilter(T obj)
        {
            var handler = Filter;
            return handler == null || handler(obj);
        }

        /// <summary>
        /// Stops a running fill and source updates, then clears on a pool thread. That clear waits
        /// on the same lock, so it happens after any fill still in progress.
        /// </summary>
        public void Dispose()
        {
            _isCancelled = true;
            Source.CollectionChanged -= SourceCollectionChanged;
            ThreadPool.QueueUserWorkItem(state => { lock (this) SyncAction(Clear); });
        }

        public event Action<AsyncCollection<T>> Filled;

        protected virtual void RaiseFilled(AsyncCollection<T> obj)
        {
            var handler = Filled;
            if (handler != null) handler(obj);
        }

        private void SourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            EventsLogger.Debug(this, string.Format("Изменилась коллекция источник: Action - {0};", e.Action));
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Items land at the source's index only when it falls within this collection.
                    // A NewStartingIndex of -1 is below Count, fails inside InsertEx and is
                    // appended. Indexes are not adjusted for items the filter left out.
                    if (e.NewStartingIndex < Count)
                        e.NewItems.OfType<T>().Where(RaiseFilter).ProcessAll(i => SyncAction(() => InsertEx(e.NewStartingIndex, i)));
                    else
                        e.NewItems.OfType<T>().Where(RaiseFilter).ProcessAll(SyncAdd);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // A remove without OldItems is ignored, like a move.
                    if (e.OldItems == null) goto case NotifyCollectionChangedAction.Move;
                    e.OldItems.OfType<T>().ProcessAll(i => SyncAction(() => Remove(i)));
                    break;
                case NotifyCollectionChangedAction.Replace:
                    var newItem = e.NewItems.OfType<T>().FirstOrDefault();
                    var ocItem = e.OldItems.OfType<T>().FirstOrDefault();
                    // The old item is replaced in place only if it is present here and the new
                    // item is non-null.
                    var index = IndexOf(ocItem);
                    if (index >= 0 && newItem != null)
                        SyncAction(() => this[index] = newItem);

                    // When the filter gives the same verdict for both items, the in-place swap is
                    // enough. Otherwise the item should appear or disappear, so a full rebuild is
                    // scheduled.
                    if (RaiseFilter(newItem) == RaiseFilter(ocItem)) goto case NotifyCollectionChangedAction.Move;
                    Refresh();
                    break;


                case NotifyCollectionChangedAction.Reset:
                    // Clear runs through the dispatcher like the other branches.
                    SyncAction(Clear);
                    break;
                // Moves in the source do not reorder this collection.
                case NotifyCollectionChangedAction.Move:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Used for adds whose index lies past this collection's end.
        /// </summary>
        private void SyncAdd(T item)
        {
            SyncAction(() => Add(item));
        }

        private void SyncRemove(T item)
        {
            SyncAction(() => Remove(item));
        }

        private void SyncReplace(T @new, T old)
        {
            SyncAction(() =>
                {
                    int index = IndexOf(old);
                    if (index >= 0)
                        this[index] = @new;
                });
        }

        private void SyncAction(Action action)
        {
            GuiDispatcher.Invoke(action, DispatcherPriority.Normal);
        }
    }
}
