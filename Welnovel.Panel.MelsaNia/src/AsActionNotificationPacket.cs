/*
 * Models a 12-byte notification body holding an autosampler number and a control byte. One
 * Serialize method handles both directions: the first delegate of each field gives the value and
 * the second stores it. SelectPacket lets a caller choose, among packets already held, the
 * instance for the autosampler named in the incoming bytes, without moving the read position.
 */
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Panel.MelsaNia
{
    public class AsActionNotificationPacket : PacketBase, IExtraIdPacket, IBinarySerializable
    {
        protected override byte P { get { return 0x0B; } }

        protected override byte C { get { return 0x81; } }

        public override void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => (byte) AutoSampler, b => AutoSampler = (AutoSamplerNumber) b);
            wrapper.AsByte(() => ControlValue, b => ControlValue = b);
            // The two one-byte fields plus these ten bytes make the 12-byte body; adjust this
            // count if a field is added or widened.
            wrapper.Skip(10);
        }

        public IPacket SelectPacket(IEnumerable<IPacket> source, Wrapper wrapper)
        {
            var autosampler = AutoSamplerNumber.Front;
            wrapper.AsByte(() => 0x00, b => autosampler = (AutoSamplerNumber) b);
            // Rewinds the byte just peeked so that Serialize later reads the body from its start;
            // the result is null when no held packet has that autosampler.
            wrapper.Back(1);

            return source.OfType<AsActionNotificationPacket>().FirstOrDefault(p => p.AutoSampler == autosampler);
        }

        public bool IsEqualsWith(IPacket packet)
        {
            throw new System.NotSupportedException();
        }

        public const string AutoSamplerPropertyName = "AutoSampler";

        private AutoSamplerNumber _autoSampler;

        public AutoSamplerNumber AutoSampler
        {
            get { return _autoSampler; }
            set { SetProperty(ref _autoSampler, value, AutoSamplerPropertyName); }
        }

        public const string ControlValuePropertyName = "ControlValue";

        private byte _controlValue;

        public byte ControlValue
        {
            get { return _controlValue; }
            set { SetProperty(ref _controlValue, value, ControlValuePropertyName); }
        }
    }
}
