/*
 * Keeps one SequenceStorage that is read from and written to the profile under a fixed key. On
 * creation the manager listens for profile events, loads the storage, and prepares a timer whose
 * callback posts SaveSettings to the creating thread's dispatcher. Each change reported by the
 * ChangeTracker on the current storage restarts that timer, so a save follows a quiet period.
 * Saving pauses the profile listener, and any profile event reloads the storage.
 */
using System;
using System.Threading;
using System.Windows;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Scheduler.UI.Helpers;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.Scheduler.UI.Helpers
{
    public class SequenceStorageManager : NotifyPropertyChanged, IWeakEventListener
    {
        #region Constants

        private const string SequenceStorageId = "SequenceEditorStorage";

        #endregion

        #region Private Fields

        private static SequenceStorageManager _instance;

        private SequenceStorage _sequenceStorage;

        private ChangeTracker _changeTracker;

        private readonly System.Threading.Timer _saveTimer;

        #endregion

        #region Construction and Finalization

        /// <summary>
        /// The listener is added before the first load. If the load produces no storage, a new one
        /// is created and saved at once.
        /// </summary>
        private SequenceStorageManager()
        {
            ProfileStorage.AddListener(ProfileStorage.Instance, this);

            UpdateFromStorage();

            // Initialize rather long timer to prevent saving on every storage change
            var dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            // A Timer built from only a callback does not start until Change is called;
            // StorageChanged makes that call.
            _saveTimer = new System.Threading.Timer(state =>
                                                        {
                                                            // The callback runs on a thread-pool thread, so
                                                            // SaveSettings is posted back to the dispatcher of
                                                            // the thread that created the manager.
                                                            dispatcher.BeginInvoke(new Action(SaveSettings));
                                                        });
        }

        #endregion

        #region Properties

        /// <summary>
        /// Created on first access, and that access decides which thread's dispatcher runs the
        /// saves.
        /// </summary>
        public static SequenceStorageManager Instance
        {
            get { return _instance ?? (_instance = new SequenceStorageManager()); }
        }
        #endregion

        #region Private Methods

        private void SaveSettings()
        {
            // The listener is removed during the write so that storing the entry does not come
            // back here as a profile event and reload the storage; the finally block restores it
            // even if serialization fails.
            ProfileStorage.RemoveListener(ProfileStorage.Instance, this);

            try
            {
                ProfileStorage.Instance[SequenceStorageId] = Serializer.SerializeToStrig(SequenceStorage);
            }
            catch (System.Exception exception)
            {
                EventsLogger.Error(this, exception, "{f575a592-6cb4-4d0f-b87a-82d82dcb8c37}");
            }
            finally
            {
                ProfileStorage.AddListener(ProfileStorage.Instance, this);
            }
        }

        private void UpdateFromStorage()
        {
            try
            {
                // If reading or deserializing throws, the error is logged and the current storage
                // is kept. A null result, such as on a first run, falls through to the check
                // below.
                SequenceStorage = Serializer.DeserializeFromString<SequenceStorage>(ProfileStorage.Instance[SequenceStorageId]);
            }
            catch (System.Exception exception)
            {
                EventsLogger.Error(this, exception, "{5633043a-f05b-49b2-8d3c-15108b3d43b3}");
            }

            if (SequenceStorage == null)
            {
                SequenceStorage = new SequenceStorage();
                SaveSettings();
            }
        }

        #endregion

        public SequenceStorage SequenceStorage
        {
            get { return _sequenceStorage; }
            // The handler is detached from the old tracker before the storage is replaced, and a
            // new tracker is made for the new storage. A null storage leaves no handler attached.
            set
            {
                if (_changeTracker != null)
                {
                    _changeTracker.Changed -= StorageChanged;
                }

                SetProperty(ref _sequenceStorage, value, "SequenceStorage");

                if (_sequenceStorage != null)
                {
                    _changeTracker = new ChangeTracker(_sequenceStorage);
                    _changeTracker.Changed += StorageChanged;
                }
            }
        }

        /// <summary>
        /// Example: changes at 0 ms, 400 ms and 900 ms give one save about 1900 ms after the first
        /// change.
        /// </summary>
        private void StorageChanged(object sender, EventArgs e)
        {
            // Each change restarts a one second one-shot countdown; the save is posted to the
            // creating thread once changes stop.
            _saveTimer.Change(1000, 0);
        }

        #region IWeakEventListener Implementation
        /// <summary>
        /// Every event received from the profile reloads the storage and replaces the current
        /// instance; returning true marks the event as handled.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            UpdateFromStorage();
            return true;
        }
        #endregion
    }
}
