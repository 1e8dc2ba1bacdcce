/*
 * Wraps one Firebird database file. A single connection is opened lazily through Connection and
 * reopened when it is no longer open. GetTable fills and returns a table, while GetReader returns
 * a live reader whose command and reader are kept together in a bundle under an owner until
 * ReleaseBundle or Close disposes them. InsertRecord and UpdateRecord build parameterized
 * statements from column lists, and ExecuteCommand runs raw SQL in a write or read transaction.
 * Failures are logged and swallowed, so callers see null tables, null readers or skipped writes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using FirebirdSql.Data.FirebirdClient;
using Welnovel.Converter.Analytic2Plugin.Properties;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Analytic2Plugin
{
    /// <summary>Базовые действия с БД</summary>
    public class IbProvider: IDisposable
    {
        /// <summary>Соединение к БД</summary>
        private FbConnection _connection;

        /// <summary>Имя файла БД</summary>
        protected string DataBase { get; set; }

        /// <summary>Список ресурсов выделенных для работы с БД</summary>
        private readonly List<ReaderCommandBundle> _createdBundles = new List<ReaderCommandBundle>();

        /// <summary>Конструктор</summary>
        /// <param name="dataBaseFileName">Имя файла БД</param>
        public IbProvider(string dataBaseFileName)
        {
            // The name may carry a "localhost:" prefix; Connection strips it only for the file
            // existence check.
            DataBase = dataBaseFileName;
        }

        /// <summary>Деструктор</summary>
        ~IbProvider()
        {
            // The finalizer and Dispose share Close, so a provider that is not disposed still
            // releases its readers and connection when it is finalized.
            Close();
        }

        /// <summary>Высвобождает ресурсы</summary>
        public void Dispose()
        {
            Close();
        }

        /// <summary>Закрытие подключения к БД</summary>
        public void Close()
        {
            // Each bundle is disposed inside its own try, so one failing reader does not stop the
            // others or the connection from being released.
            _createdBundles.ForEach(bundle=> { try { DisposeBundle(bundle);} catch (Exception ex) { EventsLogger.Current.ErrorMessage(this, ex, "{3B1DFC67-4C75-4734-8951-FC8B2644DF2C}"); }});
            _createdBundles.Clear();
            
            // Calling Close twice is harmless, because the second call finds no bundles and a null
            // connection.
            if (_connection == null)
                return;

            _connection.Close();
            _connection.Dispose();
            _connection = null;
        }

        /// <summary>Получает таблицу данных</summary>
        /// <param name="query">Команда запроса</param>
        public DataTable GetTable(string query)
        {
            try
            {
                using (var adapter = new FbDataAdapter(query, Connection))
                {
                    using (var dataSet = new DataSet())
                    {
                        adapter.Fill(dataSet);
                        // Returns the first result table, or null when the query produced none.
                        return dataSet.Tables.Count == 0 ? null : dataSet.Tables[0];
                    }
                }
            }catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{952C9A94-4280-42C3-BBEE-F00657AC1D8E}");
                return null;
            }
        }

        /// <summary>Получает таблицу данных по запросу с параметрами</summary>
        /// <param name="query">Команда запроса</param>
        /// <param name="parameters">Параметры запроса</param>
        public DataTable GetTable(string query, params FbParameter[] parameters)
        {
            try
            {
                using (var adapter = new FbDataAdapter(query, Connection))
                {
                    // parameters is null only when a caller passes null explicitly; a call with no
                    // extra arguments adds nothing.
                    if (parameters != null)
                        adapter.SelectCommand.Parameters.AddRange(parameters);

                    using (var dataSet = new DataSet())
                    {
                        adapter.Fill(dataSet);
                        return dataSet.Tables.Count == 0 ? null : dataSet.Tables[0];
                    }
                }
            }catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{952C9A94-4280-42C3-BBEE-F00657AC1D8E}");
                // This uses the same log tag as the overload without parameters; callers receive
                // null and must check it before reading Rows.
                return null;
            }
        }

        /// <summary>Свойство задающее существующее подключение (если 
        /// соединение закэшированное устарело - создаётся новое). </summary> 
        /// <returns> Если подключение не установлено или завершилось ошибкой возвращается null </returns> 
        protected FbConnection Connection
        {
            get 
            {
                try
                {
                    // The existence check uses the path without the server prefix, so
                    // "localhost:C:\db\a.fdb" checks "C:\db\a.fdb"; a missing file yields null and
                    // no connection attempt is made.
                    if (!File.Exists(DataBase.Replace("localhost:", "")))
                        return null;

                    // A cached connection that is closed or broken is dropped, so a new one is
                    // opened below.
                    if (_connection != null && _connection.State != ConnectionState.Open)
                        _connection = null;

                    if ( _connection == null )
                    {
                       _connection = new FbConnection(GetConnectionString(DataBase));
                       _connection.Open();
                     }
                  }
                catch(Exception ex )
                {
                    // A failed open clears the cache, so the next access tries again.
                    _connection = null;
                    EventsLogger.Current.ErrorMessage("Невозможно создать подключение к базе данных.", ex, "{F319C125-EEAA-477E-A470-FDA5A21F6086}");
                }
                return _connection;
            }
        }

        /// <summary>Получает строку подключения</summary>
        /// <param name="dataBase">Имя файла БД</param>
        private static string GetConnectionString(string dataBase)
        {
            // Builds a connection string for a local server using SQL dialect 3 and the Win1251
            // character set.
            var csBuilder = new FbConnectionStringBuilder
                             {
                                 DataSource = "localhost",
                                 Database = dataBase,
                                 UserID = "SYSDBA",
                                 Password = "masterkey",
                                 Dialect = 3,
                                 Charset = "Win1251"
                             };
            return csBuilder.ToString();
        }

        /// <summary>Создаёт БД</summary>
        /// <param name="dataBase">Имя файла БД</param>
        public static void CreateDataBase(string dataBase)
        {
            // The file is created first. A provider over it then runs the schema script from
            // resources in a write transaction and is disposed right away.
            FbConnection.CreateDatabase(GetConnectionString(dataBase));
            using (var provider = new IbProvider(dataBase))
                provider.ExecuteCommand(Resources.Analytic, true);
        }

        /// <summary>Получение источника данных</summary>
        /// <param name="query">Запрос</param>
        /// <param name="owner">Владелец</param>
        /// <param name="parameters">Параметры запроса</param>
        public FbDataReader GetReader(string query, object owner, params FbParameter[] parameters)
        {
            try
            {
                var connection = Connection;
                // A missing or unopened connection yields null, and no bundle is registered.
                if ( connection == null || connection.State != ConnectionState.Open )
                    return null;

                var command = new FbCommand(query, Connection);
                command.Parameters.AddRange(parameters);
                var dataReader = command.ExecuteReader();

                // The command and reader are kept together so both can be disposed later; the
                // reader must outlive this method, so neither is disposed here.
                lock (_createdBundles)
                    _createdBundles.Add(new ReaderCommandBundle
                                            {
                                                Command = command, 
                                                Reader = dataReader,
                                                Owner =  owner
                                            });

                return dataReader;
            }
            catch (Exception ex)
            {
                // After any failure the cached connection is thrown away, unless readers are still
                // open on it, so the next access to Connection opens a new one.
                if ( _connection != null && _createdBundles.Count == 0 )
                {
                    _connection.Dispose();
                    _connection = null;
                }
                EventsLogger.Current.ErrorMessage(this, ex, "{DCAE9829-A56C-4C8B-B120-C619759256B8}");
                return null;
            }
        }

        /// <summary>Вставка записи в БД</summary>
        /// <param name="table">Имя таблицы</param>
        /// <param name="columns">Столбцы</param>
        /// <param name="values">Значения</param>
        public void InsertRecord(string table, string[] columns, object[] values)
        {
            try
            {
                // Builds the column list and matching parameter names, and Remove drops the
                // trailing ", ". For example, columns Id and Name give "Id, Name" and "@Id,
                // @Name", so the query becomes "INSERT INTO table (Id, Name) VALUES (@Id, @Name)".
                // An empty column array makes Remove throw, and that exception is logged.
                var columnsStr = columns.Aggregate("", (current, column) => current + (column + ", "));
                columnsStr = columnsStr.Remove(columnsStr.Length - 2);

                var valuesStr = columns.Aggregate("", (current, column) => current + ("@" + column + ", "));
                valuesStr = valuesStr.Remove(valuesStr.Length - 2);

                // Table and column names go into the SQL text as given; only the values travel as
                // parameters.
                var query = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", table, columnsStr, valuesStr);

                using (var trans = Connection.BeginTransaction())
                {
                    try
                    {
                        using (var command = new FbCommand(query, Connection, trans))
                        {
                            // Parameters are paired by index, so values[i] must belong to
                            // columns[i]; more values than columns ends in a logged exception.
                            for (int i = 0; i < values.Count(); i++)
                                command.Parameters.Add(new FbParameter("@" + columns[i], values[i]));

                            command.ExecuteScalar();
                        }
                    }
                    finally
                    {
                        trans.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{E42EA7A1-C359-442D-AB8D-8E2FA0723AAC}");
            }
        }
        
        /// <summary>Обновление записи в БД</summary>
        /// <param name="table">Имя таблицы</param>
        /// <param name="where">Выражение WHERE</param>
        /// <param name="fields">Поля</param>
        /// <param name="values">Значения</param>
        public void UpdateRecord(string table, string where, string[] fields, object[] values)
        {
            try
            {
                // Unlike InsertRecord, mismatched counts are rejected before any SQL is built.
                if ( fields.Length != values.Length )
                    throw new Exception("Fields count must be the same as values count");

                // Fields Name and Unit give "Name = @Name, Unit = @Unit". The where text is
                // appended verbatim, so it must be a complete SQL condition.
                var fieldsStr = fields.Aggregate("", (current, t) => current + string.Format("{0} = @{0}, ", t));
                fieldsStr = fieldsStr.Remove(fieldsStr.Length - 2);

                var query = string.Format("UPDATE {0} SET {1} WHERE {2}", table, fieldsStr, where);
                
                using (var trans = Connection.BeginTransaction())
                {
                    try
                    {
                        using (var command = new FbCommand(query, Connection, trans))
                        {
                            for (int i = 0; i < values.Count(); i++)
                                command.Parameters.Add(new FbParameter("@" + fields[i], values[i]));

                            command.ExecuteScalar();
                        }
                    }
                    finally
                    {
                        trans.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{19698B3D-8E9B-47F2-A13C-15ABAF34AAF1}");
            }
        }

        /// <summary>Универсальная функция исполнения команд SQL</summary>
        /// <param name="commandQuery">Запрос команды</param>
        /// <param name="write">Переключатель записи</param>
        /// WRITE: true = на запись, false = только чтение
        public void ExecuteCommand(string commandQuery, bool write)
        {
            try
            {
                // Write mode uses a concurrency write transaction, and read mode uses read
                // committed with record versions. Both use NoWait, so they fail at once on lock
                // conflicts instead of waiting.
                var options = write
                                  ? new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait | FbTransactionBehavior.Concurrency }
                                  : new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.RecVersion | FbTransactionBehavior.ReadCommitted | FbTransactionBehavior.Read | FbTransactionBehavior.NoWait };
                using (var trans = Connection.BeginTransaction(options))
                {
                    try
                    {
                        // ExecuteScalar is used only to run the statement, and any result it
                        // returns is discarded.
                        using (var command = new FbCommand(commandQuery, Connection, trans))
                            command.ExecuteScalar();
                    }
                    finally
                    {
                        trans.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{09DE9C8C-54FF-4DAB-B364-55531FD09C05}");
            }
        }


        /// <summary>Освобождает ресурсы, созданные при работе с БД</summary>
        /// <param name="owner">Уникальный идентификатор ресурса</param>
        public bool ReleaseBundle(object owner)
        {
            lock (_createdBundles)
            {
                // Owners are matched with Equals, so all bundles of one owner are released
                // together. ToList copies the matches, so removing them from the list does not
                // disturb the enumeration.
                var bundles = _createdBundles.Where(readerCommandBundle => readerCommandBundle != null && Equals(readerCommandBundle.Owner, owner)).ToList();
                // false tells the caller that nothing was registered for this owner.
                if ( !bundles.Any() )
                    return false;

                foreach (var bundle in bundles)
                {
                    DisposeBundle(bundle);
                    _createdBundles.Remove(bundle);
                }
                
                return true;
            }
        }

        /// <summary>Полностью освобождает выделенный ресурс</summary>
        /// <param name="bundle">Ресурс</param>
        private static void DisposeBundle(ReaderCommandBundle bundle)
        {
            // The reader is disposed before the command that produced it.
            if (bundle.Reader != null)
                bundle.Reader.Dispose();
            if (bundle.Command != null)
                bundle.Command.Dispose();
        }
    }
}
