/*
 * Holds the autosampler analysis program settings as notifying properties and exchanges them with
 * a fixed block of device registers at 0x0169. Serialize walks the properties in a fixed order
 * through StreamWrapper, so that order is the register layout and must agree with AreaLength. The
 * four wash-cycle counts are not streamed one by one. They travel packed into the single
 * WashesFlag word, whose getter and setter convert between that word and the four int properties.
 * Every property setter goes through the PropertyChanged.Raise helper, passing the property's name
 * as a string.
 */
using System.ComponentModel;
using Welnovel.VirtualChromatograph.Common.Attributes;
using Welnovel.VirtualChromatograph.Common.Helpers;
using Welnovel.VirtualChromatograph.Welratra.Common;
using Welnovel.VirtualChromatograph.Welratra.Helpers;

namespace Welnovel.VirtualChromatograph.Welratra.Autosampler
{
    /// <summary>
    /// Программа анализа автодозатора
    /// </summary>
    public class AutosamplerAnalysisProgram : IDevicePart
    {
        #region Поля, события и свойства

        #region
        /// <summary>
        /// Backing fields for the properties below. The setters change them only by passing them by
        /// ref to PropertyChanged.Raise.
        /// </summary>
        private float _injectionNeedleDepth;
        private float _airNeedleDepth;
        private float _waitTime;
        private float _injectionVolume;
        private float _analysisTime;
        private float _rackTemperature;
        private float _syringeSampleSpeed;
        private float _syringeWashSpeed;
        /// <summary>
        /// Each wash count is held as a full int, yet WashesFlag gives each one only four bits, so
        /// only 0 to 15 survive a pack and unpack.
        /// </summary>
        private int _injectionPortWashesBeforeInjection;
        private int _injectionPortWashesAfterInjection;
        private int _washPortWashesBeforeInjection;
        private int _washPortWashesAfterInjection;
        /// <summary>
        /// The program number is kept on the object but is not among the values Serialize hands to
        /// the stream.
        /// </summary>
        private int _progNumber;

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region
        private const ushort Address = 0x0169;
        /// <summary>
        /// Block length in 16-bit registers. If each AsFloat32 takes two registers and each
        /// AsFloat16 or AsUInt16 takes one, Serialize covers 2·2 + 4 + 1 + 2 = 11 = 0x000B. Adding,
        /// removing or resizing a streamed field therefore needs this constant changed with it.
        /// </summary>
        private const ushort AreaLength = 0x000B;
        #endregion


        #region
        /// <summary>
        /// Сериализация в поток бинарных данных
        /// </summary>
        /// <param name="stream">Поток бинарных данных</param>
        public void Serialize(StreamWrapper stream)
        {
            // Call order is field order within the block, so reordering lines shifts every later
            // value to another register. Each call gets a getter and a setter lambda. The third
            // argument is a per-field constant passed to StreamWrapper and must move with its
            // field.
            stream.AsFloat32(() => InjectionNeedleDepth, val => InjectionNeedleDepth = val, 4027.7F);
            stream.AsFloat32(() => AirNeedleDepth, val => AirNeedleDepth = val, 4027.7F);
            stream.AsFloat16(() => WaitTime, val => WaitTime = val, 10);
            stream.AsFloat16(() => InjectionVolume, val => InjectionVolume = val, 10);
            stream.AsFloat16(() => AnalysisTime, val => AnalysisTime = val, 10);
            stream.AsFloat16(() => RackTemperature, val => RackTemperature = val, 10);
            // All four wash counts reach the stream only through this one word: reading it packs
            // them and assigning it unpacks them.
            stream.AsUInt16(() => WashesFlag, val => WashesFlag = val);
            stream.AsFloat16(() => SyringeSampleSpeed, val => SyringeSampleSpeed = val, 167.6F);
            stream.AsFloat16(() => SyringeWashSpeed, val => SyringeWashSpeed = val, 167.6F);
        }
        #endregion

        #region
        /// <summary>
        /// Адрес области начала программы анализа в карте памяти счетчика
        /// </summary>
        [IgnoreParameter]
        public ushort StartAddress
        { 
            // Returns the constant, so every instance points at the same register block.
            get { return Address; } 
        }
        #endregion

        #region
        /// <summary>
        /// Размер области начала методы в карте памяти счетчика
        /// </summary>
        [IgnoreParameter]
        public ushort Length
        {
            get { return AreaLength; }
        }
        #endregion

        #region
        /// <summary>
        /// Номер программы
        /// </summary>
        [ModeParameter]
        public int ProgNumber
        {
            get { return _progNumber; }
            // Each setter passes its own name as a string literal, so renaming a property means
            // updating the literal to keep PropertyChanged listeners matching.
            set { PropertyChanged.Raise(this, "ProgNumber", value, ref _progNumber); }
        }
        #endregion

        #region
        /// <summary>
        /// Глубина погружения иглы инжектора в мл
        /// </summary>
        [ModeParameter]
        public float InjectionNeedleDepth
        {
            get { return _injectionNeedleDepth; }
            set { PropertyChanged.Raise(this, "InjectionNeedleDepth", value, ref _injectionNeedleDepth); }
        }
        #endregion

