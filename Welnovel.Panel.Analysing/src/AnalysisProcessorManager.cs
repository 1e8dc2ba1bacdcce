/*
 * Creates and hands out AnalysisProcessor instances for one profile, instrument and channel set,
 * and keeps each one in a ProcessorBundle list guarded by a single lock. Callers ask for a
 * processor either by project and start channel or by Session. The project lookup reuses an idle
 * processor when it finds one. The session lookup returns whatever processor is bound to that
 * session, creating one if none exists. When the instrument reports that all parameters are
 * loaded, permanent sessions marked for auto-start get their processors through the session
 * indexer. Reset disposes every processor and removes it from the process-wide
 * AnalysisProcessorSharing list, and Dispose also detaches the instrument event handlers.
 */
namespace Welnovel.Panel.Analysing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Welnovel.Converter.Logger;
    using Welnovel.Panel.Common;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Session;

    public class AnalysisProcessorManager : IDisposable
    {
        #region Fields

        /// <summary>
        /// Every processor this manager created, with the project and session it was made for; read
        /// and changed only inside lock(_sync).
        /// </summary>
        private readonly List<ProcessorBundle> _processors = new List<ProcessorBundle>();

        private readonly string _profileName;

        private readonly IInstrument2 _instrument;

        private readonly IndexedObservableCollection<string, ChromatographChannel> _channels;

        /// <summary>
        /// Called again on every use, so auto-start and each project lookup that has to create a
        /// processor see the current set of permanent sessions.
        /// </summary>
        private readonly Func<IEnumerable<Session>> _permanentPermanentSessionsGetter;

        private readonly IAnalysisSettings _analysisSettings;

        private readonly IAnalysisSampleInfoSource _sampleInfoSource;

        private readonly object _sync = new object();

        #endregion Fields

        #region Constructor

        public AnalysisProcessorManager(string profileName,
                                        IInstrument2 instrument,
                                        IndexedObservableCollection<string, ChromatographChannel> channels,
                                        Func<IEnumerable<Session>> permanentPermanentSessionsGetter,
                                        IAnalysisSettings analysisSettings,
                                        IAnalysisSampleInfoSource sampleInfoSource)
        {
            _profileName = profileName;
            _instrument = instrument;
            _channels = channels;
            this._permanentPermanentSessionsGetter = permanentPermanentSessionsGetter;
            this._analysisSettings = analysisSettings;
            this._sampleInfoSource = sampleInfoSource;
            // Subscribed here and removed only in Dispose; until then the instrument keeps this
            // manager reachable through these handlers.
            _instrument.AllParametersLoaded += InstrumentAllParamsLoaded;
            _instrument.ConnectedStateChanged += InstrumentConnectedStateChanged;
        }
        /// <summary>
        /// Passes a getter that yields no sessions, so auto-start does nothing and the project
        /// indexer always builds a new dynamic Session.
        /// </summary>
        public AnalysisProcessorManager(string profileName,
            IInstrument2 instrument,
            IndexedObservableCollection<string, ChromatographChannel> channels,
            IAnalysisSettings analysisSettings,
            IAnalysisSampleInfoSource sampleInfoSource) : this(profileName, instrument, channels, () => new Session[0], analysisSettings, sampleInfoSource)
        {
        }

        #endregion Constructor

        #region EventHandlers

        private void InstrumentConnectedStateChanged(object sender, EventArgs e)
        {
        }
        void InstrumentAllParamsLoaded(IInstrument instrument)
        {
            // The per-item action is empty, so the work is the this[s] call inside Select, which
            // creates a processor for each auto-start session that lacks one; the second delegate
            // logs failures.
            _permanentPermanentSessionsGetter()
                .Where(s => s.IsAutoStartAnalyticProgram)
                .Select(s => this[s])
                .ProcessAll(
                    p => { },
                    e => EventsLogger.Error(this, e, "{6001e55b-4d46-416c-b70f-b1594996fae9}"));
        }

        #endregion EventHandlers

        #region Indexers

        /// <summary>
        /// Returns a processor that is not running an analysis, creating one only when neither this
        /// manager nor the shared list has such a processor.
        /// </summary>
        public IAnalysisProcessor this[string project, int startChannel]
        {
            get
            {
                lock (this._sync)
                {
                    EventsLogger.Info(this, "Запрошен AnalysisProcessor для project={0}; startChannel={1}", project,
                                startChannel);
                    // Own processors must match the project as a directory path and the start
                    // channel. Shared processors are matched only by project name,
                    // case-insensitively, and the start channel is not checked.
                    var one = this._processors.Select(p => p.Processor).FirstOrDefault(p => IsDirectorySame(p.Project, project) && p.Session.StartChannel == startChannel && !p.GetIsAnalysis()) ??
                              AnalysisProcessorSharing.SharedProcessors.OfType<AnalysisProcessor>().FirstOrDefault(p => String.Equals(p.Project, project, StringComparison.InvariantCultureIgnoreCase) && !p.GetIsAnalysis());
                    if (one == null)
                    {
                        EventsLogger.Info(this, "Создаю новый AnalysisProcessor для project={0}; startChannel={1}", project, startChannel);
                        // Prefers a permanent session with the same project name (case-sensitive)
                        // and start channel that is not bound to a processor currently analysing;
                        // otherwise a new time-synchronised dynamic session is built.
                        var session = this._permanentPermanentSessionsGetter().FirstOrDefault(s => s.AnalyticProjectName == project && s.StartChannel == startChannel && this._processors.Where(p => p.Processor.GetIsAnalysis()).All(p => p.Session != s)) ?? new Session
                        {
                            AnalyticProjectName = project,
                            IsTimeSinchronized = true,
                            Analytic = _analysisSettings.Analytic,
                            StartChannel = startChannel,
                            IsDynamic = true
                        };
                        // The last argument is !session.IsDynamic, so a newly built dynamic
                        // session gets false here, while a permanent session passes the negation
                        // of its own flag.
                        var processor = new AnalysisProcessor(this._profileName, this._instrument, this._channels, session, this._analysisSettings, this._sampleInfoSource, !session.IsDynamic);
                        this._processors.Add(new ProcessorBundle {Processor = processor, Project = project, Session = session});
                        return processor;
                    }
                    return one;
                }
            }
        }

        /// <summary>
        /// A null or empty path equals only another null or empty path. Otherwise both paths are
        /// made absolute, trailing backslashes are trimmed, and the results are compared without
        /// case, so "C:\Proj\" and "c:\proj" match.
        /// </summary>
        private static bool IsDirectorySame(String dir1, String dir2)
        {
            if (String.IsNullOrEmpty(dir1) || String.IsNullOrEmpty(dir2))
                return String.Equals(dir1 ?? String.Empty, dir2 ?? String.Empty, StringComparison.InvariantCultureIgnoreCase);
            return String.Equals(System.IO.Path.GetFullPath(dir1).TrimEnd('\\'), System.IO.Path.GetFullPath(dir2).TrimEnd('\\'), StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Looks up the bundle by Session ==, and returns it even if that processor is analysing.
        /// Unlike the project indexer, it always passes true as the last constructor argument.
        /// </summary>
        public IAnalysisProcessor this[Session session]
        {
            get
            {
                lock (this._sync)
                {
                    EventsLogger.Info(this, "Запрошен AnalysisProcessor для SessionId=" + session.SessionId);
                    var processor = this._processors.FirstOrDefault(p => p.Session == session);
                    if (processor == null)
                    {
                        EventsLogger.Info(this, "Создаю новый AnalysisProcessor для SessionId=" + session.SessionId);
                        processor = new ProcessorBundle
                            {
                                Session = session,
                                Project = session.AnalyticProjectName,
                                Processor =
                                    new AnalysisProcessor(this._profileName, this._instrument, this._channels, session, this._analysisSettings, this._sampleInfoSource, true)
                            };
                        this._processors.Add(processor);
                    }

                    return processor.Processor;
                }
            }
        }

        #endregion Indexers

        #region Public members

        /// <summary>
        /// Returns an array copy taken under the lock, so callers can enumerate it while other
        /// threads add processors or call Reset.
        /// </summary>
        public IEnumerable<IAnalysisProcessor> Processors
        {
            get
            {
                lock (this._sync)
                    return this._processors.Select(p => p.Processor).ToArray();
            }
        }

        /// <summary>
        /// Disposes each processor and also removes it from the static shared list, so the project
        /// indexer cannot hand out a disposed processor from there.
        /// </summary>
        public void Reset()
        {
            lock (this._sync)
            {
                foreach (var bundle in this._processors)
                {
                    bundle.Processor.Dispose();
                    AnalysisProcessorSharing.SharedProcessors.Remove(bundle.Processor);
                }
                this._processors.Clear();
            }
        }

        #endregion Public members

        #region Implementation of IDisposable

        /// <summary>
        /// Reset runs first, so processors are disposed before the instrument handlers are
        /// detached.
        /// </summary>
        public void Dispose()
        {
            Reset();
            _instrument.AllParametersLoaded -= InstrumentAllParamsLoaded;
            _instrument.ConnectedStateChanged -= InstrumentConnectedStateChanged;
        }

        #endregion Implementation of IDisposable
    }

    /// <summary>
    /// One list for the whole process, read by every manager's project indexer and purged by Reset;
    /// it is not protected by any manager's _sync lock.
    /// </summary>
    public static class AnalysisProcessorSharing
    {
        private static readonly List<IAnalysisProcessor> _sharedProcessors = new List<IAnalysisProcessor>();

        public static List<IAnalysisProcessor> SharedProcessors
        {
            get { return _sharedProcessors; }
        }
    }
}
