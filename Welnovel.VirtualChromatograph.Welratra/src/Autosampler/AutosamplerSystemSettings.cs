/*
 * Holds the autosampler's system configuration as an eleven-unit block at 0x185. It covers vial
 * sensor depth and use, air and transfer segments, extra volume, impulse length, liquid wait time,
 * sample loop volume, syringe type and rack count. Serialize moves the values through a
 * StreamWrapper in its own fixed order, which differs from the order the properties are declared
 * in, so Serialize, not the property list, defines the layout. Each setter reports through the
 * shared PropertyChanged event via Raise. Every data property is marked ConfigParameter, while the
 * address and length are marked IgnoreParameter.
 */
using Welnovel.VirtualChromatograph.Common.Attributes;
using System.ComponentModel;
using Welnovel.VirtualChromatograph.Common.Helpers;
using Welnovel.VirtualChromatograph.Welratra.Common;
using Welnovel.VirtualChromatograph.Welratra.Helpers;

namespace Welnovel.VirtualChromatograph.Welratra.Autosampler
{
    public class AutosamplerSystemSettings : IDevicePart, INotifyPropertyChanged
    {
        #region Fields

        private float _vialSensorDepth;
        private float _airSegment;
        private int _liquidWaitTime;
        private float _transferSegment;
        private float _extraVolume;
        private float _impulseLength;
        private int _sampleLoopVolume;
        private SyringeType _syringeType;
        private int _availableRackNumber;
        private bool _useVialSensor;
        private float _sampleTemperature;

        private const ushort Address = 0x185;

        private const ushort AreaLength = 0x0b;

        #endregion

        #region Properties

        public event PropertyChangedEventHandler PropertyChanged;

        public void Serialize(StreamWrapper stream)
        {
            // Depth is the only 32-bit float here and uses Consts.DepthCoef rather than
            // DecimalCoef. Counting it as two units plus nine single-unit calls gives 11, the
            // Length of 0x0b.
            stream.AsFloat32(() => VialSensorDepth, val => VialSensorDepth = val, Consts.DepthCoef);
            // Air segment, transfer segment, extra volume and impulse length all use the 16-bit
            // float form with Consts.DecimalCoef (10) as the coefficient.
            stream.AsFloat16(() => AirSegment, val => AirSegment = val, Consts.DecimalCoef);
            stream.AsUInt16(() => LiquidWaitTime, val => LiquidWaitTime = val);
            stream.AsFloat16(() => TransferSegment, val => TransferSegment = val, Consts.DecimalCoef);
            stream.AsFloat16(() => ExtraVolume, val => ExtraVolume = val, Consts.DecimalCoef);
            stream.AsFloat16(() => ImpulseLength, val => ImpulseLength = val, Consts.DecimalCoef);
            stream.AsUInt16(() => SampleLoopVolume, val => SampleLoopVolume = val);
            // UseVialSensor comes before SyringeType here even though the properties are declared
            // the other way round; swapping these calls would swap their slots in the block.
            stream.AsBool(() => UseVialSensor, val => UseVialSensor = val);
            // SyringeType goes through AsEnum. BigDrive and SmallDrive take the default enum
            // numbers 0 and 1, so reordering the enum members changes which number each maps to.
            stream.AsEnum(() => SyringeType, val => SyringeType = val);
            stream.AsUInt16(() => AvailableRackNumber, val => AvailableRackNumber = val);
        }

        [IgnoreParameter]
        public ushort StartAddress => 0x185;

        [IgnoreParameter]
        public ushort Length => 0x0b;

        #region Props of AutosamplerSystemSettings

        [ConfigParameter]
        public float VialSensorDepth
        {
            get { return _vialSensorDepth; }
            set { this.Raise(PropertyChanged, () => VialSensorDepth, value, ref _vialSensorDepth); }
        }

        [ConfigParameter]
        public float AirSegment
        {
            get { return _airSegment; }
            set { this.Raise(PropertyChanged, () => AirSegment, value, ref _airSegment); }
        }

        [ConfigParameter]
        public int LiquidWaitTime
        {
            get { return _liquidWaitTime; }
            set { this.Raise(PropertyChanged, () => LiquidWaitTime, value, ref _liquidWaitTime); }
        }

        [ConfigParameter]
        public float TransferSegment
        {
            get { return _transferSegment; }
            set { this.Raise(PropertyChanged, () => TransferSegment, value, ref _transferSegment); }
        }

        [ConfigParameter]
        public float ExtraVolume
        {
            get { return _extraVolume; }
            set { this.Raise(PropertyChanged, () => ExtraVolume, value, ref _extraVolume); }
        }

        [ConfigParameter]
        public float ImpulseLength
        {
            get { return _impulseLength; }
            set { this.Raise(PropertyChanged, () => ImpulseLength, value, ref _impulseLength); }
        }

        [ConfigParameter]
        public int SampleLoopVolume
        {
            get { return _sampleLoopVolume; }
            set { this.Raise(PropertyChanged, () => SampleLoopVolume, value, ref _sampleLoopVolume); }
        }

        [ConfigParameter]
        public SyringeType SyringeType
        {
            get { return _syringeType; }
            set { this.Raise(PropertyChanged, () => SyringeType, value, ref _syringeType); }
        }

        [ConfigParameter]
        public int AvailableRackNumber
        {
            get { return _availableRackNumber; }
            set { this.Raise(PropertyChanged, () => AvailableRackNumber, value, ref _availableRackNumber); }
        }

        [ConfigParameter]
        public bool UseVialSensor
        {
            get { return _useVialSensor; }
            set { this.Raise(PropertyChanged, () => UseVialSensor, value, ref _useVialSensor); }
        }

        /// <summary>
        /// SampleTemperature has no call in Serialize, so it takes no slot in the block and is not
        /// counted in Length.
        /// </summary>
        [ConfigParameter]
        public float SampleTemperature
        {
            get { return _sampleTemperature; }
            set { this.Raise(PropertyChanged, () => SampleTemperature, value, ref _sampleTemperature); }
        }

        #endregion

        #endregion
    }
}
