using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welnovel.Chromatogram.Model;
using FastReport.Data;
using Welnovel.Chromatogram.FReport.Process;
using FastReport;

namespace Welnovel.Chromatogram.SmartReport.Process.Utils
{
    using Chromatogram = Welnovel.Chromatogram.Model.Chromatogram;

    /// <summary>
    /// Contains tools for SmartReport.
    /// </summary>
    public static class SmartReportUtils
    {

        /// <summary> Контейнер для вывода данных </summary>
        private static ChromatogramPackage _package;

        /// <summary>
        /// Stores the package for every later lookup; while it is set, GetProcess, GetChromatograms
        /// and GetMainChromatogram read from it and ignore the report data sources.
        /// </summary>
        internal static void RegisterPackage(ChromatogramPackage package)
        {
            _package = package;
        }

        #region Extras

        /// <summary>
        /// Получить из <paramref name="extras"/> параметр с именем <paramref name="key"/> и привести его к <see cref="String"/>.
        /// Удобно для экстрапараметров, которыми мы ничего не собираемся делать, кроме вывода на печать.
        /// </summary>
        /// <param name="extras">Экстрапараметры.</param>
        /// <param name="key">Имя искомого экстрапараметра.</param>
        /// <returns>Строку. Если параметр не определен, тогда <see cref="String.Empty"/>.</returns>
        public static string GetExtraString(Extras extras, string key)
        {
            var emptyString = string.Empty;
            if (extras == null) return emptyString;
            
            var extra = extras[key];
            if (extra == null) return emptyString;

            // Converts through the value's TypeDescriptor converter, so the printed text follows
            // that type's own string form rather than a plain ToString call.
            return extra.Value != null ? TypeDescriptor.GetConverter(extra.Value).ConvertToString(extra.Value) : emptyString;
        }

        /// <summary>
        /// Получить из <paramref name="extras"/> параметр с именем <paramref name="key"/> и привести его к <see cref="Double"/>.
        /// </summary>
        /// <param name="extras">Экстрапараметры.</param>
        /// <param name="key">Имя искомого экстрапараметра.</param>
        /// <returns>Вещественное число. Если параметр не определен, тогда <see cref="Double.NaN"/>.</returns>
        public static double GetExtraDouble(Extras extras, string key)
        {
            if (extras == null) return double.NaN;
            
            var extra = extras[key];
            if (extra == null) return double.NaN;
            
            // A null value gives NaN here; a value that is present but not boxed as double still
            // falls through to GetExtra and yields 0, not NaN.
            return extra.Value == null ? double.NaN : GetExtra<double>(extras, key);
        }

        /// <summary>
        /// Получить из <paramref name="extras"/> параметр с именем <paramref name="key"/> и привести его к <see cref="Boolean"/>.
        /// </summary>
        /// <param name="extras">Экстрапараметры.</param>
        /// <param name="key">Имя искомого экстрапараметра.</param>
        /// <returns>Бинарный признак. Если параметр не определен, тогда <c>false</c>.</returns>
        public static bool GetExtraBool(Extras extras, string key)
        {
            // No conversion is done: a stored string "true" or an int 1 is not a bool, so the
            // result is false.
            return GetExtra<bool>(extras, key);
        }

        /// <summary>
        /// Получить из <paramref name="extras"/> параметр с именем <paramref name="key"/> и привести его к <see cref="int"/>.
        /// </summary>
        /// <param name="extras">Экстрапараметры.</param>
        /// <param name="key">Имя искомого экстрапараметра.</param>
        /// <returns>Целое число. Если параметр не определен, тогда 0.</returns>
        public static int GetExtraInt(Extras extras, string key)
        {
            // Only a boxed int matches; a stored long or double gives 0.
            return GetExtra<int>(extras, key);
        }

        /// <summary>
        /// Получить из <paramref name="extras"/> параметр с именем <paramref name="key"/>.
        /// </summary>
        /// <param name="extras">Экстрапараметры.</param>
        /// <param name="key">Имя искомого экстрапараметра.</param>
        /// <returns>Значение экстрапараметра.</returns>
        public static object GetExtra(Extras extras, string key)
        {
            return GetExtra<object>(extras, key);
        }

