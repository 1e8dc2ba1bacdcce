using System;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Search
{
    /// <summary>
    /// Результат поиска
    /// </summary>
    public class SearchResult
    {
        /// <summary>
        /// Id holds the data-provider string of the chromatogram, as produced by
        /// ConvertToDataProviderString.
        /// </summary>
        public SearchResult(string id)
        {
            Id = id;
        }

        /// <summary>
        /// Идентификатор хроматограммы
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Номер
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// Holds the analysis date of the chromatogram.
        /// </summary>
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Назначение
        /// </summary>
        public ChromatogramPurpose Purpose { get; set; }

        /// <summary>
        /// Образец
        /// </summary>
        public string SampleName { get; set; }

        /// <summary>
        /// Выполнил
        /// </summary>
        public string Operator { get; set; }
    }
}
