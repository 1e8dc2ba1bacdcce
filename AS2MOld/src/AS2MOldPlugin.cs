/*
 * Hosts an autosampler sequence as a pausable periphery plugin. The host calls Init, then
 * SetState, then StartSequence, which builds an Engine around the current Settings and starts it;
 * StopSequence, Pause and Resume just forward to that engine when one exists. One Settings object
 * is shared by reference among the plugin, the engine, SettingsHost and the two editor controls.
 * SubscribeControls pushes the current settings, master and engine to those controls on the thread
 * whose synchronization context was captured at construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using AS2MOld.Properties;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Helpers;
using Welnovel.Panel.Plugin.Common;

namespace AS2MOld
{
    public class AS2MOldPlugin : NotifyPropertyChanged, IActivePeripheryPlugin, IPauseablePeripheryPlugin
    {
        private const String Id = "AS2MOld";
        String IPluginMetadata.Id { get { return Id; } }

        public AS2MOldPlugin()
        {
            _controls.Add(new UserControls.SequenceEditor());
            _controls.Add(new UserControls.ModeEditor());
            // Captured on the constructing thread; if it is null, SubscribeControls never updates
            // the editor controls.
            _syncContext = SynchronizationContext.Current;
        }

        public void Init(IPeripheryPluginMaster pluginMaster, String peripheryId)
        {
            // Analysis uses this static copy to create and parse sample info, so Init must run
            // before SetState deserializes any analyses.
            PluginMaster.Current = pluginMaster;
            _master = pluginMaster;
        }

        public String GetState()
        {
            return Serializer.SerializeToStrig(_settings);
        }

        private int _currentAnalysis;

        public void SetState(String state, Boolean processingMode)
        {
            // In processing mode with an engine present, the engine's live settings are kept
            // instead of the state string, so the running sequence and the editors share one
            // object; otherwise a null result falls back to empty settings.
            _settings = processingMode && (_engine != null) ? _engine.Settings : (Serializer.DeserializeFromString<Settings>(state) ?? new Settings()); 
            // Guarantees at least one mode, using the same id a new Analysis gets as its ModeId,
            // so Engine.Work can look up a mode for default analyses.
            if (_settings.Modes.Count == 0)
            {
                _settings.Modes.Add(new AsOldMode() { ModeId = "{8AC2394C-1F3B-4E17-9BB2-56E2A377627C}" });
            }
            SettingsHost.Instance.Settings = _settings;
            SubscribeControls();
            // Asks WPF to re-evaluate command CanExecute states after the settings change.
            CommandManager.InvalidateRequerySuggested();
        }

        private void SubscribeControls()
        {
            if (_syncContext == null)
            {
                return;
            }

            if (Controls != null)
            {
                (from control in Controls select control.Control)
                .OfType<ISettingsPluginControl>()
                    .All(pluginControl =>
                        {
                            // Post queues the assignment on the captured context and returns at
                            // once; the fields are read when the callback runs, so the controls
                            // get whatever values are current then.
                            _syncContext.Post(state =>
                                                  {
                                                      pluginControl.Settings = _settings;
                                                      pluginControl.Master = _master;
                                                      pluginControl.Engine = _engine;
                                                  }, null);
                            // Returning true keeps All visiting the remaining controls.
                            return true;

                        });
            }
        }

        private readonly List<IPluginControl> _controls = new List<IPluginControl>();
        private Settings _settings;
        private Engine _engine;
        private readonly SynchronizationContext _syncContext;
        private IPeripheryPluginMaster _master;
        private Int32? _analysesCount;

        public IList<IPluginControl> Controls
        {
            get { return _controls; }
        }

        public void DataFromPerihery(Byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                Serializer.DeserializeFromStream<AsOldMode>(stream);
            }
        }

        public void Inform(IChromatographInfo info)
        {
        }

        public void StartSequence(int startChannel, String state)
        {
            // Serializes concurrent start requests; a start while the engine is busy is ignored
            // without error.
            lock(this)
            {
                if (_engine != null && _engine.IsBusy)
                {
                    return;
                }
                _analysesCount = null;
                var fromState = String.IsNullOrEmpty(state) ? _settings : Serializer.DeserializeFromString<Settings>(state);

                // If the state carries the same Settings Id as the current one, the current
                // instance is kept so the editors stay bound to the object the engine will change.
                _engine = new Engine(fromState.Id == _settings.Id ? _settings : fromState, _master, this);
                _settings = _engine.Settings;
                SubscribeControls();
                _engine.Start();
            }
        }

        public void StopSequence()
        {
            if (_engine == null)
            {
                return;
            }
            
            _engine.Stop();
        }

        public void Inform(ChromEvent chromEvent, object param)
        {
        }

        public String Name
        {
            get { return "ДАЖ-2М!"; }
        }

        public Int32 AnalysesCount
        {
            get
            {
                // Counted once per start: every vial number of every active analysis, repeated
                // Cycles times, so Cycles 2 with vials 1;3-5 gives (1 + 3) x 2 = 8. Without an
                // engine it returns 0 and caches nothing; later settings edits show only after the
                // next StartSequence.
                if (_analysesCount == null)
                {
                    if (_engine == null)
                    {
                        return 0;
                    }

                    var vsegi = 
                        _engine.Settings.Analyses
                            .Where(a => a.IsActive)
                            .ToArray()
                            .SelectMany(a =>
                                            {
                                                var vs = new List<VialItem>();
                                                for (Int32 i = 0; i < a.Cycles; i++)
                                                {
                                                    vs.AddRange(a.Vials);
                                                }
                                                return vs;
                                            })
                            .ToArray()
                            .SelectMany(vi => vi.Vials)
                            .ToArray();

                    _analysesCount = vsegi.Length;
                }

                return _analysesCount.GetValueOrDefault();
            }
        }

        public Int32 CurrentAnalysis
        {
            get { return _currentAnalysis; }
        }

        public String Icon
        {
            get { return Resources.Icon; }
        }

        public IEnumerable<ISample> GetSamples(string state)
        {
            // Reads the samples from the given state alone, independent of the current settings; a
            // null deserialization result gives the samples of new empty Settings.
            return (Serializer.DeserializeFromString<Settings>(state) ?? new Settings()).Samples;
        }

        public StartChannels OccupiedChannels
        {
            get { return StartChannels.Start1 | StartChannels.Start2; }
        }

        public Boolean CheckSupport(String id)
        {
            return (id == Id);
        }

        public Boolean CanStartSequence(String state)
        {
            return true;
        }

        public void RunMethod()
        {
        }

        /// <summary>
        /// Pause and Resume only flip the engine's flag, which Work checks once per vial after its
        /// delay; calls before any start are ignored.
        /// </summary>
        public void Pause()
        {
            if (_engine == null)
            {
                return;
            }

            _engine.Pause();
        }

        public void Resume()
        {
            if (_engine == null)
            {
                return;
            }

            _engine.Resume();
        }
    }
}
