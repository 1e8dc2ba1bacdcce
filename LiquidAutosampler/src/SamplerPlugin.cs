using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Ui;
using Welnovel.Panel.Periphery.Common.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData;
using LiquidAutosampler.Controls;
using LiquidAutosampler.Helpers;
using LiquidAutosampler.Properties;
using PassivePeripheryCommon.Helpers;
using ObjectToXmlSerializer = PassivePeripheryCommon.ObjectToStringSerializer;

namespace LiquidAutosampler
{
    public class SamplerPlugin : IActivePeripheryPlugin, INotifyPropertyChanged, IPauseablePeripheryPlugin
    {
        public static readonly string PluginName = Resources.PluginName;

        private IPeripheryPluginMaster _master;
        private Settings _settings;
        private SamplerWork _samplerWork;
        private readonly SynchronizationContext _syncContext;
        private int? _analysesCount;

        /// <summary>
        /// The device data is deserialized into this single model, and its fields are then copied
        /// into _settings.
        /// </summary>
        private readonly AutoSamplerModel _operativeAutosampler = new AutoSamplerModel();
        private readonly IList<IPluginControl> _controls = new List<IPluginControl>();
        internal bool WorkMode = true;

        /// <summary>
        /// LiquidEthernetAutosampler identifier.
        /// </summary>
        private const string _id = "LiquidEthernetAutosampler";

        public SamplerPlugin()
        {
            _controls.Add(new Controls.Sequence());
            _controls.Add(new Controls.Configuration());
            _controls.Add(new Controls.Mode());
            _controls.Add(new Controls.Calibration(this));
            _controls.Add(new Controls.Service(this));
            _controls.Add(new Controls.Initialization());         
            // This captures the context of the creating thread, normally the UI thread. If there
            // is none, SubscribeControls does nothing.
            _syncContext = SynchronizationContext.Current;
        }

        /// <summary>
        /// Model of auto sampler (operative)
        /// </summary>
        public AutoSamplerModel OperativeAutosampler
        {
            get { return _operativeAutosampler; }
        }

        #region public void OnPropertyChanged(string propertyName)

        /// <summary>
        /// Событие для связывания свойств с компонентами интрерфейса
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Вызов события
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Initialization plugin.
        /// </summary>
        /// <param name="pluginMaster">Links LAS.</param>
        public void Init(IPeripheryPluginMaster pluginMaster, string peripheryId)
        {
            PluginMaster.Current = pluginMaster;
            _master = pluginMaster;
        }

        /// <summary>
        /// Serialize all state settings for plugin
        /// </summary>
        /// <returns>Return setting to xml string</returns>
        public string GetState()
        {
            return ObjectToXmlSerializer.ToXmlString(_settings);
        }

