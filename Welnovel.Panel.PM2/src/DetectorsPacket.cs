/*
 * Collects detector settings for the packet with id 0x4C: three Tcd and three Ccd channels, two
 * Ecd currents, a PidLamp and an Fpd800V flag, two background values, and fifteen Adc
 * gain/polarity pairs. The fourteen boolean flags travel together in one 16-bit Sign word, which
 * is assembled from the channel structs and spread back into them. Serialize interleaves the
 * channels in a fixed order and splits the Adc bytes into a run of four and a run of eleven. It
 * raises Updated after a ReaderWrapper pass.
 */
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

using System;

namespace Welnovel.Panel.PM2
{
    public class DetectorsPacket : NotifyPropertyChanged, IPacket<byte>, IBinarySerializable
    {
        private const int Id = 0x4C;

        private static readonly byte MaxLength = new Lazy<byte>(() => new DetectorsPacket().Length()).Value;

        /// <summary>
        /// The channel structs are value types held in arrays, so they are changed by indexing the
        /// array element directly. Copying one into a local and editing it would leave the array
        /// unchanged.
        /// </summary>
        private readonly Tcd[] _tcds = new Tcd[3];

        private bool _pidLamp;

        private readonly Ecd[] _ecds = new Ecd[2];

        private bool _fpd800V;

        private double _fey1Background;

        private double _fey2Background;

        private readonly Ccd[] _ccds = new Ccd[3];

        private readonly Adc[] _adcs = new Adc[15];

        /// <summary>
        /// Returns the live array, so writing to Tcds[i] changes packet state without going through
        /// SetProperty.
        /// </summary>
        public Tcd[] Tcds => _tcds;

        public DetectorsSign Sign
        {
            // Builds the word from zero by chaining SetFlag once per flag. Only indices 0 to 2 of
            // the Tcd and Ccd arrays have bits, which matches their sizes.
            get => ((DetectorsSign)0)
                .SetFlag(DetectorsSign.Tcd1Spiral, _tcds[0].Spiral)
                .SetFlag(DetectorsSign.Tcd1Inversion, _tcds[0].Inversion)
                .SetFlag(DetectorsSign.Tcd2Spiral, _tcds[1].Spiral)
                .SetFlag(DetectorsSign.Tcd2Inversion, _tcds[1].Inversion)
                .SetFlag(DetectorsSign.Tcd3Spiral, _tcds[2].Spiral)
                .SetFlag(DetectorsSign.Tcd3Inversion, _tcds[2].Inversion)
                .SetFlag(DetectorsSign.Ccd1Spiral, _ccds[0].Spiral)
                .SetFlag(DetectorsSign.Ccd1Inversion, _ccds[0].Inversion)
                .SetFlag(DetectorsSign.Ccd2Spiral, _ccds[1].Spiral)
                .SetFlag(DetectorsSign.Ccd2Inversion, _ccds[1].Inversion)
                .SetFlag(DetectorsSign.Ccd3Spiral, _ccds[2].Spiral)
                .SetFlag(DetectorsSign.Ccd3Inversion, _ccds[2].Inversion)
                .SetFlag(DetectorsSign.PidLamp, PidLamp)
                .SetFlag(DetectorsSign.Fpd800V, Fpd800V);
            set
            {
                // Every bit is assigned unconditionally, so any flag missing from value clears the
                // matching boolean.
                _tcds[0].Spiral = value.HasFlag(DetectorsSign.Tcd1Spiral);
                _tcds[0].Inversion = value.HasFlag(DetectorsSign.Tcd1Inversion);
                _tcds[1].Spiral = value.HasFlag(DetectorsSign.Tcd2Spiral);
                _tcds[1].Inversion = value.HasFlag(DetectorsSign.Tcd2Inversion);
                _tcds[2].Spiral = value.HasFlag(DetectorsSign.Tcd3Spiral);
                _tcds[2].Inversion = value.HasFlag(DetectorsSign.Tcd3Inversion);
                _ccds[0].Spiral = value.HasFlag(DetectorsSign.Ccd1Spiral);
                _ccds[0].Inversion = value.HasFlag(DetectorsSign.Ccd1Inversion);
                _ccds[1].Spiral = value.HasFlag(DetectorsSign.Ccd2Spiral);
                _ccds[1].Inversion = value.HasFlag(DetectorsSign.Ccd2Inversion);
                _ccds[2].Spiral = value.HasFlag(DetectorsSign.Ccd3Spiral);
                _ccds[2].Inversion = value.HasFlag(DetectorsSign.Ccd3Inversion);
                // These two go through their own properties and raise their own notifications. The
                // struct flags do not, which is why Sign is announced explicitly below.
                PidLamp = value.HasFlag(DetectorsSign.PidLamp);
                Fpd800V = value.HasFlag(DetectorsSign.Fpd800V);

                RaisePropertyChanged(nameof(Sign));
            }
        }

        public bool PidLamp
        {
            get => _pidLamp;
            set => SetProperty(ref _pidLamp, value);
        }

        public Ecd[] Ecds => _ecds;

