using System.Collections.Generic;
using Welnovel.Analytic31.Combine.Base;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Список синонимов с пиками
    /// </summary>
    public class PeaksWithSynonyms
    {
        /// <summary>
        /// TableName
        /// </summary>
        public string TableName { get; set; }
        /// <summary>
        /// Список синонимов пиков строкой.
        /// </summary>
        public string SynonymsString { get; set; }
        /// <summary>
        /// Список синонимов пиков
        /// </summary>
        public List<string> Synonyms { get; set; }
        /// <summary>
        /// Список пиков с одинаковыми синонимами
        /// </summary>
        public List<PeakWrapper> Peaks { get; set; }
        /// <summary>
        /// Среднее значение концентрации
        /// </summary>
        public double AverConc { get; set; }
    }
}
