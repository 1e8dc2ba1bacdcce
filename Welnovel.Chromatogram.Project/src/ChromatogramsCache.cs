/*
 * Keeps a serialized CacheList of chromatogram, method and MSD file names in .config/Cache.xml
 * under a project path, and writes it back after changes. Init loads the XML, falling back to an
 * empty list on any failure, and opens a long-lived file stream. Callers then edit the collections
 * through the properties and call SaveCahce. SaveCahce only restarts an AsyncRuner timer, so a
 * burst of calls ends in one SaveCache run about 100 ms after the last one. That run holds a lock
 * on the cache object, which Dispose also takes. AsyncRunerOld is a thread-based debouncer with
 * the same call pattern.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Welnovel.Chromatogram.Model.Helpers;
using System.Collections.ObjectModel;
using Welnovel.Chromatogram.Manager;

namespace Welnovel.Chromatogram.Project
{
    /// <summary>
    /// XML-serialized cache payload. A freshly constructed instance, as LoadCahce returns on
    /// failure, has all three collections null and Type at its enum default.
    /// </summary>
    [Serializable]
    public class CacheList
    {
        public CacheListType Type;
        public ObservableCollection<string> Chromatograms;
        public ObservableCollection<string> Methods;
        public ObservableCollection<string> MSDFiles;
    }

    public class ChromatogramsCache : IDisposable
    {
        private const string CacheFileName = "Cache.xml";
        private readonly string _fileName;
        private FileStream _fileStream;
        AsyncRuner _asyncRuner;

        /// <summary>
        /// Only builds the runner and the path; Init must run before any property is read, because
        /// _cache stays null until then.
        /// </summary>
        public ChromatogramsCache(string path)
        {
            // forceGui true makes saves run on the WPF UI thread when one exists, with the default
            // 100 ms delay.
            _asyncRuner = new AsyncRuner(SaveCache, true);
            // Example: path C:\Proj gives C:\Proj\.config\Cache.xml.
            _fileName = Path.Combine(path, ".config", CacheFileName);
        }

        public void Init()
        {
            // Loading happens before the stream is opened; once open, the stream keeps other
            // writers out of the file for the life of this object.
            _cache = LoadCahce();
            InitStream();
        }

        public string FileName { get { return _fileName; } }
        /// <summary>
        /// These forward straight to _cache, so they throw NullReferenceException before Init and
        /// return null after a failed load.
        /// </summary>
        public ObservableCollection<string> Chromatograms { get { return _cache.Chromatograms; } set { _cache.Chromatograms = value; } }
        public ObservableCollection<string> Methods { get { return _cache.Methods; } set { _cache.Methods = value; } }
        public ObservableCollection<string> MSDFiles { get { return _cache.MSDFiles; } set { _cache.MSDFiles = value; } }
        public CacheListType CacheType { get { return _cache.Type; } set { _cache.Type = value; } }
        
        /// <summary>
        /// Any exception, from a missing file to malformed XML, yields an empty CacheList instead
        /// of propagating.
        /// </summary>
        private CacheList LoadCahce()
        {
            try
            {
                return Serializer.DeserializeFromXml<CacheList>(_fileName);
            }
            catch (Exception)
            {
                return new CacheList();
            }
        }

        /// <summary>
        /// Returns at once when a stream already exists. Any failure is swallowed and leaves
        /// _fileStream null, which makes SaveCache skip writing.
        /// </summary>
        private void InitStream()
        {
            try
            {
                if (_fileStream != null)
                    return;

                string dir = Path.GetDirectoryName(_fileName);
                if (!Directory.Exists(dir))
                {
                    // The .config folder is created hidden.
                    FileSystem.CreateHiddenDirectory(dir);
                }
                // FileShare.Read lets other readers open the file while this stream holds it;
                // OpenOrCreate creates an empty file on first use.
                _fileStream = new FileStream(_fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
            }
            catch (Exception)
            {
            }
        }

        public void SaveCahce()
        {
            // Reads the field once into a local because SaveCache's failure path and Dispose may
            // set it to null on another thread; once it is null, saves silently do nothing.
            var ar = _asyncRuner;
            if (ar != null)
                ar.AsyncExecute(null);
        }

        /// <summary>
        /// Runs on the UI thread when a WPF Application exists, otherwise on the timer thread of
        /// the AsyncRuner, about Timeout ms after the last SaveCahce call. Any failure drops both
        /// the stream and the runner, so later saves do nothing.
        /// </summary>
        private void SaveCache(object value)
        {
            using (SecureUser.TryImpersonate())
            {
                try
                {
                    // Locks the same object as Dispose, so a save never writes to a stream being
                    // closed and no save starts after disposal.
                    lock (this)
                    {
                        if (_isDisposed)
                            return;
                        // Reopens the stream if an earlier open failed.
                        InitStream();
                        if (_fileStream == null)
                            return;

                        // Serializing into memory first means the file is truncated and rewritten
                        // only after serialization has succeeded.
                        var tempStream = new MemoryStream();
                        Serializer.SerializeToXml(_cache, tempStream);

                        // Setting the length to the new size cuts off leftover bytes when the new
                        // XML is shorter than the old file; Flush(true) also flushes through to
                        // disk.
                        _fileStream.SetLength(tempStream.Length);
                        _fileStream.Position = 0;
                        tempStream.Position = 0;
                        tempStream.CopyTo(_fileStream);
                        _fileStream.Flush(true);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        if (_fileStream != null)
                            _fileStream.Dispose();
                    }
                    catch (Exception) { }
                    finally
                    {
                        _fileStream = null;
                        _asyncRuner = null;
                    }
                }
            }
        }

        private CacheList _cache;
        private bool _isDisposed = false;
        public void Dispose()
        {
            using (SecureUser.TryImpersonate())
            {
                try
                {
                    lock (this)
                    {
                        // Returns early when no stream is open, without setting _isDisposed or
                        // dropping the runner, so a later save can still reopen the stream.
                        if (_isDisposed)
                            return;
                        if (_fileStream == null)
                            return;

                        _fileStream.Dispose();
                        // Dropping the runner reference turns later SaveCahce calls into no-ops; a
                        // save already scheduled sees _isDisposed and returns.
                        _asyncRuner = null;
                        _fileStream = null;
                        _isDisposed = true;
                    }
                }
                catch (Exception)
                { }
            }
        }
    }

    /// <summary>
    /// Debounces calls: each AsyncExecute restarts a one-shot timer, and the delegate runs once,
    /// Timeout ms after the last call, with the last parameter.
    /// </summary>
    public class AsyncRuner : IDisposable
    {
        private readonly AsyncRunerDelegate _execute;
        private readonly bool _forceGui;

        public long Timeout { get; set; }

        public AsyncRuner(AsyncRunerDelegate execute, bool forceGui = false, long timeout = 100)
        {
            // The timer is created without a due time, so nothing runs until the first
            // AsyncExecute.
            _timer = new System.Threading.Timer(TimerProc);
            _execute = execute;
            Timeout = timeout;
            _forceGui = forceGui;
        }

        System.Threading.Timer _timer;

        private void TimerProc(object state)
        {
            // Runs on the UI thread only when forceGui was set and a WPF Application exists.
            // Otherwise it runs on the timer's thread-pool thread. The WPF lookup stands in its
            // own method and is made only once WPF is loaded, so a run without WPF needs no WPF
            // assembly.
            if (!_forceGui || !IsWpfLoaded() || !InvokeInGui())
                _execute.Invoke(Obj);
        }

        private static bool IsWpfLoaded()
        {
            return Array.Exists(AppDomain.CurrentDomain.GetAssemblies(), a => a.GetName().Name == "PresentationFramework");
        }

        /// <summary>
        /// Dispatcher.Invoke blocks the timer thread until the delegate finishes on the UI thread.
        /// It returns false when there is no current Application, so TimerProc then runs the
        /// delegate itself.
        /// </summary>
        private bool InvokeInGui()
        {
            var ui = System.Windows.Application.Current;
            if (ui == null)
                return false;
            ui.Dispatcher.Invoke((Action)(() => _execute.Invoke(Obj)));
            return true;
        }

        /// <summary>
        /// Holds only the latest parameter; earlier ones in a burst are overwritten.
        /// </summary>
        object Obj { get; set; }


        public void AsyncExecute(object parameter)
        {
            // Period 0 makes the timer one-shot, and rescheduling replaces the pending due time.
            // Example with Timeout 100: calls at 0, 50 and 120 ms give a single run near 220 ms.
            _timer.Change(Timeout, 0);
            Obj = parameter;
        }

        public void Dispose()
        {
            // -1 cancels any pending run before the timer is released.
            _timer.Change(-1, 0);
            _timer.Dispose();
            _timer = null;
        }
    }

    /// <summary>
    /// Debounces on a dedicated background thread that waits on a manual-reset event instead of a
    /// timer.
    /// </summary>
    class AsyncRunerOld
    {
        private object _parameter;

        private readonly System.Threading.EventWaitHandle _event;
        /// <summary>
        /// While true, AsyncExecute ignores calls.
        /// </summary>
        public bool Block { get; set; }
        public long Timeout { get; set; }
        private long _lastCall { get; set; }
        public AsyncRunerDelegate Execute { get; private set; }

        private System.Threading.Thread _asyncThread;

        /// <summary>
        /// Aborts any running worker, then starts a lowest-priority background thread, which does
        /// not keep the process alive.
        /// </summary>
        private void ReCreateThread()
        {
            if (_asyncThread != null)
                _asyncThread.Abort();
            _asyncThread = new System.Threading.Thread(AsyncProcedure)
                {
                    IsBackground = true,
                    Priority = System.Threading.ThreadPriority.Lowest,
                    Name = "ChromatogramsCache.AsyncRuner"
                };
            _asyncThread.Start();
        }

        private System.Diagnostics.Stopwatch _stopwatch = new System.Diagnostics.Stopwatch();
        private readonly object _lockObject = new object();
        public AsyncRunerOld(AsyncRunerDelegate execute)
        {
            _stopwatch.Start();
            Execute = execute;
            _event = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.ManualReset);
            ReCreateThread();
            Timeout = 100;
        }

        public void Abort()
        {
            _asyncThread.Abort();
        }

        /// <summary>
        /// Milliseconds measured by the stopwatch since construction; the stopwatch is resumed if
        /// something stopped it.
        /// </summary>
        private long GetCurTime()
        {
            if (!_stopwatch.IsRunning)
                _stopwatch.Start();
            return _stopwatch.ElapsedMilliseconds;
        }

        public void AsyncExecute(object parameter)
        {
            if (Block)
                return;
            lock (_lockObject)
            {
                _parameter = parameter;
                _lastCall = GetCurTime();
            }
            // Setting the event wakes the worker; the time stamp recorded under the lock is what
            // the worker measures the delay from.
            _event.Set();
        }

        public void Cancel()
        {
            lock (_lockObject)
            {
                // Resetting the event makes the worker block at its next wait, so a pending run is
                // dropped until the next AsyncExecute.
                _event.Reset();
            }
        }

        private void AsyncProcedure(object parameter)
        {
            // Loops while the event is set; the continue leaves the lock and rechecks until
            // Timeout ms have passed since the last call. Example: a last call at 1000 ms with
            // Timeout 100 runs at the first check at or after 1100 ms.
            while (_event.WaitOne())
            {
                object parameter2;
                lock (_lockObject)
                {
                    parameter2 = _parameter;
                    if (GetCurTime() - _lastCall < Timeout)
                        continue;
                    // Resetting and clearing under the lock means a call arriving during Execute
                    // sets the event again and causes another run.
                    _event.Reset();
                    _parameter = null;
                }
                Execute.Invoke(parameter2);
                parameter2 = null;
            }
        }
    }


}
