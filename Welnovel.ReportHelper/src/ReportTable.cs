using System.Collections.Generic;

namespace Welnovel.ReportHelper
{
    /// <summary>
    /// The rows of a subsection's table.
    /// </summary>
    public class ReportTable : List<Cells>
    {
        public ReportTable()
        {
        }

        public ReportTable(IEnumerable<Cells> rows) : base(rows)
        {
        }
    }
}
