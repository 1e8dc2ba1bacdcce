/*
 * Reads or writes a detector's status block, whose layout depends on the DetectorType given at
 * construction. Each branch of Serialize covers twelve bytes, reading only the fields that type
 * reports and skipping the rest. The same properties are shared across types, so a field's offset
 * differs by type. Fields a type does not report keep their previous values. After a read, the
 * packet raises Updated.
 */
using System;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    internal class DetectorStatusPacket : DetectorPacketBase
    {
        public string IsFlameOnPropertyName = "IsFlameOn";

        public string IsHighVoltagesOnPropertyName = "IsHighVoltagesOn";

        public string FlameOnFlameOfSuccededPropertyName = "FlameOnFlameOfSucceded";

        public string HighVoltagesTurnOnOffSuccededPropertyName = "HighVoltagesTurnOnOffSucceded";

        public string TurnOnOpticalFilterHeatingPropertyName = "TurnOnOpticalFilterHeating";

        public string TurnOnOffOpticalFilterHeatingSuccidedPropertyName = "TurnOnOffOpticalFilterHeatingSuccided";

        public string CurrentOnPropertyName = "CurrentOn";

        public string CurentOnOffSuccidedPropertyName = "CurentOnOffSuccided";

        /// <summary>
        /// Fixed at construction, it alone picks the body layout, while p only sets the P header
        /// byte.
        /// </summary>
        private readonly DetectorType _detectorType;

        public DetectorStatusPacket(byte p, DetectorType detectorType)
            : base(p)
        {
            _detectorType = detectorType;
        }

        protected override byte C
        {
            get { return 0x80; }
        }

        public override void Serialize(Wrapper wrapper)
        {
            // The type must match the device that sent the reply. A mismatched type still consumes
            // twelve bytes but assigns them to the wrong properties.
            switch (_detectorType)
            {
                // Types with no status fields still consume the full twelve bytes, so the stream
                // stays aligned for whatever follows.
                case DetectorType.None:
                    wrapper.Skip(12);
                    break;
                // FID reads four status bytes and skips eight: 4 + 8 = 12.
                case DetectorType.FID:
                    wrapper.AsByte(() => IsFlameOn, b => IsFlameOn = b);
                    wrapper.AsByte(() => IsHighVoltagesOn, b => IsHighVoltagesOn = b);
                    wrapper.AsByte(() => FlameOnFlameOfSucceded, b => FlameOnFlameOfSucceded = b);
                    wrapper.AsByte(() => HighVoltagesTurnOnOffSucceded, b => HighVoltagesTurnOnOffSucceded = b);
                    wrapper.Skip(8);
                    break;
                case DetectorType.TCD:
                    wrapper.Skip(12);
                    break;
                case DetectorType.ECD:
                    wrapper.Skip(12);
                    break;
                // FPD reads flame, high voltage and heating, skips one byte, reads the three
                // matching success bytes, then skips five: 3 + 1 + 3 + 5 = 12.
                // FlameOnFlameOfSucceded sits at offset 4 here but at offset 2 for FID.
                case DetectorType.FPD:
                    wrapper.AsByte(() => IsFlameOn, b => IsFlameOn = b);
                    wrapper.AsByte(() => IsHighVoltagesOn, b => IsHighVoltagesOn = b);
                    wrapper.AsByte(() => TurnOnOpticalFilterHeating, b => TurnOnOpticalFilterHeating = b);
                    wrapper.Skip(1);
                    wrapper.AsByte(() => FlameOnFlameOfSucceded, b => FlameOnFlameOfSucceded = b);
                    wrapper.AsByte(() => HighVoltagesTurnOnOffSucceded, b => HighVoltagesTurnOnOffSucceded = b);
                    wrapper.AsByte(() => TurnOnOffOpticalFilterHeatingSuccided,
                        b => TurnOnOffOpticalFilterHeatingSuccided = b);
                    wrapper.Skip(5);
                    break;
                // NPD reports only high voltage and its success flag: 2 + 10 = 12.
                case DetectorType.NPD:
                    wrapper.AsByte(() => IsHighVoltagesOn, b => IsHighVoltagesOn = b);
                    wrapper.AsByte(() => HighVoltagesTurnOnOffSucceded, b => HighVoltagesTurnOnOffSucceded = b);
                    wrapper.Skip(10);
                    break;
                case DetectorType.HID:
                    wrapper.Skip(12);
                    break;
                // An enum value outside the listed cases throws before any byte is moved, so
                // RaiseUpdated is never reached.
                default:
                    throw new ArgumentOutOfRangeException();
            }
            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        #region 状态

        /// <summary>
        /// Status values are kept as the raw bytes received; no branch interprets them.
        /// </summary>
        private byte _isFlameOn;

        public byte IsFlameOn
        {
            get { return _isFlameOn; }
            set { SetProperty(ref _isFlameOn, value, () => IsFlameOn); }
        }

        private byte _isHighVoltagesOn;

        public byte IsHighVoltagesOn
        {
            get { return _isHighVoltagesOn; }
            set { SetProperty(ref _isHighVoltagesOn, value, () => IsHighVoltagesOn); }
        }

        private byte _flameOnFlameOfSucceded;

        public byte FlameOnFlameOfSucceded
        {
            get { return _flameOnFlameOfSucceded; }
            set { SetProperty(ref _flameOnFlameOfSucceded, value, () => FlameOnFlameOfSucceded); }
        }

        private byte _highVoltagesTurnOnOffSucceded;

        public byte HighVoltagesTurnOnOffSucceded
        {
            get { return _highVoltagesTurnOnOffSucceded; }
            set { SetProperty(ref _highVoltagesTurnOnOffSucceded, value, () => HighVoltagesTurnOnOffSucceded); }
        }

        private byte _turnOnOpticalFilterHeating;

        public byte TurnOnOpticalFilterHeating
        {
            get { return _turnOnOpticalFilterHeating; }
            set { SetProperty(ref _turnOnOpticalFilterHeating, value, () => TurnOnOpticalFilterHeating); }
        }

        private byte _turnOnOffOpticalFilterHeatingSuccided;

        public byte TurnOnOffOpticalFilterHeatingSuccided
        {
            get { return _turnOnOffOpticalFilterHeatingSuccided; }
            set { SetProperty(ref _turnOnOffOpticalFilterHeatingSuccided, value, () => TurnOnOffOpticalFilterHeatingSuccided); }
        }

        private byte _currentOn;

        public byte CurrentOn
        {
            get { return _currentOn; }
            set { SetProperty(ref _currentOn, value, () => CurrentOn); }
        }

        private byte _curentOnOffSuccided;

        public byte CurentOnOffSuccided
        {
            get { return _curentOnOffSuccided; }
            set { SetProperty(ref _curentOnOffSuccided, value, () => CurentOnOffSuccided); }
        }

        #endregion
    }
}
