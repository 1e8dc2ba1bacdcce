/*
 * Loads an XML dataset of gas tables and reaches single cells by "Table; Row; Column" paths.
 * GasWrapper reads the file into a DataSet, wraps each DataTable as a GasTable and takes the
 * analysis date from the first row of the parameters table. Each GasTable indexes its rows by
 * first-column text, each GasRow keeps only columns whose data type is exactly T, and each
 * GasColumn reads its cell when asked. The indexer splits a path and returns a GasBundle, leaving
 * null the parts it could not find.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Xml;

using Welnovel.AnalogTransmitter.DataProvider.Properties;

namespace Welnovel.AnalogTransmitter.DataProvider.NaturalGas
{
    public class GasWrapper<T>
    {
        // --- Fields ---

        public const string DefaultRowName = "###";
        /// <summary>
        /// These names come from resources, so the file's table and column names must match the
        /// localized texts.
        /// </summary>
        public static string ParametersTableName = Resources.Parameters;
        private static string DateColumnName = Resources.AnalysisDate;

        /// <summary>
        /// Keyed by table name; a later table with the same name replaces an earlier one.
        /// </summary>
        private readonly Dictionary<string, GasTable<T>> _tables = new Dictionary<string, GasTable<T>>();

        // --- Ctor ---

        public GasWrapper(string fileName)
        {
            // A file that cannot be read leaves whatever tables were already added and Date at
            // DateTime.MinValue.
            try
            {
                DataSet gasDataSet = new DataSet();
                // DTDs are skipped and no external resources are resolved while reading.
                XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(fileName, readerSettings))
                {
                    gasDataSet.ReadXml(reader);
                }

                foreach (DataTable table in gasDataSet.Tables.OfType<DataTable>())
                {
                    _tables[table.TableName] = new GasTable<T>(table.TableName, table);

                    // The date is taken only from the first row of the parameters table.
                    if (table.TableName == ParametersTableName && table.Rows.Count > 0)
                    {
                        DataColumn dateColumn = table.Columns.OfType<DataColumn>().FirstOrDefault(c => c.ColumnName == DateColumnName);
                        if (dateColumn != null)
                        {
                            try
                            {
                                // A missing or unconvertible date leaves Date at
                                // DateTime.MinValue.
                                Date = Convert.ToDateTime(table.Rows[0][dateColumn]);
                            }
                            catch 
                            { }
                        }
                    }
                }
            }
            catch
            {
            }

        }

        // --- Public properties ---

        public DateTime Date { get; private set; }

        public IEnumerable<GasTable<T>> Tables
        {
            get { return _tables.Values; }
        }

        public GasBundle<T> this[string path]
        {
            get
            {
                if (string.IsNullOrEmpty(path)) return null;

                // With separator "; ", the path "A; B; C" gives table A, row B and column C.
                string[] paths = path.Split(new[] { GasItem.PathSeparator }, StringSplitOptions.None);
                // A null or empty path returns null, fewer than three parts throw, and parts
                // beyond the third are ignored.
                if (paths.Length < 3) throw new Exception("Path is not valid");

                GasTable<T> table;
                // An unknown table gives null, an unknown row a bundle with only the table, and an
                // unknown column a bundle whose Column is null, so callers must check Column.
                if (!_tables.TryGetValue(paths[0], out table)) return null;

                GasRow<T> row = table[paths[1]];
                if (row == null) return new GasBundle<T>(table, null, null);

                GasColumn<T> column = row[paths[2]];
                return new GasBundle<T>(table, row, column);
            }
        }
    }

    // --- Classes only for Natural Gas ---

    public class GasBundle<T>
    {
        // --- Ctor ---

        public GasBundle(GasTable<T> table, GasRow<T> row, GasColumn<T> column)
        {
            Table = table;
            Row = row;
            Column = column;
        }

        public GasTable<T> Table { get; private set; }
        public GasRow<T> Row { get; private set; }
        public GasColumn<T> Column { get; private set; }
    }

    public abstract class GasItem
    {
        /// <summary>
        /// The same separator builds every item's Path, so a column's Path is itself a valid path
        /// for the GasWrapper indexer.
        /// </summary>
        public const string PathSeparator = "; ";

        // --- Base fields ---

        protected GasItem(string path)
        {
            Path = path;
        }

        // --- Base properties ---

        public string Path { get; private set; }
        public abstract string Name { get; }
    }

    public class GasTable<T> : GasItem
    {
        // --- Fields ---

        private readonly DataTable _table;

        /// <summary>
        /// Rows sharing a first-column value replace each other, so in the parameters table only
        /// the last row is kept under the default name.
        /// </summary>
        private readonly Dictionary<string, GasRow<T>> _rows = new Dictionary<string, GasRow<T>>();

        // --- Ctor ---

        public GasTable(string path, DataTable table)
            : base(path)
        {
            _table = table;

            foreach (DataRow row in _table.Rows.OfType<DataRow>())
            {
                string rowName = Convert.ToString(row[0]);
                // A row whose first cell is empty, or any row of the parameters table, gets the
                // "###" key, so its path reads "Table; ###; Column".
                if (string.IsNullOrEmpty(rowName) || _table.TableName == GasWrapper<T>.ParametersTableName) rowName = GasWrapper<T>.DefaultRowName;
                _rows[rowName] = new GasRow<T>(Path + PathSeparator + rowName, row);
            }
        }

        // --- Public properties ---

        public override string Name
        {
            get { return _table.TableName; }
        }

        public IEnumerable<GasRow<T>> Rows
        {
            get { return _rows.Values; }
        }

        public GasRow<T> this[string index]
        {
            get
            {
                GasRow<T> row;
                return _rows.TryGetValue(index, out row) ? row : null;
            }
        }
    }

    public class GasRow<T> : GasItem
    {
        // --- Fields ---

        private readonly DataRow _row;
        private readonly string _name;

        private readonly Dictionary<string, GasColumn<T>> _columns = new Dictionary<string, GasColumn<T>>();

        // --- Ctor ---

        public GasRow(string path, DataRow row)
            : base(path)
        {
            _row = row;
            _name = Convert.ToString(_row[0]);
            // Same naming rule as the table constructor, so a row's Name matches its key there.
            if (string.IsNullOrEmpty(_name) || row.Table.TableName == GasWrapper<T>.ParametersTableName) _name = GasWrapper<T>.DefaultRowName;

            // Only columns whose type is exactly T are kept, so a double wrapper and a string
            // wrapper over one file expose different columns.
            foreach (DataColumn c in _row.Table.Columns.OfType<DataColumn>().Where(col => col.DataType == typeof(T)))
            {
                _columns[c.ColumnName] = new GasColumn<T>(Path + PathSeparator + c.ColumnName, c, _row);
            }
        }

        // --- Public properties ---

        public override string Name
        {
            get { return _name; }
        }

        public IEnumerable<GasColumn<T>> Columns
        {
            get { return _columns.Values; }
        }

        public GasColumn<T> this[string index]
        {
            get
            {
                GasColumn<T> column;
                return _columns.TryGetValue(index, out column) ? column : null;
            }
        }
    }

    public abstract class GasColumn : GasItem
    {
        // --- Ctor ---

        protected GasColumn(string path)
            : base(path)
        {
        }
    }

    public class GasColumn<T> : GasColumn
    {
        // --- Fields ---

        private readonly DataColumn _column;
        private readonly DataRow _row;

        // --- Ctor ---

        public GasColumn(string path, DataColumn column, DataRow row)
            : base(path)
        {
            _column = column;
            _row = row;
        }

        // --- Public properties ---

        public override string Name
        {
            get { return _column.ColumnName; }
        }

        public T Value
        {
            get
            {
                // The cell is read on every access, so it always reflects the current DataRow.
                object o = _row[_column];
                // A DBNull or a value of another type yields the default of T, 0 for double and
                // null for string.
                if (!(o is T)) return default(T);
                return (T)Convert.ChangeType(o, typeof(T));
            }
        }
    }
}
