/*
 * Holds the autosampler's geometry as notifying properties: the two needle depths, the start and
 * end points of the X and Y tracks, and the number of positions along each axis. These are
 * exchanged with a ten-register block at 0x011C through Serialize. Serialize streams them in a
 * fixed order that defines the block layout, so its calls, AreaLength and the set of properties
 * must change together. The position counts are ints streamed as unsigned 16-bit words.
 */
using System.ComponentModel;
using Welnovel.VirtualChromatograph.Common.Helpers;
using Welnovel.VirtualChromatograph.Welratra.Common;
using Welnovel.VirtualChromatograph.Welratra.Helpers;

namespace Welnovel.VirtualChromatograph.Welratra.Autosampler
{
    /// <summary>
    /// Координаты автодозатора
    /// </summary>
    public class AutosamplerPositions : IDevicePart
    {
        #region Поля, события и свойства

        #region
        private float _injectionNeedleDepth;
        private float _airNeedleDepth;
        private float _startPositionX;
        private float _startPositionY;
        private float _endPositionX;
        private float _endPositionY;
        private int _positionsX;
        /// <summary>
        /// The counts are stored as int but streamed with AsUInt16, so only values within an
        /// unsigned 16-bit word fit the register.
        /// </summary>
        private int _positionsY;

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region
        private const ushort Address = 0x011C;
        /// <summary>
        /// Ten registers: two AsFloat32 calls at two each, plus four AsFloat16 calls and two
        /// AsUInt16 calls at one each, give 4 + 4 + 2 = 10 = 0x000A, if each call has that width.
        /// </summary>
        private const ushort AreaLength = 0x000A;
        #endregion

        #region
        /// <summary>
        /// Order is register order: the two depths first, then start X, start Y, end X, end Y, then
        /// the two counts. The depth constant matches the one used for needle values in
        /// AutosamplerMotorPositions and AutosamplerAnalysisProgram. The coordinate constant
        /// matches the X and Y motor positions.
        /// </summary>
        public void Serialize(StreamWrapper stream)
        {
            stream.AsFloat32(() => InjectionNeedleDepth, val => InjectionNeedleDepth = val, 4027.7F);
            stream.AsFloat32(() => AirNeedleDepth, val => AirNeedleDepth = val, 4027.7F);
            // X is written before Y for both the start and the end point, so swapping a pair of
            // these lines exchanges the axes in the register block.
            stream.AsFloat16(() => StartPositionX, val => StartPositionX = val, 91.5F);
            stream.AsFloat16(() => StartPositionY, val => StartPositionY = val, 91.5F);
            stream.AsFloat16(() => EndPositionX, val => EndPositionX = val, 91.5F);
            stream.AsFloat16(() => EndPositionY, val => EndPositionY = val, 91.5F);
            // The counts are the last two registers of the block, so a new streamed field placed
            // after them also needs AreaLength raised by its width.
            stream.AsUInt16(() => PositionsX, val => PositionsX = val);
            stream.AsUInt16(() => PositionsY, val => PositionsY = val);
        }
        #endregion

        #region
        /// <summary>
        /// Адрес области координат автодозатора в карте памяти счетчика
        /// </summary>
        public ushort StartAddress
        {
            get { return Address; }
        }
        #endregion

        #region
        /// <summary>
        /// Размер области координат автодозатора в карте памяти счетчика
        /// </summary>
        public ushort Length
        {
            get { return AreaLength; }
        }
        #endregion

        #region
        /// <summary>
        /// Глубина погружения иглы инжектора в мл
        /// </summary>
        public float InjectionNeedleDepth
        {
            get { return _injectionNeedleDepth; }
            set { PropertyChanged.Raise(this, "InjectionNeedleDepth", value, ref _injectionNeedleDepth); }
        }
        #endregion

        #region
        /// <summary>
        /// Длина промывочного пузыря в мл
        /// </summary>
        public float AirNeedleDepth
        {
            get { return _airNeedleDepth; }
            set { PropertyChanged.Raise(this, "AirNeedleDepth", value, ref _airNeedleDepth); }
        }
        #endregion

        #region
        /// <summary>
        /// Начало дорожки Х в мм
        /// </summary>
        public float StartPositionX
        {
            get { return _startPositionX; }
            set { PropertyChanged.Raise(this, "StartPositionX", value, ref _startPositionX); }
        }
        #endregion

        #region
        /// <summary>
        /// Начало дорожки Y в мм
        /// </summary>
        public float StartPositionY
        {
            get { return _startPositionY; }
            set { PropertyChanged.Raise(this, "StartPositionY", value, ref _startPositionY); }
        }
        #endregion

        #region
        /// <summary>
        /// Конец дорожки Х в мм
        /// </summary>
        public float EndPositionX
        {
            get { return _endPositionX; }
            set { PropertyChanged.Raise(this, "EndPositionX", value, ref _endPositionX); }
        }
        #endregion

        #region
        /// <summary>
        /// Конец дорожки Y в мм
        /// </summary>
        public float EndPositionY
        {
            get { return _endPositionY; }
            set { PropertyChanged.Raise(this, "EndPositionY", value, ref _endPositionY); }
        }
        #endregion

        #region
        /// <summary>
        /// Количество позиций по оси X
        /// </summary>
        public int PositionsX
        {
            get { return _positionsX; }
            set { PropertyChanged.Raise(this, "PositionsX", value, ref _positionsX); }
        }
        #endregion

        #region
        /// <summary>
        /// Количество позиций по оси Y
        /// </summary>
        public int PositionsY
        {
            get { return _positionsY; }
            set { PropertyChanged.Raise(this, "PositionsY", value, ref _positionsY); }
        }
        #endregion
        #endregion
    }
}
