/*
 * Carries solvent and waste level readings for one autosampler in a 12-byte body: the autosampler
 * byte, ten level bytes named A0 to W3, and one unused byte. Each level is stored as a double and
 * goes over the wire as the value times ten plus Offset, so byte 128 stands for zero. The
 * autosampler byte is the extra key: IsEqualsWith compares it, and SelectPacket peeks at it on an
 * incoming body to choose which stored instance reads the rest, so each autosampler keeps a
 * separate packet.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia {
    public class SolventWasteStatusNotificationPacket : PacketBase, IExtraIdPacket {

        /// <summary>
        /// Centring the encoding on 128 lets negative levels fit in an unsigned byte: 2.0 is sent
        /// as 148 and -1.0 as 118. Reading reverses it, so (148 - 128) / 10 gives 2.
        /// </summary>
        private const int Offset = 128;

        public const string AutoSamplerPropertyName = "AutoSampler";
        private AutoSamplerNumber _autoSampler;
        public const string A0PropertyName = "A0";
        private double _a0;
        public const string A1PropertyName = "A1";
        private double _a1;
        public const string A2PropertyName = "A2";
        private double _a2;
        public const string B0PropertyName = "B0";
        private double _b0;
        public const string B1PropertyName = "B1";
        private double _b1;
        public const string B2PropertyName = "B2";
        private double _b2;
        public const string W0PropertyName = "W0";
        private double _w0;
        public const string W1PropertyName = "W1";
        private double _w1;
        public const string W2PropertyName = "W2";
        private double _w2;
        public const string W3PropertyName = "W3";
        private double _w3;

        /// <summary>
        /// P is the same as in AsSequenceStatusNotificationPacket; only C differs between the two.
        /// </summary>
        protected override byte P { get { return 0x0B; } }
        protected override byte C { get { return 0x84; } }

        public override void Serialize(Wrapper wrapper) {
            wrapper.AsByte(
                () => (byte) AutoSampler,
                b => AutoSampler = (AutoSamplerNumber) b);

            // The ten level fields share one encoding and a fixed order: A0 to A2, B0 to B2, then
            // W0 to W3. Reordering the calls changes which byte lands in which property.
            wrapper.AsByte(
                () => A0 * 10 + Offset,
                b => A0 = (b - Offset)/10);
            wrapper.AsByte(
                () => A1 * 10 + Offset,
                b => A1 = (b - Offset)/10);
            wrapper.AsByte(
                () => A2 * 10 + Offset,
                b => A2 = (b - Offset)/10);

            wrapper.AsByte(
                () => B0 * 10 + Offset,
                b => B0 = (b - Offset)/10);
            wrapper.AsByte(
                () => B1 * 10 + Offset,
                b => B1 = (b - Offset)/10);
            wrapper.AsByte(
                () => B2 * 10 + Offset,
                b => B2 = (b - Offset)/10);

            wrapper.AsByte(
                () => W0 * 10 + Offset,
                b => W0 = (b - Offset)/10);
            wrapper.AsByte(
                () => W1 * 10 + Offset,
                b => W1 = (b - Offset)/10);
            wrapper.AsByte(
                () => W2 * 10 + Offset,
                b => W2 = (b - Offset)/10);
            wrapper.AsByte(
                () => W3 * 10 + Offset,
                b => W3 = (b - Offset)/10);

            // Pads the body to 12 bytes after the ten levels.
            wrapper.Skip(1);

            // Raised only after reading, once all eleven fields have been assigned.
            if (wrapper is ReaderWrapper) {
                RaiseUpdated();
            }
        }

        public AutoSamplerNumber AutoSampler {
            get { return _autoSampler; }
            set { SetProperty(ref _autoSampler, value, AutoSamplerPropertyName); }
        }

        public double A0 {
            get { return _a0; }
            set { SetProperty(ref _a0, value, A0PropertyName); }
        }

        public double A1 {
            get { return _a1; }
            set { SetProperty(ref _a1, value, A1PropertyName); }
        }

        public double A2 {
            get { return _a2; }
            set { SetProperty(ref _a2, value, A2PropertyName); }
        }

        public double B0 {
            get { return _b0; }
            set { SetProperty(ref _b0, value, B0PropertyName); }
        }

        public double B1 {
            get { return _b1; }
            set { SetProperty(ref _b1, value, B1PropertyName); }
        }

        public double B2 {
            get { return _b2; }
            set { SetProperty(ref _b2, value, B2PropertyName); }
        }

        public double W0 {
            get { return _w0; }
            set { SetProperty(ref _w0, value, W0PropertyName); }
        }

        public double W1 {
            get { return _w1; }
            set { SetProperty(ref _w1, value, W1PropertyName); }
        }

        public double W2 {
            get { return _w2; }
            set { SetProperty(ref _w2, value, W2PropertyName); }
        }

        public double W3 {
            get { return _w3; }
            set { SetProperty(ref _w3, value, W3PropertyName); }
        }

        public bool IsEqualsWith(IPacket packet)
        {
            var p = packet as SolventWasteStatusNotificationPacket;
            // Levels are ignored, so two packets for the same autosampler match whatever their
            // readings.
            return p != null && p.AutoSampler == AutoSampler;
        }

        public IPacket SelectPacket(IEnumerable<IPacket> source, Wrapper wrapper) {
            // Front is only the starting value; the peeked byte, cast unchecked to
            // AutoSamplerNumber, replaces it when the wrapper reads.
            var autoSampler = AutoSamplerNumber.Front;
            wrapper.AsByte(() => 0, b => autoSampler = (AutoSamplerNumber) b);
            // Back(1) rewinds past the peeked byte so the selected packet reads its AutoSampler
            // itself; if no stored packet has that autosampler, the result is null.
            wrapper.Back(1);

            return source.OfType<SolventWasteStatusNotificationPacket>().FirstOrDefault(p => p.AutoSampler == autoSampler);
        }
    }
}
