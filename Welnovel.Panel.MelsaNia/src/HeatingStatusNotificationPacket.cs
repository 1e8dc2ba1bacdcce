/*
 * Encodes or decodes a twelve-byte heater status report. Status, heater, current step and fan
 * status come first as single bytes, then target and current temperature as 32-bit integers in
 * thousandths. Status is the first byte and the heater the second, so the two enum lines must not
 * be swapped. Reading sets every property through SetProperty and then calls RaiseUpdated once.
 * GetNewInstance lets HeaterPacketBase create another packet of this type.
 */
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    internal class HeatingStatusNotificationPacket : HeaterPacketBase
    {
        private HeaterStatus _status;
        public string StatusPropertyName = "Status";

        private byte _currentStep;
        public string CurrentStepPropertyName = "CurrentStep";

        private FanStatus _fanStatus;
        public string FanStatusPropertyName = "FanStatus";

        private double _targetTemperature;
        public string TargetTemperaturePropertyName = "TargetTemperature";

        private double _currentTemperature;
        public string CurrentTemperaturePropertyName = "CurrentTemperature";

        protected override byte M
        {
            get { return 0x72; }
        }

        protected override byte P
        {
            get { return 0x01; }
        }

        protected override byte C
        {
            get { return 0x80; }
        }

        public override void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => (byte)Status, b => Status = (HeaterStatus)b);
            wrapper.AsByte(() => (byte)Heater, b => Heater = (Heaters)b);
            wrapper.AsByte(() => CurrentStep, b => CurrentStep = b);
            wrapper.AsByte(() => (byte)FanStatus, b => FanStatus = (FanStatus)b);
            // Temperatures are scaled by 1000: 180.25 goes out as 180250, and a read value is
            // divided by 1000. An unsigned 32-bit field therefore holds temperatures up to
            // 4294967.295.
            wrapper.AsUInt32(() => TargetTemperature * 1000, d => TargetTemperature = d / 1000);
            wrapper.AsUInt32(() => CurrentTemperature * 1000, d => CurrentTemperature = d / 1000);

            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        protected override HeaterPacketBase GetNewInstance()
        {
            // Each call yields a separate, default-valued instance of this concrete type.
            return new HeatingStatusNotificationPacket();
        }

        /// <summary>状态</summary>
        public HeaterStatus Status
        {
            get { return _status; }
            set
            {
                SetProperty(ref _status, value, StatusPropertyName);
            }
        }

        /// <summary>温度程序当前段</summary>
        public byte CurrentStep
        {
            get { return _currentStep; }
            set
            {
                SetProperty(ref _currentStep, value, CurrentStepPropertyName);

            }
        }

        /// <summary>冷却风扇状态</summary>
        public FanStatus FanStatus
        {
            get { return _fanStatus; }
            set
            {
                SetProperty(ref _fanStatus, value, FanStatusPropertyName);
            }
        }

        /// <summary>目标温度</summary>
        public double TargetTemperature
        {
            get { return _targetTemperature; }
            set
            {
                SetProperty(ref _targetTemperature, value, TargetTemperaturePropertyName);
            }
        }

        /// <summary>当前温度</summary>
        public double CurrentTemperature
        {
            get { return _currentTemperature; }
            set
            {
                SetProperty(ref _currentTemperature, value, CurrentTemperaturePropertyName);
            }
        }
    }
}
