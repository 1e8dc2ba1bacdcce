/*
 * Represents one headspace vial in a run schedule, extending the common vial with incubator and
 * evaporator numbers, a divider channel, and intervals for incubation, sampling, analysis and
 * delay. Several setters also raise change notifications for computed properties that read them,
 * such as SumTime, DelayTime and MainChannelStart. The derived getters place the vial on a
 * timeline from StartTime: incubation and sampling lead to the analysis start, and adding analysis
 * and delay gives the end. Load and Save persist a subset of these values after the base class
 * data, in a fixed order.
 */
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.Common;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    public class ASVial : Welnovel.Panel.Periphery.ASCommon.ASVial, IVialInfo
    {
        /// <summary>
        /// These are the property-name strings passed to OnPropertyChanged. SumTimeStr is raised by
        /// every setter whose value feeds SumTime, because SumTime has no setter of its own.
        /// </summary>
        public const string SumTimeStr = "SumTime";

        public const string ChannelStartStr = "ChannelStart";
        public const string MainChannelStartStr = "MainChannelStart";
        public const string DelayTimeStr = "DelayTime";
        public const string IncubationTimeStr = "IncubationTime";
        public const string SamplingTimeStr = "SamplingTime";
        public const string AnalyseTimeStr = "AnalyseTime";
        public const string UserDelayStr = "UserDelay";
        private object _tag;

        private bool _haveError;
        public int _incubatorNumber;
        private int _evaporatorNumber;
        private int _channelStart;
        private int _mainChannelStart;
        private int _incubationTime;
        private int _samplingTime;
        private int _analyseTime;
        private int _delayTime;
        private int _correctDelay;
        private int _startTime;
        private int _preStartTime;
        private int _beforeAnalyseTime;
        private int _postAnalyseTime;

        [Browsable(false)]
        public object Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
                OnPropertyChanged("Tag");
            }
        }

        [Browsable(false)]
        public bool HaveError
        {
            get { return _haveError; }
            set
            {
                _haveError = value;
                OnPropertyChanged("HaveError");
            }
        }

        /// <summary>
        /// Инкубатор на котором установлен данный сосуд
        /// </summary>
        [Browsable(false)]
        public int IncubatorNumber
        {
            get { return _incubatorNumber; }
            set
            {
                _incubatorNumber = value;
                OnPropertyChanged("IncubatorNumber");
            }
        }

        /// <summary>
        /// Номер испарителя
        /// </summary>
        public int EvaporatorNumber
        {
            get { return _evaporatorNumber; }
            set
            {
                _evaporatorNumber = value;
                OnPropertyChanged("EvaporatorNumber");
            }
        }

        /// <summary>
        /// Канал для делителя
        /// 0 если не используется
        /// </summary>
        public int ChannelStart
        {
            get { return _channelStart; }
            set
            {
                _channelStart = value;
                OnPropertyChanged(ChannelStartStr);
                // MainChannelStart is raised as well, because its getter reads _channelStart.
                OnPropertyChanged(MainChannelStartStr);
            }
        }

        /// <summary>
        /// Стартовый канал в режиме основного делителя
        /// </summary>
        [Browsable(false)]
        public int MainChannelStart
        {
            get
            {
                // A positive ChannelStart overrides the stored value. With ChannelStart 3 the
                // getter returns 3 whatever was set here; with ChannelStart 0 it returns
                // _mainChannelStart.
                if (_channelStart > 0)
                    return _channelStart;
                return _mainChannelStart;
            }
            set
            {
                _mainChannelStart = value;
                OnPropertyChanged(MainChannelStartStr);
            }
        }

        /// <summary>
        /// Время инкубации без учета интевала отбора пробы и анализа
        /// </summary>
        public int IncubationTime
        {
            get { return _incubationTime; }
            set
            {
                _incubationTime = value;
                OnPropertyChanged(IncubationTimeStr);
                OnPropertyChanged(SumTimeStr);
            }
        }

        public int RealIncubationTime
        {
            // Incubation plus the sampling interval, which is the offset from StartTime to the
            // analysis start. This property raises no notification of its own.
            get { return IncubationTime + SamplingTime; }
        }

        /// <summary>
        /// Интервал отбора пробы
        /// </summary>
        [Browsable(false)]
        public int SamplingTime
        {
            get { return _samplingTime; }
            set
            {
                _samplingTime = value;
                OnPropertyChanged(SamplingTimeStr);
                OnPropertyChanged(SumTimeStr);
            }
        }

        /// <summary>
        /// Интервал анализа
        /// </summary>
        public int AnalyseTime
        {
            get { return _analyseTime; }
            private set
            {
                // An unchanged value returns early, so no notifications are raised.
                if (_analyseTime == value)
                    return;
                _analyseTime = value;
                OnPropertyChanged(AnalyseTimeStr);
                OnPropertyChanged(SumTimeStr);
            }
        }

        protected override void OnSampleInfoChanged([Localizable(false)]string propertyName)
        {
            // Routes base-class sample notifications. An analysis time change recomputes
            // AnalyseTime, SampleVolume is forwarded under its own name, and any other name is
            // reported as a SampleInfo change.
            if (propertyName == "AnalysisTime")
                RefreshAnalyseTime(_analyseTime);
            else if (propertyName == "SampleVolume")
                OnPropertyChanged("SampleVolume");
            else
                OnPropertyChanged("SampleInfo");
        }

        /// <summary>
        /// Обновляет время анализа
        /// </summary>
        /// <param name="defValue"> Значение по умолчанию, если SampleInfo == null</param>
        public void RefreshAnalyseTime(int defValue = -1)
        {
            // A negative defValue keeps the current value. With SampleInfo null and defValue -1,
            // AnalyseTime is unchanged, and the setter's early return raises nothing. When
            // SampleInfo is set, defValue is ignored and the sample's AnalysisTime is converted
            // instead.
            var value = defValue < 0 ? _analyseTime : defValue;
            AnalyseTime = SampleInfo == null ? value
                : ModelCommon.Minutes2ASTime(SampleInfo.AnalysisTime);
        }

        /// <summary>
        /// Устанавливает значение AnalyseTime = max (value, 0), не меняя SampleInfo
        /// </summary>
        public void SetAnalyseTime(int value)
        {
            // For example, -5 becomes 0. A later RefreshAnalyseTime call while SampleInfo is set
            // will overwrite this value.
            AnalyseTime = System.Math.Max(value, 0);
        }

        /// <summary>
        /// Интервал задержки перед анализом
        /// </summary>
        public int DelayTime
        {
            // User delay plus correction, for example 5 + 2 = 7. Both parts have setters that
            // raise DelayTime.
            get { return _delayTime + _correctDelay; }
        }

        public int UserDelay
        {
            get
            {
                return _delayTime;
            }
            set
            {
                if (value == _delayTime)
                    return;
                _delayTime = value;
                OnPropertyChanged(UserDelayStr);
                OnPropertyChanged(DelayTimeStr);
                OnPropertyChanged(SumTimeStr);
            }
        }

        [Browsable(false)]
        public int CorrectDelay
        {
            get { return _correctDelay; }
            set
            {
                // There is no equality check, so every assignment raises all three notifications.
                _correctDelay = value;
                OnPropertyChanged("CorrectDelay");
                OnPropertyChanged(DelayTimeStr);
                OnPropertyChanged(SumTimeStr);
            }
        }

        /// <summary>
        /// Инкубация + Отбор пробы + Анализ + Задержка
        /// </summary>
        public int SumTime
        {
            get
            {
                // For example, incubation 30, sampling 2, analysis 20 and delay 5 give 57.
                return IncubationTime + SamplingTime
                    + AnalyseTime + DelayTime;
            }
        }

        /// <summary>
        /// Относительное Время старта (Первоначальное) в минутах
        /// </summary>
        [Browsable(false)]
        public int StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                OnPropertyChanged("StartTime");
            }
        }

        /// <summary>
        /// Время окончания в минутах
        /// </summary>
        public int EndTime
        {
            // With StartTime 100 and the example sums above, EndTime is 157.
            get { return StartTime + SumTime; }
        }

        /// <summary>
        /// Время начала анализа
        /// </summary>
        public int StartAnalyseTime
        {
            // The delay is not included. With StartTime 100, incubation 30 and sampling 2, the
            // analysis starts at 132; with analysis 20, EndAnalyseTime is 152.
            get { return StartTime + RealIncubationTime; }
        }

        public int EndAnalyseTime
        {
            get { return StartAnalyseTime + AnalyseTime; }
        }

        /// <summary>
        /// Скорректированное время старта активной подготовки за один пробeг
        /// </summary>
        [Browsable(false)]
        public int PreStartTime
        {
            get { return _preStartTime; }
            set
            {
                _preStartTime = value;
                OnPropertyChanged("PreStartTime");
            }
        }

        /// <summary>
        /// Минимальное время старта активной подготовки
        /// </summary>
        public int MinTime
        {
            // Returns the earlier of the two times.
            get { return System.Math.Min(PreStartTime, BeforeAnalyseTime); }
        }

        /// <summary>
        /// Было ли перемещение из (BeforeAnalyseTime + IncubationTime) в (StartAnalyseTime + PistonLatency)
        /// Для деферед
        /// </summary>
        [Browsable(false)]
        public int BeforeAnalyseTime
        {
            get { return _beforeAnalyseTime; }
            set
            {
                _beforeAnalyseTime = value;
                OnPropertyChanged("BeforeAnalyseTime");
            }
        }

        /// <summary>
        /// Было ли перемещение из (StartAnalyseTime + PistonLatency) в (BeforeAnalyseTime + IncubationTime)
        /// Для деферед
        /// </summary>
        [Browsable(false)]
        public int PostAnalyseTime
        {
            get { return _postAnalyseTime; }
            set
            {
                _postAnalyseTime = value;
                OnPropertyChanged("PostAnalyseTime");
            }
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one leaves SamplingTime at 0. The other
        /// values go through their setters, so notifications are raised.
        /// </summary>
        public ASVial(int vialNumber, int incubationTime, int analysTime)
        {
            EvaporatorNumber = 1;
            VialNumber = vialNumber;
            IncubationTime = incubationTime;
            AnalyseTime = analysTime;
        }

        public ASVial()
        {
            EvaporatorNumber = 1;
            // Writes the field directly, so no notification is raised during construction.
            _samplingTime = 2 * ModelCommon.ASDefaultDeviceTime; //отбор пробы
        }

        /// <summary>
        /// Имя (название) позиции
        /// </summary> 
        public string Name
        {
            // The invariant culture keeps the name independent of locale, whereas ToString below
            // formats with the current culture.
            get { return VialNumber.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Id позиции (совпадает с номером)
        /// </summary>
        public int Id
        {
            get { return VialNumber; }
        }

        public override void Load(Stream stream)
        {
            // Reads must follow exactly the order that Save writes: base data, two single bytes,
            // then three ints. Values are assigned through the setters, so their notifications
            // fire.
            base.Load(stream);
            EvaporatorNumber = stream.ReadUByte();
            ChannelStart = stream.ReadUByte();

            IncubationTime = stream.ReadInt();
            AnalyseTime = stream.ReadInt();
            UserDelay = stream.ReadInt();
        }

        public override void Save(Stream stream)
        {
            base.Save(stream);
            // These numbers are cast to byte, so values outside 0–255 wrap (256 is written as 0).
            // CorrectDelay, StartTime and the other scheduling fields are not written by this
            // override.
            stream.WriteUByte((byte)EvaporatorNumber);
            stream.WriteUByte((byte)ChannelStart);

            stream.WriteInt(IncubationTime);
            stream.WriteInt(AnalyseTime);
            stream.WriteInt(UserDelay);
        }

        public override string ToString()
        {
            return VialNumber.ToString();
        }
    }
}
