/*
 * Holds the record types behind a protocol's tables: interruptions, checksums, log rows, accuracy
 * and flow measurements, leak checks, flow correction values, detector limits, name/value pairs,
 * attached documents, accounts and contents entries. Every class derives from
 * Helpers.BaseNotifyPropertyChanged, directly or through Accuracy, and every setter stores its
 * field before calling OnPropertyChanged, so a listener reads the new value. Accuracy and
 * FlowAccuracy are the only classes whose setters derive other values: a change to any of their
 * three measurements recomputes Average and Rsd, and FlowAccuracy also rebuilds AcceptanceCriteria
 * from Flow. TemperatureAccuracy inherits that recalculation from Accuracy. Every class except
 * ContentPage is marked Serializable, all of them can be created without arguments, and
 * ContentPage orders itself by Name through IComparable.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;
using Validation.Properties;

namespace Validation
{
    /// <summary>
    /// Перерывы в работе прибора
    /// </summary>
    [Serializable]
    public class Interruption : Helpers.BaseNotifyPropertyChanged
    {
        /// <summary>
        /// Leaves both dates at DateTime.MinValue and the comment null until they are assigned;
        /// XmlSerializer needs a public parameterless constructor like this one to rebuild an
        /// instance.
        /// </summary>
        public Interruption()
        {
        }

        /// <summary>
        /// Assigns through the properties rather than the fields, so each value raises its change
        /// notification; nothing here checks that continuationDate falls after startDate.
        /// </summary>
        public Interruption(DateTime startDate, DateTime continuationDate, string interruptionComment)
        {
            StartDate = startDate;
            ContinuationDate = continuationDate;
            InterruptionComment = interruptionComment;
        }

        private DateTime _startDate;
        /// <summary>
        /// Дата начала
        /// </summary>
        public DateTime StartDate
        {
            get { return _startDate; }
            // The field is written before OnPropertyChanged runs, so a handler that reads
            // StartDate during the notification already sees the new date.
            set { _startDate = value; OnPropertyChanged("StartDate"); }
        }

        private DateTime _continuationDate;
        /// <summary>
        /// Дата окончания
        /// </summary>
        public DateTime ContinuationDate
        {
            get { return _continuationDate; }
            set { _continuationDate = value; OnPropertyChanged("ContinuationDate"); }
        }

        private string _interruptionComment;
        /// <summary>
        /// Комментарий к перерыву в работе прибора
        /// </summary>
        public string InterruptionComment
        {
            get { return _interruptionComment; }
            set { _interruptionComment = value; OnPropertyChanged("InterruptionComment"); }
        }
    }

    /// <summary>
    /// Контрольная сумма
    /// </summary>
    [Serializable]
    public class Hashes : Helpers.BaseNotifyPropertyChanged
    {
        public Hashes()
        {
        }

        /// <summary>
        /// Pairs a file name with checksum text exactly as given; no hash is computed or verified
        /// in this class.
        /// </summary>
        public Hashes(string nameFile, string valueHash)
        {
            NameFile = nameFile;
            ValueHash = valueHash;
        }

        private string _nameFile;
        /// <summary>
        /// Имя файла
        /// </summary>
        public string NameFile
        {
            get { return _nameFile; }
            set { _nameFile = value; OnPropertyChanged("NameFile"); }
        }

        private string _valueHash;
        /// <summary>
        /// Значение контрольной суммы
        /// </summary>
        public string ValueHash
        {
            get { return _valueHash; }
            set { _valueHash = value; OnPropertyChanged("ValueHash"); }
        }
    }

    /// <summary>
    /// Журнал событий
    /// </summary>
    [Serializable]
    public class Logs : Helpers.BaseNotifyPropertyChanged
    {
        /// <summary>
        /// Takes key, value and description in that order and routes each through its property
        /// setter, raising three notifications.
        /// </summary>
        public Logs(string key, string value, string description)
        {
            Key = key;
            Value = value;
            Description = description;
        }

        /// <summary>
        /// All three strings stay null until set, which is the state a deserializer starts from
        /// before filling the properties.
        /// </summary>
        public Logs()
        {
        }

        private string _key;
        public string Key
        {
            get { return _key; }
            set { _key = value; OnPropertyChanged("Key"); }
        }

        private string _value;
        public string Value
        {
            get { return _value; }
            set { _value = value; OnPropertyChanged("Value"); }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }
    }

    /// <summary>
    /// Журнал событий оборудования или ПО
    /// </summary>
    [Serializable]
    public class NewLogs : Helpers.BaseNotifyPropertyChanged
    {
        /// <summary>
        /// NewLogs declares no constructor, so only the implicit parameterless one exists and all
        /// five strings start null.
        /// </summary>
        private string _key;
        public string Key
        {
            get { return _key; }
            set { _key = value; OnPropertyChanged("Key"); }
        }


        private string _version;
        public string Version
        {
            get { return _version; }
            set { _version = value; OnPropertyChanged("Version"); }
        }


        private string _descriptionRus;
        /// <summary>
        /// Russian and English descriptions are independent fields; setting one never fills in the
        /// other.
        /// </summary>
        public string DescriptionRus
        {
            get { return _descriptionRus; }
            set { _descriptionRus = value; OnPropertyChanged("DescriptionRus"); }
        }

        private string _descriptionEng;
        public string DescriptionEng
        {
            get { return _descriptionEng; }
            set { _descriptionEng = value; OnPropertyChanged("DescriptionEng"); }
        }

        private string _serial;
        public string Serial
        {
            get { return _serial; }
            set { _serial = value; OnPropertyChanged("Serial"); }
        }
    }

    /// <summary>
    /// Three repeated readings whose mean and relative standard deviation are recomputed whenever a
    /// reading changes, alongside two free-text acceptance criteria and a pass flag.
    /// </summary>
    [Serializable]
    public class Accuracy : Helpers.BaseNotifyPropertyChanged
    {
        /// <summary>
        /// Order matters here: each Measured assignment triggers Calculation, and the explicit
        /// Average and Rsd assignments come last, so the average and rsd arguments replace whatever
        /// the readings produced; passing 9, 10, 11 with average 0 ends with Average 0.
        /// </summary>
        public Accuracy(double measured1, double measured2, double measured3, double average, string acceptanceCriteria, double rsd, string acceptanceCriteriaTwo, bool result)
        {
            Measured1 = measured1;
            Measured2 = measured2;
            Measured3 = measured3;
            Average = average;
            AcceptanceCriteria = acceptanceCriteria;
            Rsd = rsd;
            AcceptanceCriteriaTwo = acceptanceCriteriaTwo;
            Result = result;
        }

        public Accuracy()
        {
        }

        /// <summary>
        /// Расчет среднего
        /// </summary>
        public void Calculation()
        {
            // Computes the mean and the sample relative standard deviation of the three stored
            // readings and writes both, rounded, through their setters.
            try
            {
                // Plain arithmetic mean, divided by 3d so the sum stays in floating point.
                var x = (_measured1 + _measured2 + _measured3) / 3d;

                // A zero mean would make the percentage divide by zero, so nothing is written and
                // Average and Rsd keep their previous values; readings 0, 0, 0 or 5, -5, 0 take
                // this path.
                if (x != 0)
                {
                    // Sum of squared deviations from the mean, for example 1 + 0 + 1 = 2 for
                    // readings 9, 10 and 11.
                    var z = Math.Pow(_measured1 - x, 2d) + Math.Pow(_measured2 - x, 2d) + Math.Pow(_measured3 - x, 2d);
                    // Dividing by 2 (n - 1 for three readings) gives the sample variance; for 9,
                    // 10, 11 that is sqrt(2 / 2) = 1, and 100 * 1 / 10 = 10 percent, with a
                    // negative result if the mean is negative.
                    var y = 100d * Math.Sqrt((double)(z / 2d)) / x;

                    // Both values are rounded to three decimals before storage, so 173.2050807 is
                    // stored as 173.205.
                    Average = Math.Round(x, 3);
                    Rsd = Math.Round(y, 3);
                }
            }
            catch (Exception e)
            {
                // Any exception raised inside, including one from the Average or Rsd setters, goes
                // to Helpers.Logger.Write and is not rethrown, so the Measured setter still
                // completes.
                Helpers.Logger.Write(e);
            }
        }

        private double _measured1;
        /// <summary>
        /// Измерение 1
        /// </summary>
        public double Measured1
        {
            get
            {
                return _measured1;
            }

            set
            {
                _measured1 = value;

                // Recalculation uses the other two readings as they stand, so a partial entry
                // already yields values: with Measured1 = 3 and the others 0 the mean is 1, the
                // squared deviations are 4 + 1 + 1 = 6, and Rsd becomes 100 * sqrt(3) / 1 =
                // 173.205.
                Calculation();

                // Average and Rsd announce their changes from inside Calculation, before this
                // notification for Measured1 fires.
                OnPropertyChanged("Measured1");
            }
        }

        private double _measured2;
        /// <summary>
        /// Измерение 2
        /// </summary>
        public double Measured2
        {
            get
            {
                return _measured2;
            }

            set
            {
                _measured2 = value;

                // Same sequence as Measured1: store, recompute from all three readings, then
                // notify.
                Calculation();

                OnPropertyChanged("Measured2");
            }
        }

        private double _measured3;
        /// <summary>
        /// Измерение 3
        /// </summary>
        public double Measured3
        {
            get
            {
                return _measured3;
            }

            set
            {
                _measured3 = value;

                // Same sequence as Measured1: store, recompute from all three readings, then
                // notify.
                Calculation();

                OnPropertyChanged("Measured3");
            }
        }

        private double _average;
        /// <summary>
        /// Среднее=>MrA
        /// </summary>
        public double Average
        {
            get { return _average; }
            // Plain setter with no check; whichever runs last, a Measured setter via Calculation
            // or a direct assignment, decides the stored Average.
            set { _average = value; OnPropertyChanged("Average"); }
        }

        private string _acceptanceCriteria;
        /// <summary>
        /// Приемка
        /// </summary>
        public string AcceptanceCriteria
        {
            get { return _acceptanceCriteria; }
            // Stored text only; nothing in this class compares a reading against it.
            set { _acceptanceCriteria = value; OnPropertyChanged("AcceptanceCriteria"); }
        }

        private double _rsd;
        /// <summary>
        /// Относительное стандартное отклонение, %
        /// </summary>
        public double Rsd
        {
            get { return _rsd; }
            // Held as a percentage of the mean; its sign follows the mean's sign.
            set { _rsd = value; OnPropertyChanged("Rsd"); }
        }

        private string _acceptanceCriteriaTwo;
        /// <summary>
        /// Приемка2
        /// </summary>
        public string AcceptanceCriteriaTwo
        {
            get { return _acceptanceCriteriaTwo; }
            set { _acceptanceCriteriaTwo = value; OnPropertyChanged("AcceptanceCriteriaTwo"); }
        }

        private bool _result;
        /// <summary>
        /// Результат
        /// </summary>
        public bool Result
        {
            get { return _result; }
            // Never derived from the readings or the criteria here; it holds whatever the caller
            // assigns.
            set { _result = value; OnPropertyChanged("Result"); }
        }
    }

    /// <summary>
    /// Carries the same three-reading mean and RSD logic as Accuracy, plus a label and an integer
    /// flow whose value generates the acceptance text.
    /// </summary>
    [Serializable]
    public class FlowAccuracy : Helpers.BaseNotifyPropertyChanged
    {
        /// <summary>
        /// Flow is assigned before AcceptanceCriteria, so the text that Flow generates is
        /// overwritten by the acceptanceCriteria argument; as in Accuracy, the average and rsd
        /// arguments override what the readings produced.
        /// </summary>
        public FlowAccuracy(string dfpc, int flow, double measured1, double measured2, double measured3, double average, string acceptanceCriteria, double rsd, string acceptanceCriteriaTwo, bool result)
        {
            Dfpc = dfpc;
            Flow = flow;
            Measured1 = measured1;
            Measured2 = measured2;
            Measured3 = measured3;
            Average = average;
            AcceptanceCriteria = acceptanceCriteria;
            Rsd = rsd;
            AcceptanceCriteriaTwo = acceptanceCriteriaTwo;
            Result = result;
        }

        public FlowAccuracy()
        {
        }

        private string _dfpc;
        /// <summary>
        /// Точность поддержания потока
        /// </summary>
        public string Dfpc
        {
            get { return _dfpc; }
            set { _dfpc = value; OnPropertyChanged("Dfpc"); }
        }

        private int _flow;
        /// <summary>
        /// Точность потока- Ошибка ±1 мл/мин
        /// </summary>
        public int Flow
        {
            get { return _flow; }
            // The acceptance text is rebuilt before Flow's own notification fires, so a listener
            // reacting to Flow already finds the matching criterion.
            set { _flow = value; SetAcceptanceCriteria(); OnPropertyChanged("Flow"); }
        }

        /// <summary>
        /// Расчет значения в зависимости от значения потока (_flow)
        /// </summary>
        void SetAcceptanceCriteria()
        {
            try
            {
                // Formats the current flow followed by ±1, so Flow 5 gives "5±1" and Flow -2 gives
                // "-2±1".
                AcceptanceCriteria = string.Format("{0}±1", Flow);
            }
            catch (Exception e)
            {
                // An exception, for example from the AcceptanceCriteria setter, is logged and
                // swallowed so the Flow setter still finishes.
                Helpers.Logger.Write(e);
            }
        }

        /// <summary>
        /// Расчет среднего
        /// </summary>
        public void Calculation()
        {
            // Uses the same formula as Accuracy.Calculation; readings 2, 2, 2 give Average 2 and
            // Rsd 0 because every deviation is zero.
            try
            {
                var x = (_measured1 + _measured2 + _measured3) / 3d;

                // A zero mean leaves Average and Rsd untouched rather than dividing by zero.
                if (x != 0)
                {
                    var z = Math.Pow(_measured1 - x, 2d) + Math.Pow(_measured2 - x, 2d) + Math.Pow(_measured3 - x, 2d);
                    // Sample variance over n - 1 = 2, square-rooted and expressed as a percentage
                    // of the mean.
                    var y = 100d * Math.Sqrt((double)(z / 2d)) / x;

                    Average = Math.Round(x, 3);
                    Rsd = Math.Round(y, 3);
                }
            }
            catch (Exception e)
            {
                Helpers.Logger.Write(e);
            }
        }

        private double _measured1;
        /// <summary>
        /// Измерение 1
        /// </summary>
        public double Measured1
        {
            get
            {
                return _measured1;
            }

            set
            {
                _measured1 = value;

                // Recomputes from all three current readings before announcing the change, so
                // Average and Rsd notifications precede this one.
                Calculation();

                OnPropertyChanged("Measured1");
            }
        }

        private double _measured2;
        /// <summary>
        /// Измерение 2
        /// </summary>
        public double Measured2
        {
            get
            {
                return _measured2;
            }

            set
            {
                _measured2 = value;

                // Same store, recompute, notify sequence as Measured1.
                Calculation();

                OnPropertyChanged("Measured2");
            }
        }

        private double _measured3;
        /// <summary>
        /// Измерение 3
        /// </summary>
        public double Measured3
        {
            get
            {
                return _measured3;
            }

            set
            {
                _measured3 = value;

                // Same store, recompute, notify sequence as Measured1.
                Calculation();

                OnPropertyChanged("Measured3");
            }
        }



        private double _average;
        /// <summary>
        /// Среднее=>MrA
        /// </summary>
        public double Average
        {
            get { return _average; }
            // Overwritten by the next Calculation that finds a non-zero mean.
            set { _average = value; OnPropertyChanged("Average"); }
        }

        private string _acceptanceCriteria;
        /// <summary>
        /// Приемка
        /// </summary>
        public string AcceptanceCriteria
        {
            get { return _acceptanceCriteria; }
            // Also written by SetAcceptanceCriteria whenever Flow changes, so a later Flow
            // assignment replaces manually entered text.
            set { _acceptanceCriteria = value; OnPropertyChanged("AcceptanceCriteria"); }
        }

        private double _rsd;
        /// <summary>
        /// Относительное стандартное отклонение, %
        /// </summary>
        public double Rsd
        {
            get { return _rsd; }
            set { _rsd = value; OnPropertyChanged("Rsd"); }
        }

        private string _acceptanceCriteriaTwo;
        /// <summary>
        /// Приемка2
        /// </summary>
        public string AcceptanceCriteriaTwo
        {
            get { return _acceptanceCriteriaTwo; }
            set { _acceptanceCriteriaTwo = value; OnPropertyChanged("AcceptanceCriteriaTwo"); }
        }

        private bool _result;
        /// <summary>
        /// Результат
        /// </summary>
        public bool Result
        {
            get { return _result; }
            // Not computed here; it keeps whatever the caller assigns.
            set { _result = value; OnPropertyChanged("Result"); }
        }
    }

    /// <summary>
    /// Adds a temperature to Accuracy and inherits its readings and recalculation unchanged.
    /// </summary>
    [Serializable]
    public class TemperatureAccuracy : Accuracy
    {
        /// <summary>
        /// The base parameterless constructor runs first, so all readings stay 0, Calculation is
        /// never triggered, and Average and Rsd remain 0 until a Measured setter is used.
        /// </summary>
        public TemperatureAccuracy(double temperature)
        {
            Temperature = temperature;
        }

        public TemperatureAccuracy()
        {
        }

        private double _temperature;
        /// <summary>
        /// Температура колонки
        /// </summary>
        public double Temperature
        {
            get { return _temperature; }
            // Changing the temperature does not trigger Calculation; only the Measured setters do.
            set { _temperature = value; OnPropertyChanged("Temperature"); }
        }
    }

    [Serializable]
    public class LeakCheck : Helpers.BaseNotifyPropertyChanged
    {
        /// <summary>
        /// Stores a name together with the flag and raises a notification for each.
        /// </summary>
        public LeakCheck(string name, bool check)
        {
            Name = name;
            Check = check;
        }

        public LeakCheck()
        {
        }

        private string _name;
        /// <summary>
        /// Название образца
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged(""); }
        }

        private bool _check;
        /// <summary>
        /// Проверка на отсутствие утечки
        /// </summary>
        public bool Check
        {
            get { return _check; }
            // Nothing derives this flag; it holds the value the caller sets.
            set { _check = value; OnPropertyChanged("Check"); }
        }
    }

    /// <summary>
    /// Ten fixed slots for flow values plus a label; nothing sums, averages or validates them, and
    /// each starts at 0.
    /// </summary>
    [Serializable]
    public class FlowCorrection : Helpers.BaseNotifyPropertyChanged
    {
        public FlowCorrection()
        {
        }

        private string _dfpcName;
        /// <summary>
        /// Название насоса
        /// </summary>
        public string DfpcName
        {
            get { return _dfpcName; }
            set { _dfpcName = value; OnPropertyChanged("DfpcName"); }
        }

        private double _measurementValue1;
        /// <summary>
        /// Значение потока 1
        /// </summary>
        public double MeasurementValue1
        {
            get { return _measurementValue1; }
            // Each MeasurementValue setter only stores and notifies; none triggers a calculation,
            // unlike the Measured setters of the accuracy classes.
            set { _measurementValue1 = value; OnPropertyChanged("MeasurementValue1"); }
        }

        private double _measurementValue2;
        /// <summary>
        /// Значение потока 2
        /// </summary>
        public double MeasurementValue2
        {
            get { return _measurementValue2; }
            set { _measurementValue2 = value; OnPropertyChanged("MeasurementValue2"); }
        }

        private double _measurementValue3;
        /// <summary>
        /// Значение потока 3
        /// </summary>
        public double MeasurementValue3
        {
            get { return _measurementValue3; }
            set { _measurementValue3 = value; OnPropertyChanged("MeasurementValue3"); }
        }

        private double _measurementValue4;
        /// <summary>
        /// Значение потока 4
        /// </summary>
        public double MeasurementValue4
        {
            get { return _measurementValue4; }
            set { _measurementValue4 = value; OnPropertyChanged("MeasurementValue4"); }
        }

        private double _measurementValue5;
        /// <summary>
        /// Значение потока 5
        /// </summary>
        public double MeasurementValue5
        {
            get { return _measurementValue5; }
            set { _measurementValue5 = value; OnPropertyChanged("MeasurementValue5"); }
        }

        private double _measurementValue6;
        /// <summary>
        /// Значение потока 6
        /// </summary>
        public double MeasurementValue6
        {
            get { return _measurementValue6; }
            set { _measurementValue6 = value; OnPropertyChanged("MeasurementValue6"); }
        }

        private double _measurementValue7;
        /// <summary>
        /// Значение потока 7
        /// </summary>
        public double MeasurementValue7
        {
            get { return _measurementValue7; }
            set { _measurementValue7 = value; OnPropertyChanged("MeasurementValue7"); }
        }

        private double _measurementValue8;
        /// <summary>
        /// Значение потока 8
        /// </summary>
        public double MeasurementValue8
        {
            get { return _measurementValue8; }
            set { _measurementValue8 = value; OnPropertyChanged("MeasurementValue8"); }
        }

        private double _measurementValue9;
        /// <summary>
        /// Значение потока 9
        /// </summary>
        public double MeasurementValue9
        {
            get { return _measurementValue9; }
            set { _measurementValue9 = value; OnPropertyChanged("MeasurementValue9"); }
        }

        private double _measurementValue10;
        /// <summary>
        /// Значение потока 10
        /// </summary>
        public double MeasurementValue10
        {
            get { return _measurementValue10; }
            set { _measurementValue10 = value; OnPropertyChanged("MeasurementValue10"); }
        }
    }

    /// <summary>
    /// Detector test results and limits are kept as strings and string lists; nothing here parses
    /// them or compares a result with its limit.
    /// </summary>
    [Serializable]
    public class DetectorNoiseDriftLimit : Helpers.BaseNotifyPropertyChanged
    {
        public DetectorNoiseDriftLimit()
        {

        }

        private string _detectorNumber;
        /// <summary>
        /// Номер детектора
        /// </summary>
        public string DetectorNumber
        {
            get { return _detectorNumber; }
            set { _detectorNumber = value; OnPropertyChanged("DetectorNumber"); }
        }

        /// <summary>
        /// Null until a list is assigned; replacing the list raises a notification, but adding
        /// items to the same list does not go through this setter.
        /// </summary>
        private List<string> _detectorType;
        /// <summary>
        /// Тип детектора
        /// </summary>
        public List<string> DetectorType
        {
            get { return _detectorType; }
            set { _detectorType = value; OnPropertyChanged("DetectorType"); }
        }

        /// <summary>
        /// Plain integer with no range check and no link to DetectorType in this class.
        /// </summary>
        private int _selectedTypeDetector;
        /// <summary>
        /// Выбранный тип детектора
        /// </summary>
        public int SelectedTypeDetector
        {
            get { return _selectedTypeDetector; }
            set { _selectedTypeDetector = value; OnPropertyChanged("SelectedTypeDetector"); }
        }

        private string _sample;
        /// <summary>
        /// Проба
        /// </summary>
        public string Sample
        {
            get { return _sample; }
            set { _sample = value; OnPropertyChanged("Sample"); }
        }

        private string _volume;
        /// <summary>
        /// Объем, µл
        /// </summary>
        public string Volume
        {
            get { return _volume; }
            // Kept as text, so no unit conversion or numeric validation happens on assignment.
            set { _volume = value; OnPropertyChanged("Volume"); }
        }

        private string _concentration;
        /// <summary>
        /// Концентрация, mg/L
        /// </summary>
        public string Concentration
        {
            get { return _concentration; }
            set { _concentration = value; OnPropertyChanged("Concentration"); }
        }

        private string _averageArea;
        /// <summary>
        /// Средняя площадь
        /// </summary>
        public string AverageArea
        {
            get { return _averageArea; }
            // Average area and height arrive as text; this class does not compute them from sample
            // data.
            set { _averageArea = value; OnPropertyChanged("AverageArea"); }
        }

        private string _averageHeight;
        /// <summary>
        /// Средняя высота
        /// </summary>
        public string AverageHeight
        {
            get { return _averageHeight; }
            set { _averageHeight = value; OnPropertyChanged("AverageHeight"); }
        }

        private string _rsdArea;
        /// <summary>
        /// RSD для площади
        /// </summary>
        public string RsdArea
        {
            get { return _rsdArea; }
            set { _rsdArea = value; OnPropertyChanged("RsdArea"); }
        }

        private string _rsdHeight;
        /// <summary>
        /// RSD для высоты
        /// </summary>
        public string RsdHeight
        {
            get { return _rsdHeight; }
            set { _rsdHeight = value; OnPropertyChanged("RsdHeight"); }
        }

        /// <summary>
        /// Holds several allowable values, whereas Mdl holds a single obtained value; this class
        /// does not pick or compare them.
        /// </summary>
        private List<string> _allowableMdl;
        /// <summary>
        /// Допустимый MDL
        /// </summary>
        public List<string> AllowableMdl
        {
            get { return _allowableMdl; }
            set { _allowableMdl = value; OnPropertyChanged("AllowableMdl"); }
        }

        private string _mdl;
        /// <summary>
        /// Фактически получившийся MDL
        /// </summary>
        public string Mdl
        {
            get { return _mdl; }
            set { _mdl = value; OnPropertyChanged("Mdl"); }
        }

        private List<string> _allowableNoise;
        /// <summary>
        /// Допустимый шум
        /// </summary>
        public List<string> AllowableNoise
        {
            get { return _allowableNoise; }
            set { _allowableNoise = value; OnPropertyChanged("AllowableNoise"); }
        }

        /// <summary>
        /// Stored exactly as given; nothing computes noise here.
        /// </summary>
        private string _calculatedNoise;
        /// <summary>
        /// Полученный шум
        /// </summary>
        public string CalculatedNoise
        {
            get { return _calculatedNoise; }
            set { _calculatedNoise = value; OnPropertyChanged("CalculatedNoise"); }
        }


        private List<string> _allowableDrift;
        /// <summary>
        /// Допустимый дрифт
        /// </summary>
        public List<string> AllowableDrift
        {
            get { return _allowableDrift; }
            // Like the other lists, starts null and notifies only when the whole list is replaced.
            set { _allowableDrift = value; OnPropertyChanged("AllowableDrift"); }
        }

        private string _calculatedDrift;
        /// <summary>
        /// Полученный дрифт
        /// </summary>
        public string CalculatedDrift
        {
            get { return _calculatedDrift; }
            set { _calculatedDrift = value; OnPropertyChanged("CalculatedDrift"); }
        }
    }

    /// <summary>
    /// Generic name/value record with no behaviour beyond change notification.
    /// </summary>
    [Serializable]
    public class PairModel : Helpers.BaseNotifyPropertyChanged
    {
        public PairModel()
        {
        }

        /// <summary>
        /// The nameFile argument becomes Name; both values are stored as given.
        /// </summary>
        public PairModel(string nameFile, string value)
        {
            Name = nameFile;
            Value = value;
        }

        private string _name;
        /// <summary>
        /// Имя параметра
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        private string _value;
        /// <summary>
        /// Значение
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { _value = value; OnPropertyChanged("Value"); }
        }
    }

    /// <summary>
    /// Describes one external document to attach: its path, page count, description and
    /// orientation.
    /// </summary>
    [Serializable]
    public class AddedDocument : Helpers.BaseNotifyPropertyChanged
    {
        public AddedDocument()
        {

        }

        private string _filePath;
        /// <summary>
        /// Путь к файлу
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; OnPropertyChanged("FilePath"); }
        }

        /// <summary>
        /// Stored as given; nothing here opens the file at FilePath to count its pages.
        /// </summary>
        private int _numberOfPages;
        /// <summary>
        /// Количество страниц
        /// </summary>
        public int NumberOfPages
        {
            get { return _numberOfPages; }
            set { _numberOfPages = value; OnPropertyChanged("NumberOfPages"); }
        }

        private string _description;
        /// <summary>
        /// Описание
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }

        private bool _isLandscape;
        /// <summary>
        /// Горизонтальная ориентация страницы
        /// </summary>
        public bool IsLandscape
        {
            get { return _isLandscape; }
            // A false value, the default, leaves the page in portrait orientation.
            set { _isLandscape = value; OnPropertyChanged("IsLandscape"); }
        }
    }

    /// <summary>
    /// Аккаунт пользователя
    /// </summary>
    [Serializable]
    public class Account : Helpers.BaseNotifyPropertyChanged
    {
        /// <summary>
        /// All four strings start null until assigned.
        /// </summary>
        public Account()
        {
        }

        private string _name;
        /// <summary>
        /// Имя
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        private string _permissions;
        /// <summary>
        /// Привилегии
        /// </summary>
        public string Permissions
        {
            get { return _permissions; }
            // Stored as a single string; this class does not parse or enforce privileges.
            set { _permissions = value; OnPropertyChanged("Permissions"); }
        }

        private string _certificate;
        /// <summary>
        /// Сертификат
        /// </summary>
        public string Certificate
        {
            get { return _certificate; }
            set { _certificate = value; OnPropertyChanged("Certificate"); }
        }

        private string _password;
        /// <summary>
        /// Пароль
        /// </summary>
        public string Password
        {
            get { return _password; }
            // Stored and notified like every other string field in this class.
            set { _password = value; OnPropertyChanged("Password"); }
        }
    }

    /// <summary>
    /// Not marked Serializable, unlike the classes above; implementing IComparable lets sorting
    /// routines such as List.Sort order instances by Name.
    /// </summary>
    public class ContentPage : Helpers.BaseNotifyPropertyChanged, IComparable
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        private int _number;
        public int Number
        {
            get { return _number; }
            // Not used by CompareTo, so sorting never consults Number.
            set { _number = value; OnPropertyChanged("Number"); }
        }

        /// <summary>
        /// Returns a negative, zero or positive value from an ordinal, case-sensitive comparison of
        /// the Name fields; "Page10" sorts before "Page2" because '1' precedes '2', and a null Name
        /// sorts before any non-null Name.
        /// </summary>
        public int CompareTo(object o)
        {
            // The as cast yields null both when o is null and when o is not a ContentPage, so both
            // cases reach the throw below.
            var a = o as ContentPage;
            if (a != null)
                return String.Compare(Name, a.Name, StringComparison.Ordinal);
            // Any argument that is not a ContentPage, including null, ends in an exception rather
            // than an ordering result.
            throw new Exception("Невозможно сравнить два объекта");
        }
    }
}
