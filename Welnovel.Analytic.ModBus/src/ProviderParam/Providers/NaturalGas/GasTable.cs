/*
 * Wraps one DataTable of the report and indexes its rows by the text of their first cell, so a row
 * is reached by that key rather than by position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.NaturalGas
{
    public class GasTable : GasItem
    {
        private readonly DataTable _table;
        private readonly Dictionary<string, GasRow> _rows = new Dictionary<string, GasRow>();

        public GasTable(string path, DataTable table)
            : base(path)
        {
            _table = table;
            foreach (var row in _table.Rows.OfType<DataRow>())
            {
                // When two rows share the same first-cell text, the later row replaces the earlier
                // one in the index.
                var key = Convert.ToString(row[0]);
                _rows[key] = new GasRow(Path + PathSeparator + key, row);
            }
        }

        public override string Name
        {
            get { return _table.TableName; }
        }

        public IEnumerable<GasRow> Rows { get { return _rows.Values; } }

        /// <summary>
        /// Returns null when no row has that key. Keys match case-sensitively.
        /// </summary>
        public GasRow this[string index]
        {
            get
            {
                GasRow row;
                if (!_rows.TryGetValue(index, out row))
                    return null;
                return row;
            }
        }

    }


}