        public bool Fpd800V
        {
            get => _fpd800V;
            set => SetProperty(ref _fpd800V, value);
        }

        public double Fey1Background
        {
            get => _fey1Background;
            set => SetProperty(ref _fey1Background, value);
        }

        public double Fey2Background
        {
            get => _fey2Background;
            set => SetProperty(ref _fey2Background, value);
        }

        public Ccd[] Ccds => _ccds;

        public Adc[] Adcs => _adcs;

        public void Serialize(Wrapper wrapper)
        {
            // All fourteen flags share this one 16-bit field. On a read, the Sign setter rebuilds
            // every flag from it.
            wrapper.AsUInt16(() => Sign, sign => Sign = sign);
            wrapper.AsByte(() => _tcds[0].GasType, type => _tcds[0].GasType = type);
            wrapper.AsByte(() => _tcds[1].GasType, type => _tcds[1].GasType = type);
            // Offsets and currents are sent as they are, with no scale factor.
            wrapper.AsUInt16(() => _tcds[0].Offset, d => _tcds[0].Offset = d);
            wrapper.AsUInt16(() => _tcds[1].Offset, d => _tcds[1].Offset = d);
            wrapper.AsUInt16(() => _ecds[0].Current, d => _ecds[0].Current = d);
            wrapper.AsUInt16(() => _ecds[1].Current, d => _ecds[1].Current = d);

            // The first four Adc bytes sit here, between the Ecd currents and the third Tcd. The
            // other eleven come after the last Ccd.
            for (var i = 0; i < 4; i++)
            {
                // A for loop shares one variable across iterations. Without this copy, lambdas run
                // after the loop advances would all see the final index.
                var i1 = i;
                // Polarity goes in the high nibble and Gain in the low nibble: Polarity 1 with
                // Gain 3 gives 0x13. Decoding 0x13 gives Gain 0x13 & 0x0F = 3 and Polarity 0x13 >>
                // 4 = 1.
                wrapper.AsByte(() => ((byte)_adcs[i1].Polarity << 4) | (byte)_adcs[i1].Gain, b =>
                {
                    _adcs[i1].Gain = (Gain)(b & 0x0F);
                    _adcs[i1].Polarity = (Polarity)(b >> 4);
                });
            }

            wrapper.AsByte(() => _tcds[2].GasType, type => _tcds[2].GasType = type);
            wrapper.AsUInt16(() => _tcds[2].Offset, d => _tcds[2].Offset = d);
            // The background is carried in millionths: 0.000123 becomes 123, so the field tops out
            // at 0.065535.
            wrapper.AsUInt16(() => Fey1Background * 1e6, d => Fey1Background = d / 1e6);
            wrapper.AsByte(() => _ccds[0].GasType, type => _ccds[0].GasType = type);
            wrapper.AsUInt16(() => _ccds[0].Offset, d => _ccds[0].Offset = d);
            wrapper.AsUInt16(() => Fey2Background * 1e6, d => Fey2Background = d / 1e6);
            wrapper.AsByte(() => _ccds[1].GasType, type => _ccds[1].GasType = type);
            wrapper.AsUInt16(() => _ccds[1].Offset, d => _ccds[1].Offset = d);
            wrapper.AsByte(() => _ccds[2].GasType, type => _ccds[2].GasType = type);
            wrapper.AsUInt16(() => _ccds[2].Offset, d => _ccds[2].Offset = d);

            // Resumes the Adc array at index 4, so each of the fifteen entries is covered exactly
            // once.
            for (var i = 4; i < 15; i++)
            {
                var i1 = i;
                wrapper.AsByte(() => ((byte)_adcs[i1].Polarity << 4) | (byte)_adcs[i1].Gain, b =>
                {
                    _adcs[i1].Gain = (Gain)(b & 0x0F);
                    _adcs[i1].Polarity = (Polarity)(b >> 4);
                });
            }

            if (wrapper is ReaderWrapper) PacketHelper.RaiseUpdated(Updated, this);
        }

        public event EventHandler Updated;

        byte IPacket<byte>.Id => Id;

        byte IPacket<byte>.MaxLength => MaxLength;

        /// <summary>
        /// Tcd and Ccd hold the same four members. GasType and Offset are serialized on their own,
        /// while Spiral and Inversion travel only inside Sign.
        /// </summary>
        public struct Tcd
        {
            public DetectorGasType GasType
            {
                get;
                set;
            }

            public double Offset
            {
                get;
                set;
            }

            public bool Spiral
            {
                get;
                set;
            }

            public bool Inversion
            {
                get;
                set;
            }
        }

        public struct Ecd
        {
            public double Current
            {
                get;
                set;
            }
        }

        public struct Ccd
        {
            public DetectorGasType GasType
            {
                get;
                set;
            }

            public double Offset
            {
                get;
                set;
            }

            public bool Spiral
            {
                get;
                set;
            }

            public bool Inversion
            {
                get;
                set;
            }
        }

        public struct Adc
        {
            public Polarity Polarity
            {
                get;
                set;
            }

            public Gain Gain
            {
                get;
                set;
            }
        }
    }
}
