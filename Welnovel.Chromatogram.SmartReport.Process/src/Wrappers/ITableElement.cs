/*
 * Common column list and totals flag for table pages and table bands.
 */
using System.Collections.Generic;

namespace Welnovel.Chromatogram.SmartReport.Process.Wrappers
{
    internal interface ITableElement
    {
        IList<ColumnWrapper> Columns { get; }

        bool TotalIsVisible { get; set; }
    }
}
