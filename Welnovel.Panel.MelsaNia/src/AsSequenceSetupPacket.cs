/*
 * Maps a sequence setup body: total and current sequence counts, autosampler, first and last
 * sample, sample count and method number, then a 16-bit sample volume in hundredths, all within 12
 * bytes. A read raises an update at the end. Unlike the method setup packets, the autosampler is
 * the third byte here. SelectPacket therefore skips two bytes before peeking it and rewinds all
 * three before returning the held instance for that autosampler.
 */
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Panel.MelsaNia
{
    public class AsSequenceSetupPacket : PacketBase, IExtraIdPacket, IAutosamplerPacket, IBinarySerializable
    {
        protected override byte P { get { return 0x0B; } }
        protected override byte C { get { return 0x27; } }

        public override void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => TotalNumberOfSequence, b => TotalNumberOfSequence = b);
            wrapper.AsByte(() => CurrentSequencNumber, b => CurrentSequencNumber = b);
            wrapper.AsByte(() => (byte) Autosampler, b => Autosampler = (AutoSamplerNumber) b);
            wrapper.AsByte(() => FirstSample, b => FirstSample = b);
            wrapper.AsByte(() => LastSample, b => LastSample = b);
            wrapper.AsByte(() => NumberOfSample, b => NumberOfSample = b);
            wrapper.AsByte(() => MethodNo, b => MethodNo = b);
            // One byte of padding sits between the method number and the volume; removing it would
            // shift the volume onto the wrong bytes.
            wrapper.Skip(1);
            // The volume is written in hundredths: 1.25 is multiplied to 125 for the 16-bit field,
            // and a value read is divided by 100. The field caps the volume at 655.35.
            wrapper.AsUInt16(() => SampleVolume*100, d => SampleVolume = d/100);

            // Seven single bytes, one pad byte, two volume bytes and these two bytes make the
            // 12-byte body.
            wrapper.Skip(2);

            if (wrapper is ReaderWrapper)
            {
                RaiseUpdated();
            }
        }

        public const string TotalNumberOfSequencePropertyName = "TotalNumberOfSequence";

        private byte _totalNumberOfSequence;

        public byte TotalNumberOfSequence
        {
            get { return _totalNumberOfSequence; }
            set { SetProperty(ref _totalNumberOfSequence, value, TotalNumberOfSequencePropertyName); }
        }

        public const string CurrentSequencNumberPropertyName = "CurrentSequencNumber";

        private byte _currentSequencNumber;

        public byte CurrentSequencNumber
        {
            get { return _currentSequencNumber; }
            set { SetProperty(ref _currentSequencNumber, value, CurrentSequencNumberPropertyName); }
        }

        public const string AutosamplerPropertyName = "Autosampler";

        private AutoSamplerNumber _autosampler;

        public AutoSamplerNumber Autosampler
        {
            get { return _autosampler; }
            set { SetProperty(ref _autosampler, value, AutosamplerPropertyName); }
        }

        public const string FirstSamplePropertyName = "FirstSample";

        private byte _firstSample;

        public byte FirstSample
        {
            get { return _firstSample; }
            set { SetProperty(ref _firstSample, value, FirstSamplePropertyName); }
        }

        public const string LastSamplePropertyName = "LastSample";

        private byte _lastSample;

        public byte LastSample
        {
            get { return _lastSample; }
            set { SetProperty(ref _lastSample, value, LastSamplePropertyName); }
        }

        public const string NumberOfSamplePropertyName = "NumberOfSample";

        private byte _numberOfSample;

        public byte NumberOfSample
        {
            get { return _numberOfSample; }
            set { SetProperty(ref _numberOfSample, value, NumberOfSamplePropertyName); }
        }

        public const string MethodNoPropertyName = "MethodNo";

        private byte _methodNo;

        public byte MethodNo
        {
            get { return _methodNo; }
            set { SetProperty(ref _methodNo, value, MethodNoPropertyName); }
        }

        public const string SampleVolumePropertyName = "SampleVolume";

        private double _sampleVolume;

        public double SampleVolume
        {
            get { return _sampleVolume; }
            set { SetProperty(ref _sampleVolume, value, SampleVolumePropertyName); }
        }

        public IPacket SelectPacket(IEnumerable<IPacket> source, Wrapper wrapper)
        {
            var autosampler = AutoSamplerNumber.Front;
            // The autosampler follows the two sequence-count bytes, so those are skipped first.
            wrapper.Skip(2);
            wrapper.AsByte(() => 0x00, b => autosampler = (AutoSamplerNumber) b);
            // Back(3) covers the two skipped bytes and the peeked one, returning the position to
            // the start of the body; a different count would misalign the Serialize that follows.
            wrapper.Back(3);

            // Sequence numbers are not compared, so for any autosampler only the first held packet
            // is ever returned, and null if there is none.
            return source.OfType<AsSequenceSetupPacket>().FirstOrDefault(p => p.Autosampler == autosampler);
        }

        public bool IsEqualsWith(IPacket packet)
        {
            throw new System.NotSupportedException();
        }
    }
}
