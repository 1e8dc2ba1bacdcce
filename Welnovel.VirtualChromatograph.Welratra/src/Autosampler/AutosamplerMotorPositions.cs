/*
 * Holds a snapshot of the autosampler's seven motor positions as notifying float properties and
 * exchanges them with a ten-register block at 0x0081 through Serialize. The syringe and two needle
 * positions go through AsFloat32 with one shared constant. The X, Y and two valve positions go
 * through AsFloat16 with another. StartAddress and Length expose where the block sits, and
 * Serialize's call order must stay aligned with both.
 */
using System.ComponentModel;
using Welnovel.VirtualChromatograph.Common.Helpers;
using Welnovel.VirtualChromatograph.Welratra.Common;
using Welnovel.VirtualChromatograph.Welratra.Helpers;

namespace Welnovel.VirtualChromatograph.Welratra.Autosampler
{
    /// <summary>
    /// Координаты моторов автодозатора
    /// </summary>
    public class AutosamplerMotorPositions : IDevicePart
    {
        #region Поля, события и свойства

        #region
        private const ushort Address = 0x0081;
        /// <summary>
        /// Ten registers: three AsFloat32 calls at two registers each plus four AsFloat16 calls at
        /// one each give 6 + 4 = 10 = 0x000A, assuming that width per call.
        /// </summary>
        private const ushort AreaLength = 0x000A;
        /// <summary>
        /// Backing fields, written only by passing them by ref to PropertyChanged.Raise in the
        /// setters below. Serialize reaches them through the properties, not the fields.
        /// </summary>
        private float _syringeMotorPosition;
        private float _airNeedleMotorPosition;
        private float _injectionNeedleMotorPosition;
        private float _xAxisMotorPosition;
        private float _yAxisMotorPosition;
        private float _syringeValveMotorPosition;
        private float _injectionValveMotorPosition;

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region
        /// <summary>
        /// Line order is register order: the three 32-bit values come first, then the four 16-bit
        /// ones. Inserting a field anywhere moves the values after it to other registers and also
        /// requires raising AreaLength. Each call gets a getter and a setter lambda, letting
        /// StreamWrapper either take the property's value or assign it.
        /// </summary>
        public void Serialize(StreamWrapper stream)
        {
            stream.AsFloat32(() => SyringeMotorPosition, val => SyringeMotorPosition = val, 4027.7F);
            stream.AsFloat32(() => AirNeedleMotorPosition, val => AirNeedleMotorPosition = val, 4027.7F);
            stream.AsFloat32(() => InjectionNeedleMotorPosition, val => InjectionNeedleMotorPosition = val, 4027.7F);
            // X and Y use the same constant as the coordinates in AutosamplerPositions and in
            // MoveTo of AutosamplerCommands, and the two valve positions share it.
            stream.AsFloat16(() => XAxisMotorPosition, val => XAxisMotorPosition = val, 91.5F);
            stream.AsFloat16(() => YAxisMotorPosition, val => YAxisMotorPosition = val, 91.5F);
            stream.AsFloat16(() => SyringeValveMotorPosition, val => SyringeValveMotorPosition = val, 91.5F);
            stream.AsFloat16(() => InjectionValveMotorPosition, val => InjectionValveMotorPosition = val, 91.5F);
        }
        #endregion

        #region
        /// <summary>
        /// Положение мотора шприца в мл
        /// </summary>
        public float SyringeMotorPosition
        {
            get { return _syringeMotorPosition; }
            set { PropertyChanged.Raise(this, "SyringeMotorPosition", value, ref _syringeMotorPosition); }
        }
        #endregion

        #region
        /// <summary>
        /// Положение мотора воздушной иглы в мл
        /// </summary>
        public float AirNeedleMotorPosition
        {
            get { return _airNeedleMotorPosition; }
            set { PropertyChanged.Raise(this, "AirNeedleMotorPosition", value, ref _airNeedleMotorPosition); }
        }
        #endregion

        #region
        /// <summary>
        /// Положение мотора иглы инжектора
        /// </summary>
        public float InjectionNeedleMotorPosition
        {
            get { return _injectionNeedleMotorPosition; }
            set { PropertyChanged.Raise(this, "InjectionNeedleMotorPosition", value, ref _injectionNeedleMotorPosition); }
        }
        #endregion

        #region
        /// <summary>
        /// Мотор положения X в мм
        /// </summary>
        public float XAxisMotorPosition
        {
            get { return _xAxisMotorPosition; }
            set { PropertyChanged.Raise(this, "XAxisMotorPosition", value, ref _xAxisMotorPosition); }
        }
        #endregion

        #region
        /// <summary>
        /// Мотор положения Y в мм
        /// </summary>
        public float YAxisMotorPosition
        {
            get { return _yAxisMotorPosition; }
            set { PropertyChanged.Raise(this, "YAxisMotorPosition", value, ref _yAxisMotorPosition); }
        }
        #endregion

        #region
        /// <summary>
        /// Положение мотора клапана шприца
        /// </summary>
        public float SyringeValveMotorPosition
        {
            get { return _syringeValveMotorPosition; }
            set { PropertyChanged.Raise(this, "SyringeValveMotorPosition", value, ref _syringeValveMotorPosition); }
        }
        #endregion

        #region
        /// <summary>
        /// Положение мотора клапана инжектора
        /// </summary>
        public float InjectionValveMotorPosition
        {
            get { return _injectionValveMotorPosition; }
            set { PropertyChanged.Raise(this, "InjectionValveMotorPosition", value, ref _injectionValveMotorPosition); }
        }
        #endregion


        #region
        /// <summary>
        /// Адрес области координат моторов автодозатора в карте памяти счетчика
        /// </summary>
        public ushort StartAddress
        {
            get { return Address; }
        }
        #endregion

        #region
        /// <summary>
        /// Размер области координат моторов в карте памяти счетчика
        /// </summary>
        public ushort Length
        {
            get { return AreaLength; }
        }
        #endregion

        #endregion
    }
}
