/*
 * Prepares per-sample method packages for a running sequence and keeps a record of the latest
 * calibration for each method. SetSampleinfo records sample info per project. AddChromatogramm
 * then uses that info to store calibration results in MethodStorage, keyed by method path.
 * PrepareMethod picks either the original method or the stored calibration, builds a package from
 * it and writes that package to a temp file. The _calibrationNewCycle flag is shared by both
 * steps: ResetCycles raises it, and the first calibration sample prepared afterwards lowers it.
 * Load must run before AddChromatogramm or PrepareMethod, because the storage is empty until then.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Welnovel.Account.Helpers;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Primitives.Helpers;
using Chromatogram = Welnovel.Chromatogram.Model.Chromatogram;
using Serializer = Welnovel.Account.Helpers.Serializer;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.TaskManager.Helpers;

namespace Welnovel.Panel.TaskManager
{
    class Iterations
    {
	    static readonly string TempFolder = Path.Combine(EventsLogger.GetLogFolder(), "TempMethods");
		readonly ConcurrentDictionary<string, SampleInfo> _currentSampleInfo = new ConcurrentDictionary<string, SampleInfo>();
		/// <summary>
		/// Yields "&lt;method file name&gt;_&lt;32 hex digits&gt;.chrx" inside TempFolder; the
		/// random part keeps each prepared package in a separate file.
		/// </summary>
		readonly string _schedulerFileNamePattern = Path.Combine(TempFolder, "{0}_{1}.chrx");
	    /// <summary>
	    /// While true, non-last-date samples ignore stored calibrations; a calibration sample
	    /// prepared in this state also starts from an empty reference list.
	    /// </summary>
	    bool _calibrationNewCycle;
	    readonly MethodStorage _methodStorage;

	    public Iterations()
	    {
		    Directory.CreateDirectory(TempFolder); 
			// Runs on every construction, before storage is created, so stale temp packages from
			// earlier runs are cleared in the background.
			SweepTemps();
		    _methodStorage = new MethodStorage();
	    }

	    internal void Load(InstrumentSettings settings)
	    {
		    _methodStorage.Load(settings);
	    }

	    public void ResetCycles ()
	    {
		   _calibrationNewCycle = true;		    
	    }

		public void StartSequence()
		{
            _currentSampleInfo.Clear();
		}

		SampleInfo GetSampleInfo(string project, ConcurrentDictionary<string, SampleInfo> source)
		{
			SampleInfo info;
			return source.TryGetValue(project, out info) ? info : null;
		}

		/// <summary>
		/// A null or empty project is ignored, and a later call for the same project replaces the
		/// earlier info.
		/// </summary>
		public void SetSampleinfo(string project, SampleInfo info)
		{
			try
			{
				if (string.IsNullOrEmpty(project))
					return;

				_currentSampleInfo[project] = info;
			}
			catch (Exception ex)
			{
				EventsLogger.Error(this, ex, "{957516a3-d53c-4109-a216-027742d2b7ad}");
			}
		}

		public void AddChromatogramm(string project, string chromatogram)
		{
			// Chromatograms for projects with no recorded sample info are dropped silently.
			var sampleInfo = GetSampleInfo(project, _currentSampleInfo);
			if (sampleInfo == null)
				return;

			var methodPath = AnalyticPathHelper.MethodPath(sampleInfo.Project, sampleInfo.Method);
            // Falls back to a null key when the method file no longer exists on disk.
            var keyPath = !string.IsNullOrEmpty(methodPath) && File.Exists(methodPath) ? methodPath : null;

			switch (sampleInfo.Purpose)
			{
				case SampleInfoChromatogramPurpose.Calibration:
					// The new set shifts the stored current calibration into PreviousMethod, so
					// only the last two calibrations are kept per key.
					var methodSet = _methodStorage[keyPath];
				    var blankMethodSet = new MethodsSet
				    {
					    CurrentMethod = chromatogram,
					    PreviousMethod = methodSet == null ? null : methodSet.CurrentMethod,
				    };
			        _methodStorage[keyPath] = blankMethodSet;
					break;
				case SampleInfoChromatogramPurpose.Analysis:
				case SampleInfoChromatogramPurpose.ReferenceMixture:
				case SampleInfoChromatogramPurpose.Baseline:
				case SampleInfoChromatogramPurpose.Idle:
					break;
				// Purposes not listed above are treated as invalid and throw.
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public string PrepareMethod(string method, SampleInfo sample, Action<ChromatogramPackage> modify)
		{
			try
			{
				var methodToLoad = method;
				var methodSet = _methodStorage[method];
				// A stored calibration is used for last-date samples, or once the cycle's first
				// calibration has been prepared.
				var useCalibration = methodSet != null && methodSet.CurrentMethod != null && (sample.IsLastDateMethod || !_calibrationNewCycle);
				if (useCalibration)
					methodToLoad = methodSet.CurrentMethod;

				var finalMethod = PackageLoader.Load(methodToLoad);

				var chromatograms = finalMethod.Chromatograms.Where(ch => ch.Purpose == ChromatogramPurpose.Calibration).ToList();
				// When loading from a calibration result, that result's own chromatogram joins the
				// calibration references.
				if (useCalibration)
					chromatograms.Add(finalMethod.Chromatogram);

				finalMethod.Chromatograms.Clear();
				finalMethod.Chromatogram = Serializer.DeepClone(finalMethod.Chromatogram);

				// The first calibration of a new cycle starts with no references, e.g. after
				// ResetCycles a calibration sample gets an empty Chromatograms list.
				if (!sample.IsLastDateMethod && sample.IsCalibration && _calibrationNewCycle)
					chromatograms.Clear();

				foreach (var chromatogram in chromatograms)
					finalMethod.Chromatograms.Add(chromatogram);

				SampleInfoHelper.CopyToChromatogram(sample, finalMethod.Chromatogram, AccountsHelper.ActiveAccount == null ? null : AccountsHelper.ActiveAccount.Name);
				// Parent points to the original method, or to the calibration file only if it
				// still exists, otherwise null.
				finalMethod.Chromatogram.Parent = !useCalibration ? method : File.Exists(methodSet.CurrentMethod) ? methodSet.CurrentMethod : null;

				modify(finalMethod);

				var toSave = string.Format(_schedulerFileNamePattern, Path.GetFileNameWithoutExtension(method), Guid.NewGuid().ToString("N"));
                ChromatogramPackageSerializer.Serialize(finalMethod, toSave, DataFormat.Proprietary);

		        // The flag is cleared only after a successful save, so a failed preparation leaves
		        // the next calibration sample still treated as new-cycle.
		        if (_calibrationNewCycle && sample.IsCalibration)
		            _calibrationNewCycle = false;

                return toSave;
			}
			catch (Exception ex)
		    {
                EventsLogger.Error(this, ex, "{24DDE782-334E-45F9-AF71-A5F6A7743085}");
                // On any failure the error is logged and callers get null instead of a path.
                return null;
            }
		}

		static void SweepTemps()
		{
			PanelThreadHelper.QueueUserWorkItem(() =>
			{
				// Age is taken from the creation time, so files created more than seven days ago
				// are removed.
				var removeCandidats = Directory.EnumerateFiles(TempFolder).Where(f => DateTime.Now - File.GetCreationTime(f) > TimeSpan.FromDays(7));

				foreach (var fileName in removeCandidats)
				{
					try
					{
						File.Delete(fileName);
					}
					catch { }
				}
			});
		}
    }
}
