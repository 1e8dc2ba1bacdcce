/*
 * Keeps a live image of the autosampler's registers, holds the sequence settings as serialized
 * state, and runs sequences through an Engine on a background thread. Bytes from the periphery are
 * deserialized into OperativeAutosampler, which Engine polls while it waits on the device.
 * StartSequence builds the Engine, and StopSequence, Pause, Resume and Inform are forwarded to it.
 * Init has to come first, because the Engine is given the master it stores.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Periphery.Common;
using Welnovel.VirtualChromatograph.Welratra.Autosampler;
using EvrelioAutosampler.Properties;

namespace EvrelioAutosampler
{
    /// <summary>
    /// Old-generation plugin of the Evrelio autosampler: the chromatograph relays its register image
    /// (the Welratra autosampler model) both ways; Engine runs the sequence.
    /// </summary>
    public class Plugin : IActivePeripheryPlugin, IPauseablePeripheryPlugin
    {
        private const string ID = "EvrelioAutosampler";
        /// <summary>
        /// DataFromPerihery deserializes into this one readonly instance, so Engine's wait
        /// predicates read fresh values.
        /// </summary>
        private readonly AutosamplerModel _operativeAutosampler = new AutosamplerModel();
        private readonly IList<IPluginControl> _controls = new List<IPluginControl>();
        private IPeripheryPluginMaster _master;
        /// <summary>
        /// While a run is in progress, this is the same Settings object the engine works on.
        /// </summary>
        private Settings _settings = new Settings();
        private Engine _engine;

        public event PropertyChangedEventHandler PropertyChanged;

        public AutosamplerModel OperativeAutosampler
        {
            get { return _operativeAutosampler; }
        }

        public string Id
        {
            get { return ID; }
        }

        public string Name
        {
            get { return Resources.PluginName; }
        }

        public string Icon
        {
            get { return Resources.Icon; }
        }

        public void Init(IPeripheryPluginMaster pluginMaster, string peripheryId)
        {
            // Analysis builds and parses sample info through this static master, so deserialized
            // analyses depend on it.
            PassivePeripheryCommon.Helpers.PluginMaster.Current = pluginMaster;
            _master = pluginMaster;
        }

        public bool CheckSupport(string id)
        {
            return id == ID;
        }

        public bool CanStartSequence(string state)
        {
            return true;
        }

        public void RunMethod()
        {
        }

        public string GetState()
        {
            return Serializer.SerializeToStrig(_settings, null);
        }

        public void SetState(string state, bool processingMode)
        {
            // In processing mode with an engine, the engine's live settings are kept and the
            // incoming state is ignored.
            if (processingMode && _engine != null)
                _settings = _engine.Settings;
            else
                _settings = Serializer.DeserializeFromString<Settings>(state, null) ?? new Settings();
        }

        public IEnumerable<ISample> GetSamples(string state)
        {
            // Reads samples from the given state only, leaving the plugin's own settings
            // untouched; a null result falls back to an empty Settings.
            return (Serializer.DeserializeFromString<Settings>(state, null) ?? new Settings()).Samples;
        }

        public IList<IPluginControl> Controls
        {
            get { return _controls; }
        }

        public void DataFromPerihery(byte[] data)
        {
            _operativeAutosampler.Deserialize(data);
        }

        public void Inform(IChromatographInfo info)
        {
        }

        public void StartSequence(int startChannel, string state)
        {
            lock (this)
            {
                // A second start while the engine is busy is ignored.
                if (_engine != null && _engine.IsBusy) return;
                // An empty state restarts the sequence with the current settings.
                var settings = string.IsNullOrEmpty(state) ? _settings : Serializer.DeserializeFromString<Settings>(state, null);
                // When the Ids match, the existing settings object is reused and the deserialized
                // copy is dropped.
                _engine = new Engine(settings.Id == _settings.Id ? _settings : settings, _master, this);
                _settings = _engine.Settings;
                _engine.Start();
            }
        }

        public void StopSequence()
        {
            if (_engine != null) _engine.Stop();
        }

        public void Inform(ChromEvent chromEvent, object param)
        {
            if (_engine != null) _engine.Inform(chromEvent);
        }

        public int AnalysesCount
        {
            // Counts vial injections over active analyses: 2 cycles over vials 3-1 and 5 give 2 ×
            // 4 = 8, the same number of vials Engine counts.
            get { return _engine == null ? 0 : _engine.Settings.Analyses.Where(a => a.IsActive).Sum(a => a.Cycles * a.Vials.Sum(v => v.Vials.Count())); }
        }

        public int CurrentAnalysis
        {
            // Reports 1, not 0, before any engine exists.
            get { return _engine == null ? 1 : _engine.CurrentAnalysisNumber; }
        }

        public StartChannels OccupiedChannels
        {
            // Only channel 1 is used, the channel Engine passes to PrepareAnalysis and TryStart.
            get { return StartChannels.Start1; }
        }

        public void Pause()
        {
            if (_engine != null) _engine.Pause();
        }

        public void Resume()
        {
            if (_engine != null) _engine.Resume();
        }
    }
}
