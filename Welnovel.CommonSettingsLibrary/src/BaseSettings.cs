/*
 * Base for settings objects whose public read-write properties are bound, through reflection, to
 * keys in a shared CSLUniversalStorage. Load and Save each wait up to one second for the file's
 * mutex, hand the work to the storage, and log instead of throwing. If the mutex isn't obtained,
 * they return without doing anything. Load raises Updated with true before the storage reload and
 * false after it, bracketing the property changes the reload causes.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace Welnovel.CommonSettingsLibrary
{
    public interface IFileConnectorObject : INotifyPropertyChanged
    {
        void Load(string fileName);
        void Save(string fileName);
        event Action<object, bool> Updated;
    }

    public abstract class BaseSettings : IFileConnectorObject
    {
        private readonly CSLUniversalStorage _storage;

        protected BaseSettings(CSLUniversalStorage storage)
        {
            _storage = storage;
            // This runs inside the base constructor, after derived field initializers but before
            // derived constructor bodies. Defaults such as 20 for PanelStageFontSize are therefore
            // captured, while values assigned in a derived constructor are not.
            _storage.RegisterObject(this);
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null) propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual Mutex CreateFileMutex(string fileName)
        {
            return CSLUtils.CreateFileMutex(fileName);
        }

        public virtual void Load(string fileName)
        {
            var mutex = CreateFileMutex(fileName);
            var acquired = false;
            try
            {
                acquired = mutex.WaitOne(1000);
                if (!acquired) return;
                OnUpdated(true);
                _storage.Load(fileName);
                OnUpdated(false);
            }
            catch (Exception ex)
            {
                CSLStaticLog.Log(ex);
            }
            finally
            {
                // Release only what was taken; ReleaseMutex on a mutex this thread doesn't own
                // throws.
                if (acquired) mutex.ReleaseMutex();
            }
        }

        public virtual void Save(string fileName)
        {
            var mutex = CreateFileMutex(fileName);
            var acquired = false;
            try
            {
                acquired = mutex.WaitOne(1000);
                if (!acquired) return;
                _storage.Save(fileName);
            }
            catch (Exception ex)
            {
                CSLStaticLog.Log(ex);
            }
            finally
            {
                if (acquired) mutex.ReleaseMutex();
            }
        }

        public event Action<object, bool> Updated;

        protected void OnUpdated(bool value)
        {
            var handler = Updated;
            if (handler != null) handler(this, value);
        }
    }
}
