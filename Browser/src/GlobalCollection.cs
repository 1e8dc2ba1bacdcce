/*
 * Shares a string-to-string dictionary between processes through a memory-mapped file, a mutex and
 * a manual-reset event, all named from the constructor's name. A write reads the whole collection,
 * changes it, stamps it with the current time, serializes it back and then sets the event. A
 * low-priority background thread in each instance waits on the event, rereads the collection and
 * raises Changed when the stamp is newer than the last one it saw. Dispose closes the handles,
 * which ends that thread through ObjectDisposedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.MemoryMappedFiles;
using System.Threading;
using Browser.Helpers;
using Welnovel.Chromatogram.Model.Helpers;

namespace Browser
{
	public class GlobalCollectionEventArgs : EventArgs
	{
		public IEnumerable<KeyValuePair<string, string>> Collection { get; private set; }

		public GlobalCollectionEventArgs(IEnumerable<KeyValuePair<string, string>> collection)
		{
			Collection = collection;
		}
	}

	[Localizable(false)]
	public class GlobalCollection : IEnumerable<KeyValuePair<string, string>>, IDisposable
	{
		#region Fields
		private readonly MutexWrapper _mutex;

		private readonly MemoryMappedFile _file;
		private readonly EventWaitHandle _event;
		private readonly TimeSpan _eventSetSpan;
		/// <summary>
		/// This holds the stamp of the newest collection this instance wrote or reported.
		/// </summary>
		private DateTime _lastChanged;
		#endregion

		#region Methods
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
			// The handles are closed under the lock, so another thread of this instance is not
			// using them mid-operation. The mutex is disposed only after the lock has released it.
			using (Lock)
			{
				_event.Dispose();
				_file.Dispose();
			}
			_mutex.Mutex.Dispose();
		}
		#endregion

		#region Events
		public event EventHandler<GlobalCollectionEventArgs> Changed;
		#endregion

		#region Properties
		public IDisposable Lock
		{
			// The mutex is recursive per thread, so the holder can take Lock again, as the indexer
			// setter does. Each Lock must be disposed exactly once.
			get { return _mutex.Lock(); }
		}
		private SerializableCollection InternalCollection
		{
			get
			{
				// Any failure to read or deserialize yields an empty collection rather than an
				// exception.
				try
				{
					using (Lock)
					using (var stream = _file.CreateViewStream(0, 0, MemoryMappedFileAccess.Read))
						return Serializer.DeserializeFromRaw<SerializableCollection>(stream);
				}
				catch (Exception)
				{
					return new SerializableCollection();
				}
			}
			set
			{
				using (Lock)
				{
					// Copying the stamp into _lastChanged stops this instance from reporting its
					// own write as a change.
					value.LastChanged = _lastChanged = DateTime.Now;
					using (var stream = _file.CreateViewStream(0, 0, MemoryMappedFileAccess.Write))
					{
						Serializer.SerializeToRaw(value, stream);
						stream.Flush();
					}
				}
				// The event is manual-reset, so it wakes every waiting watcher and stays set until
				// a watcher resets it.
				_event.Set();
			}
		}
		public string this[string key]
		{
			get
			{
				string value;
				return InternalCollection.TryGetValue(key, out value) ? value : null;
			}
			set
			{
				// The lock is held across the read, the change and the write, so a concurrent
				// writer cannot overwrite this update. Assigning null removes the key.
				using (Lock)
				{
					var local = InternalCollection;
					if (value == null)
						local.Remove(key);
					else
						local[key] = value;
					InternalCollection = local;
				}
			}
		}
		#endregion

		#region Constructors
		[Localizable(false)]
		public GlobalCollection(string name, int bytesCapacity = 4 * 1024, int secondsTimeout = 10)
		{
			_mutex = new MutexWrapper(new Mutex(false, name + ".Mutex"));

			using (Lock)
			{
				_file  = MemoryMappedFile.CreateOrOpen(name, bytesCapacity);
				_event = new EventWaitHandle(false, EventResetMode.ManualReset, name + ".Event");

				_eventSetSpan = TimeSpan.FromSeconds(secondsTimeout);
				_lastChanged  = DateTime.Now;
			}
			/* The infinity loop should retreave freshest collection  */
			new Thread(() =>
			{
				try
				{
					// While the event is set, this loop keeps rereading. With a 10-second span, a
					// write stamped at T keeps the loop running until the first pass after T+10 s
					// resets the event.
					while (_event.WaitOne())
					{
						var collection = InternalCollection;
						if (DateTime.Now > collection.LastChanged + _eventSetSpan)
							_event.Reset();
						if (Changed != null && _lastChanged < collection.LastChanged)
						{
							_lastChanged = collection.LastChanged;
							Changed(this, new GlobalCollectionEventArgs(collection));
						}
						Thread.Yield();

					}
				}
				catch (ObjectDisposedException) { }
			})
			{
				IsBackground = true,
				Priority = ThreadPriority.Lowest,
				Name = name + ".Thread"
			}.Start();
		}
		#endregion

		#region Nested types
		[Serializable]
		private class SerializableCollection : SortedList<string, string>
		{
			public DateTime LastChanged { get; set; }
		}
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
					// If the previous owner exited without releasing the mutex, WaitOne throws but
					// ownership still passes to this thread.
					Mutex.WaitOne();
				}
				catch (AbandonedMutexException) { /* Nothing to do */ }

				return this;
			}
			public MutexWrapper(Mutex mutex)
			{
				Mutex = mutex;
			}
		}
		#endregion
	}
}
