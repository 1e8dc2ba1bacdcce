/*
 * Shares a named block of memory between processes. A named mutex makes each access exclusive, and
 * the first eight bytes of the mapping hold the UTC time of the last write. A named manual-reset
 * event tells other instances that the data changed. Write stamps the time, lets a caller's action
 * fill the rest, then sets the event. A background thread in each instance wakes on the event,
 * reads only the stamp, and raises Changed when the stamp is newer than the last one it saw.
 */
using Welnovel.Chromatogram.Manager;

using System;
using System.IO;
using System.Threading;
using System.IO.MemoryMappedFiles;

namespace Welnovel.Account.Helpers
{
    /// <summary>
    ///	 Wrapper for mutex kernel object
    /// </summary>
    public class MutexWrapper : IDisposable
    {
        #region Private

        /// <summary>
        ///	 Mutex instance
        /// </summary>
        readonly Mutex _mutex; 

        #endregion
        #region Public

        /// <summary>
        ///	 Release mutex
        /// </summary>
        public void Dispose()
        {
            // Releases ownership taken by Lock; ReleaseMutex throws if the calling thread does not
            // own the mutex.
            _mutex.ReleaseMutex();
        }

        /// <summary>
        ///	 Wait for mutex ownership
        /// </summary>
        public IDisposable Lock()
        {
            try
            {
                // An abandoned mutex still passes ownership to this thread, so the exception is
                // ignored and the caller goes on as owner.
                _mutex.WaitOne();
            }
            catch ( AbandonedMutexException )
            {
                // ignore some mutex errors
            }

            // Returning this allows using (wrapper.Lock()), so Dispose releases the mutex when the
            // block ends.
            return this;
        }
        
        #endregion
        #region CTORS

        /// <summary>
        /// Wrap mutex
        /// </summary>
        public MutexWrapper(Mutex mutex)
        {
            _mutex = mutex;
        }

        #endregion
    }

    /// <summary>
    ///	 Shared memory object
    /// </summary>
    public class SharedMemory : IDisposable
    {
        #region Private
        
        /// <summary>
        ///	 Synchronization wrapper instance
        /// </summary>
        readonly MutexWrapper _mutex;

        /// <summary>
        ///	 Memory mapped file instance
        /// </summary>
        readonly MemoryMappedFile _file;

        /// <summary>
        ///	 Event instance
        /// </summary>
        readonly EventWaitHandle _event;
        
        /// <summary>
        ///	 Timeout for event signal
        /// </summary>
        readonly TimeSpan _eventSetSpan;

        /// <summary>
        ///	 Last chnaged date stamp
        /// </summary>
        DateTime _lastChanged;

        #endregion
        #region Public

        /// <summary>
        ///	 Dispose shared memory
        /// </summary>
        public void Dispose()
        {
            _mutex.Lock();
            try
            {
                // Disposing the event makes the watcher thread's WaitOne throw
                // ObjectDisposedException, which ends that thread.
                _event.Dispose();
                _file.Dispose();
            }
            finally
            {
                _mutex.Dispose();
            }
        }

        /// <summary>
        ///	 Changed event
        /// </summary>
        public event Action<SharedMemory> Changed;

        /// <summary>
        ///	 Read shared memory with reader action
        /// </summary>
        public DateTime Read(Action<Stream> reader)
        {
            try
            {
                using (_mutex.Lock())
                {
                    long offset;

                    // read timestamp
                    using (var accessor = _file.CreateViewStream(0, 0, MemoryMappedFileAccess.Read))
                    {
                        var bytes = new byte[sizeof(long)];
                        accessor.Read(bytes, 0, bytes.Length);
                        var timeStamp = DateTime.FromBinary(BitConverter.ToInt64(bytes, 0));

                        // The watcher thread passes null to fetch only the stamp and leave
                        // _lastChanged untouched, so it can compare the two itself.
                        if (reader == null)
                            return timeStamp;

                        _lastChanged = timeStamp;
                        // Position is now eight, so the content view starts right after the stamp.
                        offset = accessor.Position;
                    }

                    // read content
                    using (var accessor = _file.CreateViewStream(offset, 0, MemoryMappedFileAccess.Read))
                        reader(accessor);
                }

                return _lastChanged;
            }
            catch (Exception)
            {
                // Any failure, such as disposed handles, returns the current time instead of
                // throwing.
                return DateTime.UtcNow;
            }
        }

        /// <summary>
        ///	 Write shared memory with writer action
        /// </summary>
        public void Write(Action<Stream> writer)
        {
            long offset;

            using ( _mutex.Lock() )
            {
                using ( var accessor = _file.CreateViewStream(0, 0, MemoryMappedFileAccess.Write) )
                {
                    _lastChanged = DateTime.UtcNow;
                    var bytes = BitConverter.GetBytes(_lastChanged.ToBinary());
                    accessor.Write(bytes, 0, bytes.Length);
                    offset = accessor.Position;
                }

                if (writer != null)
                    using (var accessor = _file.CreateViewStream(offset, 0, MemoryMappedFileAccess.Write))
                        writer(accessor);
            }

            // The event is set after the mutex is released, so waiting instances can read at once.
            _event.Set();
        }

        #endregion
        #region CTORS

        /// <summary>
        ///	 Shared memory object for interprocess communication: memory mapped file, synchronisation mutex, and event
        /// </summary>
        public SharedMemory(string name, int bytesCapacity = 4096, ThreadPriority priority = ThreadPriority.Lowest, int secondsTimeout = 10)
        {
            _mutex = new MutexWrapper(MutexGenerator.Instance.Generate(false, name + ".Mutex"));

            using ( _mutex.Lock() )
            {
                // Every instance that uses the same name shares this mapping; bytesCapacity must
                // cover the eight-byte stamp plus the content.
                _file = MemoryMappedFile.CreateOrOpen(name, bytesCapacity);
                _event = new EventWaitHandle(false, EventResetMode.ManualReset, name + ".Event");
                _eventSetSpan = TimeSpan.FromSeconds(secondsTimeout);
                _lastChanged = DateTime.UtcNow;
            }

            new Thread(() =>
            {
                try
                {
                    // The event is manual-reset, so once set it stays signalled and the loop polls
                    // the stamp about once a millisecond until it is reset.
                    while (_event.WaitOne())
                    {
                        var ts = Read(null);

                        // The event is reset only when the stamp is older than secondsTimeout;
                        // with the default of 10, a write at time T keeps listeners polling until
                        // T plus 10 seconds, which gives all instances time to see it.
                        if (DateTime.UtcNow > ts + _eventSetSpan)
                            _event.Reset();

                        var handler = Changed;
                        // Changed fires only for a stamp newer than the last one seen; Write sets
                        // _lastChanged to its own stamp, so an instance does not notify itself of
                        // its own writes.
                        if (handler != null && _lastChanged < ts)
                        {
                            _lastChanged = ts;
                            handler(this);                        
                        }

                        Thread.Sleep(1);
                    }
                }
                catch ( ObjectDisposedException )
                {
                    // stop working thread
                }

            }) { IsBackground = true, Priority = priority, Name = name + ".Thread" }.Start();
        }
        
        #endregion
    }
}
