using System.Collections;
using System.Collections.Generic;

namespace Welnovel.ReportHelper
{
    /// <summary>
    /// A row of a report table, or a list of messages. Values that are not cells become cells as they are.
    /// </summary>
    public class Cells : List<Cell>
    {
        public Cells()
        {
        }

        /// <summary>
        /// Takes cells, values, or one collection of them.
        /// </summary>
        public Cells(params object[] values)
        {
            IEnumerable items = values;
            if (values != null && values.Length == 1 && values[0] is IEnumerable enumerable && !(values[0] is string))
                items = enumerable;
            if (items == null)
                return;
            foreach (var value in items)
                AddCell(value);
        }

        public Cells AddCell(Cell cell)
        {
            Add(cell);
            return this;
        }

        public Cells AddCell(object value, string round = null)
        {
            Add(value as Cell ?? new Cell(value, round));
            return this;
        }

        public Cells AddCell(object value, CellStyle style, string round = null)
        {
            Add(new Cell(value, style, round));
            return this;
        }
    }
}
