/*
 * Carries the thermal desorber's live state as one binary packet. Serialize gives the wrapper a
 * getter and a setter for each property, in packet order. After a read through a ReaderWrapper, it
 * raises Updated so bound views can refresh. Temperatures travel as signed tenths, and flow and
 * pressure as unsigned hundredths.
 */
namespace Welnovel.Panel.PM2
{
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.ParamsModelPresenter;
    using System;
    using System.ComponentModel;

    public class ThermoDesorberStatePacket : NotifyPropertyChanged, IPacket<byte>, INotifyPropertyChanged, IBinarySerializable
    {
        private const byte Id = 0x99;

        /// <summary>
        /// Computed once during type initialisation from Length() of a default instance.
        /// </summary>
        private static readonly byte MaxLength = new Lazy<byte>(() => (new ThermoDesorberStatePacket()).Length()).Value;

        private byte _channel;
        private double _tapTemperature;
        private double _tubeTemperature;
        private double _trapTemperature;
        private double _transferLineTemperature;
        private double _blowingFlow;
        private double _gasPressure;
        private byte _stage;
        private TdsAlarm _alarm;

        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => Channel, b => Channel = b);
            // Temperatures use a signed 16-bit field in tenths, so values below zero fit: -12.5 is
            // written as -125, and the stored value is divided by 10 when read.
            wrapper.AsInt16(() => TapTemperature * 10, d => TapTemperature = d / 10);
            wrapper.AsInt16(() => TubeTemperature * 10, d => TubeTemperature = d / 10);
            wrapper.AsInt16(() => TrapTemperature * 10, d => TrapTemperature = d / 10);
            wrapper.AsInt16(() => TransferLineTemperature * 10, d => TransferLineTemperature = d / 10);
            // Flow and pressure use hundredths in an unsigned field: 1.25 is written as 125, and
            // the stored value is divided by 100 on reading.
            wrapper.AsUInt16(() => BlowingFlow * 100, d => BlowingFlow = d / 100);
            wrapper.AsUInt16(() => GasPressure * 100, d => GasPressure = d / 100);
            wrapper.AsByte(() => Stage, b => Stage = b);
            wrapper.AsByte(() => Alarm, b => Alarm = b);
            // Updated fires only on reading and only after the alarm byte, the last field, so
            // handlers see a complete state.
            if (wrapper is ReaderWrapper && Updated != null)
            {
                Updated(this, EventArgs.Empty);
            }
        }

        public byte Channel { get { return _channel; } set { SetProperty(ref _channel, value); } }
        public double TapTemperature { get { return _tapTemperature; } set { SetProperty(ref _tapTemperature, value); } }
        public double TubeTemperature { get { return _tubeTemperature; } set { SetProperty(ref _tubeTemperature, value); } }
        public double TrapTemperature { get { return _trapTemperature; } set { SetProperty(ref _trapTemperature, value); } }
        public double TransferLineTemperature { get { return _transferLineTemperature; } set { SetProperty(ref _transferLineTemperature, value); } }
        public double BlowingFlow { get { return _blowingFlow; } set { SetProperty(ref _blowingFlow, value); } }
        public double GasPressure { get { return _gasPressure; } set { SetProperty(ref _gasPressure, value); } }
        public byte Stage { get { return _stage; } set { SetProperty(ref _stage, value); } }
        public TdsAlarm Alarm { get { return _alarm; } set { SetProperty(ref _alarm, value); } }

        byte IPacket<byte>.Id
        {
            get { return Id; }
        }

        byte IPacket<byte>.MaxLength
        {
            get { return MaxLength; }
        }

        public event EventHandler Updated;
    }
}
