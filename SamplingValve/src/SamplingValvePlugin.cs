/*
 * Exposes the sampling-valve engine to the panel as a pauseable passive periphery plugin. The
 * panel supplies the master through Init and the settings as XML through SetState. StartSequence
 * builds an engine over those settings and starts it, and StopSequence, Pause and Resume forward
 * to that engine. SubscribeControls pushes the current settings and master into the controls on
 * the synchronization context captured at construction. AnalysesCount and CurrentAnalysis report
 * progress from the engine and fall back to 1 before one exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Plugin.Common;
using PassivePeripheryCommon;
using PassivePeripheryCommon.UserControls;
using NotifyPropertyChanged = Welnovel.Panel.Periphery.Common.NotifyPropertyChanged;

namespace SamplingValve
{
	public class SamplingValvePlugin : NotifyPropertyChanged, IPassivePeripheryPlugin, IPauseablePeripheryPlugin
	{
        private IPeripheryPluginMaster _master;
		private readonly SynchronizationContext _syncContext;
		private const string ID = "SamplingValve";
		private SamplingValveSettings _settings;
		public SamplingValvePlugin()
		{
			_controls.Add(new SamplingValveSequence());
			// This captures the constructing thread's context; when it is null, SubscribeControls
			// never updates the controls.
			_syncContext = SynchronizationContext.Current;
		}

		public string Id
		{
			get { return ID; }
		}
        public void Init(IPeripheryPluginMaster pluginMaster, string peripheryId)
        {
            PassivePeripheryCommon.Helpers.PluginMaster.Current = pluginMaster;
            _master = pluginMaster;
            SubscribeControls();
        }

		public string GetState()
		{
			return ObjectToStringSerializer.ToXmlString(_settings);
		}

		public void SetState(string state, bool processingMode)
		{
			// In processing mode an existing engine keeps its live settings object, so the
			// controls go on showing the object the engine updates rather than a freshly
			// deserialized copy.
			_settings = processingMode && _engine != null
		                    ? _engine.Settings
		                    : ObjectToStringSerializer.FromXmlString<SamplingValveSettings>(state);

			SubscribeControls();
			CommandInvalidator.Raise();
		}

		private void SubscribeControls()
		{
			if (_syncContext == null) return;
			if (Controls == null) return;
			Controls.Select(v => v.Control).OfType<IPassivePluginControl>().All(pluginControl =>
			                                                                    	{
			                                                                    		// Post queues the assignment on the captured
			                                                                    		// context, so the controls may see the new values
			                                                                    		// only after this method returns.
			                                                                    		_syncContext.Post(
			                                                                    			state =>
			                                                                    				{
			                                                                    					pluginControl.Settings = _settings;
			                                                                    					pluginControl.Master = _master;
			                                                                    				}, null);
			                                                                    	});
		}

		private readonly IList<IPluginControl> _controls = new List<IPluginControl>();
		public IList<IPluginControl> Controls
		{
			get { return _controls; }
		}

		public void DataFromPerihery(byte[] data)
		{
			
		}

		public bool TransferMethod()
		{
			return true;
		}

		public void Inform(IChromatographInfo info)
		{
		}
		private SamplingValveEngine _engine;

		public void StartSequence(int startChannel, string state)
		{
            lock (this)
            {
                // A start request is ignored while the engine is still running.
                if (_engine != null)
                    if (_engine.IsBusy) return;
                var settings = String.IsNullOrEmpty(state)
                                   ? _settings
                                   : ObjectToStringSerializer.FromXmlString<SamplingValveSettings>(state);
                // When the ids match, the plugin's own settings object is reused, so the engine's
                // status changes land on the object the controls already hold.
                _engine = new SamplingValveEngine(settings.Id == _settings.Id ? _settings : settings,
                                                  _master, this);
                // This is set before Start so IsInAnalysis is already true when this method
                // returns, ahead of the worker thread.
                _engine.Settings.IsInAnalysis = true;
                SubscribeControls();
                _engine.Start();
            }
		    
		}

		public void StopSequence()
		{
            if (_engine == null)
                return;
            // This only signals the engine, which stops at its next check, so the sequence may
            // still be running when this returns.
            _engine.Stop();
		}

		public void Inform(ChromEvent chromEvent, object param)
		{
            if (_engine == null)
                return;
            _engine.Inform(chromEvent);
		}

		public string Icon
		{
			get { return Properties.Resources.Icon; }
		}

		public IEnumerable<ISample> GetSamples(string state)
		{
			var settings =
				ObjectToStringSerializer.FromXmlString<SamplingValveSettings>(state) ?? new SamplingValveSettings();
			return settings.Samples;
		}

		public StartChannels OccupiedChannels
		{
			// Channel 1 is the channel the engine prepares and starts.
			get { return StartChannels.Start1; }
		}

		public string Name
		{
			get { return PluginName; }
		}

		internal static readonly string PluginName = Properties.Resources.SamplingValvePlugin_PluginName;
		public int AnalysesCount
		{
			get
			{
				// Sums the cycles of active analyses only; active analyses of 2 and 3 cycles give
				// 5.
				return _engine != null
				       	? _engine.Settings.Analyses.Where(a => a.IsActive).Sum(a => a.Cycles)
				       	: 1;
			}
		}

		public int CurrentAnalysis
		{
			get { return _engine == null ? 1 : _engine.CurrentAnalysisNumber; }
		}

		public void Pause()
		{
			if (_engine != null)
				_engine.Pause();
		}

		public void Resume()
		{
			if (_engine != null)
				_engine.Resume();
		}
	}

	/// <summary>
	/// The action returns nothing, so statement lambdas bind here instead of to LINQ's All; a null
	/// sequence does nothing.
	/// </summary>
	static class ForeachHelper
	{
		public static void All<T>(this IEnumerable<T> items, Action<T> action)
		{
			if (items == null) return;
			foreach(var item in items)
			{
				action(item);
			}
		}
	};
}
