/*
 * Wraps one SQLite connection, held in the _connection field and shared by every method, to read
 * and write the program's database. Open must succeed before any query method is called, and Close
 * releases the connection; both catch their own exceptions and write them to the console. The
 * generic helpers run a query text and map one or two named columns of each row into a list, while
 * NonExecuteQuery and GetValue run statements with optional @name parameters. GetSetupTables and
 * GetTransformers build their own queries, read rows into SetupTable and Transformer objects, and
 * on an error return only the rows read up to that point.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Data.Sqlite;
using System.Globalization;

namespace Welnovel.Chromatogram.Energy.Process.Helpers
{
    /// <summary>
    /// Получает данные из базы
    /// </summary>
    public class GetDataBase
    {
        /// <summary>
        /// Подключение к базе
        /// </summary>
        private SqliteConnection _connection;

        /// <summary>
        /// Строка подключения к базе
        /// </summary>
        /// <param name="fileName">путь до файла</param>
        /// <returns>строка подключения</returns>
        public string ConnectionString(string fileName)
        {
            // The file name is inserted into the string without escaping.
            return $@"Data Source={fileName};";
        }

        /// <summary>
        /// Открытие базы
        /// </summary>
        /// <param name="fileName">путь до файла</param>
        public bool Open(string fileName)
        {
            // Failure is reported only through the false return value and a console message; no
            // exception leaves this method.
            try
            {
                // The field is assigned before opening, so if Open throws, Close in the catch
                // block has this connection to close and dispose.
                _connection = new SqliteConnection(ConnectionString(fileName));
                _connection.Open();
                return true;
            }
            catch (System.Exception exception)
            {
                System.Console.WriteLine(exception);
                // Leaves _connection null after a failed open, so later query calls fail on the
                // null field instead of using a half-opened connection.
                Close();
                return false;
            }
        }

        /// <summary>
        /// Закрытие базы данных
        /// </summary>
        public void Close()
        {
            // If Close runs while _connection is already null, the resulting
            // NullReferenceException is caught here and only written to the console.
            try
            {
                _connection.Close();
                _connection.Dispose();
                // Clearing the field lets a later Open create a fresh connection.
                _connection = null;
            }
            catch (System.Exception exception)
            {
                System.Console.WriteLine(exception);
            }
        }

        /// <summary>
        /// SQL запрос
        /// </summary>
        /// <param name="commandText">строка запроса</param>
        /// <returns></returns>
        public SqliteDataReader GetReader(string commandText)
        {
            // Requires a prior successful Open, since _connection is null before it and after
            // Close.
            var command = _connection.CreateCommand();
            command.CommandText = commandText;
            // The caller owns the returned reader and must dispose it; the helpers below do so
            // with a using block.
            return command.ExecuteReader();
        }

        /// <summary>
        /// Получить коллекцию значений
        /// </summary>
        /// <param name="query"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public IEnumerable<string> GetStringCollection(string query, string value)
        {
            var result = new List<string>();
            // Exceptions from the query or from reading a column are not caught here and reach the
            // caller.
            using (var reader = GetReader(query))
            {
                while (reader.Read())
                {
                    // A SQL NULL in the column becomes an empty string, since DBNull.ToString
                    // returns an empty string; an unknown column name throws.
                    var res = reader[value].ToString();
                    result.Add(res);
                }
            }

            // An empty result set gives an empty list, never null.
            return result;
        }

        /// <summary>
        /// Пары в коллекции
        /// </summary>
        /// <param name="query">запрос</param>
        /// <param name="keyName">ключ</param>
        /// <param name="valueName">значение</param>
        /// <returns></returns>
        public IEnumerable<KeyValuePair<int, string>> GetPairCollection(string query, string keyName, string valueName)
        {
            var result = new List<KeyValuePair<int, string>>();
            using (var reader = GetReader(query))
            {
                while (reader.Read())
                {
                    // The key text must parse as an int: a value of 7 gives the pair (7, name),
                    // while NULL, which reads as an empty string, or text such as "7.5" throws
                    // FormatException to the caller.
                    var res = new KeyValuePair<int, string>(int.Parse(reader[keyName].ToString()), reader[valueName].ToString());
                    result.Add(res);
                }
            }

            // Duplicate keys are kept as separate pairs in row order, since the result is a list
            // and not a dictionary.
            return result;
        }   

        /// <summary>
        /// Упрощенный метод запроса к базе
        /// </summary>
        /// <param name="commandText"></param>
        public void NonExecuteQuery(string commandText)
        {
            using (var command = _connection.CreateCommand())
            {
                // Each call commits its own transaction, so a statement is applied on its own and
                // is not grouped with other calls.
                using (var transaction = _connection.BeginTransaction())
                {
                    // Microsoft.Data.Sqlite rejects a command run on a connection with an active
                    // transaction unless the command is bound to that transaction.
                    command.Transaction = transaction;
                    command.CommandText = commandText;
                    command.ExecuteNonQuery();
                    // If ExecuteNonQuery throws, Commit is skipped and disposing the transaction
                    // rolls the statement back; the exception then reaches the caller.
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Получить коллекцию идентификаторов
        /// </summary>
        /// <param name="query">запрос</param>
        /// <param name="value">имя столбца</param>
        /// <returns></returns>
        /// <summary>
        /// Runs one statement whose values are given as parameters (@name), in its own transaction
        /// like NonExecuteQuery.
        /// </summary>
        public void NonExecuteQuery(string commandText, IDictionary<string, object> parameters)
        {
            using (var command = _connection.CreateCommand())
            {
                using (var transaction = _connection.BeginTransaction())
                {
                    command.Transaction = transaction;
                    command.CommandText = commandText;
                    // Keys should match the placeholders in the text, for example "@name"; a null
                    // value is sent as SQL NULL through DBNull.Value.
                    foreach (var parameter in parameters)
                        command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? System.DBNull.Value);
                    command.ExecuteNonQuery();
                    transaction.Commit();
                }
            }
        }

        /// <summary>The first column of the first row of a query with parameters (@name); null when there is no row.</summary>
        public object GetValue(string query, IDictionary<string, object> parameters)
        {
            // Runs without an explicit transaction, so it reads the committed state of the
            // database.
            using (var command = _connection.CreateCommand())
            {
                command.CommandText = query;
                foreach (var parameter in parameters)
                    command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? System.DBNull.Value);
                var value = command.ExecuteScalar();
                // A SQL NULL in the first column also becomes null here, so the caller cannot tell
                // it apart from an empty result.
                return value == System.DBNull.Value ? null : value;
            }
        }

        /// <summary>
        /// Reads an integer column of every row into an observable collection that can be bound
        /// directly; any parse or query exception reaches the caller.
        /// </summary>
        public ObservableCollection<int> GetIdCollection(string query, string value)
        {
            var result = new ObservableCollection<int>();
            using (var reader = GetReader(query))
            {
                while (reader.Read())
                {
                    // A value such as 12 parses to 12; a NULL or non-integer value throws
                    // FormatException and stops the whole read.
                    var id = int.Parse(reader[value].ToString());
                    result.Add(id);
                }
            }

            return result;
        }

        /// <summary>
        /// Текст запроса для первоначальной инициализации таблицы гарантий
        /// </summary>
        /// <returns></returns>
        private string SelectVoltage()
        {
            // The CAST expressions return the numeric columns as text; GetSetupTables reads them
            // by this exact expression text, so any change here must be matched there, and it
            // reads only some of the selected columns.
            return @"SELECT VoltageClass.VoltageClassKey, SetupTable.SetupTableKey, VoltageClass.VoltageClass, SetupTable.MultipleCO2, CAST(SetupTable.H2 AS VARCHAR(15)), CAST(SetupTable.CH4 AS VARCHAR(15)), CAST(SetupTable.C2H2 AS VARCHAR(15)), CAST(SetupTable.C2H4 AS VARCHAR(15)),CAST(SetupTable.C2H6 AS VARCHAR(15)), CAST(SetupTable.CO AS VARCHAR(15)), CAST(SetupTable.CO2 AS VARCHAR(15)), CAST(SetupTable.MCOPlen AS VARCHAR(15)), CAST(SetupTable.MCOFree AS VARCHAR(15)), CAST(SetupTable.MCO2PlenBefore10 AS VARCHAR(15)), CAST(SetupTable.MCO2FreeBefore10 AS VARCHAR(15)), CAST(SetupTable.MCO2PlenAfter10 AS VARCHAR(15)), CAST(SetupTable.MCO2FreeAfter10 AS VARCHAR(15)), CAST(SetupTable.ECxHy AS VARCHAR(15)), SetupTable.Guarantee, SetupTable.Multiple, CAST(SetupTable.H2PlenBefore5 AS VARCHAR(15)), CAST(SetupTable.H2FreeBefore5 AS VARCHAR(15)), CAST(SetupTable.H2PlenAfter5 AS VARCHAR(15)), CAST(SetupTable.H2FreeAfter5 AS VARCHAR(15)), CAST(SetupTable.CH4PlenBefore5 AS VARCHAR(15)), CAST(SetupTable.CH4FreeBefore5 AS VARCHAR(15)), CAST(SetupTable.CH4PlenAfter5 AS VARCHAR(15)), CAST(SetupTable.CH4FreeAfter5 AS VARCHAR(15)),CAST(SetupTable.ECxHyPlenBefore5 AS VARCHAR(15)), CAST(SetupTable.ECxHyFreeBefore5 AS VARCHAR(15)), CAST(SetupTable.ECxHyPlenAfter5 AS VARCHAR(15)), CAST(SetupTable.ECxHyFreeAfter5 AS VARCHAR(15)), CAST(SetupTable.C2H2Plen AS VARCHAR(15)), CAST(SetupTable.C2H2Free AS VARCHAR(15)), CAST(SetupTable.C2H4Plen AS VARCHAR(15)), CAST(SetupTable.C2H4Free AS VARCHAR(15)), CAST(SetupTable.C2H6Plen AS VARCHAR(15)), CAST(SetupTable.C2H6Free AS VARCHAR(15)) FROM VoltageClass INNER JOIN SetupTable ON VoltageClass.VoltageClassKey = SetupTable.VoltageClassKey;";
        }

        /// <summary>
        /// Обновление коллекции
        /// </summary>
        /// <returns></returns>
        public IEnumerable<SetupTable> GetSetupTables()
        {
            // An observable collection is returned through the IEnumerable type, so a caller that
            // casts it back can bind it and see later additions.
            var setupTables = new ObservableCollection<SetupTable>();
            var str = SelectVoltage();

            // Any exception, including a failed query or a bad number, is only written to the
            // console, and the rows already added are returned.
            try
            {
                using (var reader = GetReader(str))
                {
                    while (reader.Read())
                    {
                        var setupTable = new SetupTable();
                        // VoltageClassKey, SetupTableKey and Guarantee must hold integer text; a
                        // NULL reads as an empty string and int.Parse throws, ending the loop.
                        setupTable.KeyVolt = int.Parse(reader["VoltageClassKey"].ToString());
                        setupTable.SetupKey = int.Parse(reader["SetupTableKey"].ToString());
                        setupTable.Name = reader["VoltageClass"].ToString();
                        // Only the exact text "1" gives true; 0, NULL or any other text gives
                        // false.
                        setupTable.MultipleCo2 = reader["MultipleCO2"].ToString().Equals("1");
                        setupTable.Guarantee = int.Parse(reader["Guarantee"].ToString());
                        // Any comma is swapped for a dot and the text is parsed with the invariant
                        // culture, so "0.01" and "0,01" both give 0.01 under any current culture.
                        setupTable.H2 = double.Parse(reader["CAST(SetupTable.H2 AS VARCHAR(15))"].ToString().Replace(",", "."), CultureInfo.InvariantCulture);
                        // Each gas threshold follows the same comma-to-dot rule; a NULL value
                        // reads as an empty string and fails to parse, so a single empty cell ends
                        // the read for all later rows.
                        setupTable.Ch4 = double.Parse(reader["CAST(SetupTable.CH4 AS VARCHAR(15))"].ToString().Replace(",", "."), CultureInfo.InvariantCulture);
                        setupTable.C2H2 = double.Parse(reader["CAST(SetupTable.C2H2 AS VARCHAR(15))"].ToString().Replace(",", "."), CultureInfo.InvariantCulture);
                        setupTable.C2H4 = double.Parse(reader["CAST(SetupTable.C2H4 AS VARCHAR(15))"].ToString().Replace(",", "."), CultureInfo.InvariantCulture);
                        setupTable.C2H6 = double.Parse(reader["CAST(SetupTable.C2H6 AS VARCHAR(15))"].ToString().Replace(",", "."), CultureInfo.InvariantCulture);
                        setupTable.CO = double.Parse(reader["CAST(SetupTable.CO AS VARCHAR(15))"].ToString().Replace(",", "."), CultureInfo.InvariantCulture);
                        setupTable.Co2 = double.Parse(reader["CAST(SetupTable.CO2 AS VARCHAR(15))"].ToString().Replace(",", "."), CultureInfo.InvariantCulture);
                        setupTable.ECxHy = double.Parse(reader["CAST(SetupTable.ECxHy AS VARCHAR(15))"].ToString().Replace(",", "."), CultureInfo.InvariantCulture);
                        // The MCo and MCo2 limits are read with the same rule; properties such as
                        // O2, N2, H2O and Ionol are not filled here and keep their default of
                        // zero.
                        setupTable.MCoFree = double.Parse(reader["CAST(SetupTable.MCOFree AS VARCHAR(15))"].ToString().Replace(",", "."), CultureInfo.InvariantCulture);
                        setupTable.MCoPlen = double.Parse(reader["CAST(SetupTable.MCOPlen AS VARCHAR(15))"].ToString().Replace(",", "."), CultureInfo.InvariantCulture);
                        setupTable.MCo2FreeBefore10 = double.Parse(reader["CAST(SetupTable.MCO2FreeBefore10 AS VARCHAR(15))"].ToString().Replace(",", "."), CultureInfo.InvariantCulture);
                        setupTable.MCo2PlenBefore10 = double.Parse(reader["CAST(SetupTable.MCO2PlenBefore10 AS VARCHAR(15))"].ToString().Replace(",", "."), CultureInfo.InvariantCulture);
                        setupTable.MCo2FreeAfter10 = double.Parse(reader["CAST(SetupTable.MCO2FreeAfter10 AS VARCHAR(15))"].ToString().Replace(",", "."), CultureInfo.InvariantCulture);
                        setupTable.MCo2PlenAfter10 = double.Parse(reader["CAST(SetupTable.MCO2PlenAfter10 AS VARCHAR(15))"].ToString().Replace(",", "."), CultureInfo.InvariantCulture);
                        // Setting each property above raises PropertyChanged, but no handler can
                        // be attached yet, since the object is only added to the collection here.
                        setupTables.Add(setupTable);
                    }
                }
            }
            catch (System.Exception exception)
            {
                System.Console.WriteLine(exception);
            }

            // An empty table, or an error on the first row, gives an empty collection rather than
            // null.
            return setupTables;
        }

        /// <summary>
        /// Запрос для получения трансформатора по станции, месту, имени
        /// </summary>
        /// <param name="place"></param>
        /// <param name="station"></param>
        /// <param name="transformer"></param>
        /// <returns></returns>
        private string SelectTransformers(string place, string station, string transformer)
        {
            // Filters on @place and @station, which GetTransformers supplies as parameters; the
            // LEFT JOIN keeps a transformer that has no analyses, and the grouping makes one row
            // per transformer with the count of its analyses.
            return
                @"SELECT TransformerPassportTable.TransformerKey, TransformerStation.TransformerStation, TransformerPlace.TransformerPlace, TransformerCapacity.TransformerCapacity, TransformerPassportTable.TransformerName, Plant.Plant, TransformerPassportTable.PlantNum, TransformerPassportTable.CreateDate, TransformerPassportTable.BeginWorkDate, TransformerModel.TransformerModel, VoltageClass.VoltageClass, TransformerPassportTable.NextAnalysDate, OilType.OilType, OilProtectionType.OilProtectionType, TransformerPassportTable.FrequentlyControlled, VoltageClass.Transformer, OilType.OilTypeKey, OilProtectionType.OilProtectionTypeKey, TransformerPassportTable.ReportName, Max(AnalysPassportTable.AnalysDate) AS MaxAnalysDate, Count(AnalysPassportTable.AnalysPassportTableKey) AS AnalysCount, TransformerPassportTable.KeyDefect, TransformerPassportTable.KeyViewDefect, TransformerPassportTable.KeyMainGasDefect, TransformerPassportTable.KeyRelativeSpeedDefect, TransformerPassportTable.KeyElaboration, TransformerPassportTable.Volume, TransformerPassportTable.VoltageSubclass FROM VoltageClass INNER JOIN (TransformerPlace INNER JOIN (TransformerStation INNER JOIN (TransformerCapacity INNER JOIN (Plant INNER JOIN (TransformerModel INNER JOIN (OilProtectionType INNER JOIN (OilType INNER JOIN (TransformerPassportTable LEFT JOIN AnalysPassportTable ON TransformerPassportTable.TransformerKey = AnalysPassportTable.TransformerKey) ON OilType.OilTypeKey = TransformerPassportTable.OilTypeKey) ON OilProtectionType.OilProtectionTypeKey = TransformerPassportTable.OilProtectionTypeKey) ON TransformerModel.TransformerModelKey = TransformerPassportTable.TransformerModelKey) ON Plant.PlantKey = TransformerPassportTable.PlantKey) ON TransformerCapacity.TransformerCapacityKey = TransformerPassportTable.TransformerCapacityKey) ON TransformerStation.TransformerStationKey = TransformerPassportTable.TransformerStationKey) ON TransformerPlace.TransformerPlaceKey = TransformerPassportTable.TransformerPlaceKey) ON VoltageClass.VoltageClassKey = TransformerPassportTable.VoltageClassKey WHERE TransformerPlace.TransformerPlace=@place AND TransformerStation.TransformerStation=@station GROUP BY TransformerPassportTable.TransformerKey, TransformerStation.TransformerStation, TransformerPlace.TransformerPlace, TransformerCapacity.TransformerCapacity, TransformerPassportTable.TransformerName, Plant.Plant, TransformerPassportTable.PlantNum, TransformerPassportTable.CreateDate, TransformerPassportTable.BeginWorkDate, TransformerModel.TransformerModel, VoltageClass.VoltageClass, TransformerPassportTable.NextAnalysDate, OilType.OilType, OilProtectionType.OilProtectionType, TransformerPassportTable.FrequentlyControlled, VoltageClass.Transformer, OilType.OilTypeKey, OilProtectionType.OilProtectionTypeKey, TransformerPassportTable.ReportName;";
        }

        /// <summary>
        /// Получение коллекции по месту, станции и трансформатору
        /// </summary>
        /// <param name="place"></param>
        /// <param name="station"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public IEnumerable<Transformer> GetTransformers(string place, string station, string name)
        {
            // A failed query or a bad value in any row is only written to the console, and the
            // transformers read before it are returned.
            var transformers = new ObservableCollection<Transformer>();
            var query = SelectTransformers(place, station, name);
            try
            {
                using (var command = _connection.CreateCommand())
                {
                    command.CommandText = query;
                    // Place and station are passed as parameters, so their text is not inserted
                    // into the query string.
                    command.Parameters.AddWithValue("@place", place);
                    command.Parameters.AddWithValue("@station", station);
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The reader looks up each column by the qualified names written in
                            // this initializer, so a name SQLite does not return throws, and the
                            // catch below then returns the rows read so far.
                            var transformer = new Transformer
                            {
                                Key = int.Parse(reader["TransformerPassportTable.TransformerKey"].ToString()),
                                Station = reader["TransformerStation.TransformerStation"].ToString(),
                                Place = reader["TransformerPlace.TransformerPlace"].ToString(),
                                TransformerName = reader["TransformerPassportTable.TransformerName"].ToString(),
                                ReportName = reader["TransformerPassportTable.ReportName"].ToString(),
                                VoltageClass = reader["VoltageClass.VoltageClass"].ToString(),
                                NextAnalyseDate = System.DateTime.Parse(reader["TransformerPassportTable.NextAnalysDate"].ToString(),
                                      CultureInfo.CreateSpecificCulture("ru-RU")),
                                OilProtectionType = reader["OilProtectionType.OilProtectionType"].ToString(),
                                TransformerModel = reader["TransformerModel.TransformerModel"].ToString(),
                                TransformerCapacity = reader["TransformerCapacity.TransformerCapacity"].ToString(),
                                OilType = reader["OilType.OilType"].ToString(),
                                Plant = reader["Plant.Plant"].ToString(),
                                PlantNum = reader["TransformerPassportTable.PlantNum"].ToString(),
                                CreateDate = System.DateTime.Parse(reader["TransformerPassportTable.CreateDate"].ToString(),
                                      CultureInfo.CreateSpecificCulture("ru-RU")),
                                BeginWorkDate = System.DateTime.Parse(reader["TransformerPassportTable.BeginWorkDate"].ToString(),
                                      CultureInfo.CreateSpecificCulture("ru-RU")),
                                Color = reader["TransformerPassportTable.FrequentlyControlled"].ToString(),
                                AnalysCount = int.Parse(reader["AnalysCount"].ToString()),
                                DeviceType = (DeviceType)int.Parse(reader["VoltageClass.Transformer"].ToString())
                            };
                            transformers.Add(transformer);
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                System.Console.WriteLine(exception);
            }

            // The caller gets an empty collection, never null, when nothing matches or the first
            // row fails.
            return transformers;
        }
    }
}
