/*
 * Stores the detector signal of a channel and maps between point indices and registration times.
 * Values live in Data. When DataX holds explicit coordinates they supply the times; otherwise
 * times come from StartTime and the sampling rate, which is kept per minute in _frequency60. The
 * Saved* properties expose the arrays as base64 text through ValuesConverter, while the list
 * properties carry XmlIgnore. EndTime and DurationTime are recomputed on every read, and a backup
 * of Data can be taken and restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>
    /// Данные с детектора
    /// </summary>
    [DataContract]
    [Serializable]
    public class Samples : Item
    {
        #region Данные детектора

        internal const string DataProp = "Data";
        [DataMember] private IList<double> _data;

        internal const string SavedDataProp = "SavedData";

        /// <summary>
        /// Данные детектора
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public IList<double> Data
        {
            // The default is a zero-length array, so the list is fixed-size and Add on it throws;
            // assign a new list instead.
            get { return _data ?? (_data = SetProperty(new double[] {})); }
            set
            {
                // EndTime and DurationTime are passed along because both depend on the number of
                // data points.
                SetProperty(ref _data, value ?? new double[] {}, DataProp, EndTimeProp, DurationTimeProp);
            }
        }

        /// <summary>
        /// Значения точек в формате base64
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string SavedData
        {
            // Encoding failures come back as an empty string rather than an exception.
            get { return ValuesConverter.ToBase64String(Data); }
            // An empty or undecodable string decodes to null, and the Data setter replaces null
            // with an empty array.
            set { Data = ValuesConverter.FromBase64String(value); }
        }

        #endregion

        #region Координаты X

        internal const string DataXProp = "DataX";
        [DataMember] private IList<double> _dataX;

        internal const string SavedDataXProp = "SavedDataX";

        [System.Xml.Serialization.XmlIgnore]
        public IList<double> DataX
        {
            // Whenever DataX is non-empty, it takes precedence over the frequency in StartTime,
            // EndTime, Frequency and the index/time conversions.
            get { return _dataX ?? (_dataX = SetProperty(new double[] {})); }
            set
            {
                SetProperty(ref _dataX, value ?? new double[] {}, DataXProp, EndTimeProp, DurationTimeProp);
            }
        }

        /// <summary>
        /// Значения координат точек в формате base64
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string SavedDataX
        {
            get { return ValuesConverter.ToBase64String(DataX); }
            set { DataX = ValuesConverter.FromBase64String(value); }
        }

        #endregion 

        #region Номера сканов

        internal const string MSDScanIDsProp = "MSDScanIDs";
        [DataMember] private List<uint> _msdScanIDs;

        /// <summary>
        /// Номера сканов
        /// </summary>
        public List<uint> MSDScanIDs
        {
            get { return _msdScanIDs ?? (_msdScanIDs = SetProperty(new List<uint>())); }
            set { SetProperty(ref _msdScanIDs, value ?? new List<uint>(), MSDScanIDsProp); }
        }

        #endregion

        #region Бекап данных

        /// <summary>
        /// Бекап данных детектора
        /// </summary>
        internal const string BackupDataProp = "BackupData";

        [DataMember] private IList<double> _backupData;

        internal const string SavedBackupDataProp = "SavedBackupData";

        [System.Xml.Serialization.XmlIgnore]
        public IList<double> BackupData
        {
            // Reading BackupData stores an empty array directly, without calling SetProperty.
            get { return _backupData ?? (_backupData = new double[] {}); }
            set
            {
                SetProperty(ref _backupData, value ?? new double[] {}, BackupDataProp);
            }
        }

        [System.ComponentModel.Browsable(false)]
        public string SavedBackupData
        {
            get { return ValuesConverter.ToBase64String(BackupData); }
            set { BackupData = ValuesConverter.FromBase64String(value); }
        }

        #endregion

        #region Частота детектора

        internal const string FrequencyProp = "Frequency";
        /// <summary>
        /// The rate is stored per minute, so setting Frequency to 10 Hz stores 600, and index /
        /// _frequency60 gives a time in minutes.
        /// </summary>
        [DataMember] private double _frequency60;

        /// <summary>
        /// Частота получения точек детектора в Гц
        /// </summary>
        public double Frequency
        {
            // With DataX the rate is measured rather than stored: 120 coordinates spanning 2
            // minutes give 120 / 2 / 60 = 1 Hz.
            get { return (DataX.Count > 0 ? (DataX.Count/DurationTime) : _frequency60)/60; }
            // EndTime and DurationTime are named as well, because without DataX they follow from
            // this rate.
            set { SetProperty(ref _frequency60, value*60, FrequencyProp, EndTimeProp, DurationTimeProp); }
        }

        #endregion

        #region Время

        internal const string StartTimeProp = "StartTime";
        [DataMember] private double _startTime;

        /// <summary>
        /// Время начала регистрации
        /// </summary>
        public double StartTime
        {
            // With DataX present, its first coordinate is returned and the stored _startTime is
            // ignored, although the setter still updates it.
            get { return (DataX.Count <= 0) ? _startTime : DataX[0]; }
            set { SetProperty(ref _startTime, value, StartTimeProp); }
        }

        internal const string EndTimeProp = "EndTime";

        /// <summary>
        /// Время окончания регистрации
        /// </summary>
        public double EndTime
        {
            // Without DataX this is the time of the slot after the last point. For example, 600
            // points at 600 per minute starting at 1 give 600 / 600 + 1 = 2, so DurationTime is 1.
            get { return (DataX.Count <= 0) ? IndexToTime(Data.Count, false) : DataX[DataX.Count - 1]; }
        }

        internal const string DurationTimeProp = "DurationTime";

        /// <summary>
        /// Время длительности регистрации
        /// </summary>
        public double DurationTime
        {
            get { return (EndTime - StartTime); }
        }

        #endregion Время

        #region Результаты обработки

        internal const string CalculationProp = "Calculation";
        [DataMember] private SamplesCalculation _calculation;

        /// <summary>
        /// Результаты обработки детектора
        /// </summary>
        public SamplesCalculation Calculation
        {
            get { return _calculation ?? (_calculation = SetProperty(new SamplesCalculation())); }
            set { SetProperty(ref _calculation, value ?? new SamplesCalculation(), CalculationProp); }
        }

        #endregion

        #region Утилиты

        /// <summary>
        /// Вычисляет время регистрации точки по ее индексу
        /// </summary>
        /// <param name="index">Индекс точки</param>
        /// <param name="ignoreStartTime">Проигнорировать время смещения сигнала</param>
        public double IndexToTime(int index, bool ignoreStartTime = false)
        {
            // With DataX the index must lie within it, and ignoreStartTime has no effect.
            if (DataX.Count > 0)
                return DataX[index];
            var offset = ignoreStartTime ? 0 : StartTime;
            // A zero rate maps every index to the offset.
            if (_frequency60 > 0)
                return index/_frequency60 + offset;
            return offset;
        }

        /// <summary>
        /// Возвращает функцию преобразующую номер точки в время регистрации точки
        /// </summary>
        /// <param name="ignoreStartTime">Проигнорировать время смещения сигнала</param>
        public Func<int, double> IndexToTimeDelegate(bool ignoreStartTime = false)
        {
            // The branch and the offset are fixed when the delegate is created, but DataX and
            // _frequency60 are read again on each call.
            if (DataX.Count > 0)
                return (index) => DataX[index];
            double offset = ignoreStartTime ? 0 : StartTime;
            return _frequency60 > 0
                       ? (Func<int, double>)(index => index/_frequency60 + offset)
                       : (index => offset);
        }

        /// <summary>
        /// Вычисляет индекс ближайшей точки детектора по ее времени регистрации
        /// </summary>
        /// <param name="time">Время регистрации точки детектора</param>
        /// <param name="ignoreStartTime">Проигнорировать время смещения сигнала</param>
        /// <returns>Индекс ближайшей точки детектора</returns>
        public int TimeToIndex(double time, bool ignoreStartTime = false)
        {
            if ((DataX.Count > 0))
            {
                double prevDt = double.PositiveInfinity;
                // The scan stops as soon as the distance stops shrinking, which assumes DataX
                // ascends. For DataX {0, 1, 2, 3} and time 1.4 the distances are 1.4, 0.4, 0.6, so
                // index 1 is returned; a tie at 1.5 also keeps the earlier index 1.
                for (int i = 0; i < DataX.Count; i++)
                {
                    double dt = Math.Abs(DataX[i] - time);
                    if (prevDt > dt)
                        prevDt = dt;
                    else
                        return i - 1;
                }
                return DataX.Count - 1;
            }

            double offset = ignoreStartTime ? 0 : StartTime;
            // Example: start 1, 600 per minute, time 1.5 gives round(0.5 · 600) = 300. The result
            // is not limited to the range of Data and may be negative.
            return (int)Math.Round((time - offset) * _frequency60, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Вычисляет сигнал детектора в указанное время регистрации
        /// </summary>
        /// <param name="time">Время регистрации точки детектора</param>
        public double ItemByTime(double time)
        {
            // A time outside the recorded span can give an index outside Data, and the indexer
            // then throws.
            return Data[TimeToIndex(time, false)];
        }

        #endregion

        #region Работа с бекапом

        /// <summary>
        /// Бекапирует промежуточный сигнал детектора
        /// </summary>
        public bool BackupDataIfNeed()
        {
            // An existing backup is kept, so repeated calls preserve the first saved signal.
            if (BackupData.Count > 0)
                return false;
            if (Data.Count > 0)
                BackupData = Data.DeepClone();
            // Returns true even when Data is empty and nothing was copied.
            return true;
        }

        /// <summary>
        /// Восстанваливает промежуточный сигнал детектора
        /// </summary>
        public bool RestoreData()
        {
            if (BackupData.Count <= 0)
                return false;
            // Data takes the backup first, and only then is the backup cleared. The null
            // assignment becomes an empty array, so the next BackupDataIfNeed will take a fresh
            // copy.
            Data = BackupData;
            BackupData = null;
            return true;
        }

        #endregion
    }
}
