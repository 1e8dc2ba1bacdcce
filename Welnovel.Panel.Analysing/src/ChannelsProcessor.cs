/*
 * Builds per-analysis copies of the instrument channels selected for an AnalysisProcessor and
 * writes incoming measurements into them. The constructor keeps the initialized source channels
 * named in the channel string, composes each copy to a shared duration, and subscribes to the
 * instrument's stage-time and analysis-time events. Start runs the stopwatch and hooks each
 * channel parameter's PropertyChanged. From then on ChannelParamChanged appends Measured data,
 * grows every channel together when one fills, and copies Counter values. Stop(false) only leaves
 * analysis mode, while a forced Stop unhooks the parameters and halts the stopwatch. Dispose does
 * a forced stop, detaches the instrument events and disposes the channels. Channel state is
 * guarded by lock(this).
 */
namespace Welnovel.Panel.Analysing
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Diagnostics;
    using Welnovel.Converter.Logger;
    using Welnovel.Chromatogram.Model;
    using Welnovel.Panel.Common;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Session;

    /// <summary>
    /// Данные о регистриуемых каналах
    /// </summary>
    public class ChannelsProcessor : IDisposable
    {
        #region Fields

        private readonly Session _session;
        private readonly IInstrument2 _instrument;

        /// <summary>
        /// Starts from the constructor argument and is only ever changed to false, in Stop(false).
        /// </summary>
        private bool _isAnalysis;
        /// <summary>
        /// Seconds component of the last stage time handled, used to skip repeated ticks within the
        /// same second.
        /// </summary>
        private int _lastSeconds;
        private readonly AnalysisProcessor _analysisProcessor;
        private readonly IndexedObservableCollection<string, ChromatographChannel> _analysisCannels;

        private readonly bool _correctFrequency;
        private readonly bool _correctIntegrables;
        private readonly IScheduler _scheduler;
        private readonly Stopwatch _stopWatch = new Stopwatch();
        private readonly IAnalysisSampleInfo _sampleInfo;
        /// <summary>
        /// Shared length the channels are recomposed to; raised by AnalysisTimeChanged and by 3 on
        /// each overflow, never lowered after construction.
        /// </summary>
        private double _duration;
        private readonly double _analysisTime;

        #endregion

        #region Constructors

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="analysisProcessor"></param>
        /// <param name="channels">Канала для анализа, указаных через , (например 1,2,3)</param>
        /// <param name="correctFrequency">Корректировать частоту</param>
        /// <param name="correctIntegrables">Корректировать интегрируемые пики</param>
        /// <param name="isAnalysis">Выполняется анализ</param>
        public ChannelsProcessor(AnalysisProcessor analysisProcessor, string channels, bool correctFrequency,
                                 bool correctIntegrables, IScheduler scheduler, bool isAnalysis = true)
        {
            _session = analysisProcessor.Session;
            _instrument = analysisProcessor.Instrument;
            _analysisProcessor = analysisProcessor;
            _correctFrequency = correctFrequency;
            _correctIntegrables = correctIntegrables;
            _scheduler = scheduler;
            _sampleInfo = analysisProcessor.AnalysisPackage == null ? null : analysisProcessor.AnalysisPackage.SampleInfo;
            _analysisTime = _sampleInfo?.AnalysisTime ?? 120;
            _isAnalysis = isAnalysis;


            // The instrument is asked with StartChannel + 1, the same offset AnalysisTimeChanged
            // removes by subtracting 1.
            var analysisTime = _instrument.GetAnalysisTime(_session.StartChannel + 1);

            _instrument.StageTimeChanged += StageTimeChanged;
            _instrument.AnalysisTimeChanged += AnalysisTimeChanged;
            var srcChannels = analysisProcessor.Channels.ToArray();
            var analChannels = ChromatographChannel.GetChannelsStr(channels);
            // Keeps only source channels that are initialized and whose Id is in the parsed list,
            // e.g. "1,3" over channels 1 to 4 keeps 1 and 3.
            var integratingChannels = srcChannels.Where(ch => ch.IsInitialized && analChannels.Contains(ch.Id)).ToArray();
            _analysisCannels = new IndexedObservableCollection<string, ChromatographChannel>();
            foreach (var channel in integratingChannels)
            {
                // Assigned inside the loop, so when no channel matches _duration stays 0.
                _duration = _session.IsTimeSinchronized ? analysisTime : _session.Duration;
                _analysisCannels.Add(CreateAnlChannel(channel, _session, _duration, isAnalysis));
            }
        }

        #endregion

        public bool IsAnalysis
        {
            get { return _isAnalysis; }
        }

        private void AnalysisTimeChanged(IInstrument instrument, int startChannel, double duration)
        {
            // The instrument numbers the channel one higher than StartChannel, so a report of 2
            // concerns StartChannel 1. Reports are ignored outside analysis mode.
            if (_analysisProcessor.StartChannel != startChannel - 1 || !_isAnalysis)
                return;

            EventsLogger.Info(this, "Изменилось время анализа на {0}.", duration);
            // Only grows: with _duration 13, a report of 10 keeps 13. Channels are not recomposed
            // here, and the new value takes effect at the next overflow.
            _duration = Math.Max(duration, _duration);
        }

        /// <summary>
        /// Регистрируемые каналы
        /// </summary>
        public IndexedObservableCollection<string, ChromatographChannel> AnalysisChannels
        {
            get { return _analysisCannels; }
        }


        /// <summary>
        /// Создание регистрируемого канала
        /// </summary>
        /// <param name="source">Прибор - канал</param>
        /// <param name="session">Регистрационная сессия</param>
        /// <param name="duration"></param>
        /// <param name="isAnalysis"></param>
        /// <returns>Регистрируемый канал</returns>
        private ChromatographChannel CreateAnlChannel(ChromatographChannel source, Session session, double duration, bool isAnalysis)
        {
            // Composes the result of source.Clone() to the given duration and tags it with the
            // session and analysis flag, leaving source itself unchanged by these settings.
            var channel = source.Clone();
            channel.Compose(duration);
            channel.Session = session;
            channel.IsAnalysis = isAnalysis;

            return channel;
        }

        private void ChannelParamChanged(Object sender, PropertyChangedEventArgs e)
        {
            lock (this)
            {
                // Data is dropped unless the stopwatch runs, that is, after Start and before a
                // forced Stop.
                if(!_stopWatch.IsRunning)
                    return;
                var param = sender as Param;
                if (param == null)
                    return;
                // Channels are keyed by the parameter Id as a string; a parameter with no matching
                // channel is ignored.
                var insChan =_analysisCannels[param.Id.ToString()];
                if (insChan == null)
                    return;
                if (e.PropertyName == "Measured")
                {
                    double[] data = GetData(param.Measured);
                    try
                    {
                        if (!_isAnalysis)
                        {
                            // Outside analysis mode, once elapsed minutes pass the channel
                            // Duration, the sample is dropped and DataCollectionFinished is
                            // raised; this repeats for every later sample. With Duration 2, data
                            // at 2.5 minutes ends collection.
                            if (insChan.Duration < _stopWatch.Elapsed.TotalMinutes)
                            {
                                RaiseDataCollectionFinished();
                                return;
                            }
                        }
                        // When a channel is full, all channels grow together so they keep the same
                        // length. The shared duration grows by 3 once, so from 10 every channel
                        // goes to 13.
                        if (insChan.Capacity <= insChan.Position)
                        {
                            EventsLogger.Debug(this, "Канал {0} переполнен. Запуск рекомпозиции.", insChan.Id);
                            // The full channel has its frequency corrected before all channels are
                            // recomposed.
                            insChan.CorrectFrequency();
                            // Re-entering lock(this) on the same thread is allowed, because
                            // Monitor locks are reentrant.
                            lock (this)
                            {
                                _duration += 3;
                                foreach (ChromatographChannel channel in _analysisCannels)
                                {
                                    channel.Recompose(_duration, true);
                                }

                                // The processor is resized to the recomposed length of the channel
                                // that overflowed.
                                _analysisProcessor.Recompose(insChan.Duration);
                            }
                        }

                        // Written only after any growth above; any exception is logged and that
                        // sample is lost rather than passed back to the code raising
                        // PropertyChanged.
                        insChan.Write(data);
                    }
                    catch (Exception ex)
                    {
                        EventsLogger.Error(this, ex, "{B3609895-2BBA-42E6-886A-B043DF907161}");
                    }
                }
                if (e.PropertyName == "Counter")
                {
                    try
                    {
                        // Counter is read from the parameter and copied onto the matching analysis
                        // channel.
                        insChan.Counter = param.GetValue<int>(p => p.Counter);
                    }
                    catch (Exception ex)
                    {
                        EventsLogger.Error(this, ex, "{c028faef-636d-4775-850d-c779638f4be6}");
                    }
                }
            }
        }

        private static double[] GetData(object source)
        {
            var enumerable = source as IEnumerable;
            if (enumerable != null)
                return enumerable.OfType<Object>().Select(Convert.ToDouble).ToArray();

            return new[] { Convert.ToDouble(source) };
        }

        private void StageTimeChanged(int channel, TimeSpan time)
        {
            // Runs only for this session's start channel and only when frequency correction was
            // requested.
            if (channel != _session.StartChannel)
                return;
            if (!_correctFrequency)
                return;
            // Several ticks carrying the same Seconds value in a row trigger at most one
            // correction.
            if (_lastSeconds == time.Seconds)
                return;
            // Under 10 s, corrects at seconds 0, 3, 6 and 9; between 10 and 50 s, at Seconds 10,
            // 20, 30 and 40; after 60 s, once a minute at :59; from 50 to 60 s, never.
            if (time.TotalSeconds < 10 && time.Seconds % 3 == 0)
            {
                CorrectFrequency();
            }
            if (time.TotalSeconds > 10 && time.TotalSeconds < 50 && time.Seconds % 10 == 0)
            {
                CorrectFrequency();
            }
            if (time.TotalSeconds > 60 && time.Seconds == 59)
            {
                CorrectFrequency();
            }
            _lastSeconds = time.Seconds;
        }

        private void CorrectFrequency()
        {
            // Skips channels that are integrable and not yet corrected, unless _correctIntegrables
            // is set.
            ProcessAllChromatographChannels(ch => ch.CorrectFrequency(), 
                chromatographChannel => !chromatographChannel.Integrable || chromatographChannel.IsCorrected || _correctIntegrables);
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
            // A forced Stop detaches the parameter handlers first, so no sample can be written
            // into a channel after it is disposed.
            Stop();
            _instrument.StageTimeChanged -= StageTimeChanged;
            _instrument.AnalysisTimeChanged -= AnalysisTimeChanged;

            ProcessAllChromatographChannels(channel =>
            {
                channel.Param.PropertyChanged -= ChannelParamChanged;
                channel.Dispose();
            });
            _analysisCannels.Clear();
        }

        #endregion

        #region Public members

        private void ProcessAllChromatographChannels(Action<ChromatographChannel> action, Predicate<ChromatographChannel> predicate = null)
        {
            lock (this)
            {
                // A null predicate selects every channel; the whole pass runs under lock(this).
                foreach (var channel in _analysisCannels.Where(ch => predicate == null || predicate(ch)))
                {
                    action(channel);
                }
            }
        }

        public Stopwatch StopWatch
        {
            get { return _stopWatch; }
        }

        public void Start()
        {
            // Stopwatch.Start resumes without resetting, so elapsed time accumulates across Stop
            // and Start.
            _stopWatch.Start();
            ProcessAllChromatographChannels(channel =>
                {
                    // Removing the handler before adding it leaves one handler per parameter even
                    // if Start is called twice.
                    channel.Param.PropertyChanged -= ChannelParamChanged;
                    channel.Param.PropertyChanged += ChannelParamChanged;
                });
        }

        public void Stop(bool force = true)
        {
            // Keeps handlers and stopwatch running and only leaves analysis mode, which turns on
            // the elapsed-time finish check in ChannelParamChanged.
            if (!force)
            {
                _isAnalysis = false;
                lock (this)
                {
                    foreach (var channel in _analysisCannels.ToArray())
                        channel.IsAnalysis = false;
                }
            }
            else
            {
                // Unhooking the handlers and stopping the stopwatch ends data writes, because
                // ChannelParamChanged returns early once the stopwatch is stopped.
                ProcessAllChromatographChannels(channel =>
                {
                    channel.Param.PropertyChanged -= ChannelParamChanged;
                });
                _stopWatch.Stop();
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised from ChannelParamChanged on the thread raising PropertyChanged, while lock(this)
        /// is held.
        /// </summary>
        public event Action<ChannelsProcessor> DataCollectionFinished;

        protected virtual void RaiseDataCollectionFinished()
        {
            var handler = DataCollectionFinished;
            if (handler != null) handler(this);
        }
        #endregion
        /// <summary>
        /// Read from the owning processor, not from the session captured in the constructor.
        /// </summary>
        public int StartChannel
        {
            get { return this._analysisProcessor.StartChannel; }
        }
    }
}
