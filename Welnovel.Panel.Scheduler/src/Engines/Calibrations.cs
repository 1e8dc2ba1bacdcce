/*
 * Keeps the scheduler's calibrations and owns the engine that builds them, passing itself so the
 * engine works on this same list. Lookups go either by project, method and start channel, or by
 * the task and sample entry that a calibration is currently linked to.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Scheduler.Tasks.Analysis;

namespace Welnovel.Panel.Scheduler.Engines
{
	[Serializable]
	public class Calibrations
	{
		private readonly CalibrationBuilderEngine _engine;

		private readonly ObservableCollection<Calibration> _calibrations = new ObservableCollection<Calibration>();

		public ObservableCollection<Calibration> Items
		{
			get
			{
				return _calibrations;
			}
		}

		internal Calibration this[string project, string method, int startChannel]
		{
			get
			{
				return GetCalibration(project, method, startChannel);
			}
			set
			{
				// Drops the matching entry, fallback match included, then adds the object read
				// back from value's serialized string rather than value itself.
				Calibration calibration = GetCalibration(project, method, startChannel);
				if (calibration != null)
				{
					_calibrations.Remove(calibration);
				}
				_calibrations.Add(Serializer.DeserializeFromString<Calibration>(Serializer.SerializeToStrig(value)));
			}
		}

		internal Calibration this[AnalysisTask analysisTask, IAnalysisSampleInfo sampleInfo]
		{
			get
			{
				// Returns null once StopCalibration or a new start has cleared the task links.
				return _calibrations.FirstOrDefault((Calibration c) => c.Analyses.Contains(analysisTask) && c.SampleInfos.Contains(sampleInfo));
			}
		}

		public CalibrationBuilderEngine Engine
		{
			get
			{
				return _engine;
			}
		}

		public Calibrations()
		{
			_engine = new CalibrationBuilderEngine(this);
		}

		private Calibration GetCalibration(string project, string method, int startChannel)
		{
			// An exact method match wins. Otherwise a calibration with the same project and
			// channel and a null or empty MethodId is used. For example, a lookup for method M on
			// channel 2 of project P finds (P, 2, M) if it exists, else (P, 2, no method).
			return _calibrations.FirstOrDefault((Calibration c) => c.Project == project && c.StartChannel == startChannel && c.MethodId == method) ?? _calibrations.FirstOrDefault((Calibration c) => c.Project == project && c.StartChannel == startChannel && string.IsNullOrEmpty(c.MethodId));
		}
	}
}
