/*
 * A single shared object that forwards string lookups to a replaceable IProfileStorage. It raises
 * PropertyChanged so bindings refresh when the profile or a value changes. As a WeakEventManager,
 * it lets listeners subscribe to those notifications through AddListener without the subscription
 * keeping them alive.
 */
using System.Windows;

namespace Welnovel.Panel.Common.Helpers
{
    public class ProfileStorage : WeakEventManager, IProfileStorage, System.ComponentModel.INotifyPropertyChanged
    {
        private static ProfileStorage _instance;
        private IProfileStorage _profile;

        private ProfileStorage()
        {
        }


        public static ProfileStorage Instance
        {
            // The instance is created on first access, without locking.
            get { return _instance ?? (_instance = new ProfileStorage()); }
        }

        public IProfileStorage Profile
        {
            get { return _profile; }
            set
            {
                _profile = value; 
                RaisePropertyChanged("Profile");
                // "Item[]" notifies bindings to the indexer. An empty name, as the indexer setter
                // raises, refreshes every property.
                RaisePropertyChanged("Item[]");
            }
        }

        public string this[string key]
        {
            get { return Profile == null ? null : Profile[key]; }
            set
            {
                // Writes are dropped while no profile is set.
                if (Profile == null)
                {
                    return;
                }
                Profile[key] = value;
                RaisePropertyChanged("");
            }
        }

        public string[] Keys
        {
            // Unlike the indexer, this throws NullReferenceException when no profile is set.
            get { return Profile.Keys; }
        }

        #region RaisePropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public static void AddListener(object source, IWeakEventListener listener)
        {
            // Events are delivered with this instance as sender, so listeners must register with
            // Instance as the source.
            Instance.ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(object source, IWeakEventListener listener)
        {
            Instance.ProtectedRemoveListener(source, listener);
        }

        protected override void StartListening(object source)
        {
            // WeakEventManager calls this when the first listener for a source arrives, and calls
            // StopListening when the last one leaves.
            PropertyChanged += DeliverEvent;
        }

        protected override void StopListening(object source)
        {
            PropertyChanged -= DeliverEvent;
        }
        #endregion
    }
}
