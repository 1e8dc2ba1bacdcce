/*
 * Exposes a read-only sequence of chromatogram-model ReportTemplate objects, which callers can
 * enumerate but not index or change.
 */
using System.Collections.Generic;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Calculation
{
    public interface ISmartReportExtensionSettings
    {
        /// <summary>
        /// Сосав расчета.
        /// </summary>
        IEnumerable<ReportTemplate> ReportTemplates { get; }
    }
}
