/*
 * Pairs running analysis tasks with calibrations and feeds chromatogram files to those
 * calibrations. BeginNewCalibration resets every calibration's run-time links and binds each
 * sample to a calibration, found or created by project, method and start channel.
 * InformNewChromatogram then appends files to the calibration holding that task and sample.
 * StopCalibration cuts the task links, so later files match no calibration.
 */
using System.Collections.Generic;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Scheduler.Tasks.Analysis;

namespace Welnovel.Panel.Scheduler.Engines
{
	public class CalibrationBuilderEngine
	{
		public const int CalibrationVersion = 1;

		private readonly Calibrations _calibrations;

		public CalibrationBuilderEngine(Calibrations calibrations)
		{
			_calibrations = calibrations;
		}

		public void BeginNewCalibration(IEnumerable<AnalysisTask> analyses, bool continueCalibration)
		{
			_calibrations.Items.ProcessAll(delegate(Calibration c)
			{
				c.Analyses.Clear();
			});
			_calibrations.Items.ProcessAll(delegate(Calibration c)
			{
				c.SampleInfos.Clear();
			});
			_calibrations.Items.ProcessAll(delegate(Calibration c)
			{
				c.Method = null;
			});
			foreach (AnalysisTask analysis in analyses)
			{
				foreach (AnalysisSampleInfo sampleInfo in analysis.SampleInfos)
				{
					// A calibration with this project and channel but no method id also matches
					// here; its MethodId is filled in below.
					Calibration calibration = _calibrations[sampleInfo.Project, sampleInfo.Method, analysis.PeripheralSettings.StartChannel];
					if (calibration == null)
					{
						_calibrations.Items.Add(calibration = new Calibration
						{
							Version = 1,
							Project = sampleInfo.Project,
							MethodId = sampleInfo.Method,
							StartChannel = analysis.PeripheralSettings.StartChannel
						});
					}
					calibration.MethodId = sampleInfo.Method;
					// With continueCalibration false, IsNew makes the first new file wipe the old
					// chromatogram list; with true, new files append to it.
					calibration.IsNew = !continueCalibration;
					calibration.Analyses.Add(analysis);
					calibration.SampleInfos.Add(sampleInfo);
				}
			}
		}

		public void StopCalibration()
		{
			_calibrations.Items.ProcessAll(delegate(Calibration c)
			{
				c.Analyses.Clear();
			});
		}

		public void InformNewChromatogram(string file, AnalysisTask analysisTask, IAnalysisSampleInfo sampleInfo)
		{
			Calibration calibration = _calibrations[analysisTask, sampleInfo];
			if (calibration != null)
			{
				// Clearing once and then resetting the flag means a run of three files leaves
				// exactly those three in the list.
				if (calibration.IsNew)
				{
					calibration.Chromatograms.Clear();
					calibration.IsNew = false;
				}
				calibration.Chromatograms.Add(file);
			}
		}
	}
}
