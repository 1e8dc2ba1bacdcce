namespace Welnovel.Analytic31.Combine.Base
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Welnovel.Chromatogram.Model;
    using Welnovel.Reference;
    using Welnovel.ReportHelper;

    using Extras = Welnovel.Chromatogram.Model.Extras;

    /// <summary>
    /// Данные совмещенного расчета: пакет хроматограмм, проект, пики, результаты расчетов,
    /// эталоны, заметки и разделы отчета.
    /// </summary>
    public class CombineData
    {
        public CombineData(ChromatogramPackage package, string project)
        {
            Package = package;
            Project = project;
        }

        public ChromatogramPackage Package { get; set; }

        /// <summary>
        /// Путь проекта.
        /// </summary>
        public string Project { get; set; }

        /// <summary>
        /// Давление окружающей среды основной хроматограммы.
        /// </summary>
        public double Pressure { get; set; }

        /// <summary>
        /// Температура окружающей среды основной хроматограммы.
        /// </summary>
        public double Temperature { get; set; }

        /// <summary>
        /// Заметки, ошибки и служебные значения расчетов (группа - тип заметки).
        /// </summary>
        public Extras Extras { get; } = new Extras();

        /// <summary>
        /// Все пики хроматограмм пакета.
        /// </summary>
        public List<PeakWrapper> AllPeaks { get; set; } = new List<PeakWrapper>();

        /// <summary>
        /// Пики результатов по Id расчета.
        /// </summary>
        public Dictionary<string, List<PeakWrapper>> AllPeaksResults { get; } = new Dictionary<string, List<PeakWrapper>>();

        /// <summary>
        /// Результаты по Id расчета.
        /// </summary>
        public Dictionary<string, object> Results { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Компоненты эталонов по Id расчета.
        /// </summary>
        public Dictionary<string, List<Component>> References { get; } = new Dictionary<string, List<Component>>();

        public List<ReportSection> ReportSections { get; } = new List<ReportSection>();

        /// <summary>
        /// Путь к файлу созданного отчета.
        /// </summary>
        public string ReportPath { get; set; }

        /// <summary>
        /// Дата самой поздней хроматограммы, участвовавшей в расчете.
        /// </summary>
        public DateTime MaxChromatogramDate { get; private set; }

        public void AddResult(string calcName, object result)
        {
            Results[calcName] = result;
        }

        public void AddAllPeaksResult(string calcName, List<PeakWrapper> peaks)
        {
            AllPeaksResults[calcName] = peaks;
        }

        public T GetResultByCalcName<T>(string calcName, T def)
        {
            object result;
            return Results.TryGetValue(calcName, out result) && result is T ? (T)result : def;
        }

        public void SaveMaxChromatogramDate(IEnumerable<Welnovel.Chromatogram.Model.Chromatogram> chromatograms)
        {
            foreach (var chromatogram in chromatograms.Where(c => c != null))
            {
                if (chromatogram.AnalyseDate > MaxChromatogramDate)
                {
                    MaxChromatogramDate = chromatogram.AnalyseDate;
                }
            }
        }

        /// <summary>
        /// Место отбора пробы основной хроматограммы как имя файла (недопустимые символы - "_").
        /// </summary>
        public string SamplingLocation2FileName()
        {
            var place = Package.Chromatogram.Sample.SamplingPlace ?? string.Empty;
            return System.IO.Path.GetInvalidFileNameChars().Aggregate(place, (current, c) => current.Replace(c, '_'));
        }

        /// <summary>
        /// Хроматограммы загружены из хранилища (у каждой есть провайдер).
        /// </summary>
        public bool IsChromatogramsFromDataStore()
        {
            return Package.AllChromatograms.All(c => !string.IsNullOrEmpty(c.Provider));
        }
    }
}
