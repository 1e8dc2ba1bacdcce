/*
 * Maps a method setup body for one autosampler: an autosampler byte and a method number byte, then
 * four air-gap volumes, each sent as a 16-bit count of tenths, padded to 12 bytes. After a read it
 * raises an update. One instance can be held per autosampler. SelectPacket peeks the first body
 * byte and returns the instance whose Autosampler matches, leaving the read position where it was.
 */
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Panel.MelsaNia
{
    public class AsMethodSetup25 : PacketBase, IExtraIdPacket, IAutosamplerPacket, IBinarySerializable
    {
        protected override byte P { get { return 0x0B; } }
        protected override byte C { get { return 0x25; } }

        public override void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(
                () => (byte) Autosampler,
                b => Autosampler = (AutoSamplerNumber) b);
            wrapper.AsByte(() => MethodNumber, b => MethodNumber = b);
            // Volumes travel as tenths: 12.3 is sent as 123, and a read value of 123 becomes 12.3
            // through the double division. The 16-bit field caps a volume at 6553.5.
            wrapper.AsUInt16(
                () => AirgapVolume*10,
                b => AirgapVolume = b*1.0/10);
            wrapper.AsUInt16(
                () => L1AirgapVolume*10,
                b => L1AirgapVolume = b*1.0/10);
            wrapper.AsUInt16(
                () => L2AirgapVolume*10,
                b => L2AirgapVolume = b*1.0/10);
            wrapper.AsUInt16(
                () => L3AirgapVolume*10,
                b => L3AirgapVolume = b*1.0/10);

            // One byte, one byte, four times two bytes, plus these two, keep the body at 12 bytes.
            wrapper.Skip(2);

            if (wrapper is ReaderWrapper)
            {
                RaiseUpdated();
            }
        }

        public const string AutoSamplerPropertyName = "Autosampler";

        private AutoSamplerNumber _autoSampler;

        public AutoSamplerNumber Autosampler
        {
            get { return _autoSampler; }
            set { SetProperty(ref _autoSampler, value, AutoSamplerPropertyName); }
        }

        public const string MethodNumberPropertyName = "MethodNumber";

        private byte _methodNumber;

        public byte MethodNumber
        {
            get { return _methodNumber; }
            set { SetProperty(ref _methodNumber, value, MethodNumberPropertyName); }
        }

        public const string AirgapVolumePropertyName = "AirgapVolume";

        private double _airgapVolume;

        public double AirgapVolume
        {
            get { return _airgapVolume; }
            set { SetProperty(ref _airgapVolume, value, AirgapVolumePropertyName); }
        }

        public const string L1AirgapVolumePropertyName = "L1AirgapVolume";

        private double _l1AirgapVolume;

        public double L1AirgapVolume
        {
            get { return _l1AirgapVolume; }
            set { SetProperty(ref _l1AirgapVolume, value, L1AirgapVolumePropertyName); }
        }

        public const string L2AirgapVolumePropertyName = "L2AirgapVolume";

        private double _l2AirgapVolume;

        public double L2AirgapVolume
        {
            get { return _l2AirgapVolume; }
            set { SetProperty(ref _l2AirgapVolume, value, L2AirgapVolumePropertyName); }
        }

        public const string L3AirgapVolumePropertyName = "L3AirgapVolume";

        private double _l3AirgapVolume;

        public double L3AirgapVolume
        {
            get { return _l3AirgapVolume; }
            set { SetProperty(ref _l3AirgapVolume, value, L3AirgapVolumePropertyName); }
        }

        public IPacket SelectPacket(IEnumerable<IPacket> source, Wrapper wrapper)
        {
            // Front is only a starting value; the read below replaces it with the first byte of
            // the body.
            var autosampler = AutoSamplerNumber.Front;
            wrapper.AsByte(() => 0x00, b => autosampler = (AutoSamplerNumber) b);
            // Steps back over the peeked byte so that the chosen packet's Serialize starts at the
            // autosampler field; the result is null if no held packet matches.
            wrapper.Back(1);

            return source.OfType<AsMethodSetup25>().FirstOrDefault(p => p.Autosampler == autosampler);
        }

        /// <summary>
        /// Always throws NotSupportedException, so instances cannot be compared through this
        /// method.
        /// </summary>
        public bool IsEqualsWith(IPacket packet)
        {
            throw new System.NotSupportedException();
        }
    }
}