        /// <summary>
        /// Deserialize state setting plugin
        /// </summary>
        /// <param name="state">Setting to xml string</param>
        /// <param name="processingMode">Is the processing mode</param>
        public void SetState(string state, bool processingMode)
        {
            // While a sequence is being processed, the live settings of the running work win over
            // the supplied state.
            if (processingMode && _samplerWork != null)
            {
                _settings = _samplerWork.Settings;
            }
            else
            {
                // If the state cannot be read, fresh default settings are used.
                _settings = ObjectToXmlSerializer.FromXmlString<Settings>(state) ?? new Settings();
            }

            if (_settings.Analyses.Count > 0)
            {
                foreach (var analysis in _settings.Analyses)
                {
                    // An analysis that refers to the current method by its reserved name is
                    // relinked to the Mode object loaded with these settings.
                    if (analysis.AnalysisModeName == Resources.CurrentMethod)
                    {
                        analysis.AnalysisMode = _settings.Mode;
                    }
                }
            }
            SubscribeControls();
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Get samples from state setting plugin
        /// </summary>
        /// <param name="state">State setting plugin</param>
        /// <returns>View collecction elements of the type ISample for list panel</returns>
        public IEnumerable<ISample> GetSamples(string state)
        {
            var settings = ObjectToXmlSerializer.FromXmlString<Settings>(state) ?? new Settings();
            return settings.Samples;
        }

        /// <summary>
        /// Of complete elements of the type IPluginControl
        /// </summary>
        public IList<IPluginControl> Controls
        {
            get { return _controls; }
        }
       
        /// <summary>
        /// Transfer binary data from device.
        /// </summary>
        /// <param name="data">Serialized binary data.</param>
        public void DataFromPerihery(byte[] data)
        {
            // _settings must already be set, for example by SetState; otherwise the copy below
            // fails and the exception is swallowed.
            _operativeAutosampler.Deserialize(data);
            GetDataFromAutoSampler();
        }

        /// <summary>
        /// Getting data from autosampler
        /// </summary>
        private void GetDataFromAutoSampler()
        {
            // Any exception during the copy is ignored, so a partial update can remain in
            // _settings.
            try
            {
                _settings.Initialization.DeviceType = _operativeAutosampler.Initialization.DeviceType;

                _settings.Initialization.DeviceStage = _operativeAutosampler.Status.DeviceStage;
                _settings.Initialization.DeviceError = _operativeAutosampler.Status.DeviceError;
                _settings.Initialization.DeviceSyringeVolume = _operativeAutosampler.Status.DeviceSyringeVolume;
                _settings.Initialization.DeviceSyringeScaleLength =
                    _operativeAutosampler.Status.DeviceSyringeScaleLength;

                _settings.Initialization.DeviceSoftVersion = _operativeAutosampler.Initialization.DeviceSoftVersion;
                _settings.Initialization.DeviceBoardVersion = _operativeAutosampler.Initialization.DeviceBoardVersion;

                _settings.Service.XAxisSensor = _operativeAutosampler.Service.XAxisSensor;
                _settings.Service.YAxisSensor = _operativeAutosampler.Service.YAxisSensor;
                _settings.Service.ExternalNeedleSensor = _operativeAutosampler.Service.ExternalNeedleSensor;
                _settings.Service.InternalNeedleSensor = _operativeAutosampler.Service.InternalNeedleSensor;
                _settings.Service.TouchSensor = _operativeAutosampler.Service.TouchSensor;
                _settings.Service.SamplingSensor = _operativeAutosampler.Service.SamplingSensor;
                _settings.Service.DoorSensor = _operativeAutosampler.Service.DoorSensor;
                _settings.Service.TrayOneSensor = _operativeAutosampler.Service.TrayOneSensor;
                _settings.Service.TrayTwoSensor = _operativeAutosampler.Service.TrayTwoSensor;
                _settings.Service.TrayThreeSensor = _operativeAutosampler.Service.TrayThreeSensor;
                _settings.Service.TrayFourSensor = _operativeAutosampler.Service.TrayFourSensor;
                _settings.Service.TapControlTest = _operativeAutosampler.Service.TapControlTest;
                _settings.Service.ExternalStartTest = _operativeAutosampler.Service.ExternalStartTest;
            }
            catch (Exception)
            {
                //произошло прерывание, нормально
            }
        }

        /// <summary>
        /// Update information about chromatograph
        /// </summary>
        /// <param name="info">Chromatograph data</param>
        public void Inform(IChromatographInfo info)
        {
           
        }

        /// <summary>
        /// Start work thread.
        /// </summary>
        public void StartSequence(int _startChannel, string state)
        {
            lock (this)
            {
                // Exits early when the work is busy, the device type is 0 or the plugin is in
                // service mode (WorkMode false).
                if ((_samplerWork != null && _samplerWork.IsBusy) || _settings.Initialization.DeviceType == 0
                    || !WorkMode)
                {                   
                        if (!WorkMode)
                        {
                            MessageBox.Show(Resources.AutoSampler_ServiceMode);
                        }
                        if (_settings.Initialization.DeviceType == 0)
                        {
                            MessageBox.Show(Resources.UnknownDevice);
                        }                                     

                    return;
                }

                // Clears the cached count so AnalysesCount is worked out again for the new run.
                _analysesCount = null;
                // An empty state reuses the current settings. Supplied settings with the same Id
                // are replaced by the current instance, so the edits already bound to the controls
                // are kept.
                var st = string.IsNullOrEmpty(state) ? _settings : ObjectToXmlSerializer.FromXmlString<Settings>(state);
                _samplerWork = new SamplerWork(st.Id == _settings.Id ? _settings : st, _master, this);
                _settings = _samplerWork.Settings;
                SubscribeControls();
                _samplerWork.StartWork();
            }
        }

        /// <summary>
        /// Stop work thread.
        /// </summary>
        public void StopSequence()
        {
            if (_samplerWork == null) return;

            _samplerWork.StopWork();
        }

        /// <summary>
        /// Information about the plug-in for the method constructor.
        /// </summary>
        /// <param name="chromEvent">The type of processed events.</param>
        /// <param name="param">List of objects specific to the event chromatograph plugin type.</param>
        public void Inform(ChromEvent chromEvent, object param)
        {
            if (_samplerWork == null) return;
            _samplerWork.Inform(chromEvent);
        }

        public string Name
        {
            get { return PluginName; }
        }

        public int AnalysesCount
        {
            get
            {
                // The count is cached until the next StartSequence.
                if (_analysesCount != null) return (int)_analysesCount;
                if (_samplerWork == null) return 0;
                // Counts vial numbers over active analyses, repeated once per cycle. For example,
                // an analysis with 2 cycles over items holding 3 vials in total gives 6.
                var v = _samplerWork.Settings.Analyses.Where(a => a.IsActive).ToArray()
                    .SelectMany(a =>
                    {
                        var l = new List<VialItem>();
                        for (int i = 0; i < a.Cycles; i++) l.AddRange(a.Vials);
                        return l;
                    }).ToArray()
                    .SelectMany(vi => vi.Vials).ToArray();
                _analysesCount = v.Length;
                return (int)_analysesCount;
            }
        }

        public int CurrentAnalysis
        {
            get
            {
                return (_samplerWork != null) ? _samplerWork.CurrentAnalysisNumber : 1;
            }
        }

        public string Icon
        {
            get { return Resources.Icon; }
        }

        public StartChannels OccupiedChannels
        {
            get { return StartChannels.Start1; }
        }

        public bool CheckSupport(string id)
        {
            return id == Id;
        }

        public string Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Can I start the sequence by already loaded configuration. It is invoked when sequence is actually started.
        /// </summary>
        /// <returns>Returns <value>true</value> if we can.</returns>
        public bool CanStartSequence(string state)
        {
            if (_settings.Mode.ModeWrongParameters.Count > 0 || _settings.Configuration.ConfigurationWrongParameters.Count>0)
            {
                return false;
            }

            return true;
        }

        public void RunMethod() { }

        /// <summary>
        /// Pause the sequence.
        /// </summary>
        public void Pause()
        {
            // This throws if no sequence has been started, because there is no null check here.
            _samplerWork.Pause();
        }

        /// <summary>
        /// Resume the sequence.
        /// </summary>
        public void Resume()
        {
            _samplerWork.Resume();
        }

        /// <summary>
        /// It is invoked when plug-in has to check the stage of the chromatograph.
        /// </summary>
        /// <returns>Returns <value>InstrumentStage.Active</value> if can resume.</returns>
        public InstrumentStage CheckChromatographStage(int channel)
        {
            return _master.GetStage(channel);
        }

        /// <summary>
        /// Of the Control element call a sheet previously created the thread.
        /// </summary>
        private void SubscribeControls()
        {
            // Control properties are set by posting to the captured context, because the controls
            // belong to that thread.
            if (_syncContext == null) return;
            if (Controls != null)
                Controls.Select(v => v.Control).OfType<ISettingsPluginControl>().All(pluginControl => { 
                    _syncContext.Post(_ =>
                    {
                        pluginControl.SamplerWork = _samplerWork;
                        pluginControl.Master = _master;
                        pluginControl.Settings = _settings;
                    }, null);
                    return true;
                });
        }
    }
}
