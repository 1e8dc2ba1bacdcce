/*
 * Shares a string-to-string map between processes. The map lives in a named memory-mapped file, is
 * guarded by a named mutex and is signalled by a named manual-reset event, all three derived from
 * one name. Each read deserializes the whole map under the mutex. Each write serializes it back,
 * stamps it with the UTC time and sets the event. A background thread in every instance wakes on
 * the event, raises Changed when the stored stamp is newer than the last one it saw, and resets
 * the event once that stamp is older than the timeout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.MemoryMappedFiles;
using System.Threading;
using Welnovel.Chromatogram.Model.Properties;

namespace Welnovel.Chromatogram.Model.Helpers
{
    #region class GlobalCollectionEventArgs
    public class GlobalCollectionEventArgs : EventArgs
    {
        public IEnumerable<KeyValuePair<string, string>> Collection { get; private set; }
        public GlobalCollectionEventArgs(IEnumerable<KeyValuePair<string, string>> collection)
        {
            Collection = collection;
        }
    }
    #endregion

    public class GlobalCollection : IEnumerable<KeyValuePair<string, string>>, IDisposable
    {
        #region class SerializableCollection
        [Serializable]
        private class SerializableCollection : SortedList<string, string>
        {
            public DateTime LastChanged { get; set; }
        }
        #endregion

        #region class MutexWrapper
        private class MutexWrapper : IDisposable
        {
            public Mutex Mutex { get; private set; }

            void IDisposable.Dispose()
            {
                Mutex.ReleaseMutex();
            }

            public IDisposable Lock()
            {
                try
                {
                    // An AbandonedMutexException still leaves this thread owning the mutex, so the
                    // lock goes ahead as usual.
                    Mutex.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }

                // The same wrapper is returned for every lock, and disposing it releases one
                // ownership. The mutex lets a thread nest locks, which the indexer setter does
                // around the property.
                return this;
            }

            public MutexWrapper(Mutex mutex)
            {
                Mutex = mutex;
            }
        }
        #endregion

        #region Поля/свойства
        private readonly MutexWrapper _mutex;
        private readonly MemoryMappedFile _file;
        private readonly EventWaitHandle _event;
        private readonly TimeSpan _eventSetSpan;
        private DateTime _lastChanged;
        #endregion

        #region Методы
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return InternalCollection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            // Once the event is disposed, the watcher thread's WaitOne throws
            // ObjectDisposedException and that thread ends. The mutex itself is disposed only
            // after the using block has released it.
            using (Lock)
            {
                _event.Dispose();
                _file.Dispose();
            }
            _mutex.Mutex.Dispose();
        }
        #endregion

        #region События
        public event EventHandler<GlobalCollectionEventArgs> Changed;
        #endregion

        #region Закрытые свойства
        public IDisposable Lock { get { return _mutex.Lock(); } }

        private SerializableCollection InternalCollection
        {
            get
            {
                try
                {
                    using (Lock)
                    using (var stream = _file.CreateViewStream(0, 0, MemoryMappedFileAccess.Read))
                        return Serializer.DeserializeFromRaw<SerializableCollection>(stream);
                }
                catch (Exception)
                {
                    // Any failure while locking, reading or deserializing is treated as an empty
                    // map.
                    return new SerializableCollection();
                }
            }

            set
            {
                using (Lock)
                {
                    // Keeping _lastChanged equal to the written stamp stops this instance's own
                    // watcher from raising Changed for its own write, because the watcher fires
                    // only on a strictly newer stamp.
                    value.LastChanged = _lastChanged = DateTime.UtcNow;

                    // The view covers the whole mapping, so the serialized map has to fit in
                    // bytesCapacity bytes.
                    using (var stream = _file.CreateViewStream(0, 0, MemoryMappedFileAccess.Write))
                    {
                        Serializer.SerializeToRaw(value, stream);
                        stream.Flush();
                    }
                }

                // The event is manual-reset, so it wakes the watcher of every instance that shares
                // the name and stays set until one of them resets it.
                _event.Set();
            }
        }
        #endregion

        #region Открытые свойства
        [Localizable(false)]
        public string this[string key]
        {
            get
            {
                string value;
                // Every lookup deserializes the whole map; a missing key returns null.
                return InternalCollection.TryGetValue(key, out value) ? value : null;
            }
            set
            {
                // Holding the lock across the read, the change and the write keeps another
                // process's write from landing in between and being lost.
                using (Lock)
                {
                    var collection = InternalCollection;
                    // Assigning null removes the key, so null values are never stored.
                    if (value == null)
                        collection.Remove(key);
                    else
                        collection[key] = value;
                    InternalCollection = collection;
                }
            }
        }

        #endregion

        [Localizable(false)]
        public GlobalCollection(string name, ThreadPriority priority = ThreadPriority.Lowest, int bytesCapacity = 4096, int secondsTimeout = 10)
        {
            _mutex = new MutexWrapper(new Mutex(false, name + ".Mutex"));

            using (Lock)
            {
                _file = MemoryMappedFile.CreateOrOpen(name, bytesCapacity);
                _event = new EventWaitHandle(false, EventResetMode.ManualReset, name + ".Event");
                _eventSetSpan = TimeSpan.FromSeconds(secondsTimeout);
                // Starting the stamp at construction means Changed is raised only for writes
                // stamped after this instance was created.
                _lastChanged = DateTime.UtcNow;
            }

            var thread = new Thread(() =>
            {
                try
                {
                    while (_event.WaitOne())
                    {
                        var collection = InternalCollection;

                        // For example, with secondsTimeout 10 and a write stamped at time t,
                        // watchers keep waking until t + 10 s; after that the first one to look
                        // resets the event.
                        if (DateTime.UtcNow > collection.LastChanged + _eventSetSpan)
                            _event.Reset();

                        var changed = Changed;

                        if (changed != null && _lastChanged < collection.LastChanged)
                        {
                            _lastChanged = collection.LastChanged;
                            // Changed runs on this background thread and is given the full map
                            // that was just read.
                            changed(this, new GlobalCollectionEventArgs(collection));
                        }
                        // While the event stays set, WaitOne returns at once, and this short pause
                        // keeps the loop from spinning.
                        Thread.Sleep(1);
                    }
                }
                catch (ObjectDisposedException)
                {
                    // Здесь если возникло исключение, то просто заканчиваем поток
                }
            })
            {IsBackground = true, Priority = priority, Name = name + ".Thread"};

            thread.Start();
        }
    }
}
