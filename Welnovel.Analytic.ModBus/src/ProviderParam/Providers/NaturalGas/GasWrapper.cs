/*
 * Loads a report XML file into a DataSet and exposes it as a tree of GasTable, GasRow and
 * GasColumn objects. These can be looked up by a "table; row; column" path. Construction never
 * throws: if reading fails, the wrapper is empty and AnalysisDate stays default. GasBundle carries
 * the result of one lookup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Remoting.Messaging;

namespace Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.NaturalGas
{
    public class GasWrapper
    {
        private readonly Dictionary<string, GasTable> _tables = new Dictionary<string, GasTable>();

        public GasWrapper(string fileName)
        {
            // Any failure, such as a missing or malformed file, is swallowed. Tables indexed
            // before the failure remain.
            try
            {
                var set = new DataSet();
                set.ReadXml(fileName);
                foreach (var dataTable in set.Tables.OfType<DataTable>())
                {
                    _tables[dataTable.TableName] = new GasTable(dataTable.TableName, dataTable);
                }
                AnalysisDate = GetAnalysisDate(set);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The date is taken from the seventh cell of the first row of the first table, and only if
        /// that cell already holds a DateTime. Anything else gives default(DateTime).
        /// </summary>
        private DateTime GetAnalysisDate(DataSet dataSet)
        {
            if (dataSet == null || dataSet.Tables.Count == 0)
                return default(DateTime);
            var firstTable = dataSet.Tables[0];
            if (firstTable.Rows.Count == 0)
                return default(DateTime);
            var firstRow = firstTable.Rows[0];
            if (firstRow.ItemArray.Length < 7)
                return default(DateTime);
            return (firstRow.ItemArray[6] as DateTime?) ?? default(DateTime);
        }

        public DateTime AnalysisDate { get; private set; }

        public IEnumerable<GasTable> Tables { get { return _tables.Values; } }

        /// <summary>
        /// Example: "T; R; C" splits into T, R and C. An unknown T gives null, and an unknown R
        /// gives a bundle with only the table. Otherwise the column is looked up by C and may be
        /// null. An empty path gives null, and a one-segment path throws.
        /// </summary>
        public GasBundle this[string path]
        {
            get
            {
                if (string.IsNullOrEmpty(path))
                    return null;
                var allPath = path.Split(new[] { GasItem.PathSeparator }, StringSplitOptions.None);
                if (allPath.Length < 2)
                    throw new Exception("Path is not valid");
                GasTable gasTable;
                if (!_tables.TryGetValue(allPath[0], out gasTable))
                    return null;
                var gasRow = gasTable[allPath[1]];
                if (gasRow == null)
                    return new GasBundle(gasTable, null, null);
                // A row has no columns only when its table has none.
                if (!gasRow.Columns.Any())
                    return new GasBundle(gasTable, gasRow, null);
                var gasColumn = gasRow[allPath[2]];
                return new GasBundle(gasTable, gasRow, gasColumn);
            }
        }

    }

    public class GasBundle
    {
        public GasBundle(GasTable table, GasRow row, GasColumn column)
        {
            Table = table;
            Row = row;
            Column = column;
        }

        public GasTable Table { get; private set; }
        public GasRow Row { get; private set; }
        public GasColumn Column { get; private set; }
    }


}
