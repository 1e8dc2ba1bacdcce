/*
 * Holds three bytes (front autosampler, back autosampler, sample tray) in that wire order at the
 * start of a 12-byte body. After a read it raises one update, so listeners see all three values
 * together.
 */
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    public class AsGetConfigurationInformation : PacketBase
    {
        protected override byte P { get { return 0x0B; } }

        protected override byte C { get { return 0x82; } }

        public override void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => FrontAutosampler, b => FrontAutosampler = b);
            wrapper.AsByte(() => BackAutosampler, b => BackAutosampler = b);
            wrapper.AsByte(() => SampleTray, b => SampleTray = b);
            // Three data bytes plus nine bytes of padding make the 12-byte body; keep that total
            // if the fields change.
            wrapper.Skip(9);

            // The update is raised after all three setters have run, so a listener never sees a
            // half-filled packet.
            if (wrapper is ReaderWrapper)
            {
                RaiseUpdated();
            }
        }

        public const string FrontAutosamplerPropertyName = "FrontAutosampler";

        private byte _frontAutosampler;

        public byte FrontAutosampler
        {
            get { return _frontAutosampler; }
            set { SetProperty(ref _frontAutosampler, value, FrontAutosamplerPropertyName); }
        }

        public const string BackAutosamplerPropertyName = "BackAutosampler";

        private byte _backAutosampler;

        public byte BackAutosampler
        {
            get { return _backAutosampler; }
            set { SetProperty(ref _backAutosampler, value, BackAutosamplerPropertyName); }
        }

        public const string SampleTrayPropertyName = "SampleTray";

        private byte _sampleTray;

        public byte SampleTray
        {
            get { return _sampleTray; }
            set { SetProperty(ref _sampleTray, value, SampleTrayPropertyName); }
        }
    }
}