        /// <summary>
        /// Получить из <paramref name="extras"/> параметр с именем <paramref name="key"/> и привести его к <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">Тип экстрапараметра.</typeparam>
        /// <param name="extras">Экстрапараметры.</param>
        /// <param name="key">Имя искомого экстрапараметра.</param>
        public static T GetExtra<T>(Extras extras, string key)
        {
            if (extras == null) return default(T);
            
            var extra = extras[key];
            // The "is T" test requires an exact boxed type for value types, so a missing key, a
            // null value and a value of another type all give default(T).
            if (extra != null) return extra.Value is T ? (T) extra.Value : default(T);

            return default(T);
        }

        /// <summary>
        /// Получить из <paramref name="extras"/> параметр с именем <paramref name="key" /> и привести его к <see cref="Extras"/>.
        /// </summary>
        /// <param name="extras">Экстрапараметры.</param>
        /// <param name="key">Имя параметра.</param>
        public static Extras GetExtraExtras(Extras extras, string key)
        {
            return GetExtra<Extras>(extras, key);
        }

        #endregion

        public static Welnovel.Chromatogram.Model.Process GetProcess(string processId)
        {
            if (String.IsNullOrEmpty(processId))
            {
                return new Welnovel.Chromatogram.Model.Process();
            }
            if (_package == null)
            {
                return new Welnovel.Chromatogram.Model.Process();
            }
            if (_package.Chromatogram == null)
            {
                return new Welnovel.Chromatogram.Model.Process();
            }
            // Matches the id without regard to letter case, unlike the overloads below, which
            // compare ids exactly.
            var info = _package.Chromatogram.Processes.FirstOrDefault(proc => proc.Id.ToUpper() == processId.ToUpper());
            // Callers always get a Process object; an empty one stands for "not found", never
            // null.
            return info ?? new Welnovel.Chromatogram.Model.Process();
        }

        public static Welnovel.Chromatogram.Model.Process GetProcess(DataSourceBase source, string processId, int index)
        {
            IList<Welnovel.Chromatogram.Model.Process> info;
            if (_package != null)
            {
                // A package without a main chromatogram gives an empty Process, as in the
                // single-argument overload.
                if (_package.Chromatogram == null)
                {
                    return new Welnovel.Chromatogram.Model.Process();
                }
                info = _package.Chromatogram.Processes.Where(proc => proc.Id == processId).ToList();
            }
            else
            {
                if (source == null)
                {
                    return new Welnovel.Chromatogram.Model.Process();
                }
                // Reading the first row moves the shared cursor, so the old row number is saved
                // and the cursor is walked back after the read; templates iterating the source see
                // no change.
                int oldRow = source.CurrentRowNo;
                // The chromatogram is always taken from the first row, whatever row is current.
                source.First();
                Chromatogram cur = source.CurrentRow as Chromatogram;
                // Steps forward from the first row until the saved position is reached again; this
                // relies on Next increasing CurrentRowNo by one.
                while (oldRow > source.CurrentRowNo)
                {
                    source.Next();
                }
                if (cur == null)
                {
                    return new Welnovel.Chromatogram.Model.Process();
                }
                info = cur.Processes.Where(proc => proc.Id == processId).ToList();
            }

            // Index is a position among processes with the same id, for example 1 picks the second
            // process with that id; out-of-range values give an empty Process.
            if (index >= info.Count || index < 0)
            {
                return new Welnovel.Chromatogram.Model.Process();
            }
            return info[index] ?? new Welnovel.Chromatogram.Model.Process();
        }

        public static Welnovel.Chromatogram.Model.Process GetProcess(DataSourceBase source, string processId)
        {
            return GetProcess(source, processId, 0);
        }

        public static Chromatogram GetCurrentChromatogram(DataSourceBase source)
        {
            if (source == null)
            {
                return new Chromatogram();
            }
            return source.CurrentRow as Chromatogram ?? new Chromatogram();
        }

        /// <summary>
        /// Depth-first search by alias, starting with the root itself; the first match in child
        /// order wins, and null means no source has that alias.
        /// </summary>
        public static DataSourceBase GetDataSource(DataSourceBase root, string alias)
        {
            if (root == null) return null;
            if (root.Alias == alias)
            {
                return root;
            }
            foreach (var ds in root.ChildObjects.OfType<DataSourceBase>())
            {
                if (ds.Alias == alias)
                {
                    return ds;
                }
                DataSourceBase r = GetDataSource(ds, alias);
                if (r != null)
                {
                    return r;
                }
            }
            return null;
        }

