/*
 * Exposes every member of the ReportFileTags enum as a typed sequence, read again from
 * Enum.GetValues on each access.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Chromatogram.FReport.Process
{
    public static class ReportFileTagsProvider
    {
        public static IEnumerable<ReportFileTags> Items
        {
            get { return Enum.GetValues(typeof(ReportFileTags)).OfType<ReportFileTags>(); }
        }
    }
}
