/*
 * Holds one session's settings: its id, the analytic program and the project and method to use
 * with it, autosave, lead and time-sync modes, and channel settings. Setters go through
 * SetProperty, whose change notifications the owning Sessions container forwards. Index and Name
 * are not serialized; the container assigns Index from the session's position, and Name is
 * formatted from it. GetAnalyticMethodName resolves the method to use, optionally the newest dated
 * version found through ProjectCache. Equality depends on SessionId alone.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Session.Helpers;
using Welnovel.Panel.Session.Properties;
using Welnovel.Panel.Utils;

namespace Welnovel.Panel.Session
{
    [Serializable]
    public class Session : NotifyPropertyChanged, IIndexItem, IEquatable<Session>
    {
        private SessionAutoSaveMode _autosave;
        private bool _isActive;
        private bool _isAutoSaveReadOnly;
        private SessionLead _lead;
        private SyncSessionTimeMode _syncTime;
        private string _externalParameters;
        private int _index;
        private string _sessionId;
        private int _startChannel;
        private bool _isMethodsOnly;
        private string _analytic;
        public const string IsAnalyticLastMethodPropertyName = "IsAnalyticLastMethod";
        private bool _isAnalyticLastMethod;
        private string _analyticCommandLineParams;
        public const string ShowAnalyticAtStartAnalysisPropertyName = "ShowAnalyticAtStartAnalysis";
        private bool _showAnalyticAtStartAnalysis;
        private string _channelsSettings;
        /// <summary>
        /// Defaults: duration 1, auto-start and time synchronization on, method and project names
        /// empty rather than null.
        /// </summary>
        private double _duration = 1;
        private bool _isAutoStartAnalyticProgram = true;
        private string _analyticMethodName = string.Empty;
        private string _analyticProjectName = string.Empty;
        private bool _isTimeSinchronized = true;
        public string AnalyticProjectShortNamePropertyName = "AnalyticProjectShortName";

        /// <summary>
        /// A new session gets a fresh braced lowercase GUID as its id and defaults to the first
        /// installed analytic, or null when none is registered.
        /// </summary>
        public Session()
        {
            _sessionId = Guid.NewGuid().ToString("B");
            var analytic = AnalyticsManager.Analytics.FirstOrDefault();
            _analytic = analytic == null ? null : analytic.Name;
        }

        /// <summary>
        /// Replaces the id without going through SetProperty, unlike the SessionId setter.
        /// </summary>
        public void ChangeSessionId(string sessionId)
        {
            _sessionId = sessionId;
        }

        /// <summary>
        /// Analytic stays null here, since the registry lookup only runs in the parameterless
        /// constructor.
        /// </summary>
        public Session(string sessionId)
        {
            _sessionId = sessionId;
        }

        public string SessionId
        {
            get { return _sessionId; }
            set
            {
                SetProperty(ref _sessionId, value, () => SessionId);
            }
        }

        /// <summary>
        /// Runtime-only flag, not written to XML and set without notification.
        /// </summary>
        [XmlIgnore]
        public bool IsDynamic { get; set; }

        [XmlIgnore]
        public bool IsWorkDynamic { get; set; }

        public string Analytic
        {
            get { return _analytic; }
            set
            {
                SetProperty(ref _analytic, value, () => Analytic);
            }
        }

        public SessionAutoSaveMode Autosave
        {
            get { return _autosave; }
            set
            {
                SetProperty(ref _autosave, value, () => Autosave);
            }
        }

        public double Duration
        {
            get { return _duration; }
            set
            {
                // Negative durations are clamped, so -5 is stored as 0.
                if (value < 0)
                    value = 0;
                SetProperty(ref _duration, value, () => Duration);
            }
        }

        public bool IsTimeSinchronized
        {
            get { return _isTimeSinchronized; }
            set
            {
                SetProperty(ref _isTimeSinchronized, value, () => IsTimeSinchronized);
            }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                SetProperty(ref _isActive, value, () => IsActive);
            }
        }

        public bool IsAutoSaveReadOnly
        {
            get { return _isAutoSaveReadOnly; }
            set
            {
                SetProperty(ref _isAutoSaveReadOnly, value, () => IsAutoSaveReadOnly);
            }
        }

        public bool IsAutoStartAnalyticProgram
        {
            get { return _isAutoStartAnalyticProgram; }
            set
            {
                SetProperty(ref _isAutoStartAnalyticProgram, value, () => IsAutoStartAnalyticProgram);
            }
        }

        public SessionLead Lead
        {
            get { return _lead; }
            set
            {
                SetProperty(ref _lead, value, () => Lead);
            }
        }

        [XmlIgnore]
        public int Index
        {
            get { return _index; }
            set
            {
                SetProperty(ref _index, value, () => Index);
                // Name is derived from Index, so its listeners are notified too.
                RaisePropertyChanged(() => Name);
            }
        }

        [XmlIgnore]
        public string Name
        {
            get
            {
                // Formats the localized Session_Name resource with the 1-based index set by the
                // container.
                return string.Format(Resources.Session_Name, Index);
            }
        }

        public SyncSessionTimeMode SyncTime
        {
            get { return _syncTime; }
            set
            {
                SetProperty(ref _syncTime, value, () => SyncTime);
            }
        }

        public string AnalyticMethodName
        {
            get { return _analyticMethodName; }
            set
            {
                SetProperty(ref _analyticMethodName, value, () => AnalyticMethodName);
            }
        }

        public string GetAnalyticMethodName()
        {
            try
            {
                // With IsAnalyticLastMethod off the stored name is returned unchanged, extension
                // included.
                if (!IsAnalyticLastMethod)
                    return AnalyticMethodName;
                if (AnalyticProjectName == null || AnalyticMethodName == null)
                    return null;
                // Example: "Meth.mthx" becomes "Meth", which is matched against the original names
                // decoded from the project's method files; the encoded name of the newest version
                // then gets ".mthx" appended.
                var methodOriginalName = Path.GetFileNameWithoutExtension(AnalyticMethodName);
                // Trailing backslashes are trimmed, so a project path with and without them shares
                // one cached wrapper.
                var project = ProjectCache.Instance[AnalyticProjectName.TrimEnd('\\')];
                var lastDateMethod = project.GetLastDateMethod(methodOriginalName);
                return lastDateMethod + ".mthx";
            }
            catch (Exception)
            {
                return null;
            }
        }

		public bool IsAnalyticLastMethod
		{
			get => this._isAnalyticLastMethod;
			set
			{
				
				SetProperty(ref this._isAnalyticLastMethod, value, Session.IsAnalyticLastMethodPropertyName);
			}
		}

        public string AnalyticProjectName
        {
            // The stored value is passed through ToActualProjectPath again on every read.
            get { return ProjectPathHelper.ToActualProjectPath(_analyticProjectName); }
            set
            {
                // AnalyticProjectShortName is derived from this value, so its property name is
                // passed to SetProperty as well.
                SetProperty(ref _analyticProjectName, ProjectPathHelper.ToActualProjectPath(value), () => AnalyticProjectName, AnalyticProjectShortNamePropertyName);
            }
        }

        /// <summary>
        /// Not serialized: it is computed from AnalyticProjectName, and writing it converts the
        /// short name back to a full path stored there.
        /// </summary>
        [XmlIgnore]
        public string AnalyticProjectShortName
        {
            get
            {
                return string.IsNullOrEmpty(AnalyticProjectName)
                           ? null
                           : Welnovel.Chromatogram.Project.ProjectManager.GetShortProjectName(
                               AnalyticProjectName.TrimEnd('\\'));
            }
            set
            {
                try
                {
                    // Empty input clears the project; if AdjustToProjectsPath throws, the project
                    // is cleared to an empty string as well.
                    AnalyticProjectName = string.IsNullOrEmpty(value) ? "" : Welnovel.Chromatogram.Project.ProjectManager.AdjustToProjectsPath(value);
                }
                catch (Exception)
                {
                    AnalyticProjectName = string.Empty;
                }
            }
        }

        public string AnalyticCommandLineParams
        {
            get { return _analyticCommandLineParams; }
            set
            {
                SetProperty(ref _analyticCommandLineParams, value, () => AnalyticCommandLineParams);
            }
        }

        public string ExternalParameters
        {
            get { return _externalParameters; }
            set
            {
                SetProperty(ref _externalParameters, value, () => ExternalParameters);
            }
        }

        public int StartChannel
        {
            get { return _startChannel; }
            set
            {
                SetProperty(ref _startChannel, value, () => StartChannel);
            }
        }

        public bool IsMethodsOnly
        {
            get { return _isMethodsOnly; }
            set
            {
                SetProperty(ref _isMethodsOnly, value, () => IsMethodsOnly);
            }
        }

		public bool ShowAnalyticAtStartAnalysis
		{
			get => this._showAnalyticAtStartAnalysis;
			set => SetProperty(ref this._showAnalyticAtStartAnalysis, value, ShowAnalyticAtStartAnalysisPropertyName);
		}

		public string ChannelsSettings
        {
            get { return _channelsSettings; }
            set
            {
                SetProperty(ref _channelsSettings, value, () => ChannelsSettings);
            }
        }

        public bool Equals(Session other)
        {
            // Ids compare case-insensitively, so ids differing only in letter case mean the same
            // session; a null other is never equal.
            return other != null && string.Equals(other.SessionId, SessionId, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
