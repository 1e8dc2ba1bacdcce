/*
 * Holds the autosampler's device parameters: syringe volume and scale length, needle inlet depths
 * for each vial type, carriage, needle and syringe speeds, delays, volumes and a start-mode flag.
 * Each one is a property that raises PropertyChanged on change, with one exception. Serialize
 * walks all but one of these properties in a fixed order through a StreamWrapper. It gives each
 * property a getter and a setter lambda, so the wrapper can either take the current value or
 * assign an incoming one through the notifying setter.
 */
using System.ComponentModel;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2
{
    /// <summary>
    /// 进样器初始参数
    /// </summary>
    public class AutoSamplerConfiguration : ILasConfiguration, INotifyPropertyChanged
    {
        /// <summary>
        /// Unsigned 16-bit, so 0 to 65535; it is the first field Serialize handles, through
        /// AsUInt16.
        /// </summary>
        public ushort DeviceSyringeVolume
        {
            get { return _deviceSyringeVolume; }
            // The setter hands the helper the event, this object, the property name, the new value
            // and the backing field by ref, so the helper can store the value and notify in one
            // call; the name string must match the property name exactly or listeners that filter
            // by name miss the change.
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceSyringeVolume", value, ref _deviceSyringeVolume); }
        }

        /// <summary>
        /// Like every float in Serialize it goes through AsFloat32 with the same extra 10f
        /// argument, and a new float field following this pattern passes it too.
        /// </summary>
        public float DeviceSyringeScaleLength
        {
            get { return _deviceSyringeScaleLength; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceSyringeScaleLength", value, ref _deviceSyringeScaleLength); }
        }

        /// <summary>
        /// 细针扎样品小瓶深度
        /// </summary>
        public float DeviceThinNeedleTapInletDepth
        {
            // Third field in Serialize, right after the scale length.
            get { return _deviceThinNeedleTapInletDepth; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceThinNeedleTapInletDepth", value, ref _deviceThinNeedleTapInletDepth); }
        }

        /// <summary>
        /// The only backing field here with an initializer, so a new instance starts at 1 while
        /// every other numeric parameter starts at 0 and HardwareStart at false.
        /// </summary>
        private float _deviceThinNeedleTapInletDistance = 1;

        /// <summary>
        /// Its setter assigns the field directly, so changing it raises no PropertyChanged, and
        /// Serialize has no call for it, so its value is not carried through the stream.
        /// </summary>
        public float DeviceThinNeedleTapInletDistance
        {
            get { return _deviceThinNeedleTapInletDistance; }
            set { _deviceThinNeedleTapInletDistance = value; }
        }

        /// <summary>
        /// 粗针扎清洗瓶深度
        /// </summary>
        public float DeviceThickNeedleWashingPortInletDepth
        {
            // The six inlet depths pair thick and thin needle for the washing port, sample vial
            // and solvent vial, and Serialize handles them in this declaration order, thick before
            // thin each time.
            get { return _deviceThickNeedleWashingPortInletDepth; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceThickNeedleWashingPortInletDepth", value, ref _deviceThickNeedleWashingPortInletDepth); }
        }

        /// <summary>
        /// 细针扎清洗瓶深度
        /// </summary>
        public float DeviceThinNeedleWashingPortInletDepth
        {
            get { return _deviceThinNeedleWashingPortInletDepth; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceThinNeedleWashingPortInletDepth", value, ref _deviceThinNeedleWashingPortInletDepth); }
        }

        /// <summary>
        /// 粗针扎样品瓶深度
        /// </summary>
        public float DeviceThickNeedleSampleVialInletDepth
        {
            get { return _deviceThickNeedleSampleVialInletDepth; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceThickNeedleSampleVialInletDepth", value, ref _deviceThickNeedleSampleVialInletDepth); }
        }

        /// <summary>
        /// 细针扎样品瓶深度
        /// </summary>
        public float DeviceThinNeedleSampleVialInletDepth
        {
            get { return _deviceThinNeedleSampleVialInletDepth; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceThinNeedleSampleVialInletDepth", value, ref _deviceThinNeedleSampleVialInletDepth); }
        }

        /// <summary>
        /// 粗针扎溶剂瓶深度
        /// </summary>
        public float DeviceThickNeedleSolventVialInletDepth
        {
            get { return _deviceThickNeedleSolventVialInletDepth; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceThickNeedleSolventVialInletDepth", value, ref _deviceThickNeedleSolventVialInletDepth); }
        }

        /// <summary>
        /// 细针扎溶剂瓶深度
        /// </summary>
        public float DeviceThinNeedleSolventVialInletDepth
        {
            get { return _deviceThinNeedleSolventVialInletDepth; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceThinNeedleSolventVialInletDepth", value, ref _deviceThinNeedleSolventVialInletDepth); }
        }

        /// <summary>
        /// The four speeds are bytes, so each is limited to 0 to 255 and travels as one byte; an
        /// int like 300 only fits after an unchecked cast, which wraps it to 44.
        /// </summary>
        public byte DeviceCarriageSpeed
        {
            get { return _deviceCarriageSpeed; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceCarriageSpeed", value, ref _deviceCarriageSpeed); }
        }

        public byte DeviceNeedleSpeed
        {
            get { return _deviceNeedleSpeed; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceNeedleSpeed", value, ref _deviceNeedleSpeed); }
        }

        public byte DeviceSyringeAnalysisSpeed
        {
            get { return _deviceSyringeAnalysisSpeed; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceSyringeAnalysisSpeed", value, ref _deviceSyringeAnalysisSpeed); }
        }

        public byte DeviceSyringeWashingSpeed
        {
            get { return _deviceSyringeWashingSpeed; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceSyringeWashingSpeed", value, ref _deviceSyringeWashingSpeed); }
        }

        /// <summary>
        /// Float written right after the four speed bytes and before the overflow coefficient.
        /// </summary>
        public float DeviceEmptyVolume
        {
            get { return _deviceEmptyVolume; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceEmptyVolume", value, ref _deviceEmptyVolume); }
        }

        /// <summary>
        /// 溢出系数
        /// </summary>
        public float DeviceOverflowCoefficient
        {
            get { return _deviceOverflowCoefficient; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceOverflowCoefficient", value, ref _deviceOverflowCoefficient); }
        }

        /// <summary>
        /// Byte delays, 0 to 255; the two delays sit between the overflow coefficient and the
        /// additional volume in the stream.
        /// </summary>
        public byte DeviceInjectionDelay
        {
            get { return _deviceInjectionDelay; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceInjectionDelay", value, ref _deviceInjectionDelay); }
        }

        public byte DeviceSelectionDelay
        {
            get { return _deviceSelectionDelay; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceSelectionDelay", value, ref _deviceSelectionDelay); }
        }

        public float DeviceAdditionalVolume
        {
            get { return _deviceAdditionalVolume; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceAdditionalVolume", value, ref _deviceAdditionalVolume); }
        }

        /// <summary>
        /// A ushort, unlike the float volumes around it, and besides DeviceSyringeVolume the only
        /// field that goes through AsUInt16.
        /// </summary>
        public ushort DeviceLoopVolume
        {
            get { return _deviceLoopVolume; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceLoopVolume", value, ref _deviceLoopVolume); }
        }

        public float DeviceAirSegment
        {
            get { return _deviceAirSegment; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceAirSegment", value, ref _deviceAirSegment); }
        }

        /// <summary>
        /// 自动/手动
        /// </summary>
        public bool HardwareStart
        {
            // The only bool in this configuration and the last field Serialize handles.
            get { return _hardwareStart; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "HardwareStart", value, ref _hardwareStart); }
        }

        /// <summary>
        /// Null until a listener subscribes; each setter passes the event's current delegate to the
        /// helper, so a listener added later is included from the next set on.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The call order is the record layout: inserting, removing or reordering a call shifts
        /// every field after it and breaks agreement with data laid out in the present order.
        /// </summary>
        public void Serialize(StreamWrapper stream)
        {
            // The getter and setter lambdas name the same property, so incoming values pass
            // through the notifying setter rather than the backing field.
            stream.AsUInt16(() => DeviceSyringeVolume, val => DeviceSyringeVolume = val);
            stream.AsFloat32(() => DeviceSyringeScaleLength, val => DeviceSyringeScaleLength = val, 10f);
            stream.AsFloat32(() => DeviceThinNeedleTapInletDepth, val => DeviceThinNeedleTapInletDepth = val, 10f);
            stream.AsFloat32(() => DeviceThickNeedleWashingPortInletDepth, val => DeviceThickNeedleWashingPortInletDepth = val, 10f);
            stream.AsFloat32(() => DeviceThinNeedleWashingPortInletDepth, val => DeviceThinNeedleWashingPortInletDepth = val, 10f);
            stream.AsFloat32(() => DeviceThickNeedleSampleVialInletDepth, val => DeviceThickNeedleSampleVialInletDepth = val, 10f);
            stream.AsFloat32(() => DeviceThinNeedleSampleVialInletDepth, val => DeviceThinNeedleSampleVialInletDepth = val, 10f);
            stream.AsFloat32(() => DeviceThickNeedleSolventVialInletDepth, val => DeviceThickNeedleSolventVialInletDepth = val, 10f);
            stream.AsFloat32(() => DeviceThinNeedleSolventVialInletDepth, val => DeviceThinNeedleSolventVialInletDepth = val, 10f);
            // Block-bodied setter lambdas behave the same as the expression-bodied ones above; the
            // four speed bytes follow the eight float dimensions.
            stream.AsByte(() => DeviceCarriageSpeed, val => { DeviceCarriageSpeed = val; });
            stream.AsByte(() => DeviceNeedleSpeed, val => { DeviceNeedleSpeed = val; });
            stream.AsByte(() => DeviceSyringeAnalysisSpeed, val => { DeviceSyringeAnalysisSpeed = val; });
            stream.AsByte(() => DeviceSyringeWashingSpeed, val => { DeviceSyringeWashingSpeed = val; });
            stream.AsFloat32(() => DeviceEmptyVolume, val => DeviceEmptyVolume = val, 10f);
            stream.AsFloat32(() => DeviceOverflowCoefficient, val => DeviceOverflowCoefficient = val, 10f);
            stream.AsByte(() => DeviceInjectionDelay, val => { DeviceInjectionDelay = val; });
            stream.AsByte(() => DeviceSelectionDelay, val => { DeviceSelectionDelay = val; });
            stream.AsFloat32(() => DeviceAdditionalVolume, val => DeviceAdditionalVolume = val, 10f);
            stream.AsUInt16(() => DeviceLoopVolume, val => DeviceLoopVolume = val);
            stream.AsFloat32(() => DeviceAirSegment, val => DeviceAirSegment = val, 10f);
            // Last field; anything appended to the record belongs after this call.
            stream.AsBool(() => HardwareStart, val => HardwareStart = val);
        }

        /// <summary>
        /// Backing fields change only by ref through the helper in the setters, apart from the tap
        /// inlet distance field, which is assigned directly.
        /// </summary>
        private ushort _deviceSyringeVolume;

        private float _deviceSyringeScaleLength;

        /// <summary>
        /// 细针扎样品小瓶深度
        /// </summary>
        private float _deviceThinNeedleTapInletDepth;

        /// <summary>
        /// 粗针扎清洗瓶深度
        /// </summary>
        private float _deviceThickNeedleWashingPortInletDepth;

        /// <summary>
        /// 细针扎清洗瓶深度
        /// </summary>
        private float _deviceThinNeedleWashingPortInletDepth;

        /// <summary>
        /// 粗针扎样品瓶深度
        /// </summary>
        private float _deviceThickNeedleSampleVialInletDepth;

        /// <summary>
        /// 细针扎样品瓶深度
        /// </summary>
        private float _deviceThinNeedleSampleVialInletDepth;

        /// <summary>
        /// 粗针扎溶剂瓶深度
        /// </summary>
        private float _deviceThickNeedleSolventVialInletDepth;

        /// <summary>
        /// 细针扎溶剂瓶深度
        /// </summary>
        private float _deviceThinNeedleSolventVialInletDepth;

        private byte _deviceCarriageSpeed;

        private byte _deviceNeedleSpeed;

        private byte _deviceSyringeAnalysisSpeed;

        private byte _deviceSyringeWashingSpeed;

        private float _deviceEmptyVolume;

        /// <summary>
        /// 溢出系数
        /// </summary>
        private float _deviceOverflowCoefficient;

        private byte _deviceInjectionDelay;

        private byte _deviceSelectionDelay;

        private float _deviceAdditionalVolume;

        private ushort _deviceLoopVolume;

        private float _deviceAirSegment;

        /// <summary>
        /// 自动/手动
        /// </summary>
        private bool _hardwareStart;
    }
}
