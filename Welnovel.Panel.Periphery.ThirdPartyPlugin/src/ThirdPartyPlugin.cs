/*
 * Runs a sequence of analyses by following start and stop events from the plugin master instead of
 * its own device data. StartSequence resets every status and moves to the first active analysis.
 * Each StopAnalyse then prepares the next active one through the master, until the list runs out
 * and the master's sequences are stopped. A worker loop pre-starts the start channel while it is
 * in the Prepare stage, and an optional one-second timer marks analyses as missed once their
 * expected start passes. Settings arrive as XML state and are handed to the UI controls through
 * the captured synchronization context.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Helpers;
using Welnovel.Panel.Periphery.ThirdPartyPlugin.UserControls;
using PassivePeripheryCommon;
using PassivePeripheryCommon.Helpers;
using PassivePeripheryCommon.UserControls;

namespace Welnovel.Panel.Periphery.ThirdPartyPlugin
{
    public class ThirdPartyPlugin : NotifyPropertyChanged, ITotallyPassivePeripheryPlugin
    {
        public const string ID = "ThirdPartyPlugin";
        private static readonly string PluginName = Properties.Resources.ThirdPartyPlugin_PluginName;
        private const int PrelaunchCheckingInterval = 5000;

        private readonly IList<IPluginControl> _controls = new List<IPluginControl>();
        
        private IPeripheryPluginMaster _master;
        private ThirdPartyPluginSettings _settings;
        private readonly SynchronizationContext _syncContext;
        /// <summary>
        /// Index of the current analysis: -1 between StartSequence and its first advance, and reset
        /// to 0 by FinishSequence.
        /// </summary>
        private int _current;
        /// <summary>
        /// Index of the analysis most recently reported started; expected start times of later
        /// analyses are counted from it.
        /// </summary>
        private int _lastStarted;
        private Timer _timer;
        private int _startChannel;
        /// <summary>
        /// Counts from the latest start; a stopped watch marks the first start of a run.
        /// </summary>
        private readonly Stopwatch _stopwatch = new Stopwatch();
        private bool _isStarted;

        public ThirdPartyPlugin()
        {
            _controls.Add(new Sequence());
            _controls.Add(new Mode());
            // Captured on the thread that creates the controls, so SubscribeControls can later set
            // their properties there.
            _syncContext = SynchronizationContext.Current;
        }

        #region Implementation of IPeripheryPlugin

        public string Id
        {
            get { return ID; }
        }

        public void Init(IPeripheryPluginMaster pluginMaster, string peripheryId)
        {
            PluginMaster.Current = pluginMaster;
            _master = pluginMaster;
            SubscribeControls();
        }

        public string GetState()
        {
            return ObjectToStringSerializer.ToXmlString(_settings);
        }

        public void SetState(string state, bool processingMode)
        {
            _settings = ObjectToStringSerializer.FromXmlString<ThirdPartyPluginSettings>(state);
            SubscribeControls();
        }

        private void SubscribeControls()
        {
            if (Controls == null) return;
            // Called from both Init and SetState, so the controls end up with the master and the
            // settings whichever arrives last. All here is ForeachHelper.All, because the lambda
            // returns nothing and LINQ's predicate All cannot take it.
            Controls.Select(v => v.Control).OfType<IPassivePluginControl>()
                .All
                (pluginControl => _syncContext.Post(state =>
                {
                    pluginControl.Settings = _settings;
                    pluginControl.Master = _master;
                }, null)
                );
        }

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

        public void StartSequence(int startChannel, string state)
        {
            _startChannel = startChannel;
            _isStarted = true;

            // With _current at -1, NextAnalysis(null) steps to the first active analysis and
            // prepares it, or ends the run at once when there is none.
            _settings.Analyses.All(a => a.Status = AnalysisStatus.Waiting);
            _current = -1;
            NextAnalysis(null);

            PanelThreadHelper.QueueUserWorkItem(CheckPrelaunch);
        }

        private void CheckPrelaunch()
        {
            while (_isStarted)
            {
                // Polls every 5 seconds on a worker thread; FinishSequence ends the loop by
                // clearing _isStarted.
                Thread.Sleep(PrelaunchCheckingInterval);
                if (_master.GetStage(_startChannel) == InstrumentStage.Prepare)
                    _master.PreStart(this, _startChannel);
            }
        }

        public void StopSequence()
        {
            if (CurrentAnalysis == null) return;
            CurrentAnalysis.Status = AnalysisStatus.Interrupted;
            FinishSequence();
        }

        public void Inform(ChromEvent chromEvent, object param)
        {
            var currentAnalysis = CurrentAnalysis;
            switch (chromEvent)
            {
                case ChromEvent.StartAnalyse:
                    _lastStarted = _current;                    
                    // A stopped watch means this is the first start of the run, so statuses are
                    // reset and the CheckAnalysis timer is created, firing at once and then every
                    // second.
                    if (!_stopwatch.IsRunning)
                    {
                        _settings.Analyses.All(a => a.Status = AnalysisStatus.Waiting);
                        if (_timer != null) _timer.Dispose();
                        _timer = new Timer(CheckAnalysis);
                        _timer.Change(0, 1000);
                    }
                    // Restarted on every start, so the overdue check measures from the latest
                    // started analysis.
                    _stopwatch.Restart();
                    currentAnalysis.Status = AnalysisStatus.Analysis;   
                    break;
                case ChromEvent.StopAnalyse:
                    NextAnalysis(currentAnalysis);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("chromEvent");
            }
        }

        /// <summary>
        /// Runs on a timer thread. An overdue analysis from the last started one onward makes the
        /// run skip ahead, with the current analysis marked Missing. If the last analysis is itself
        /// overdue, the whole run ends.
        /// </summary>
        private void CheckAnalysis(object state)
        {
            if (_settings == null) return;
            for (var i = _lastStarted; i < _settings.Analyses.Count; i++)
            {
                var analysis = _settings.Analyses[i];
                if (IsTimeExpired(i) && analysis.Status == AnalysisStatus.WaitingStart)
                    NextAnalysis(CurrentAnalysis, true);                
            }
            if (_settings.Analyses.Count > 0 && IsTimeExpired(_settings.Analyses.Count - 1))
            {
                FinishSequence();
                _master.StopSequences();
            }
        }

        private void NextAnalysis(Analysis currentAnalysis, bool missed = false)
        {
            // The analysis that just ended is marked Missing when the timer found it overdue,
            // otherwise Finished.
            if (currentAnalysis != null) currentAnalysis.Status = missed ? AnalysisStatus.Missing : AnalysisStatus.Finished;
            _current++;
            // CurrentAnalysis clamps the index to the last item, so the loop test never reads past
            // the list. Example: with [A active, B inactive, C active] and _current at 0, the
            // index moves to 1, skips B, stops at 2 and C is prepared. If C were inactive too, the
            // index would reach 3 and the run would finish.
            while (!CurrentAnalysis.IsActive && _current < _settings.Analyses.Count)
                _current++;
            if (_current >= _settings.Analyses.Count || !CurrentAnalysis.IsActive)
            {
                FinishSequence();
                _master.StopSequences();
            }
            else
                PrepareAnalysis(CurrentAnalysis);
        }

        private void FinishSequence()
        {
            _isStarted = false;
            _current = 0;
            // Disposing the timer and stopping the watch make the next StartAnalyse set up a new
            // timer and reset the statuses.
            if (_timer != null) _timer.Dispose();                        
            _timer = null;
            _stopwatch.Stop();
        }

        /// <summary>
        /// An analysis counts as overdue only while it is still WaitingStart. Interval and tolerance
        /// are in minutes. Example: Interval 1.0, tolerance 0.1, two places after the last started
        /// one: overdue once more than 2.1 minutes have passed since that start.
        /// </summary>
        private bool IsTimeExpired(int index)
        {
            // With CheckInterval off, nothing is ever overdue, so the timer neither skips analyses
            // nor ends the run.
            if (!_settings.CheckInterval) return false;
            return _settings.Analyses[index].Status == AnalysisStatus.WaitingStart &&
                ((_stopwatch.ElapsedMilliseconds / 60000.0) - (index - _lastStarted) * _settings.Interval > _settings.IntervalTolerance);
        }

        public int AnalysesCount
        {
            get { return _settings.Analyses.Count; }
        }

        int IPeripheryPlugin.CurrentAnalysis
        {
            get { return _current; }
        }

        private PassivePeripheryCommon.Analysis CurrentAnalysis
        {
            get
            {
                // Null only before settings arrive. An empty list yields a fresh Analysis that
                // belongs to no list. Otherwise the index is clamped: _current 5 with 3 analyses
                // gives the third.
                if (_settings == null) return null;
                if (!_settings.Analyses.Any()) return new PassivePeripheryCommon.Analysis();
                return _settings.Analyses[Math.Min(_current, _settings.Analyses.Count - 1)];
            }
        }

        public string Icon
        {
            get { return Properties.Resources.Icon; }
        }

        public IEnumerable<ISample> GetSamples(string state)
        {
            // Parses the given state rather than the plugin's own settings, and falls back to
            // empty settings when parsing yields null.
            return (ObjectToStringSerializer.FromXmlString<ThirdPartyPluginSettings>(state) ?? new ThirdPartyPluginSettings()).Samples;
        }

        public StartChannels OccupiedChannels
        {
            get { return StartChannels.Start1; }
        }

        #endregion

        public string Name { get { return PluginName; } }
        string ITotallyPassivePeripheryPlugin.GetModePart()
        {
            // The text the Mode control loaded from the chosen template file; null until settings
            // arrive.
            return _settings != null ? _settings.TextMode : null;
        }

        /// <summary>
        /// Status goes RunMethod and then WaitingStart whatever the master returns; the result is only
        /// passed back to the caller.
        /// </summary>
        private bool PrepareAnalysis(Analysis analysis)
        {
            analysis.Status = AnalysisStatus.RunMethod;
            var prepareSuccess = _master.PrepareAnalysis(this, analysis.SampleInfo, 1, new VialInfo(), true);
            analysis.Status = AnalysisStatus.WaitingStart;
            return prepareSuccess;
        }

    }

    static class ForeachHelper
    {

        /// <summary>
        /// Runs the action on every item and ignores its result; a null sequence is skipped.
        /// </summary>
        public static void All<T>(this IEnumerable<T> items, Action<T> action)
        {
            if (items == null) return;
            foreach (var item in items)
            {
                action(item);
            }
        }

    }
}
