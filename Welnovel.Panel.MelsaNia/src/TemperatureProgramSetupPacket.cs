/*
 * Holds one temperature program step for a heater and moves it through a Wrapper: a serial byte,
 * the heater byte, then rate, target and hold time as scaled integers. Oven steps are logged in
 * both directions, and Updated fires after a read. GetNewInstance lets the base class parse a
 * fresh copy and match incoming data by heater.
 */
using Welnovel.Converter.Logger;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    internal class TemperatureProgramSetupPacket : HeaterPacketBase
    {
        public string SerialNumberPropertyName = "SerialNumber";
        public string TemperatureRatePropertyName = "TemperatureRate";
        public string TargetTemperaturePropertyName = "TargetTemperature";
        public string HoldTimePropertyName = "HoldTime";

        protected override byte M
        {
            get { return 0x72; }
        }

        protected override byte P
        {
            get { return 0x00; }
        }

        protected override byte C
        {
            get { return 0x21; }
        }

        public override void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => SerialNumber, b => SerialNumber = b);
            // Heater is the second byte. The base class's SelectPacket finds it by running this
            // whole Serialize on a fresh instance.
            wrapper.AsByte(() => (byte)Heater, b => Heater = (Heaters)b);
            // Rate travels in hundredths in a 16-bit field: 2.5 becomes 250, and the largest value
            // that fits is 655.35.
            wrapper.AsUInt16(() => TemperatureRate * 100.0, i => TemperatureRate = i / 100.0);
            wrapper.AsUInt32(() => TargetTemperature * 1000.0, d => TargetTemperature = d / 1000.0);
            // The target is scaled by 1000 and the hold time by 60000. A target of 150 becomes
            // 150000, and a hold time of 1.5 becomes 90000.
            wrapper.AsUInt32(() => HoldTime * 60000.0, d => HoldTime = d / 60000.0);
            // Logs only the oven, with reads and writes tagged differently.
            if (Heater == Heaters.Oven)
                EventsLogger.Debug(this,
                    "{0} Temperature = {1} HoldTime {2} Speed = {3} SerialNumber = {4}",
                    wrapper is ReaderWrapper ? "Reading <<< " : "Writing >>> ", TargetTemperature, HoldTime, TemperatureRate, SerialNumber);
            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        protected override HeaterPacketBase GetNewInstance()
        {
            return new TemperatureProgramSetupPacket();
        }

        private byte _serialNumber;

        public byte SerialNumber
        {
            get { return _serialNumber; }
            set { SetProperty(ref _serialNumber, value, () => SerialNumber); }
        }
        private double _temperatureRate;

        public double TemperatureRate
        {
            get { return _temperatureRate; }
            set { SetProperty(ref _temperatureRate, value, () => TemperatureRate); }
        }
        private double _targetTemperature;

        public double TargetTemperature
        {
            get { return _targetTemperature; }
            set { SetProperty(ref _targetTemperature, value, () => TargetTemperature); }
        }

        //保温时间
        private double _holdTime;

        public double HoldTime
        {
            get { return _holdTime; }
            set { SetProperty(ref _holdTime, value, () => HoldTime); }
        }
    }
}
