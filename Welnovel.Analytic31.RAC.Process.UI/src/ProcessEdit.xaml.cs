/*
 * Hosts the RAC settings editor: it keeps a Settings object in step with the data sources held by
 * RACDataStorage and the RAC list loaded through RACData. Refresh reloads the source list and the
 * embedded racEditor, and Reload checks the stored file and RAC name against what was loaded. Both
 * share the _isReloading flag, so calls nested inside them return at once. Assigning Settings
 * subscribes to its "RACStorage" changes, so picking another file reloads the RACs.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Welnovel.Analytic31.RAC.Process.UI
{
    /// <summary>
    /// Interaction logic for ProcessEdit.xaml
    /// </summary>
    public partial class ProcessEdit : UserControl, INotifyPropertyChanged, IWeakEventListener
    {
        public ProcessEdit()
        {
            InitializeComponent();
            Refresh();
        }

        #region Refresh

        public void Refresh()
        {
            // While Refresh or Reload is running, the flag makes a nested call return at once, so
            // the two cannot re-enter each other.
            if (_isReloading)
                return;
            _isReloading = true;
            RACDataStorage.Instance.Refresh();
            // Settings is set to null and then back, so bindings on "Settings" are raised twice
            // and read it again against the new source list; Reload is skipped here because the
            // flag is still set.
            var set = this.Settings;
            this.Settings = null;
            this.RACDataSources = RACDataStorage.Instance.RACDataSources;
            this.Settings = set;
            // The embedded editor reloads its own list from the same storage, so both views show
            // the same sources.
            this.racEditor.DoRefresh();
            _isReloading = false;
        }
        #endregion

        private Settings _settings;
        public Settings Settings
        {
            get { return this._settings; }
            set
            {
                // Each assignment subscribes, reloads when no reload is under way, and then
                // notifies bindings, in that order.
                this._settings = value;
                this.Subscribe((INotifyPropertyChanged)value);
                this.Reload();
                this.OnPropertyChanged("Settings");
            }
        }

        private void Subscribe(INotifyPropertyChanged propertyChanged)
        {
            if (propertyChanged == null)
                return;

            // Removing the listener before adding it keeps repeated assignment of the same object
            // from registering twice; the weak manager does not keep this control alive.
            PropertyChangedEventManager.RemoveListener(propertyChanged, this, "RACStorage");
            PropertyChangedEventManager.AddListener(propertyChanged, this, "RACStorage");
        }

        private RACDataSource[] _racDataSources;
        public RACDataSource[] RACDataSources
        {
            get
            {
                return this._racDataSources;
            }

            set
            {
                this._racDataSources = value;
                this.OnPropertyChanged("RACDataSources");
            }
        }

        private RAC[] _raCs;
        public RAC[] RACs
        {
            get
            {
                return this._raCs;
            }
            set
            {
                this._raCs = value;
                this.OnPropertyChanged("RACs");
            }
        }

        bool _isReloading;
        /// <summary>
        /// Обновление наборов данных согласно текущим настройкам
        /// </summary>
        private void Reload()
        {
            if (this._isReloading || this.Settings is null)
                return;
            this._isReloading = true;
            var set = Settings;
            Settings = null;
            try
            {
                // If the stored file is not among the sources, the first source is used; First
                // needs at least one source.
                if (!(from a in this.RACDataSources where a.FileName == set.RACStorage select a).Any())
                    set.RACStorage = this.RACDataSources.First().FileName;
                RACData.Instance.LoadFromFile(set.RACStorage, false);
                var raCs = RACData.Instance.RACs;
                // An unknown RAC name falls back to the first loaded RAC; with no RACs, the name
                // is left as it was.
                if (!(from a in raCs where a.Name == set.RACName select a).Any())
                {
                    var first = raCs.FirstOrDefault();
                    if (first != null)
                        set.RACName = first.Name;
                }
                RACs = raCs;
            }
            finally
            {
                // In the finally block, Settings is restored and the flag is cleared even when
                // loading throws.
                this.Settings = set;
                this._isReloading = false;
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        private void NeedRefresh()
        {
            // Refresh runs first with its guard, and Reload runs after the flag is cleared, so the
            // settings are checked against the new sources.
            this.Refresh();
            this.Reload();
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(PropertyChangedEventManager))
            {
                // A "RACStorage" change that arrives during a reload is dropped by the guard.
                this.Reload();
            }
            return true;
        }

    }
}
