/*
 * Joins sync points from several tasks into a barrier. Adding a point wires its Started event to
 * this line. When a point starts, the line opens a countdown sized to the points still able to
 * arrive, signals it, and blocks that point until the other counted points have signaled; the
 * point then waits its WaitingTime. Abort and Dispose release the waiters and mark the round
 * aborted.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Scheduler.Helpers;

namespace Welnovel.Panel.Scheduler.Model
{
    public class SchedulerSyncLine : SchedulerElement, IDisposable
    {
        /// <summary>
        /// New lines get a random 32-digit id; loading a saved configuration assigns the stored id
        /// through the setter.
        /// </summary>
        private string _id = Guid.NewGuid().ToString("N");
        private bool _isAborted;
        private readonly ObservableCollection<SchedulerSyncPoint> _syncPoints = new ObservableCollection<SchedulerSyncPoint>();
        private readonly ManualResetEvent _finishedEvent = new ManualResetEvent(false);
        private CountdownEvent _countdownEvent;
        private string _name;

        public SchedulerSyncLine()
        {
            _syncPoints.CollectionChanged += SyncPointsCollectionChanged;
        }

        private void SyncPointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Shares the lock with SyncPointStarted, so wiring a point and opening a countdown
            // never interleave.
            lock(this)
            {
                if (e.NewItems != null)
                {
                    foreach (var syncPoint in e.NewItems.OfType<SchedulerSyncPoint>())
                    {
                        syncPoint.Started += SyncPointStarted;
                        syncPoint.SyncLine = this;
                        syncPoint.SyncLineId = this.Id;
                    }
                }
                if (e.OldItems != null)
                {
                    foreach (var syncPoint in e.OldItems.OfType<SchedulerSyncPoint>())
                    {
                        syncPoint.Started -= SyncPointStarted;
                        syncPoint.SyncLine = null;
                        syncPoint.SyncLineId = null;
                    }
                }
            }
        }

        private void SyncPointStarted(SchedulerSyncPoint syncPoint, bool isMissed)
        {
            CountdownEvent countdownEvent;
            lock (this)
            {
                // A new round starts, and the abort flag is cleared, when no countdown exists or
                // the last one has reached zero. The size counts the suitable points at that
                // moment, including the caller, which Start has already marked Synchronizing.
                // Example: three points, one of them in an inactive task, give a count of 2; the
                // first caller signals down to 1 and waits, then the second signals down to 0 and
                // both go on.
                if (_countdownEvent == null || _countdownEvent.IsSet)
                {
                    _isAborted = false;
                    var count = SyncPoints.Count(SyncPointIsSuitable);
                    EventsLogger.Info(this, "SyncPointsCount = {0}, statuses = {1}", SyncPoints.Count,
                        string.Join(";", SyncPoints.Select(sp => sp.Status)));
                    EventsLogger.Info(this, "New CountDown Event для точки ({1}) {0}", count, syncPoint.Name);
                    _countdownEvent = new CountdownEvent(SyncPoints.Count(SyncPointIsSuitable));
                }
                _countdownEvent.Signal();
                countdownEvent = _countdownEvent;
            }
            // Waiting happens outside the lock so the other points can still signal; a missed
            // point counts toward the round but does not wait for the others.
            if (!isMissed)
            {
                try
                {
                    countdownEvent.Wait();
                }
                catch (ObjectDisposedException)
                {
                    // released by Abort
                }
            }
            // Any positive WaitingTime adds a pause, and the abort flag is handed over as its stop
            // condition.
            if (syncPoint.WaitingTime >= double.Epsilon)
            {
                WaitHelper.WaitForTime(syncPoint.WaitingTime, ()=>_isAborted);
            }
        }

        /// <summary>
        /// A point counts only if it has a parent task, is not Finished, and its task is active and
        /// not Finished; a Banned task that is still active therefore counts.
        /// </summary>
        private bool SyncPointIsSuitable(SchedulerSyncPoint point)
        {
            var task = point.GetParent<SchedulerTask>();
            if (task == null)
            {
                return false;
            }
            return point.Status != SchedulerSyncPointStatus.Finished && task.IsActive &&
                   task.Status != SchedulerTaskStatus.Finished;
        }

        private void SyncPointFinished(SchedulerSyncPoint syncPoint)
        {
            // WaitOne(1) only tests whether the event is set. The event is cleared, set again once
            // every point of an active task is Finished, and the caller then blocks until it is
            // set.
            if (_finishedEvent.WaitOne(1))
            {
                _finishedEvent.Reset();
            }
            if (SyncPoints.Where(sp => sp.GetParent<SchedulerTask>().IsActive).All(sp => sp.Status == SchedulerSyncPointStatus.Finished))
            {
                _finishedEvent.Set();
            }
            _finishedEvent.WaitOne();
        }

        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }


        [XmlIgnore]
        public ObservableCollection<SchedulerSyncPoint> SyncPoints { get { return _syncPoints; } }

        public void Abort()
        {
            // Setting the finish event and signaling the remaining count release callers blocked
            // in either wait; exceptions from signaling or disposal are dropped.
            _finishedEvent.Set();
            _isAborted = true;
            if (_countdownEvent != null)
            {
                try
                {
                    _countdownEvent.Signal(_countdownEvent.CurrentCount);
                    _countdownEvent.Dispose();
                }
                catch
                {
                    // ignored
                }
            }
            // Cleared so that the next started point opens a fresh countdown.
            _countdownEvent = null;
        }

        public void Dispose()
        {
            Abort();
        }
    }
}
