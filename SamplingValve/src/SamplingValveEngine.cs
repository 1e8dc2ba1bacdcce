/*
 * Runs a list of sampling-valve analyses on its own worker thread and drives the instrument on
 * channel 1 through the plugin master. Start resets every analysis to Waiting and launches Work.
 * Work walks the active analyses in list order. For each cycle it prepares the analysis, starts
 * the instrument, then waits for the stage to enter and leave WaitStart. Stop and Pause only set
 * flags that Work checks between steps and inside its waits. Progress is published through
 * CurrentAnalysis, CurrentAnalysisNumber and IsBusy, which raise change notifications.
 */
using System;
using System.Linq;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Helpers;
using PassivePeripheryCommon;
using PassivePeripheryCommon.Helpers;

namespace SamplingValve
{
	internal class SamplingValveEngine : NotifyPropertyChanged
	{
		private readonly SamplingValveSettings _settings;
		private readonly IPeripheryPluginMaster _master;
		private readonly SamplingValvePlugin _plugin;
		/// <summary>
		/// Set by Stop and polled by Work and its wait callbacks; it also decides whether an ended
		/// cycle is marked Interrupted or Finished.
		/// </summary>
		private bool _stopPending;
		private Analysis _currentAnalysis;
		private Thread _workThread;
		private bool _isBusy;
        private bool _isPaused;
	    private int _currentAnalysisNumber;

		public SamplingValveEngine(SamplingValveSettings settings, IPeripheryPluginMaster master, SamplingValvePlugin plugin)
		{
			_settings = settings;
			_master = master;
			_plugin = plugin;
		}

		public void Start()
		{
			EventsLogger.Debug(this, "Start+");
			lock (this)
			{
				_stopPending = false;
			    _isPaused = false;
				// The lambda returns nothing, so this binds to ForeachHelper.All rather than
				// LINQ's All.
				_settings.Analyses.All(a =>
				                       	{
				                       		a.Status = AnalysisStatus.Waiting;
				                       	});
				CurrentAnalysis = _settings.Analyses.FirstOrDefault();
				// A previous worker that is still alive is aborted, so only one Work loop drives
				// the instrument.
				if (_workThread != null && _workThread.IsAlive)
				{
					_workThread.Abort();
				}
				_workThread = PanelThreadHelper.StartThread(Work, SamplingValvePlugin.PluginName);
			}
			EventsLogger.Debug(this, "Start-");
		}

		public void Stop()
		{
			EventsLogger.Debug(this, "Stop+");
			lock (this)
			{
				_stopPending = true;
			}
			EventsLogger.Debug(this, "Stop-");
		}

        public void Pause()
        {
            _isPaused = true;
        }

        public void Resume()
        {
            _isPaused = false;
        }

		public Analysis CurrentAnalysis
		{
			get { return _currentAnalysis; }
			set { SetProperty(ref _currentAnalysis, value); }
		}

		public void Inform(ChromEvent chromEvent)
		{
		}

		private void Work()
		{
			try
			{
				IsBusy = true;
				_settings.IsInAnalysis = true;
			    CurrentAnalysisNumber = 0;
				// i advances only in the inner finally, to the index after the analysis just run;
				// GetNextAnalysis then skips inactive entries.
				for (var i = 0; ; )
				{
					var analysis = GetNextAnalysis(i);
					if (analysis == null) break;
					for (var j = 0; j < analysis.Cycles; j++)
					{
						if (!analysis.IsActive) break;
						if (_stopPending) return;
						try
						{
							CurrentAnalysis = analysis;
							if (_isPaused)
							{
							    analysis.Status = AnalysisStatus.Paused;
                                if (!WaitHelper.Wait(() => !_isPaused, 1000,  () => _stopPending))
									return;
                                // Cycles and IsActive are checked again after a pause because they
                                // may change while waiting; for example, lowering Cycles from 3 to
                                // 1 during j = 1 ends this analysis.
                                if (analysis.Cycles <= j || !analysis.IsActive)
                                    break;
							}

							analysis.Status = AnalysisStatus.RunMethod;
							if (
								!_master.PrepareAnalysis(_plugin, analysis.SampleInfo, 1, new VialInfo(), true, null))
								return;
							_master.TryStart(_plugin, 1);
							// A false result from either wait ends the whole run.
							if (
							      !WaitHelper.Wait(() => _master.GetStage(1) == Welnovel.Panel.Common.Primitives.InstrumentStage.WaitStart,
							                       100, () => _stopPending))
								return;
							analysis.Status = AnalysisStatus.Analysis;
							if (
								      !WaitHelper.Wait(() => !(_master.GetStage(1) == Welnovel.Panel.Common.Primitives.InstrumentStage.WaitStart),
								                       100, () => _stopPending))
								return;
						}
						finally
						{
							// This runs on every exit from a cycle, including returns after a
							// stop, so an interrupted cycle is still marked and counted.
							analysis.Status = _stopPending ? AnalysisStatus.Interrupted : AnalysisStatus.Finished;
						    i = _settings.Analyses.IndexOf(analysis) + 1;
                            CurrentAnalysisNumber++;
						}
					}
				}
			}
			finally
			{
				// The master's sequences are stopped and the busy flags are cleared however Work
				// ends.
				_master.StopSequences();
				IsBusy = false;
				_settings.IsInAnalysis = false;
			}
		}

		private Analysis GetNextAnalysis(int index)
		{
			var analysis = index >= _settings.Analyses.Count ? null : _settings.Analyses[index];
			if (analysis == null) return null;
			if (analysis.IsActive)
				return analysis;
			return GetNextAnalysis(index + 1);
		}

		public bool IsBusy
		{
			get { return _isBusy; }
			set { SetProperty(ref _isBusy, value); }
		}

		public SamplingValveSettings Settings
		{
			get { return _settings; }
		}

		public string GetState()
		{
			return ObjectToStringSerializer.ToXmlString(_settings);
		}

	    /// <summary>
	    /// Counts the cycles run since Work began, across all analyses; with active analyses of 2
	    /// and 3 cycles it reaches 2 after the first and 5 at the end.
	    /// </summary>
	    public int CurrentAnalysisNumber
	    {
	        get { return _currentAnalysisNumber; }
	        set { SetProperty(ref _currentAnalysisNumber, value); }
	    }
	}
}
