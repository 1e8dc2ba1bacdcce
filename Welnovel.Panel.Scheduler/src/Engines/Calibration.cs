/*
 * Holds one calibration's saved identity (project, start channel, method id and version) and the
 * chromatogram files gathered for it. It also keeps run-time lists of the analysis tasks and
 * sample entries currently feeding it. IsFinished, MethodId and Version raise change notifications
 * through SetProperty; the other settable properties do not.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Scheduler.Tasks.Analysis;

namespace Welnovel.Panel.Scheduler.Engines
{
	[Serializable]
	public class Calibration : NotifyPropertyChanged
	{
		public const string IsFinishedPropertyName = "IsFinished";

		public const string MethodIdPropertyName = "MethodId";

		public const string VersionPropertyName = "Version";

		/// <summary>
		/// Get-only and created once, so callers and bindings change this list in place. The engine
		/// empties it when the first file of a new calibration arrives.
		/// </summary>
		private readonly ObservableCollection<string> _chromatograms = new ObservableCollection<string>();

		private readonly List<AnalysisTask> _analyses = new List<AnalysisTask>();

		private readonly List<IAnalysisSampleInfo> _sampleInfos = new List<IAnalysisSampleInfo>();

		private bool _isFinished;

		private string _methodId;

		private int _version;

		public ObservableCollection<string> Chromatograms
		{
			get
			{
				return _chromatograms;
			}
		}

		public string Project { get; set; }

		public int StartChannel { get; set; }

		/// <summary>
		/// XmlSerializer skips these two lists, so the engine rebuilds them at each start rather
		/// than saving them.
		/// </summary>
		[XmlIgnore]
		public List<AnalysisTask> Analyses
		{
			get
			{
				return _analyses;
			}
		}

		[XmlIgnore]
		public List<IAnalysisSampleInfo> SampleInfos
		{
			get
			{
				return _sampleInfos;
			}
		}

		public string Method { get; set; }

		public bool IsNew { get; set; }

		public bool IsFinished
		{
			get
			{
				return _isFinished;
			}
			set
			{
				SetProperty(ref _isFinished, value, "IsFinished");
			}
		}

		public string MethodId
		{
			get
			{
				return _methodId;
			}
			set
			{
				SetProperty(ref _methodId, value, "MethodId");
			}
		}

		public int Version
		{
			get
			{
				return _version;
			}
			set
			{
				SetProperty(ref _version, value, "Version");
			}
		}
	}
}