        #region
        /// <summary>
        /// Длина промывочного воздушного пузыря
        /// </summary>
        [ModeParameter]
        public float AirNeedleDepth
        {
            get { return _airNeedleDepth; }
            set { PropertyChanged.Raise(this, "AirNeedleDepth", value, ref _airNeedleDepth); }
        }
        #endregion

        #region
        /// <summary>
        /// Время ожидания движения в с
        /// </summary>
        [ModeParameter]
        public float WaitTime
        {
            get { return _waitTime; }
            set { PropertyChanged.Raise(this, "WaitTime", value, ref _waitTime); }
        }
        #endregion

        #region
        /// <summary>
        /// Объём пробы на инжекцию в мл
        /// </summary>
        [ModeParameter]
        public float InjectionVolume
        {
            get { return _injectionVolume; }
            set { PropertyChanged.Raise(this, "InjectionVolume", value, ref _injectionVolume); }
        }
        #endregion


        #region
        /// <summary>
        /// Время анализа в с
        /// </summary>
        [ModeParameter]
        public float AnalysisTime
        {
            get { return _analysisTime; }
            set { PropertyChanged.Raise(this, "AnalysisTime", value, ref _analysisTime); }
        }
        #endregion

        #region
        /// <summary>
        /// Температура кассеты в С
        /// </summary>
        [ModeParameter]
        public float RackTemperature
        {
            get { return _rackTemperature; }
            set { PropertyChanged.Raise(this, "RackTemperature", value, ref _rackTemperature); }
        }
        #endregion

        #region
        /// <summary>
        /// Скорость движения шприца во время инжекции в мл/мин
        /// </summary>
        [ModeParameter]
        public float SyringeSampleSpeed
        {
            get { return _syringeSampleSpeed; }
            set { PropertyChanged.Raise(this, "SyringeSampleSpeed", value, ref _syringeSampleSpeed); }
        }
        #endregion

        #region
        /// <summary>
        /// Скорость движения шприца во время мойки в мл/мин
        /// </summary>
        [ModeParameter]
        public float SyringeWashSpeed
        {
            get { return _syringeWashSpeed; }
            set { PropertyChanged.Raise(this, "SyringeWashSpeed", value, ref _syringeWashSpeed); }
        }
        #endregion

        #region
        /// <summary>
        /// Количество циклов мойки порта инжектора до введения пробы
        /// </summary>
        [ModeParameter]
        public int InjectionPortWashesBeforeInjection
        {
            get { return _injectionPortWashesBeforeInjection; }
            set { PropertyChanged.Raise(this, "InjectionPortWashesBeforeInjection", value, ref _injectionPortWashesBeforeInjection); }
        }
        #endregion

        #region
        /// <summary>
        /// Количество циклов мойки порта инжектора после введения пробы
        /// </summary>
        [ModeParameter]
        public int InjectionPortWashesAfterInjection
        {
            get { return _injectionPortWashesAfterInjection; }
            set { PropertyChanged.Raise(this, "InjectionPortWashesAfterInjection", value, ref _injectionPortWashesAfterInjection); }
        }
        #endregion

        #region
        /// <summary>
        /// Количество циклов мойки порта омывателя до введения пробы
        /// </summary>
        [ModeParameter]
        public int WashPortWashesBeforeInjection
        {
            get { return _washPortWashesBeforeInjection; }
            set { PropertyChanged.Raise(this, "WashPortWashesBeforeInjection", value, ref _washPortWashesBeforeInjection); }
        }
        #endregion

        #region
        /// <summary>
        /// Количество циклов мойки порта омывателя после введения пробы
        /// </summary>
        [ModeParameter]
        public int WashPortWashesAfterInjection
        {
            get { return _washPortWashesAfterInjection; }
            set { PropertyChanged.Raise(this, "WashPortWashesAfterInjection", value, ref _washPortWashesAfterInjection); }
        }
        #endregion

        #region
        /// <summary>
        /// Флаг количества циклов мойки до и после введения пробы
        /// </summary>
        [ModeParameter]
        public ushort WashesFlag
        {
            // Packs four 4-bit counts, highest nibble first: wash port after, wash port before,
            // injection port after, injection port before. Example: injection before 3, injection
            // after 2, wash before 1, wash after 4 give (4<<12)+(1<<8)+(2<<4)+3 = 0x4123. Because
            // the parts are added, a count above 15 carries into the next nibble, and the cast
            // drops bits above 16.
            get { return (ushort)((WashPortWashesAfterInjection << 12) + (WashPortWashesBeforeInjection << 8) + (InjectionPortWashesAfterInjection << 4) + InjectionPortWashesBeforeInjection); }
            set
            {
                // Unpacks from the low nibble upward, shifting the local copy of value by 4 after
                // each read, so 0x4123 yields 3, 2, 1, 4. Each assignment goes through its own
                // property setter, so Raise is called for each of the four names and not for
                // WashesFlag.
                InjectionPortWashesBeforeInjection = value & 0xF;
                value >>= 4;
                InjectionPortWashesAfterInjection = value & 0xF;
                value >>= 4;
                WashPortWashesBeforeInjection = value & 0xF;
                value >>= 4;
                WashPortWashesAfterInjection = value & 0xF;
            }
        }
        #endregion

        #endregion
    }
}
