/*
 * Runs a list of queue items in order against one shared state, reporting each step to OnProgress.
 * Run works synchronously: BeforeRun must succeed first, then the items run, repeating the whole
 * list while IsRunInfinite is set, and AfterRun always runs last through a finally block. RunAsync
 * runs Run on a pool task under the caller's cultures and passes the state, or the flattened
 * exceptions, to a callback. The _lock flag keeps a second task from entering Run while one is
 * active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.AutoTune.Helpers
{
    public interface IQueueItem<in TState>
    {
        /// <summary>
        /// Returns false to report failure; checkCancellation throws once the run is cancelled.
        /// </summary>
        bool Run(TState state, Action checkCancellation);
    }
    public enum QueueItemPhase
    {
        Starting,
        Completed,
        Faulted,
        /// <summary>
        /// A step the user interrupted (the Panel's MSD diagnostics list marks it so).
        /// </summary>
        Canceled
    }
    public class QueueExecutor<TState> : NotifyPropertyChanged
    {
        public event Action<TState, IQueueItem<TState>, int, QueueItemPhase> OnProgress;
        /// <summary>
        /// BeforeRun and AfterRun are reported with these indices, which lie outside the 0-based
        /// item indices.
        /// </summary>
        public const int ProgressStarted = int.MinValue;
        public const int ProgressFinished = int.MaxValue;
        private CancellationTokenSource _cancellationSource = new CancellationTokenSource();
        /// <summary>
        /// 0 when idle and 1 while a task is inside Run; it is read and written only through
        /// Interlocked.
        /// </summary>
        private int _lock;
        private bool _isRunning;
        public virtual bool IsRunning
        {
            get { return _isRunning; }
            protected set { SetProperty(ref _isRunning, value); }
        }
        private bool _isSkipErrors;
        public bool IsSkipErrors
        {
            get { return _isSkipErrors; }
            set { SetProperty(ref _isSkipErrors, value); }
        }
        private bool _isRunInfinite;
        public bool IsRunInfinite
        {
            get { return _isRunInfinite; }
            set { SetProperty(ref _isRunInfinite, value); }
        }

        private int _runCount;
        public int RunCount
        {
            get { return _runCount; }
            private set { SetProperty(ref _runCount, value); }
        }
        protected void ReportProgress(TState state, IQueueItem<TState> item, int index, QueueItemPhase phase)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave it null.
            var handler = OnProgress;
            if (handler != null)
                handler(state, item, index, phase);
        }
        protected virtual bool BeforeRun(TState state, Action checkCancellation)
        {
            return true;
        }
        protected virtual bool AfterRun(TState state, Action checkCancellation)
        {
            return true;
        }
        public void Cancel()
        {
            // ReSharper disable once AssignNullToNotNullAttribute
            _cancellationSource.Cancel();
        }
        protected bool RunItem(Func<TState, Action, bool> func, IQueueItem<TState> item, int index, TState state, Action checkCancellation)
        {
            var succeeded = false;
            try
            {
                ReportProgress(state, item, index, QueueItemPhase.Starting);
                succeeded = func(state, checkCancellation);
            }
            finally
            {
                // Faulted covers both a false result and an exception, including cancellation,
                // because succeeded stays false; the exception still propagates.
                ReportProgress(state, item, index, succeeded ? QueueItemPhase.Completed : QueueItemPhase.Faulted);
            }
            return succeeded;
        }
        public bool Run(IEnumerable<IQueueItem<TState>> items, TState state)
        {
            var allSucceeded = true;
            try
            {
                IsRunning = true;
                RunCount = 0;
                // Bound to the token source current at this moment, so a later RunAsync that
                // replaces the field does not affect this run.
                var checkCancellation = new Action(_cancellationSource.Token.ThrowIfCancellationRequested);
                try
                {
                    // When BeforeRun fails, no item runs, but AfterRun still runs in the finally
                    // block.
                    if (!RunItem(BeforeRun, null, ProgressStarted, state, checkCancellation))
                        return false;
                    do
                    {
                        // The index also counts null items, so progress indices match positions in
                        // items.
                        var index = -1;
                        foreach (var item in items)
                        {
                            ++index;
                            // ReSharper disable once UseNullPropagation
                            checkCancellation();
                            if (item == null) continue;
                            var succeeded = RunItem(item.Run, item, index, state, checkCancellation);
                            // With IsSkipErrors a failed item only clears allSucceeded; otherwise
                            // the run stops here and still goes through AfterRun.
                            if (!succeeded && !IsSkipErrors)
                                return false;
                            allSucceeded &= succeeded;
                        }
                        // Counts only complete passes; a pass that stops early does not increase
                        // it.
                        ++RunCount;
                    } while (IsRunInfinite);
                }
                finally
                {
                    allSucceeded &= RunItem(AfterRun, null, ProgressFinished, state, checkCancellation);
                }
            }
            finally
            {
                IsRunning = false;
            }
            return allSucceeded;
        }
        public void RunAsync(IEnumerable<IQueueItem<TState>> items, TState state, Action<TState, IEnumerable<Exception>> onEnded)
        {

            // A running task is asked to stop first; if it still holds the lock, this call returns
            // without starting a new run, so calling it during a run acts as a stop.
            Cancel();
            if (Interlocked.CompareExchange(ref _lock, 0, 0) != 0)
                return;
            // A fresh source is needed because the old one has just been cancelled, and a task
            // started with its token would never run.
            _cancellationSource = new CancellationTokenSource();
            // ReSharper disable LocalVariableHidesMember
            var culture = new CultureWrapper(null);
            Task
                .Factory.StartNew(
                    () =>
                    {
                        try
                        {
                            // Claims the lock atomically; a task that loses the race returns false
                            // and does not run the queue.
                            if (Interlocked.CompareExchange(ref _lock, 1, 0) != 0)
                                return false;
                            return culture.Invoke(() => Run(items, state));
                        }
                        finally
                        {
                            Interlocked.Exchange(ref _lock, 0);
                        }

                    }, _cancellationSource.Token)
                .ContinueWith(
                    task =>
                    {
                        // task.Exception is null unless the task faulted, and Enumerate yields
                        // nothing for null.
                        var exceptions = task.Exception.Enumerate().ToArray();
                        var isCancelled = false;
                        foreach (var exception in exceptions)
                        {
                            if (exception is OperationCanceledException)
                                isCancelled = true;
                        }
                        // The state is passed only when the task returned true with no exceptions;
                        // exceptions become null when cancellation was involved, so a user stop is
                        // not logged as an error.
                        if (onEnded != null)
                            onEnded(
                                task.IsCanceled || task.IsFaulted || exceptions.Any() || !task.Result ? default(TState) : state,
                                task.IsCanceled || isCancelled ? null : exceptions);
                    });
            // ReSharper restore LocalVariableHidesMember
        }
    }

    static class ExceptionExtension
    {
        /// <summary>
        /// Walks depth-first: the exception, its InnerException chain, then the other inner
        /// exceptions of an AggregateException, skipping the one already visited as InnerException.
        /// </summary>
        public static IEnumerable<Exception> Enumerate(this Exception e)
        {
            if (e == null) yield break;
            yield return e;
            foreach (var exception in Enumerate(e.InnerException))
                yield return exception;
            var aggregate = e as AggregateException;
            if (aggregate == null || aggregate.InnerExceptions == null) yield break;
            foreach (var exception in aggregate.InnerExceptions.Where(exception => exception != aggregate.InnerException))
                foreach (var exception2 in Enumerate(exception))
                    yield return exception2;
        }
    }
}
