/*
 * Sets or reports a heater's working pattern in twelve bytes: a command byte, the heater byte and
 * two skipped bytes. Then come the control temperature and the extreme temperature as 32-bit
 * integers in thousandths. Serialize uses the same order for both directions and raises an update
 * after a read. Heater comes from HeaterPacketBase, and GetNewInstance hands that base a new
 * packet of this type.
 */
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    internal class WorkingPatternPacket : HeaterPacketBase
    {
        /// <summary>工作模式</summary>
        private byte _command;
        public string CommandPropertyName = "Command";

        private byte _b2;
        public string B2PropertyName = "B2";
        private byte _b3;
        public string B3PropertyName = "B3";

        /// <summary>自动序列控制温度</summary>
        private double _temperature;
        public string TemperaturePropertyName = "Temperature";

        /// <summary>极端温度</summary>
        private double _extremeTemperature;
        public string ExtremeTemperaturePropertyName = "ExtremeTemperature";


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
            get { return 0x20; }
        }

        public override void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => Command, b => Command = b);
            // The raw byte is cast straight to Heaters, so a value with no named member is kept as
            // is rather than rejected.
            wrapper.AsByte(() => (byte)Heater, heaters => Heater = (Heaters)(heaters));
            // Two skipped bytes place the first temperature at offset 4.
            wrapper.Skip(2);
            // Both temperatures are scaled by 1000: 250.5 is written as 250500, and a read value
            // is divided by 1000.
            wrapper.AsUInt32(() => Temperature * 1000, d => Temperature = d / 1000);
            wrapper.AsUInt32(() => ExtremeTemperature * 1000, d => ExtremeTemperature = d / 1000);

            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        /// <summary>工作模式</summary>
        public byte Command
        {
            get { return _command; }
            set { SetProperty(ref _command, value, CommandPropertyName); }
        }

        public byte B2
        {
            get { return _b2; }
            set { SetProperty(ref _b2, value, B2PropertyName); }
        }
        public byte B3
        {
            get { return _b3; }
            set { SetProperty(ref _b3, value, B3PropertyName); }
        }

        /// <summary>自动序列控制温度</summary>
        public double Temperature
        {
            get { return _temperature; }
            set
            {
                SetProperty(ref _temperature, value, TemperaturePropertyName);
            }
        }

        /// <summary>极端温度</summary>
        public double ExtremeTemperature
        {
            get { return _extremeTemperature; }
            set
            {
                SetProperty(ref _extremeTemperature, value, ExtremeTemperaturePropertyName);
            }
        }

        protected override HeaterPacketBase GetNewInstance()
        {
            return new WorkingPatternPacket();
        }
    }
}
