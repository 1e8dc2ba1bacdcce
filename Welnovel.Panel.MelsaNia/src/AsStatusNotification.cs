/*
 * Maps an autosampler status body whose layout depends on its first byte. For the front or back
 * autosampler, it carries running status, alarm status, current sample number, and counts of
 * finished and remaining samples. For the 150 sample tray, it carries an alarm status between
 * reserved bytes and a 16-bit temperature in tenths. Both layouts use five bytes after the
 * autosampler byte, then six bytes of padding, for 12 in all. SelectPacket peeks that first byte
 * to return the held instance for the same autosampler.
 */
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Panel.MelsaNia
{
    public class AsStatusNotification : PacketBase, IExtraIdPacket, IAutosamplerPacket, IBinarySerializable
    {
        protected override byte P { get { return 0x0B; } }

        protected override byte C { get { return 0x80; } }

        public override void Serialize(Wrapper wrapper)
        {
            // This comes first because the switch below chooses the layout from it: when reading,
            // from the value just stored; when writing, from the current Autosampler.
            wrapper.AsByte(() => (byte) Autosampler, b => Autosampler = (AutoSamplerNumber) b);
            switch (Autosampler)
            {
                // The fields of the other layout are neither read nor written, so they keep
                // whatever they held before.
                case AutoSamplerNumber.Front:
                case AutoSamplerNumber.Back:
                    wrapper.AsByte(() => (byte) RunningStatus, b => RunningStatus = (AsRunningStatus) b);
                    wrapper.AsByte(() => (byte) AlarmStatus, b => AlarmStatus = (AsAlarmStatus) b);
                    wrapper.AsByte(() => CurrentSampleNo, b => CurrentSampleNo = b);
                    wrapper.AsByte(() => FinishSampleTimes, b => FinishSampleTimes = b);
                    wrapper.AsByte(() => ResidueSampleTimes, b => ResidueSampleTimes = b);
                    break;
                case AutoSamplerNumber.SampleTray150:
                    wrapper.Skip(1); // reserved
                    wrapper.AsByte(() => (byte) AlarmStatus150, b => AlarmStatus150 = (AsAlarmStatus150) b);
                    wrapper.Skip(1); // reserved
                    // The temperature is in tenths: 36.6 is sent as 366, and a value read is
                    // divided by 10. The 16-bit field caps it at 6553.5.
                    wrapper.AsUInt16(() => CurrentTemperature*10, d => CurrentTemperature = d/10);
                    break;
                // On a read, any other value throws after the autosampler byte is already consumed
                // and stored, before the padding and RaiseUpdated. The packet then holds the new
                // autosampler alongside the old status fields.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Both branches take five bytes, so this single pad brings either layout to 12.
            wrapper.Skip(6);
            // Raised only after a complete read, so listeners see the layout-specific fields
            // already set.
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

        public const string RunningStatusPropertyName = "RunningStatus";

        private AsRunningStatus _runningStatus;

        public AsRunningStatus RunningStatus
        {
            get { return _runningStatus; }
            set { SetProperty(ref _runningStatus, value, RunningStatusPropertyName); }
        }

        public const string AlarmStatusPropertyName = "AlarmStatus";

        private AsAlarmStatus _alarmStatus;

        public AsAlarmStatus AlarmStatus
        {
            get { return _alarmStatus; }
            set { SetProperty(ref _alarmStatus, value, AlarmStatusPropertyName); }
        }

        public const string CurrentSampleNoPropertyName = "CurrentSampleNo";

        private byte _currentSampleNo;

        public byte CurrentSampleNo
        {
            get { return _currentSampleNo; }
            set { SetProperty(ref _currentSampleNo, value, CurrentSampleNoPropertyName); }
        }

        public const string FinishSampleTimesPropertyName = "FinishSampleTimes";

        private byte _finishSampleTimes;

        public byte FinishSampleTimes
        {
            get { return _finishSampleTimes; }
            set { SetProperty(ref _finishSampleTimes, value, FinishSampleTimesPropertyName); }
        }

        public const string ResidueSampleTimesPropertyName = "ResidueSampleTimes";

        private byte _residueSampleTimes;

        public byte ResidueSampleTimes
        {
            get { return _residueSampleTimes; }
            set { SetProperty(ref _residueSampleTimes, value, ResidueSampleTimesPropertyName); }
        }

        public const string AlarmStatus150PropertyName = "AlarmStatus150";

        private AsAlarmStatus150 _alarmStatus150;

        public AsAlarmStatus150 AlarmStatus150
        {
            get { return _alarmStatus150; }
            set { SetProperty(ref _alarmStatus150, value, AlarmStatus150PropertyName); }
        }

        public const string CurrentTemperaturePropertyName = "CurrentTemperature";

        private double _currentTemperature;

        public double CurrentTemperature
        {
            get { return _currentTemperature; }
            set { SetProperty(ref _currentTemperature, value, CurrentTemperaturePropertyName); }
        }

        public IPacket SelectPacket(IEnumerable<IPacket> source, Wrapper wrapper)
        {
            var autosampler = AutoSamplerNumber.Front;
            wrapper.AsByte(() => 0x00, b => autosampler = (AutoSamplerNumber) b);
            // Rewinds the peeked byte so that the chosen packet's Serialize reads the autosampler
            // again and picks its layout from it; the result is null if nothing matches.
            wrapper.Back(1);

            return source.OfType<AsStatusNotification>().FirstOrDefault(p => p.Autosampler == autosampler);
        }

        public bool IsEqualsWith(IPacket packet)
        {
            throw new System.NotSupportedException();
        }
    }
}