        public static Channel GetCurrentChannel(DataSourceBase source)
        {
            // Searches below the given source, so the caller passes an ancestor of the "Channels"
            // source, not the channel source itself.
            DataSourceBase root = GetDataSource(source, "Channels");
            if (root == null)
            {
                return new Channel();
            }
            return root.CurrentRow as Channel ?? new Channel();
        }

        public static Peak GetCurrentPeak(DataSourceBase source)
        {
            DataSourceBase root = GetDataSource(source, "Peaks");
            if (root == null)
            {
                return new Peak();
            }
            return root.CurrentRow as Peak ?? new Peak();
        }

        public static DataSourceBase GetMainDataSource(Report report)
        {
            // With no report a new empty ViewDataSource is returned instead of null; a report
            // without a "Chromatograms" source still gives whatever GetDataSource returns.
            return report != null ? report.GetDataSource("Chromatograms") : new ViewDataSource();
        }

        public static IList<Chromatogram> GetChromatograms(Report report)
        {
            if (_package != null)
            {
                // A registered package takes priority over the report, and the report argument is
                // then ignored.
                return _package.AllChromatograms.ToList();
            }
            List<Chromatogram> result = new List<Chromatogram>();
            DataSourceBase root = GetMainDataSource(report);
            if (root == null)
            {
                return result;
            }
            int oldRow = root.CurrentRowNo;
            root.First();
            // Reads every row, moving the shared cursor to the end, so the position is restored
            // afterwards.
            while (root.CurrentRowNo < root.RowCount)
            {
                var c = root.CurrentRow as Chromatogram;
                if (c != null)
                {
                    result.Add(c);
                }
                root.Next();
            }
            // Rewinds and steps forward to the row that was current before, so a band being
            // printed keeps its row.
            root.First();
            while (oldRow > root.CurrentRowNo)
            {
                root.Next();
            }
            return result;
        }

        public static ChromatogramPackage GetChromatogramPackage()
        {
            return _package;
        }

        public static IList<Chromatogram> GetChromatograms(Report report, ChromatogramPurpose chromatogramPurpose)
        {
            return
                GetChromatograms(report).Where(chromatogram => chromatogram.Purpose == chromatogramPurpose).ToList();
        }

        public static Chromatogram GetMainChromatogram(Report report)
        {
            if (_package == null)
            {
                return GetChromatograms(report).FirstOrDefault();
            }
            return _package.Chromatogram;
        }

        /// <summary>
        /// Flattens the peaks of all channels in channel order; a null chromatogram or channel list
        /// throws.
        /// </summary>
        public static IList<Peak> GetPeaks(Chromatogram chromatogram)
        {
            return chromatogram.Channels.SelectMany(channel => channel.Peaks, (channel, peak) => peak).ToList();
        }
        
        /// <summary>
        /// Возвращает хроматограммы-калибровки.
        /// </summary>
        public static IList<Chromatogram> GetCalibrationChromatograms(Report report)
        {
            return GetChromatograms(report, ChromatogramPurpose.Calibration);
        }

        /// <summary>
        /// Возвращает хроматограммы для которых можно вывести результат анализа.
        /// Главная хроматограмма + все остальные, кроме калибровок.
        /// </summary>
        public static IList<Chromatogram> GetCalculationChromatograms(Report report)
        {
            IList<Chromatogram> chromatograms = GetChromatograms(report);
            Chromatogram mainChromatogram = GetMainChromatogram(report);
            // The main chromatogram always comes first; when none exists the list starts with a
            // null entry.
            List<Chromatogram> result = new List<Chromatogram> { mainChromatogram };
            // Reference comparison removes the main chromatogram so it is not listed twice; a
            // calibration chromatogram can still appear as the main one.
            result.AddRange(chromatograms.Where(chromatogram => chromatogram.Purpose != ChromatogramPurpose.Calibration && chromatogram != mainChromatogram));
            return result;
        }
    }
}
