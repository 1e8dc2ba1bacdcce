using System.Runtime.Serialization;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASHS;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.ASAN.Properties;

namespace Welnovel.Periphery.ASAN
{
    /// <summary>
    /// Смешивание жидкостей
    /// </summary>
    [DataContract]
    public class LiquidMix : Stage
    {
        /// <summary>
        /// Имя свойства пробирки смешивания
        /// </summary>
        public const string MixVialStr = "MixVial";

        /// <summary>
        /// Имя свойства объема
        /// </summary>
        public const string VolumeStr = "Volume";

        /// <summary>
        /// Имя свойства скорость дозирования
        /// </summary>
        public const string SpeedStr = "Speed";

        /// <summary>
        /// Имя свойства колличество операций
        /// </summary>
        public const string SyringeCountStr = "SyringeCount";
        private int _syringeCount;

        /// <summary>
        /// Имя свойства задержка между получением команды на начало движения поршня
        /// </summary>
        public const string PistonLatencyStr = "PistonLatency";

        private LiquidMixVials _mixVial = LiquidMixVials.Auto;
        /// <summary>
        /// The default volume of 0.3 has no range limit in its setter; limits come from the volume
        /// rules in the method.
        /// </summary>
        private double _volume = 0.3d;
        private double _speed = 0.5d;
        private double _pistonLatency = 30d;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="LiquidMix"/> 
        /// </summary>
        public LiquidMix()
        {
            IsPermanent = true;
            Title = Resources.LiquidMix_Title;
        }

        /// <summary>
        /// Получает/устанавливает пробирку смешивания
        /// </summary>
        [DataMember]
        public LiquidMixVials MixVial
        {
            get { return _mixVial; }
            set { SetProperty(ref _mixVial, value, MixVialStr); }
        }

        /// <summary>
        /// Получает/устанавливает объем, мкл
        /// </summary>
        [DataMember]
        public double Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value, VolumeStr); }
        }

        /// <summary>
        /// Получает/устанавливает скорость дозирования, мкл/с
        /// </summary>
        [DataMember]
        public double Speed
        {
            get { return _speed; }
            // Speed is kept within 0.5..10 by the setter; the 0.5 default sits on the lower bound.
            set { SetProperty(ref _speed, value, SpeedStr, 0.5, 10); }
        }

        /// <summary>
        /// Получает/устанавливает колличество операций
        /// </summary>
        [DataMember]
        public int SyringeCount
        {
            get { return _syringeCount; }
            // Zero repetitions is allowed, and is the field default.
            set { SetProperty(ref _syringeCount, value, SyringeCountStr, 0, 250); }
        }

        /// <summary>
        /// Получает/устанавливает задержка между получением команды на начало движения поршня
        /// </summary>
        [DataMember]
        public double PistonLatency
        {
            get { return _pistonLatency; }
            // Latency is limited to 0..300, with a default of 30.
            set { SetProperty(ref _pistonLatency, value, PistonLatencyStr, 0d, 300d); }
        }
    }

    /// <summary>
    /// Промывка шприца водой
    /// </summary>
    [DataContract]
    public class WaterWash : Stage
    {
        /// <summary>
        /// Имя свойства места расположения виалы с водой для промывки
        /// </summary>
        public const string WashVialsStr = "WashVials";

        /// <summary>
        /// Имя свойства колличества циклов промывки
        /// </summary>
        public const string CountWashStr = "CountWash";

        /// <summary>
        /// Имя свойства объема, мкл
        /// </summary>
        public const string VolumeStr = "Volume";

        /// <summary>
        /// Имя свойства скорости дозирования, мкл/сек
        /// </summary>
        public const string SpeedStr = "Speed";

        /// <summary>
        /// Имя свойства задержки между получением команды на начало движения поршня
        /// </summary>
        public const string PistonLatencyStr = "PistonLatency";

        private WaterWashVials _washVials = WaterWashVials.Vial23;
        private int _countWash = 1;
        private double _volume = 0.3d;
        private double _speed = 0.5d;
        private double _pistonLatency = 30d;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="WaterWash"/> 
        /// </summary>
        public WaterWash()
        {
            IsPermanent = true;
            Title = Resources.WaterWash_WaterWash_Промывка_шприца__водой_;
        }

        /// <summary>
        /// Получает/устанавливает место расположения виалы с водой для промывки
        /// </summary>
        [DataMember]
        public WaterWashVials WashVials
        {
            get { return _washVials; }
            set { SetProperty(ref _washVials, value, WashVialsStr); }
        }

        /// <summary>
        /// Получает/устанавливает колличество циклов промывки
        /// </summary>
        [DataMember]
        public int CountWash
        {
            get { return _countWash; }
            // At least one wash cycle is always kept, with at most 200.
            set { SetProperty(ref _countWash, value, CountWashStr, 1, 200); }
        }

        /// <summary>
        /// Получает/устанавливает объем, мкл
        /// </summary>
        [DataMember]
        public double Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value, VolumeStr); }
        }

        /// <summary>
        /// Получает/устанавливает скорость дозирования, мкл/с
        /// </summary>
        [DataMember]
        public double Speed
        {
            get { return _speed; }
            set { SetProperty(ref _speed, value, SpeedStr, 0.5, 10); }
        }

        /// <summary>
        /// Получает/устанавливает задержка между получением команды на начало движения поршня
        /// </summary>
        [DataMember]
        public double PistonLatency
        {
            get { return _pistonLatency; }
            set { SetProperty(ref _pistonLatency, value, PistonLatencyStr, 0d, 300d); }
        }
    }

    /// <summary>
    /// Продувка перед забором пробы
    /// </summary>
    [DataContract]
    public class BlowdownBeforeAN : BlowdownBefore
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="BlowdownBeforeAN"/>
        /// </summary>
        public BlowdownBeforeAN()
        {
            IsPermanent = true;
            Duration = 1;
            // A zero purge volume with a 1 duration is the default for this test.
            Volume = 0;
        }
    }

    /// <summary>
    /// Продувка после забора пробы
    /// </summary>
    [DataContract]
    public class BlowdownAfterAN : BlowdownAfter
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="BlowdownAfterAN"/>
        /// </summary>
        public BlowdownAfterAN()
        {
            IsPermanent = true;
            Duration = 5;
        }
    }

    /// <summary>
    /// Получение пробы
    /// </summary>
    [DataContract]
    public class SamplingAN : SamplingHS
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="SamplingAN"/>
        /// </summary>
        public SamplingAN()
        {
            // Defaults set through the base setters, so any limits the base classes apply also act
            // on them.
            Volume = 0.5;
            Speed = 20;
            SyringeCount = 0;
            PistonLatency = 25;
            VialDepth = 24;
        }
    }
    /// <summary>
    /// Ввод в хроматограф
    /// </summary>
    [DataContract]
    public class InjectionAN : InjectionHS
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="InjectionAN"/>
        /// </summary>
        public InjectionAN()
        {
            WarmTimeBefore = 0;
            WarmTimeAfter = 15;
            Speed = 20;
            EvaporatorDepth = 24;
        }
    }
}
