/*
 * Exposes every declared value of the SmartReportFileTags enum as a sequence, in Enum.GetValues
 * order, which is sorted by underlying value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Chromatogram.SmartReport.Process.Primitives
{
    public static class SmartReportFileTagsProvider
    {
        public static IEnumerable<SmartReportFileTags> Items
        {
            get { return Enum.GetValues(typeof(SmartReportFileTags)).OfType<SmartReportFileTags>(); }
        }
    }
}
