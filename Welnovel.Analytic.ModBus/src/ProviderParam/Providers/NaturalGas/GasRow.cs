/*
 * Wraps one DataRow of a report table and names it by its first cell. It builds a GasColumn for
 * every column of its table, each with the path of the row plus "; " plus the column name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.NaturalGas
{
    public class GasRow : GasItem
    {
        private readonly DataRow _row;
        private readonly Dictionary<string, GasColumn> _columns = new Dictionary<string, GasColumn>();

        public GasRow(string path, DataRow row) : base(path)
        {
            _row = row;
            foreach (var column in _row.Table.Columns.OfType<DataColumn>())
            {
                _columns[column.ColumnName] = new GasColumn(Path + PathSeparator + column.ColumnName, column, _row);
            }
        }

        public override string Name
        {
            // Convert.ToString turns a null or DBNull first cell into an empty string.
            get { return Convert.ToString(_row[0]); }
        }

        public IEnumerable<GasColumn> Columns { get { return _columns.Values; } }

        public GasColumn this[string index]
        {
            get {
                GasColumn column;
                // Returns null for a name that matches no column. Names match case-sensitively.
                if (!_columns.TryGetValue(index, out column))
                    return null;
                return column;
            }
        }

        public double Value
        {
            get
            {
                // Only a first cell already boxed as double gives a number. A string such as
                // "1.5", or an int, yields NaN.
                var o = _row[0];
                if (!(o is double))
                    return Double.NaN;
                return Convert.ToDouble(o);
            }
        }

    }
}
