/*
 * Holds the screen-side data for gas analyses and the plumbing around it: Analyse and Element
 * carry one record's text fields and per-gas readings and raise PropertyChanged from their setters
 * (IsVerified aside) so WPF bindings refresh, FindingChildren searches the visual tree,
 * LiteDbConnection wraps a single SQLite connection, and Registr reads a value under
 * HKEY_LOCAL_MACHINE. LiteDbConnection keeps its connection in one field, so the call order is
 * Open, then any of the reader or command methods, then Close. Each collection method reads all
 * rows into a new collection and disposes its reader before returning. The two private query
 * builders only produce SQL text and run nothing themselves.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using Microsoft.Data.Sqlite;
using System.Windows;

namespace Welnovel.Analytic31.ExportMiddleToEnergy.Helpers
{
    /// <summary>
    /// One analysis record bound to the screen. Every property that is set raises PropertyChanged
    /// with its own name, so the name string must match the property name.
    /// </summary>
    public class Analyse : INotifyPropertyChanged
    {
        /// <summary>
        /// The setter has no equality check, so assigning the value it already holds still raises
        /// PropertyChanged and bound controls refresh anyway; the same holds for every notifying
        /// property below.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
        /// <summary>
        /// Stays 0 until a caller sets it, so a 0 here cannot be told apart from a record whose key
        /// was never assigned.
        /// </summary>
        public int Key
        {
            get { return _key; }
            set
            {
                _key = value;
                OnPropertyChanged("Key");
            }
        }
        /// <summary>
        /// Each gas has its own Element that carries the measured value, its limit and a display
        /// color.
        /// </summary>
        public Element H2
        {
            get { return _H2; }
            set
            {
                _H2 = value;
                OnPropertyChanged("H2");
            }
        }
        /// <summary>
        /// Replacing the whole Element raises CH4 on this object, while changing a field inside the
        /// existing Element raises MeasuredValue, LimitValue or Color on that Element instead; a
        /// binding path such as CH4.MeasuredValue follows both.
        /// </summary>
        public Element CH4
        {
            get { return _CH4; }
            set
            {
                _CH4 = value;
                OnPropertyChanged("CH4");
            }
        }
        public Element C2H2
        {
            get { return _C2H2; }
            set
            {
                _C2H2 = value;
                OnPropertyChanged("C2H2");
            }
        }
        public Element C2H4
        {
            get { return _C2H4; }
            set
            {
                _C2H4 = value;
                OnPropertyChanged("C2H4");
            }
        }
        public Element C2H6
        {
            get { return _C2H6; }
            set
            {
                _C2H6 = value;
                OnPropertyChanged("C2H6");
            }
        }
        public Element CO
        {
            get { return _CO; }
            set
            {
                _CO = value;
                OnPropertyChanged("CO");
            }
        }
        public Element CO2
        {
            get { return _CO2; }
            set
            {
                _CO2 = value;
                OnPropertyChanged("CO2");
            }
        }
        public Element O2
        {
            get { return _O2; }
            set
            {
                _O2 = value;
                OnPropertyChanged("O2");
            }
        }
        public Element N2
        {
            get { return _N2; }
            set
            {
                _N2 = value;
                OnPropertyChanged("N2");
            }
        }
        public Element H2O
        {
            get { return _H2O; }
            set
            {
                _H2O = value;
                OnPropertyChanged("H2O");
            }
        }
        public Element Ionol
        {
            get { return _Ionol; }
            set
            {
                _Ionol = value;
                OnPropertyChanged("Ionol");
            }
        }
        /// <summary>
        /// The date is kept as a plain string with no parsing or format check, so whatever text the
        /// setter receives is what a binding displays and what any later parse must cope with.
        /// </summary>
        public string SamplingDate
        {
            get { return _samplingDate; }
            set
            {
                _samplingDate = value;
                OnPropertyChanged("SamplingDate");
            }
        }
        public string SamplingPlace
        {
            get { return _samplingPlace; }
            set
            {
                _samplingPlace = value;
                OnPropertyChanged("SamplingPlace");
            }
        }
        public string SamplingOperator
        {
            get { return _samplingOperator; }
            set
            {
                _samplingOperator = value;
                OnPropertyChanged("SamplingOperator");
            }
        }
        public string SamplingReason
        {
            get { return _samplingReason; }
            set
            {
                _samplingReason = value;
                OnPropertyChanged("SamplingReason");
            }
        }
        public string ChargeInSampling
        {
            get { return _chargeInSampling; }
            set
            {
                _chargeInSampling = value;
                OnPropertyChanged("ChargeInSampling");
            }
        }
        public string OilTemperature
        {
            get { return _oilTemperature; }
            set
            {
                _oilTemperature = value;
                OnPropertyChanged("OilTemperature");
            }
        }
        public string AnalyseDate
        {
            get { return _analyseDate; }
            set
            {
                _analyseDate = value;
                OnPropertyChanged("AnalyseDate");
            }
        }
        public string AnalyseOperator
        {
            get { return _analyseOperator; }
            set
            {
                _analyseOperator = value;
                OnPropertyChanged("AnalyseOperator");
            }
        }
        public string ChromName
        {
            get { return _chromName; }
            set
            {
                _chromName = value;
                OnPropertyChanged("ChromName");
            }
        }
        /// <summary>
        /// Volume and the quantities after it hold text only; no arithmetic is done in this class,
        /// so a value such as "12,5" is stored exactly as given.
        /// </summary>
        public string Volume
        {
            get { return _volume; }
            set
            {
                _volume = value;
                OnPropertyChanged("Volume");
            }
        }
        public string CC
        {
            get { return _cc; }
            set
            {
                _cc = value;
                OnPropertyChanged("CC");
            }
        }
        public string DD
        {
            get { return _dd; }
            set
            {
                _dd = value;
                OnPropertyChanged("DD");
            }
        }
        public string VOil
        {
            get { return _vOil; }
            set
            {
                _vOil = value;
                OnPropertyChanged("VOil");
            }
        }
        public string VGas
        {
            get { return _vGas; }
            set
            {
                _vGas = value;
                OnPropertyChanged("VGas");
            }
        }
        public string DOil
        {
            get { return _dOil; }
            set
            {
                _dOil = value;
                OnPropertyChanged("DOil");
            }
        }
        public string DGas
        {
            get { return _dGas; }
            set
            {
                _dGas = value;
                OnPropertyChanged("DGas");
            }
        }
        public string DChrom
        {
            get { return _dChrom; }
            set
            {
                _dChrom = value;
                OnPropertyChanged("DChrom");
            }
        }
        /// <summary>
        /// Buble and FreeGas are flags; the quantities above them are kept as text in whatever form
        /// the source gave.
        /// </summary>
        public bool Buble
        {
            get { return _buble; }
            set
            {
                _buble = value;
                OnPropertyChanged("Buble");
            }
        }
        public bool FreeGas
        {
            get { return _freeGas; }
            set
            {
                _freeGas = value;
                OnPropertyChanged("FreeGas");
            }
        }
        /// <summary>
        /// The two factors are strings as well; nothing here keeps them consistent with each other
        /// or with the gas readings.
        /// </summary>
        public string FactorIncrease
        {
            get { return _factorIncrease; }
            set
            {
                _factorIncrease = value;
                OnPropertyChanged("FactorIncrease");
            }
        }
        public string FactorDecrease
        {
            get { return _factorDecrease; }
            set
            {
                _factorDecrease = value;
                OnPropertyChanged("FactorDecrease");
            }
        }
        /// <summary>
        /// Unlike the other properties, this one raises no change notification, so a binding does
        /// not refresh when it changes.
        /// </summary>
        public bool IsVerified { get; set; }
        public string OperatorAnalysis
        {
            get { return _operatorAnalysis; }
            set
            {
                _operatorAnalysis = value;
                OnPropertyChanged("OperatorAnalysis");
            }
        }

        /// <summary>
        /// The backing fields start at their defaults: false for the flags, 0 for the key and null
        /// for every string and Element.
        /// </summary>
        private bool _isChecked;
        private int _key;

        private string _samplingDate;
        private string _samplingPlace;
        private string _samplingOperator;
        private string _samplingReason;
        private string _chargeInSampling;
        private string _oilTemperature;

        private string _analyseDate;
        private string _analyseOperator;

        private string _chromName;
        /// <summary>
        /// The Element fields start null, and the constructor does not create them, so a binding to
        /// H2.MeasuredValue shows nothing until an Element has been assigned to H2.
        /// </summary>
        private Element _H2;
        private Element _CH4;
        private Element _C2H2;
        private Element _C2H4;
        private Element _C2H6;
        private Element _CO;
        private Element _CO2;
        private Element _O2;
        private Element _N2;
        private Element _H2O;
        private Element _Ionol;

        private string _volume;
        private string _cc;
        private string _dd;
        private string _vOil;
        private string _vGas;
        private string _dOil;
        private string _dGas;
        private string _dChrom;
        private bool _buble;
        private bool _freeGas;
        private string _factorIncrease;
        private string _factorDecrease;

        private string _operatorAnalysis;

        /// <summary>
        /// Leaves every field at its default; a caller must fill the properties one by one, and
        /// each assignment raises its own notification.
        /// </summary>
        public Analyse()
        {

        }

        /// <summary>
        /// The event is null until a binding or other subscriber attaches, which is why
        /// OnPropertyChanged checks before calling it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual and protected, so a derived class can override it to add work on each change;
        /// all setters go through this one method.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copies the handler to a local first, so that a subscriber leaving after the null
            // check cannot cause a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// One gas reading. The measured value, limit and color are stored as text, and any check of a
    /// reading against its limit happens outside this class.
    /// </summary>
    public class Element : INotifyPropertyChanged
    {
        /// <summary>
        /// Element has no link back to the Analyse that holds it; a change here notifies only
        /// subscribers of this Element.
        /// </summary>
        private string _measuredValue;

        private string _limitValue;

        private string _color;

        /// <summary>
        /// The measured value stays text, so an empty string and null are both possible and neither
        /// is rejected.
        /// </summary>
        public string MeasuredValue
        {
            get { return _measuredValue; }
            set
            {
                _measuredValue = value;
                OnPropertyChanged("MeasuredValue");
            }
        }

        public string LimitValue
        {
            get { return _limitValue; }
            set
            {
                _limitValue = value;
                OnPropertyChanged("LimitValue");
            }
        }

        /// <summary>
        /// Color is plain text; nothing here checks that it names a valid color, and nothing sets
        /// it from the measured and limit values.
        /// </summary>
        public string Color
        {
            get { return _color; }
            set
            {
                _color = value;
                OnPropertyChanged("Color");
            }
        }

        /// <summary>
        /// All three fields start null until set.
        /// </summary>
        public Element()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Static helper with no state; each call does a fresh walk of the tree.
    /// </summary>
    public static class FindingChildren
    {
        /// <summary>
        /// Walks the visual tree depth first and yields every descendant of type T, the given
        /// object itself excluded. A null root yields nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            // A null root ends the iterator at once, so the caller gets an empty sequence rather
            // than an exception.
            if (depObj != null)
            {
                // Because the method is an iterator, nothing is walked until the caller enumerates
                // it, and the child count is read at each step, so changes to the tree during
                // enumeration show in the results.
                for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(depObj, i);
                    // The is test matches derived types too, so FindVisualChildren<Control> yields
                    // buttons, text boxes and any other Control subclass.
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    // Recurses even when the child matched, so T elements nested inside other T
                    // elements are found too.
                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        // Each level of nesting adds one more iterator, so a match found at depth
                        // 10 is passed up through 10 nested yields before the caller sees it.
                        yield return childOfChild;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Thin wrapper around one SQLite connection. Open must succeed before any query method is
    /// called, because they use _connection directly.
    /// </summary>
    public class LiteDbConnection
    {
        /// <summary>
        /// Null until Open succeeds and again after Close; every query method dereferences it
        /// without a check.
        /// </summary>
        private SqliteConnection _connection;

        /// <summary>
        /// Creating the object opens nothing; Open must be called first.
        /// </summary>
        public LiteDbConnection()
        {
        }

        /// <summary>
        /// Joins each voltage class with its setup row. Limit columns are cast to text, so readers
        /// get strings rather than numbers.
        /// </summary>
        private string SelectVoltage()
        {
            // The inner join drops any voltage class that has no SetupTable row. MultipleCO2,
            // Guarantee and Multiple are not cast and keep their stored type, while the other
            // limit columns come back as text of up to 15 characters.
            string query =
                "SELECT VoltageClass.VoltageClassKey, SetupTable.SetupTableKey, " +
                "VoltageClass.VoltageClass, SetupTable.MultipleCO2, CAST(SetupTable.H2 AS VARCHAR(15)), " +
                "CAST(SetupTable.CH4 AS VARCHAR(15)), CAST(SetupTable.C2H2 AS VARCHAR(15)), CAST(SetupTable.C2H4 AS VARCHAR(15))," +
                "CAST(SetupTable.C2H6 AS VARCHAR(15)), CAST(SetupTable.CO AS VARCHAR(15)), CAST(SetupTable.CO2 AS VARCHAR(15)), " +
                "CAST(SetupTable.MCOPlen AS VARCHAR(15)), CAST(SetupTable.MCOFree AS VARCHAR(15)), CAST(SetupTable.MCO2PlenBefore10 AS VARCHAR(15)), " +
                "CAST(SetupTable.MCO2FreeBefore10 AS VARCHAR(15)), CAST(SetupTable.MCO2PlenAfter10 AS VARCHAR(15)), CAST(SetupTable.MCO2FreeAfter10 AS VARCHAR(15)), " +
                "CAST(SetupTable.ECxHy AS VARCHAR(15)), SetupTable.Guarantee, SetupTable.Multiple, " +
                "CAST(SetupTable.H2PlenBefore5 AS VARCHAR(15)), CAST(SetupTable.H2FreeBefore5 AS VARCHAR(15)), CAST(SetupTable.H2PlenAfter5 AS VARCHAR(15)), CAST(SetupTable.H2FreeAfter5 AS VARCHAR(15)), " +
                "CAST(SetupTable.CH4PlenBefore5 AS VARCHAR(15)), CAST(SetupTable.CH4FreeBefore5 AS VARCHAR(15)), CAST(SetupTable.CH4PlenAfter5 AS VARCHAR(15)), CAST(SetupTable.CH4FreeAfter5 AS VARCHAR(15))," +
                "CAST(SetupTable.ECxHyPlenBefore5 AS VARCHAR(15)), CAST(SetupTable.ECxHyFreeBefore5 AS VARCHAR(15)), CAST(SetupTable.ECxHyPlenAfter5 AS VARCHAR(15)), CAST(SetupTable.ECxHyFreeAfter5 AS VARCHAR(15)), " +
                "CAST(SetupTable.C2H2Plen AS VARCHAR(15)), CAST(SetupTable.C2H2Free AS VARCHAR(15)), CAST(SetupTable.C2H4Plen AS VARCHAR(15)), CAST(SetupTable.C2H4Free AS VARCHAR(15)), " +
                "CAST(SetupTable.C2H6Plen AS VARCHAR(15)), CAST(SetupTable.C2H6Free AS VARCHAR(15)) " +
                "FROM VoltageClass INNER JOIN SetupTable ON VoltageClass.VoltageClassKey = SetupTable.VoltageClassKey;";
            return query;
        }

        /// <summary>
        /// Joins the transformer passport with its lookup tables. The analysis table is
        /// left-joined, so a transformer with no analyses still appears, with a count of 0 and a
        /// null max date.
        /// </summary>
        private string SelectTransformers(string place, string station, string transformer)
        {
            // Place and station are quoted by doubling single quotes, so a name like O'Hara
            // becomes O''Hara inside the literal. A null place gives an empty interpolation and so
            // compares against ''. Every lookup table is inner-joined, so a transformer missing
            // any one of those rows does not appear.
            string query =
                "SELECT TransformerPassportTable.TransformerKey, TransformerStation.TransformerStation, TransformerPlace.TransformerPlace, TransformerCapacity.TransformerCapacity, " +
                "TransformerPassportTable.TransformerName, Plant.Plant, TransformerPassportTable.PlantNum, TransformerPassportTable.CreateDate, TransformerPassportTable.BeginWorkDate, " +
                "TransformerModel.TransformerModel, VoltageClass.VoltageClass, TransformerPassportTable.NextAnalysDate, OilType.OilType, OilProtectionType.OilProtectionType, " +
                "TransformerPassportTable.FrequentlyControlled, VoltageClass.Transformer, OilType.OilTypeKey, OilProtectionType.OilProtectionTypeKey, TransformerPassportTable.ReportName, " +
                "Max(AnalysPassportTable.AnalysDate) AS MaxAnalysDate, Count(AnalysPassportTable.AnalysPassportTableKey) AS AnalysCount, TransformerPassportTable.KeyDefect, TransformerPassportTable.KeyViewDefect, " +
                "TransformerPassportTable.KeyMainGasDefect, TransformerPassportTable.KeyRelativeSpeedDefect, TransformerPassportTable.KeyElaboration, TransformerPassportTable.Volume, TransformerPassportTable.VoltageSubclass " +
                "FROM VoltageClass INNER JOIN (TransformerPlace INNER JOIN (TransformerStation INNER JOIN (TransformerCapacity INNER JOIN (Plant INNER JOIN (TransformerModel INNER JOIN (OilProtectionType INNER JOIN (OilType INNER JOIN (TransformerPassportTable LEFT JOIN AnalysPassportTable ON TransformerPassportTable.TransformerKey = AnalysPassportTable.TransformerKey) ON OilType.OilTypeKey = TransformerPassportTable.OilTypeKey) ON OilProtectionType.OilProtectionTypeKey = TransformerPassportTable.OilProtectionTypeKey) ON TransformerModel.TransformerModelKey = TransformerPassportTable.TransformerModelKey) ON Plant.PlantKey = TransformerPassportTable.PlantKey) ON TransformerCapacity.TransformerCapacityKey = TransformerPassportTable.TransformerCapacityKey) ON TransformerStation.TransformerStationKey = TransformerPassportTable.TransformerStationKey) ON TransformerPlace.TransformerPlaceKey = TransformerPassportTable.TransformerPlaceKey) ON VoltageClass.VoltageClassKey = TransformerPassportTable.VoltageClassKey " +
                $"WHERE TransformerPlace.TransformerPlace='{place?.Replace("'", "''")}' AND TransformerStation.TransformerStation='{station?.Replace("'", "''")}' " +
                "GROUP BY TransformerPassportTable.TransformerKey, TransformerStation.TransformerStation, TransformerPlace.TransformerPlace, TransformerCapacity.TransformerCapacity, TransformerPassportTable.TransformerName, Plant.Plant, TransformerPassportTable.PlantNum, TransformerPassportTable.CreateDate, TransformerPassportTable.BeginWorkDate, TransformerModel.TransformerModel, VoltageClass.VoltageClass, TransformerPassportTable.NextAnalysDate, OilType.OilType, OilProtectionType.OilProtectionType, TransformerPassportTable.FrequentlyControlled, VoltageClass.Transformer, OilType.OilTypeKey, OilProtectionType.OilProtectionTypeKey, TransformerPassportTable.ReportName;";
            return query;
        }


        //Подключение к сервреру
        public string ConnectionString(string fileName)
        {
            // The file name is placed straight into the connection string, for example "db.sqlite"
            // gives "Data Source=db.sqlite;".
            string connection = $"Data Source={fileName};";
            return connection;
        }

        /// <summary>
        /// Reports failure by returning false instead of throwing, so callers must check the result
        /// before using the query methods.
        /// </summary>
        public bool Open(string fileName)
        {
            try
            {
                // No Mode is given in the connection string, so Microsoft.Data.Sqlite uses its
                // read-write-create default and a missing file is created empty rather than
                // reported.
                _connection = new SqliteConnection(ConnectionString(fileName));
                _connection.Open();
                return true;
            }
            catch (Exception ex)
            {
                // The exception is not rethrown; the caller sees only the false result.
                Console.WriteLine(ex);
                // Close is called on failure so that a half-built connection is not kept; Close
                // swallows its own errors.
                Close();
                return false;
            }
        }

        //Закрытие подключения
        public void Close()
        {
            // Throws inside the try and is only logged when there is no connection, so calling
            // Close twice is harmless.
            try
            {
                // Setting the field to null after Dispose lets a later Open start over, and until
                // then the query methods fail on the null field.
                _connection.Close();
                _connection.Dispose();
                _connection = null;
            }
            catch (Exception ex)
            {
                // Errors here, including the one raised when no connection exists, are only
                // written to the console.
                Console.WriteLine(ex);
            }
        }

        //Состояние подключения
        public ConnectionState GetState()
        {
            // Throws NullReferenceException once Close has run or after Open has failed.
            return _connection.State;
        }


        //Получить ридер
        public SqliteDataReader GetReader(string commandText)
        {
            // The command is not disposed here; the caller owns the returned reader and must
            // dispose it.
            SqliteCommand command = _connection.CreateCommand();
            command.CommandText = commandText;
            // The query runs here, so an SQL error or a missing table surfaces from this call as
            // an exception.
            return command.ExecuteReader();
        }

        /// <summary>
        /// The value argument is a column name, not a value; a name the result set lacks makes the
        /// reader indexer throw. Rows keep the order the query returns them in.
        /// </summary>
        public IEnumerable<string> GetStringCollection(string query, string value)
        {
            List<string> collection = new List<string>();
            using (SqliteDataReader reader = GetReader(query))
            {
                while (reader.Read())
                {
                    // A DBNull column becomes an empty string.
                    string valueCollection = reader[value].ToString();
                    collection.Add(valueCollection);
                }
            }
            return collection;
        }

        /// <summary>
        /// Builds a list, not a dictionary, so duplicate keys are kept; a row with key "7" and name
        /// "Oil" becomes the pair (7, "Oil").
        /// </summary>
        public IEnumerable<KeyValuePair<int, string>> GetPairCollection(string query, string keyName, string valueName)
        {
            List<KeyValuePair<int, string>> collection = new List<KeyValuePair<int, string>>();
            using (SqliteDataReader reader = GetReader(query))
            {
                while (reader.Read())
                {
                    // Both the key and value columns must exist; a key that is null or not a whole
                    // number makes int.Parse throw.
                    KeyValuePair<int, string> keyValuePair = new KeyValuePair<int, string>(int.Parse(reader[keyName].ToString()), reader[valueName].ToString());
                    collection.Add(keyValuePair);
                }
            }
            return collection;
        }

        /// <summary>
        /// Runs one statement that returns no rows; the affected-row count from ExecuteNonQuery is
        /// discarded.
        /// </summary>
        public void NonExecuteQuery(string commandText)
        {
            using (SqliteCommand command = _connection.CreateCommand())
            {
                // Wraps the single command in a transaction. If it throws, the transaction is
                // disposed without a commit and so rolled back.
                using (var tran = _connection.BeginTransaction())
                {
                    // Microsoft.Data.Sqlite requires a command to carry the connection's open
                    // transaction, so without this line ExecuteNonQuery would throw; the
                    // connection also allows only one transaction at a time, so this must not run
                    // while another is open.
                    command.Transaction = tran;
                    command.CommandText = commandText;
                    command.ExecuteNonQuery();
                    // The change becomes visible to other connections only after this commit.
                    tran.Commit();
                }
            }
        }

        /// <summary>
        /// Returns an ObservableCollection so the result can be bound directly and later additions
        /// or removals notify the view; it is filled before any view sees it.
        /// </summary>
        public ObservableCollection<int> GetIdCollection(string query, string value)
        {
            ObservableCollection<int> collection = new ObservableCollection<int>();
            using (SqliteDataReader reader = GetReader(query))
            {
                while (reader.Read())
                {
                    // Throws on a null or non-integer value, and the rows read up to then are
                    // lost.
                    int valueCollection = int.Parse(reader[value].ToString());
                    collection.Add(valueCollection);
                }
            }
            return collection;
        }
    }

    /// <summary>
    /// Static helper with no state; each call opens the key again.
    /// </summary>
    public static class Registr
    {
        /// <summary>
        /// Returns an empty string if the key or the value is missing; the opened key is not
        /// disposed.
        /// </summary>
        public static string GetRegistrValue(string regPath, string regValue)
        {
            //регистр 64 бита
            var register =
                Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Environment.Is64BitOperatingSystem
                   ? $@"SOFTWARE\Wow6432Node\{regPath}"
                   : $@"SOFTWARE\{regPath}");
            // On a 64-bit system a regPath of "Foo\Bar" opens SOFTWARE\Wow6432Node\Foo\Bar,
            // otherwise SOFTWARE\Foo\Bar. GetValue is called twice, and any stored type is turned
            // to text, so a DWORD of 5 returns "5".
            return register == null || register.GetValue(regValue) == null ? "" : register.GetValue(regValue).ToString();
        }
    }
}
