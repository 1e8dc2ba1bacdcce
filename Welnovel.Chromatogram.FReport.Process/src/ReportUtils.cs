/*
 * Lets report code reach chromatogram data from one of two sources. The first is a
 * ChromatogramPackage that RegisterPackage keeps in a static field; when it is set, it takes
 * precedence. The second is FastReport data sources walked row by row. The Extras getters read
 * typed values by key and fall back to empty, NaN or default values. Most lookups return a new
 * empty model object instead of null, and methods that move a data-source cursor return it to the
 * row where it started.
 */
using Welnovel.Chromatogram.Model;
using FastReport;
using FastReport.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.Chromatogram.FReport.Process
{
    public static class ReportUtils
    {
        /// <summary>
        /// Shared by all callers in the process until RegisterPackage is called again.
        /// </summary>
        private static ChromatogramPackage _package;
        public static void RegisterPackage(ChromatogramPackage package)
        {
            _package = package;
        }

        public static string GetExtraString(Extras extras, string key)
        {
            // Gives an empty string when extras, the record or its value is missing; otherwise the
            // value's TypeConverter turns it into text.
            var value = string.Empty;
            if (extras == null)
                return value;

            var record = extras[key];
            if (record == null)
                return value;

            value = record.Value == null ? value : TypeDescriptor.GetConverter(record.Value).ConvertToString(record.Value);
            return value;
        }

        public static double GetExtraDouble(Extras extras, string key)
        {
            var value = double.NaN;

            if (extras == null)
                return value;

            var record = extras[key];
            if (record == null)
                return value;

            // NaN marks a missing key or a null value. A value that is not a boxed double, such as
            // an int 5, makes GetExtra<double> return 0.
            value = record.Value == null ? value : GetExtra<double>(extras, key);
            return value;
        }


        public static bool GetExtraBool(Extras extras, string key)
        {
            // A missing key or a value of another type gives false here and 0 in GetExtraInt.
            return GetExtra<bool>(extras, key);
        }


        public static int GetExtraInt(Extras extras, string key)
        {
            return GetExtra<int>(extras, key);
        }
        public static object GetExtra(Extras extras, string key)
        {
            return GetExtra<object>(extras, key);
        }
        public static T GetExtra<T>(Extras extras, string key)
        {
            if (extras == null)
                return default(T);

            var record = extras[key];
            if (record != null)
            {
                // Only a value that already is T is returned; no conversion is attempted.
                if (!(record.Value is T))
                    return default(T);
                return (T)record.Value;
            }
            return default(T);
        }

        public static Extras GetExtraExtras(Extras extras, string key)
        {
            return GetExtra<Extras>(extras, key);
        }

        public static Model.Process GetProcess(string processId)
        {
            if (String.IsNullOrEmpty(processId))
            {
                return new Model.Process();
            }

            if (_package == null)
            {
                return new Model.Process();
            }
            if (_package.Chromatogram == null)
            {
                return new Model.Process();
            }

            // Ids are compared case-insensitively, and only the package's main chromatogram is
            // searched. Every failure path returns a fresh Process.
            var process = _package.Chromatogram.Processes.FirstOrDefault(proc => proc.Id.ToUpper() == processId.ToUpper());
            return process ?? new Model.Process();
        }

        public static Model.Process GetProcess(DataSourceBase source, string processId, int index)
        {
            IList<Model.Process> processes;
            if (_package != null)
            {
                if (_package.Chromatogram == null)
                {
                    return new Model.Process();
                }
                // Here ids must match exactly, unlike the single-argument overload.
                processes = _package.Chromatogram.Processes.Where(proc => proc.Id == processId).ToList();
            }
            else
            {
                if (source == null)
                {
                    return new Model.Process();
                }
                // Without a package, processes come from the source's first row, not its current
                // one. The cursor is rewound to read that row and then stepped forward to the
                // saved row number.
                var currRow = source.CurrentRowNo;
                source.First();

                var current = source.CurrentRow as Model.Chromatogram;
                while (currRow > source.CurrentRowNo)
                {
                    source.Next();
                }
                if (current == null)
                {
                    return new Model.Process();
                }

                processes = current.Processes.Where(proc => proc.Id == processId).ToList();
            }

            // index chooses among processes that share an id, so index 1 is the second match. An
            // out-of-range index gives a new Process.
            if (index >= processes.Count || index < 0)
            {
                return new Model.Process();
            }

            var process = processes[index];
            return process ?? new Model.Process();
        }

        public static Model.Process GetProcess(DataSourceBase source, string processId)
        {
            return GetProcess(source, processId, 0);
        }

        public static Model.Chromatogram GetCurrentChromatogram(DataSourceBase source)
        {
            if (source == null)
            {
                return new Model.Chromatogram();
            }

            var row = source.CurrentRow;
            return row as Model.Chromatogram ?? new Model.Chromatogram();
        }

        /// <summary>
        /// Depth-first search: the root, then each child, is checked before that child's own
        /// children, and the first alias match wins. Returns null when nothing matches.
        /// </summary>
        public static DataSourceBase GetDataSource(DataSourceBase root, string alias)
        {
            if (root == null)
            {
                return null;
            }

            if (root.Alias == alias)
            {
                return root;
            }

            foreach (var child in root.ChildObjects.OfType<DataSourceBase>())
            {
                if (child.Alias == alias)
                {
                    return child;
                }

                var ret = GetDataSource(child, alias);
                if (ret != null)
                {
                    return ret;
                }
            }
            return null;
        }

        public static Model.Channel GetCurrentChannel(DataSourceBase source)
        {
            var chs = GetDataSource(source, "Channels");
            if (chs == null)
            {
                return new Model.Channel();
            }

            var row = chs.CurrentRow;
            return row as Model.Channel ?? new Model.Channel();
        }


        public static Model.Peak GetCurrentPeak(DataSourceBase source)
        {
            var peaks = GetDataSource(source, "Peaks");
            if (peaks == null)
            {
                return new Model.Peak();
            }
            var row = peaks.CurrentRow;
            return row as Model.Peak ?? new Model.Peak();
        }

        public static DataSourceBase GetMainDataSource(Report report)
        {
            // A null report gets a new empty data source. A report with no Chromatograms source
            // can still give null, which GetChromatograms checks.
            return report != null ? report.GetDataSource("Chromatograms") : new ViewDataSource(); 
        }

        public static IList<Model.Chromatogram> GetChromatograms(Report report)
        {
            // A registered package supplies all the chromatograms, and the data source is left
            // untouched.
            if (_package != null)
            {
                return _package.AllChromatograms.ToList();
            }
            var res = new List<Model.Chromatogram>();
            var ds = GetMainDataSource(report);
            if (ds == null)
            {
                return res;
            }

            // Visits every row and skips rows that are not a Chromatogram. Afterwards the cursor
            // is rewound and stepped forward to the row it started on.
            var currRow = ds.CurrentRowNo;
            ds.First();
            while (ds.CurrentRowNo < ds.RowCount)
            {
                var chr = ds.CurrentRow as Model.Chromatogram;
                if (chr != null)
                {
                    res.Add(chr);
                }
                ds.Next();
            }
            ds.First();
            while (currRow > ds.CurrentRowNo)
            {
                ds.Next();
            }
            return res;
        }

        public static ChromatogramPackage GetChromatogramPackage()
        {
            return _package;
        }

        public static IList<Model.Chromatogram> GetChromatograms(Report report, ChromatogramPurpose chromatogramPurpose)
        {
            return GetChromatograms(report).Where(chromatogram => chromatogram.Purpose == chromatogramPurpose).ToList();
        }

        public static Model.Chromatogram GetMainChromatogram(Report report)
        {
            if (_package == null)
            {
                // Without a package the first chromatogram from the data source is used, or null
                // if there is none.
                return GetChromatograms(report).FirstOrDefault();
            }
            return _package.Chromatogram;
        }

        public static IList<Peak> GetPeaks(Model.Chromatogram chromatogram)
        {
            // Peaks of all channels, ordered by channel and then by peak.
            return chromatogram.Channels.SelectMany(channel => channel.Peaks, (channel, peak) => peak).ToList();
        }

        public static IList<Model.Chromatogram> GetCalibrationChromatograms(Report report)
        {
            return GetChromatograms(report, ChromatogramPurpose.Calibration);
        }

        public static IList<Model.Chromatogram> GetCalculationChromatograms(Report report)
        {
            var all = GetChromatograms(report);
            var main = GetMainChromatogram(report);
            // The main chromatogram comes first, followed by every other chromatogram not used for
            // calibration, with main skipped by reference. Main A with calibration B and sample C
            // gives A, C.
            var res = new List<Model.Chromatogram> { main };
            res.AddRange(all.Where(chromatogram => chromatogram.Purpose != ChromatogramPurpose.Calibration &&
                                                   !ReferenceEquals(chromatogram, main)));
            return res;
        }
    }
}
