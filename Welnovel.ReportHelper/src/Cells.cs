using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Welnovel.ReportHelper
{
    /// <summary>
    /// A row of a report table, or a list of messages. Values that are not cells become cells as they are.
    /// </summary>
    public class Cells : Collection<Cell>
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

        /// <summary>
        /// A row from its values, e.g. Cells.Get(title, "-", "-").
        /// </summary>
        public static Cells Get(params object[] values)
        {
            return new Cells(values);
        }

        /// <summary>
        /// Lets collection initializers take values as well as cells.
        /// </summary>
        public void Add(object value)
        {
            base.Add(value as Cell ?? new Cell(value));
        }

        public Cells AddCellError(string text)
        {
            base.Add(new Cell(text, CellStyle.Error, "R"));
            return this;
        }

        /// <summary>
        /// A message made of format with the items of list joined by ", " as its argument.
        /// </summary>
        public Cells AddCellStringWithList(string format, IEnumerable list, CellStyle style = CellStyle.Auto)
        {
            var items = new List<string>();
            foreach (var item in list)
                items.Add(item?.ToString());
            base.Add(new Cell(string.Format(format, string.Join(", ", items)), style, "R"));
            return this;
        }

        public Cells AddCell(Cell cell)
        {
            base.Add(cell);
            return this;
        }

        public Cells AddCell(object value, string round = null)
        {
            base.Add(value as Cell ?? new Cell(value, round));
            return this;
        }

        public Cells AddCell(object value, CellStyle style, string round = null)
        {
            base.Add(new Cell(value, style, round));
            return this;
        }

        public Cells AddCell(object value, CellAlign align)
        {
            base.Add(new Cell(value, align));
            return this;
        }

        public Cells AddCell(object value, CellType type)
        {
            base.Add(new Cell(value, type));
            return this;
        }
    }
}
