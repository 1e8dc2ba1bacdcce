/*
 * Tracks the sample info of each session and the calibration chromatograms produced per method,
 * and builds the chromatogram package file used for the next sample. SetSampleinfo records what a
 * session measures. When that sample is a calibration, AddChromatogramm stores the new
 * chromatogram as the method's current one and moves the earlier one to previous. PrepareMethod
 * starts from either the method file or that stored chromatogram, keeps or drops calibration
 * chromatograms depending on the cycle flag, and writes the result to a file in the log folder.
 * ResetCycles starts a new calibration cycle, which the next PrepareMethod consumes; StartSequence
 * forgets every session's sample info.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Profile.Helpers;
using Welnovel.Panel.Profile.Properties;
using Welnovel.Panel.Session;
using Welnovel.Panel.TaskManager.Helpers;
using Welnovel.Converter.Logger;


namespace Welnovel.Panel.Profile
{
    class Iterations
    {
        /// <summary>
        /// Keyed by session id; a later SetSampleinfo for the same session overwrites the entry.
        /// </summary>
        private readonly Dictionary<string,SampleInfo> _currentSampleInfo = new Dictionary<string, SampleInfo>();

        /// <summary>
        /// Formatted with the method's file name without extension, so each method gets its own
        /// file in the log folder, and preparing the same method again overwrites it.
        /// </summary>
        private readonly string _schedulerFileNamePattern = Path.Combine(EventsLogger.GetLogFolder(), Resources.SchedulerFilePattern);

         /// <summary>
         /// Set by ResetCycles and cleared by the next PrepareMethod. While it is set, a
         /// calibration sample that does not use the last-date method starts with no calibration
         /// chromatograms.
         /// </summary>
         private bool _calibrationNewCycle;

         private MethodStorage _methodStorage;
    

        public Iterations(InstrumentSettings settings)
        {
            // The storage has no contents until Load hands it the settings, so Load must run
            // before AddChromatogramm or PrepareMethod.
            _methodStorage = new MethodStorage();
        }

        internal void Load(InstrumentSettings settings)
        {
            _methodStorage.Load(settings);
        }

        public void ResetCycles()
        {
            _calibrationNewCycle = true;
        }
        public void StartSequence()
        {
            _currentSampleInfo.Clear();
        }

       private SampleInfo GetSampleInfo(string session, Dictionary<string, SampleInfo> source)
        {
            SampleInfo info;
            // A session with no recorded sample info yields null.
            if (!source.TryGetValue(session, out info))
                return null;
            return info;
        }

        public void SetSampleinfo(string session, SampleInfo info)
        {
            _currentSampleInfo[session] = info;
            switch (info.Purpose)
            {
                case SampleInfoChromatogramPurpose.Unknown:
                    break;
                case SampleInfoChromatogramPurpose.Calibration:
                    break;
                case SampleInfoChromatogramPurpose.Standart:
                    break;
                case SampleInfoChromatogramPurpose.QCStandart:
                    break;
                case SampleInfoChromatogramPurpose.Blank:
                    break;
            }
            
        }

        public void AddChromatogramm(Session.Session session, string chromatogram)
        {
            var info = GetSampleInfo(session.SessionId, _currentSampleInfo);
            // Chromatograms of sessions without recorded sample info are not stored.
            if (info == null)
                return;

            var methodPath1 = AnalyticPathHelper.MethodPath(session.AnalyticProjectName,
                                                           session.GetAnalyticMethodName());
            var methodPath2 = AnalyticPathHelper.MethodPath(info.Project, info.Method);
            // The session's own method is preferred when it names one and its file exists.
            // Otherwise the sample info's method is used if that file exists; failing both, method
            // is null.
            string method = !string.IsNullOrEmpty(session.GetAnalyticMethodName()) && File.Exists(methodPath1)
                                ? methodPath1
                                : !string.IsNullOrEmpty(methodPath2) && File.Exists(methodPath2)
                                      ? methodPath2
                                      : null;


            switch (info.Purpose)
            {
                // Each calibration replaces the method's entry: the new chromatogram becomes
                // current and the former current becomes previous. The indexer then saves the map
                // to the settings.
                case SampleInfoChromatogramPurpose.Calibration:
                    var prev = _methodStorage[method];
                    var set = new MethodsSet
                                  {
                                      CurrentMethod = chromatogram,
                                      PreviousMethod = prev == null ? null : prev.CurrentMethod
                                  };
                    _methodStorage[method] = set;
                    break;
                case SampleInfoChromatogramPurpose.Unknown:
                case SampleInfoChromatogramPurpose.Standart:
                case SampleInfoChromatogramPurpose.QCStandart:
                case SampleInfoChromatogramPurpose.Blank:
                    break;
                default:
                    // Purpose values outside the listed ones throw.
                    throw new ArgumentOutOfRangeException();
            }
        }
        public string PrepareMethod(string session, string method, SampleInfo sample, Action<ChromatogramPackage> modify)
        {
            var resultMethod = method;
            var previous = _methodStorage[method];
            // Restore applies when the method already has a stored calibration chromatogram and
            // the sample either uses the last-date method or is a calibration outside a fresh
            // cycle.
            bool calRestore = previous != null && previous.CurrentMethod != null 
                && (sample.IsLastDateMethod || (!_calibrationNewCycle && sample.IsCalibration));
            if (calRestore)
                 resultMethod = previous.CurrentMethod;
            // A missing or empty path yields an empty package instead of a file read.
            var package = string.IsNullOrEmpty(resultMethod) || !File.Exists(resultMethod) ? new ChromatogramPackage() : ChromatogramPackageSerializer.Deserialize(resultMethod);
            var calibrationPeaks = package.Chromatograms.Where(ch=>ch.Purpose==ChromatogramPurpose.Calibration).ToList();
            // When restoring, the stored chromatogram itself is kept as a calibration chromatogram
            // alongside the ones it already carried.
            if(calRestore)
                calibrationPeaks.Add(package.Chromatogram);
            package.Chromatograms.Clear();
            // The first calibration of a new cycle starts without earlier calibration
            // chromatograms, unless it uses the last-date method.
            if (!sample.IsLastDateMethod && sample.IsCalibration && _calibrationNewCycle)
                calibrationPeaks.Clear();
            foreach (var ch in calibrationPeaks)
                package.Chromatograms.Add(ch);
            SampleInfoHelper.CopyToChromatogram(sample, package.Chromatogram, AccountsHelper.ActiveAccount==null ? null : AccountsHelper.ActiveAccount.Name);
            package.Chromatogram.Parent = calRestore ? previous.CurrentMethod : method;
            // The caller's changes are applied before the package is written.
            modify(package);
            var fileName = string.Format(_schedulerFileNamePattern, Path.GetFileNameWithoutExtension(method??""));
            ChromatogramPackageSerializer.Serialize(package, fileName);
            // Only the first call after ResetCycles sees a new cycle. Example: after ResetCycles,
            // a calibration sample gets a clean package. Once AddChromatogramm has stored its
            // result, the next calibration of the same method is built from that stored
            // chromatogram.
            if (_calibrationNewCycle)
                _calibrationNewCycle = false;
            return fileName;
        }

        private static Chromatogram GetChromatogram(string fileName, Chromatogram[] methodCache)
        {
            try
            {
                // The cache is searched by file name first, and the file is read only on a miss.
                // Any failure returns null.
                return methodCache.FirstOrDefault(ch => ChromatogramFileNameHelper.GetFileName(ch) == fileName) ??
                       ChromatogramPackageSerializer.Deserialize(fileName, ChromatogramPackageDepth.Chromatogram).Chromatogram;
            }
            catch (Exception)
            {
                
            }
            return null;
        }
    }
}
