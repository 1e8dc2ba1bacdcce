/*
 * Gates an external ModBus component behind initialization and the UseModBus switch. Init supplies
 * a factory for the component and delegates for applying settings, initializing, refreshing and
 * reporting results; the factory runs on first use and its result is kept. Until Init has run, or
 * while UseModBus is off, the class acts as a stub: Object and UserControl return null, and
 * refreshing or applying settings does nothing. Each read of Object or UserControl first forwards
 * Settings to the component if they differ from the last value forwarded.
 */
using System;
using System.ComponentModel;

namespace Welnovel.Analytic31.CommonClasses
{
    public class ModBus : BasePropertyChanged
    {
        private bool _isInit;

        private Func<ProtoModBus> _protoModBusDelegate;
        private Action<object, Chromatogram.Model.Chromatogram> _informDelegate;
        private Action<object, string> _settingsDelegate;
        private Action<object> _settingsRefreshDelegate;
        private Action<object> _initDelgate;

        /// <summary>
        /// Last settings text handed to the settings delegate or loaded through SetSettings;
        /// ApplySettings compares against it to skip unchanged settings.
        /// </summary>
        [Browsable(false)]
        [Localizable(false)]
        private string _oldSettings = "Mulder";

        public void Init(
            Func<ProtoModBus> protoModBus, 
            Action<object, string> settingsDelegate, 
            Action<object, Chromatogram.Model.Chromatogram> informDelegate, 
            Action<object> initDelegate, 
            Action<object> settingsRefresh)
        {
            _protoModBusDelegate = protoModBus;
            _informDelegate = informDelegate;
            _settingsDelegate = settingsDelegate;
            _initDelgate = initDelegate;
            _settingsRefreshDelegate = settingsRefresh;
            _isInit = true;
        }

        /// <summary>
        /// A null package or the stub state ends the call before the chromatogram is marked as
        /// calculated. Otherwise the chromatogram is marked and reported along with Object, whose
        /// getter also applies changed settings first.
        /// </summary>
        public void CalcExecuted(Chromatogram.Model.ChromatogramPackage package)
        {
            if (package == null)
            {
                return;
            }
            if (IsFake)
            {
                return;
            }
            package.Chromatogram.SetIsCalcExecuted(true);
            if (!UseModBus)
            {
                StaticLog.LogInfo("Модбас выключен");
                return;
            }
            StaticLog.LogInfo("Информируем Модбас");
            _informDelegate(Object, package.Chromatogram);
        }

        private ProtoModBus _protoModBus;

        private ProtoModBus ProtoModBus
        {
            get { return _protoModBus ?? (_protoModBus = _protoModBusDelegate()); }
        }

        private bool IsFake
        {
            get { return !_isInit || !UseModBus; }
        }

        private void ApplySettings(object obj)
        {
            if (IsFake)
            {
                return;
            }

            if (_oldSettings == Settings)
            {
                return;
            }

            _oldSettings = Settings;
            _settingsDelegate(obj, _oldSettings);
        }

        private bool _useModBus;

        public bool UseModBus
        {
            get { return _useModBus; }
            set
            {
                _useModBus = value;
                OnPropertyChanged("UseModBus");
                // UserControl and Object depend on this switch, so their bindings are told to read
                // them again.
                OnPropertyChanged("UserControl");
                OnPropertyChanged("Object");
            }
        }

        private string _settings;

        public string Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                OnPropertyChanged("Settings");
            }
        }

        public void RefreshSettings()
        {
            if (IsFake)
            {
                return;
            }
            _settingsRefreshDelegate(Object);
        }

        /// <summary>
        /// Sets the text without PropertyChanged and records it as already applied, so the next
        /// read of Object or UserControl does not send it to the settings delegate.
        /// </summary>
        public void SetSettings(string settings)
        {
            _settings = settings;
            _oldSettings = settings;
        }
        
        [Browsable(false)]
        public object UserControl
        {
            get
            {
                if (IsFake)
                {
                    return null;
                }
                // Settings are applied and the init delegate runs on every read, not only the
                // first.
                ApplySettings(ProtoModBus.Object);
                _initDelgate(ProtoModBus.Object);
                return ProtoModBus.UserControl;
            }
        }

        [Browsable(false)]
        public object Object
        {
            get
            {
                if (IsFake)
                {
                    return null;
                }
                ApplySettings(ProtoModBus.Object);
                return ProtoModBus.Object;
            }
        }
    }

    /// <summary>
    /// Не принимает решения. Модбас или фэйк
    /// </summary>
    public class ProtoModBus
    {
        public object UserControl { get; set; }
        public object Object { get; set; }
    }
}
