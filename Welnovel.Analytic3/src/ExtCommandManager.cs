using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Threading;

namespace Welnovel.Analytic3
{
    /// <summary>
    /// Holds one flag that the UI-thread handler sets. A worker resets its event only when Handled
    /// is true, so otherwise the event stays signaled.
    /// </summary>
    public class ExtCommandEventArgs : EventArgs
    {
        public Boolean Handled { get; set; }
    }
    /// <summary>
    /// Waits on two system-wide named events tied to the current file. When another party signals
    /// one, it raises FreeFile or ReloadFile on the captured dispatcher thread.
    /// </summary>
    public class ExtCommandManager : IDisposable
    {
        public event Action<ExtCommandEventArgs> FreeFile;
        public event Action<ExtCommandEventArgs> ReloadFile;
        /// <summary>
        /// Captured on the thread that constructs the manager. TakeFile and both events run on this
        /// dispatcher.
        /// </summary>
        private Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
        private readonly List<Thread> _threadList = new List<Thread>();
        private Boolean _firstRun = true;
        /// <summary>
        /// Named manual-reset events, named by Core from the file name, so any process opening the
        /// same name shares them.
        /// </summary>
        private EventWaitHandle _globalEventFreeFile;
        private EventWaitHandle _globalEventReloadFile;
        /// <summary>
        /// The last name passed to AsyncTakeFile. Passing the same name again returns at once.
        /// </summary>
        private String _lastFile;
        /// <summary>
        /// Nulls each handle after closing it, so TakeFile can recreate them and repeated calls are
        /// no-ops.
        /// </summary>
        private void FreeEvents()
        {
            if (_globalEventReloadFile != null)
            {
                _globalEventReloadFile.Close();
                _globalEventReloadFile.Dispose();
                _globalEventReloadFile = null;
            }
            if (_globalEventFreeFile != null)
            {
                _globalEventFreeFile.Close();
                _globalEventFreeFile.Dispose();
                _globalEventFreeFile = null;
            }
        }
        private void FreeThreads()
        {
            if (_threadList.Count > 0)
            {
                foreach (var thread in _threadList)
                {
                    thread.Abort();
                }
                _threadList.Clear();
            }
        }
        /// <summary>
        /// The duplicate check happens before queuing, so calling twice with the same name posts
        /// one TakeFile. A null or empty name is still recorded but ignored by TakeFile, leaving
        /// the previous events active.
        /// </summary>
        public void AsyncTakeFile(String fileName)
        {
            try
            {
                if (fileName == _lastFile)
                {
                    return;
                }
                _lastFile = fileName;
                if (_dispatcher == null) {_dispatcher = Dispatcher.CurrentDispatcher;}
                _dispatcher.BeginInvoke(new Action<String>(TakeFile), fileName);
            }
            catch (Exception) { }
        }
        private void TakeFile(String fileName)
        {
            try
            {
                if (String.IsNullOrEmpty(fileName))
                {
                    return;
                }
                // Stops the waiters before their handles are closed and replaced, so no worker
                // loops on a handle being swapped.
                FreeThreads();
                FreeEvents();
                // Both events start unsignaled and stay set until Reset, so a signal raised before
                // a worker waits is still seen.
                _globalEventFreeFile = new EventWaitHandle(false, EventResetMode.ManualReset, Core.MakeFreeFileEventName(fileName));
                _globalEventReloadFile = new EventWaitHandle(false, EventResetMode.ManualReset, Core.MakeReloadFileEventName(fileName));
                _threadList.Add(new Thread(BackgroundFreeFileThread) { IsBackground = true, Priority = ThreadPriority.Highest, Name = "Analytic3.ExtCommandManager.FreeFile" });
                _threadList.Add(new Thread(BackgroundReloadFileThread) { IsBackground = true, Priority = ThreadPriority.Highest, Name = "Analytic3.ExtCommandManager.ReloadFile" });

                foreach (var thread in _threadList)
                {
                    thread.Start();
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Invoke runs the handlers synchronously, so Handled is read after they return. If none
        /// sets it, WaitOne returns at once and the handlers run again. Any exception, including
        /// the abort, ends the loop.
        /// </summary>
        private void BackgroundFreeFileThread()
        {
            try
            {
                while (_globalEventFreeFile.WaitOne())
                {
                    ExtCommandEventArgs args = new ExtCommandEventArgs();
                    if (FreeFile != null)
                    {
                        _dispatcher.Invoke(FreeFile, args);
                    }
                    if (args.Handled)
                    {
                        _globalEventFreeFile.Reset();
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Same loop as BackgroundFreeFileThread, driven by the reload event.
        /// </summary>
        private void BackgroundReloadFileThread()
        {
            try
            {
                while (_globalEventReloadFile.WaitOne())
                {
                    ExtCommandEventArgs args = new ExtCommandEventArgs();
                    if (ReloadFile != null)
                    {
                        _dispatcher.Invoke(ReloadFile, args);
                    }
                    if (args.Handled)
                    {
                        _globalEventReloadFile.Reset();
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Closes only the event handles. The worker threads are background threads and are not
        /// aborted here.
        /// </summary>
        public void Dispose()
        {
            try
            {
                FreeEvents();
            }
            catch (Exception) { }
        }
    }
}
