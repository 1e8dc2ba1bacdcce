/*
 * Maps a second method setup body for one autosampler: autosampler, method number, mixing time,
 * heating temperature and heating time, one byte each, padded to 12 bytes. A read raises an update
 * once every field is set. SelectPacket peeks the leading autosampler byte and returns the held
 * instance for that autosampler, or null, without consuming the byte.
 */
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Panel.MelsaNia
{
    public class AsMethodSetupPacket26 : PacketBase, IExtraIdPacket, IAutosamplerPacket, IBinarySerializable
    {
        protected override byte P { get { return 0x0B; } }
        protected override byte C { get { return 0x26; } }

        public override void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(
                () => (byte) Autosampler,
                b => Autosampler = (AutoSamplerNumber) b);
            wrapper.AsByte(() => MethodNumber, b => MethodNumber = b);
            // These three values are raw bytes, so each ranges from 0 to 255 with no scaling on
            // either side.
            wrapper.AsByte(() => MixingTime, b => MixingTime = b);
            wrapper.AsByte(() => HeatingTemperature, b => HeatingTemperature = b);
            wrapper.AsByte(() => HeatingTime, b => HeatingTime = b);

            // Five data bytes plus seven bytes of padding keep the 12-byte body.
            wrapper.Skip(7);

            if (wrapper is ReaderWrapper)
            {
                RaiseUpdated();
            }
        }

        public const string AutoSamplerPropertyName = "Autosampler";

        private AutoSamplerNumber _autosampler;

        public AutoSamplerNumber Autosampler
        {
            get { return _autosampler; }
            set { SetProperty(ref _autosampler, value, AutoSamplerPropertyName); }
        }

        public const string MethodNumberPropertyName = "MethodNumber";

        private byte _methodNumber;

        public byte MethodNumber
        {
            get { return _methodNumber; }
            set { SetProperty(ref _methodNumber, value, MethodNumberPropertyName); }
        }

        public const string MixingTimePropertyName = "MixingTime";

        private byte _mixingTime;

        public byte MixingTime
        {
            get { return _mixingTime; }
            set { SetProperty(ref _mixingTime, value, MixingTimePropertyName); }
        }

        public const string HeatingTemperaturePropertyName = "HeatingTemperature";

        private byte _heatingTemperature;

        public byte HeatingTemperature
        {
            get { return _heatingTemperature; }
            set { SetProperty(ref _heatingTemperature, value, HeatingTemperaturePropertyName); }
        }

        public const string HeatingTimePropertyName = "HeatingTime";

        private byte _heatingTime;

        public byte HeatingTime
        {
            get { return _heatingTime; }
            set { SetProperty(ref _heatingTime, value, HeatingTimePropertyName); }
        }


        /// <summary>
        /// The choice depends only on the autosampler, so if two held packets share one, the first
        /// in source order wins.
        /// </summary>
        public IPacket SelectPacket(IEnumerable<IPacket> source, Wrapper wrapper)
        {
            var autosampler = AutoSamplerNumber.Front;
            wrapper.AsByte(() => 0x00, b => autosampler = (AutoSamplerNumber) b);
            // Undoes the one-byte peek so that the matched packet reads its body starting at the
            // autosampler field.
            wrapper.Back(1);

            return source.OfType<AsMethodSetupPacket26>().FirstOrDefault(p => p.Autosampler == autosampler);
        }

        public bool IsEqualsWith(IPacket packet)
        {
            throw new System.NotSupportedException();
        }
    }
}
