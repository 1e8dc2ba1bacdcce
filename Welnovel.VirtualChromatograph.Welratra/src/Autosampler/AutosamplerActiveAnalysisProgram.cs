/*
 * Holds the autosampler's active analysis program as a set of notifying properties and converts it
 * to and from a block of Modbus registers. AddressSpace wraps a byte buffer of Length*2 bytes in a
 * ReadWrapper or WriteWrapper and passes it to Serialize, so one method handles both directions.
 * Every property setter goes through Raise. AddressSpace handles the resulting change by
 * serializing the whole part again. While AddressSpace.Update fills the part, its flag keeps those
 * changes from being written back.
 */
using System.ComponentModel;

using Welnovel.VirtualChromatograph.Common.Attributes;
using Welnovel.VirtualChromatograph.Common.Helpers;
using Welnovel.VirtualChromatograph.Welratra.Common;

namespace Welnovel.VirtualChromatograph.Welratra.Autosampler
{
    /// <summary>
    /// Local copy of the active analysis program, read from the input registers starting at 0x90.
    /// </summary>
    public class AutosamplerActiveAnalysisProgram : IDevicePart
    {
        /// <summary>
        /// These backing fields are passed by ref to Raise, which stores the new value. Assigning
        /// them directly skips Raise, so AddressSpace would never see the change.
        /// </summary>
        private int _activeAnalysisProgram;
        private float _injectionNeedleDepth;
        private float _airNeedleDepth;
        private float _waitTime;
        private float _injectionVolume;
        private float _analysisTime;
        private float _sampleRackTemperature;
        private ushort _washProgram;
        private float _syringeSpeedSample;
        private float _syringeSpeedWash;
        
        /// <summary>
        /// AddressSpace attaches one handler here. On every raised change it rebuilds the buffer
        /// from all fields, not only the one that changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The same calls read or write depending on the wrapper type. Their order and widths
        /// define the register layout, so they must match the device and Length. The third argument
        /// is a per-field factor passed to the wrapper.
        /// </summary>
        public void Serialize(Helpers.StreamWrapper stream)
        {
            // When reading, each setter fires as soon as its own field is decoded. Listeners can
            // therefore see a partly updated program until Serialize returns.
            stream.AsUInt32(() => ActiveAnalysisProgram, val => ActiveAnalysisProgram = val);
            // Only the two needle depths use the 32-bit float form. The other scaled values use
            // the 16-bit form, each with its own factor.
            stream.AsFloat32(() => InjectionNeedleDepth, val => InjectionNeedleDepth = val, 4027.7f);
            stream.AsFloat32(() => AirNeedleDepth, val => AirNeedleDepth = val, 4027.7f);
            stream.AsFloat16(() => WaitTime, val => WaitTime = val, 10f);
            stream.AsFloat16(() => InjectionVolume, val => InjectionVolume = val, 10f);
            stream.AsFloat16(() => AnalysisTime, val => AnalysisTime = val, 10f);
            stream.AsFloat16(() => SampleRackTemperature, val => SampleRackTemperature = val, 10f);
            // WashProgram is copied as a plain 16-bit value with no factor applied.
            stream.AsUInt16(() => WashProgram, val => WashProgram = val);
            // Both syringe speeds take their factor from Consts.PercentsCoeff, so changing that
            // constant changes the scaling of both together.
            stream.AsFloat16(() => SyringeSpeedSample, val => SyringeSpeedSample = val, Consts.PercentsCoeff);
            stream.AsFloat16(() => SyringeSpeedWash, val => SyringeSpeedWash = val, Consts.PercentsCoeff);
        }

        [ModeParameter]
        public int ActiveAnalysisProgram
        {
            get { return _activeAnalysisProgram; }
            set { PropertyChanged.Raise(this, "ActiveAnalysisProgram", value, ref _activeAnalysisProgram); }
        }

        [ModeParameter]
        public float InjectionNeedleDepth
        {
            get { return _injectionNeedleDepth; }
            set { PropertyChanged.Raise(this, "InjectionNeedleDepth", value, ref _injectionNeedleDepth); }
        }

        [ModeParameter]
        public float AirNeedleDepth
        {
            get { return _airNeedleDepth; }
            set { PropertyChanged.Raise(this, "AirNeedleDepth", value, ref _airNeedleDepth); }
        }

        [ModeParameter]
        public float WaitTime
        {
            get { return _waitTime; }
            set { PropertyChanged.Raise(this, "WaitTime", value, ref _waitTime); }
        }

        [ModeParameter]
        public float InjectionVolume
        {
            get { return _injectionVolume; }
            set { PropertyChanged.Raise(this, "InjectionVolume", value, ref _injectionVolume); }
        }

        [ModeParameter]
        public float AnalysisTime
        {
            get { return _analysisTime; }
            set { PropertyChanged.Raise(this, "AnalysisTime", value, ref _analysisTime); }
        }

        [ModeParameter]
        public float SampleRackTemperature
        {
            get { return _sampleRackTemperature; }
            set { PropertyChanged.Raise(this, "SampleRackTemperature", value, ref _sampleRackTemperature); }
        }

        [ModeParameter]
        public ushort WashProgram
        {
            get { return _washProgram; }
            set { PropertyChanged.Raise(this, "WashProgram", value, ref _washProgram); }
        }

        [ModeParameter]
        public float SyringeSpeedSample
        {
            get { return _syringeSpeedSample; }
            set { PropertyChanged.Raise(this, "SyringeSpeedSample", value, ref _syringeSpeedSample); }
        }

        [ModeParameter]
        public float SyringeSpeedWash
        {
            get { return _syringeSpeedWash; }
            set { PropertyChanged.Raise(this, "SyringeSpeedWash", value, ref _syringeSpeedWash); }
        }

        #region Implementation of IDevicePart

        [IgnoreParameter]
        public ushort StartAddress
        {
            // StartAddress and Length together fix the register range that AddressSpace reads and
            // writes. The first field in Serialize sits at this address.
            get { return 0x90; }
        }

        [IgnoreParameter]
        public ushort Length
        {
            // AddressSpace sizes its buffer and its read/write requests from this register count.
            get { return 0x0E; }
        }

        #endregion
    }
}
