using Welnovel.Analytic31.CommonClasses;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Значения параметров АС2М - производительность насоса в мл/мин.
    /// </summary>
    [DataContract]
    public abstract class BaseASConfig : BasePropertyChanged
    {
        /// <summary>
        /// Параметры выпаривателя 
        /// </summary>
        public const double AS2M_PP1 = 1d;
        /// <summary>
        /// Параметры выпаривателя 
        /// </summary>
        public const double AS2M_PP2 = 0d;
        /// <summary>
        /// Параметры шприца
        /// </summary>
        public const double AS2M_PP3 = 0.274;
        /// <summary>
        /// Параметры шприца
        /// </summary>
        public const double AS2M_PP4 = 0.314;
        public const double AS2M_PP5 = 76.3;
        public const double AS2M_PP6 = 18d;
        public const double AS2M_PP7 = 77.27;
        public const double AS2M_PP8 = 17d;

        /// <summary>
        /// Параметры выпаривателя  
        /// </summary>
        public const double AS3D_PP1 = 1d;
        /// <summary>
        /// Параметры выпаривателя  
        /// </summary>
        public const double AS3D_PP2 = 0d;

        /// <summary>
        /// Параметры шприца для сэмплов, находящихся в пакетах (1,0 - 20 на каждый сэмпл во всех пакетах) 
        /// </summary>
        public const double AS3D_PP3 = 0.274;
        /// <summary>
        /// Параметры шприца для сэмплов, находящихся в пакетах (1,0 - 20 на каждый сэмпл в текущем пакете)
        /// </summary>
        public const double AS3DU_PP3 = 0.075;
        /// <summary>
        /// Параметры шприца для сэмплов, находящихся в виалах (1,0 - не считая шагов вытеснений) 
        /// </summary>
        public const double AS3DU_PP4 = 0.075;
        /// <summary>
        /// Параметры шприца для сэмплов, находящихся в виалах (1,0 - не считая шагов вытеснений) 
        /// </summary>
        public const double AS3D_PP4 = 0.3;
        public const double AS3D_PP5 = 76.3;
        public const double AS3D_PP6 = 18d;
        public const double AS3D_PP7 = 77.27;
        public const double AS3D_PP8 = 17d;

        /// <summary>
        /// Конструктор наследника.
        /// </summary>
        protected BaseASConfig(Syringes syringes)
        {
            // Fixed device defaults; derived classes may overwrite them through the protected
            // setters.
            EvaporatorWidth = 11;
            DefPistonSpeed = 4;
            MinPistonSpeed = 1;
            DefCarretSpeed = 4;
            MaxCarretSpeed = 9;
            DefWaitTime = 1000;

            // A null syringe list is replaced by Syringes.Create(), so Syringes is set after
            // construction.
            Syringes = syringes ?? Syringes.Create();
            // Setting Syringe here runs its setter, which can lift MaxSolventVialDepth to the
            // syringe's limit.
            Syringe = Syringes.FirstOrDefault();
        }

        /// <summary>
        /// Ширина выпаривателя
        /// </summary>
        public int EvaporatorWidth { get; protected set; }

        /// <summary>
        /// Скорость каретки (1-9)
        /// </summary>
        public byte DefCarretSpeed { get; protected set; }
        /// <summary>
        /// Скорость подачи жидкости
        /// </summary>
        public ushort DefPistonSpeed { get; protected set; }
        /// <summary>
        /// Минимальная скорость подачи жидкости
        /// </summary>
        public ushort MinPistonSpeed { get; protected set; }
        /// <summary>
        /// Скорость каретки (1-9)
        /// </summary>
        public byte MaxCarretSpeed { get; protected set; }
        /// <summary>
        /// Время ожидания1. Служит для задания паузы перед срабатыванием выпаривателя (после проливки или дозирования). Единица представления - мс.
        /// </summary>
        public uint DefWaitTime { get; protected set; }

        /// <summary>
        /// Тип АС. Указывает, какого типа АС осуществляет взаимодействие с компьютером. Выбирается при инициализации. 
        /// </summary>
        public ASType ASType { get; protected set; }

        /// <summary>
        /// Количество выпаривателей. Нужно для возможности работы зацикленными пробирками. В зависимости от версии ПО. 
        /// В серии "БЖ" = 1, в серии "Г" = 2
        /// </summary>
        [DataMember]
        public int EvaporatorsCount { get; set; }

        /// <summary>
        /// Коэффициент соответструет количеству проб в секунду, т.е. чем выше значения тем быстрее работает AS
        /// </summary>
        public double PP3
        {
            get
            {
                return _pp3;
            }
            set
            {
                // Zero or negative values are silently ignored and the old coefficient is kept.
                if (value <= 0)
                    return;
                SetProperty(ref _pp3, value, "PP3");
            }
        }
        private double _pp3;

        /// <summary>
        /// Коэффициент соответструет количеству проб в секунду, т.е. чем выше значения тем быстрее работает AS
        /// </summary>
        public double PP4
        {
            get
            {
                return _pp4;
            }
            set
            {
                // Zero or negative values are silently ignored, as for PP3.
                if (value <= 0)
                    return;
                SetProperty(ref _pp4, value, "PP4");
            }
        }
        private double _pp4;
        /// <summary>
        /// Коэффициент соответструет количеству проб в секунду, т.е. чем выше значения тем быстрее работает AS
        /// </summary>
        public double PP5 { get; protected set; }
        /// <summary>
        /// Коэффициент соответструет количеству проб в секунду, т.е. чем выше значения тем быстрее работает AS
        /// </summary>
        public double PP6 { get; protected set; }
        /// <summary>
        /// Коэффициент соответструет количеству проб в секунду, т.е. чем выше значения тем быстрее работает AS
        /// </summary>
        public double PP7 { get; protected set; }

        /// <summary>
        /// Минимальная глубина погружения шприца в выпариватель
        /// </summary>
        public double MinEvaporatorDepth
        {
            get { return _minEvaporatorDepth; }
            set { SetProperty(ref _minEvaporatorDepth, value, "MinEvaporatorDepth"); }
        }
        private double _minEvaporatorDepth = 2;
        /// <summary>
        /// Максимальная глубина погружения шприца в выпариватель
        /// </summary>
        public double MaxEvaporatorDepth
        {
            get
            {
                // A depth limit given by the installed syringe takes priority over the stored
                // value, so setting this property has no visible effect then.
                if (_syringe?.MaxEvaporatorDepth is double max)
                    return max;
                return _maxEvaporatorDepth;
            }
            set { SetProperty(ref _maxEvaporatorDepth, value, "MaxEvaporatorDepth"); }
        }
        private double _maxEvaporatorDepth = 29;
        /// <summary>
        /// Минимальная глубина погружения шприца в стандартном 2мл флаконе
        /// </summary>
        public double MinVialDepth
        {
            get { return _minVialDepth; }
            set { SetProperty(ref _minVialDepth, value, "MinVialDepth"); }
        }
        private double _minVialDepth = 4;
        /// <summary>
        /// Максимальная глубина погружения шприца в стандартном 2мл флаконе
        /// </summary>
        public double MaxVialDepth
        {
            get
            {
                // The syringe's own limit wins over the stored value, as for MaxEvaporatorDepth.
                if (_syringe?.MaxVialDepth is double max)
                    return max;
                return _maxVialDepth;
            }
            set { SetProperty(ref _maxVialDepth, value, "MaxVialDepth"); }
        }
        private double _maxVialDepth = MaxVialDepthNormal;

        public const string MaxVialDepthStr = "MaxVialDepth";

        public const double MaxVialDepthNormal = 28;

        /// <summary>
        /// Максимальная глубина погружения шприца в стандартном 22мл флаконе
        /// </summary>
        [DataMember]
        public double MaxSolventVialDepth
        {
            get { return _maxSolventVialDepth; }
            set { SetProperty(ref _maxSolventVialDepth, value, "MaxSolventVialDepth"); }
        }
        private double _maxSolventVialDepth = 28;

        /// <summary>
        /// Минимальная глубина погружения шприца в стандартном 22мл флаконе
        /// </summary>
        [DataMember]
        public double MinSolventVialDepth
        {
            get { return _minSolventVialDepth; }
            set { SetProperty(ref _minSolventVialDepth, value, "MinSolventVialDepth"); }
        }

        private double _minSolventVialDepth = 4;

        /// <summary>
        /// Красная программа Минимальная глубина погружения шприца в стандартном 0,4мл флаконе
        /// </summary>
        [DataMember]
        public double MinSlivVialDepth
        {
            get { return _minSlivVialDepth; }
            set { SetProperty(ref _minSlivVialDepth, value, "MinSlivVialDepth"); }
        }
        private double _minSlivVialDepth = 4;

        /// <summary>
        /// Красная программа Максимальная глубина погружения шприца в стандартном 0,4мл флаконе
        /// </summary>
        [DataMember]
        public double MaxSlivVialDepth
        {
            get { return _maxSlivVialDepth; }
            set { SetProperty(ref _maxSlivVialDepth, value, "MaxSlivVialDepth"); }
        }
        private double _maxSlivVialDepth = 12;

        /// <summary>
        /// Красная программа Дефолтная глубина погружения шприца в стандартном 0,4мл флаконе
        /// </summary>
        [DataMember]
        public double SlivVialDepth
        {
            get { return _slivVialDepth; }
            set { SetProperty(ref _slivVialDepth, value, "SlivVialDepth"); }
        }
        private double _slivVialDepth = 8;

        private System.Nullable<double> _solventVialDepth;
        /// <summary>
        /// Для промежуточной мойки глубина обмакивания в 22мл флаконах (Sync эту настройку нигде нет)
        /// </summary>
        [DataMember]
        public virtual System.Nullable<double> SolventVialDepth
        {
            get { return _solventVialDepth; }
            set { SetProperty(ref _solventVialDepth, value, "SolventVialDepth"); }
        }

        private bool _showSamplePreparation;
        /// <summary>
        /// Показывать интерфейс конфигурирования подготовки сэмпла.
        /// </summary>
        [DataMember]
        public bool ShowSamplePreparation
        {
            get { return _showSamplePreparation; }
            set { SetProperty(ref _showSamplePreparation, value, "ShowSamplePreparation"); }
        }
        /// <summary>
        /// Минимальная позиция виалы
        /// </summary>
        public int MinVialNumber
        {
            get { return _minVialNumber; }
            set { SetProperty(ref _minVialNumber, value, "MinVialNumber"); }
        }
        private int _minVialNumber = 1;

        public const string MaxVialNumberStr = "MaxVialNumber";

        /// <summary>
        /// Максимальная позиция виалы
        /// </summary>
        [DataMember]
        public int MaxVialNumber
        {
            get { return _maxVialNumber; }
            set { SetProperty(ref _maxVialNumber, value, MaxVialNumberStr); }
        }
        private int _maxVialNumber = 14;

        private ISyringe _syringe;
        /// <summary>
        /// Установленный шприц.
        /// </summary>
        [DataMember]
        public ISyringe Syringe
        {
            get { return _syringe; }
            set
            {
                // Setting the same syringe again does nothing and raises no change event.
                if (_syringe == value)
                    return;
                _syringe = value;

                if(value != null)
                {
                    if (value.MaxSolventVialDepth.HasValue)
                    {
                        // The syringe's limit overwrites the solvent vial maximum, and a set
                        // SolventVialDepth above it is lowered to match, e.g. 30 with a limit of
                        // 25 becomes 25.
                        MaxSolventVialDepth = value.MaxSolventVialDepth.Value;

                        if (SolventVialDepth.HasValue)
                        {
                            if (SolventVialDepth.Value > MaxSolventVialDepth)
                                SolventVialDepth = MaxSolventVialDepth;
                        }
                    }
                }
                

                OnPropertyChanged("Syringe");
            }
        }

        private Syringes _syringes;
        /// <summary>
        /// Список доступных шприцев.
        /// </summary>
        [DataMember(IsRequired = false)]
        public Syringes Syringes
        {
            get { return _syringes; }
            set
            {
                _syringes = value;
                OnPropertyChanged("Syringes");
            }
        }
        /// <summary>
        /// Признак того, что рассчитаны параметры остальных настроек.
        /// </summary>
        public bool IsInit
        {
            get
            {
                // True only when both the syringe list and the chosen syringe are set.
                return Syringe != null && Syringes != null;
            }
        }
        /// <summary>
        /// У этой конфигурации что-то не так с настройками
        /// </summary>
        public bool IsInvalid { get; set; }
    }
}
