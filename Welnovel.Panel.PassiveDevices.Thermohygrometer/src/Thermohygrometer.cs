/*
 * Polls a two-channel thermohygrometer over Modbus and publishes eight readings as
 * change-notifying properties. Init stores the channel, subscribes to its events, creates a
 * SimplyModBus master for the current SlaveId and registers the parameters with the instrument.
 * Each Connected event then makes sure a background thread runs ProcessRequests. That thread reads
 * one register per reading every second through the shared _master and _buffer until Dispose
 * clears _isActual. The register addresses are editable properties shown and parsed as hexadecimal
 * text, and changing SlaveId after Init replaces the master.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.PassiveDevices.Common;
using Welnovel.Panel.PassiveDevices.Thermohygrometer.ModBus;

namespace Welnovel.Panel.PassiveDevices.Thermohygrometer
{
    class Thermohygrometer : NotifyPropertyChanged, IPassiveDevice
    {
        private IPassiveDeviceChannel _channel;

        /// <summary>
        /// Default register addresses, one per reading, which the hex *Address properties can
        /// change. Channel 1 and channel 2 registers sit next to each other, for example
        /// temperature at 0x0218 and 0x0219.
        /// </summary>
        ushort _temperature1Address = 0x0218; // 536
        ushort _rh1Address = 0x0216; // 534
        ushort _gpm1Address = 0x021e; // 542
        ushort _ctr1Address = 0x021A; // 538
        ushort _temperature2Address = 0x0219; // 537
        ushort _rh2Address = 0x0217; // 535
        ushort _gpm2Address = 0x021f; // 543
        ushort _ctr2Address = 0x021B; // 539
        private ModBus.SimplyModBus _master;
        /// <summary>
        /// Replaced by whatever array each read hands back through its out argument; only its first
        /// two bytes are decoded.
        /// </summary>
        private byte[] _buffer = new byte[2];
        
        /// <summary>
        /// The polling loop runs while this is true; ChannelConnected sets it and Dispose clears
        /// it.
        /// </summary>
        private bool _isActual;
        private Thread _workThread;
        private FlatParams<byte> _flatParams;

        /// <summary>
        /// Unsubscribing first stops a later connect from restarting polling. Clearing _isActual
        /// then ends the loop after its current round, which can take up to a second of sleep plus
        /// eight reads. Parameter removal is queued to a worker thread instead of running on the
        /// caller's.
        /// </summary>
        public void Dispose()
        {
            _channel.Connected -= ChannelConnected;
            _channel.Disconnected -= ChannelDisconnected;
            _channel.DataRecveived -= ChannelDataReceived;

            _isActual = false;

            PanelThreadHelper.QueueUserWorkItem(() => _flatParams.ProcessAll(fp => _channel.Instrument.RemoveParam(fp)));
        }
        
        private void ChannelDataReceived(ArraySegment<byte> obj)
        {
            
        }

        /// <summary>
        /// Does nothing, so polling goes on while disconnected; each read then returns
        /// ErrorNotConnected and every reading is reassigned its old value.
        /// </summary>
        private void ChannelDisconnected()
        {
        }
        
        /// <summary>
        /// A connect starts the polling thread unless it is still running, as it is after a
        /// disconnect. The loop ends only when _isActual is cleared by Dispose.
        /// </summary>
        private void ChannelConnected()
        {
            _isActual = true;

            if (_workThread != null && _workThread.IsAlive)
                return;

            _workThread = PanelThreadHelper.StartThread(ProcessRequests);
        }

        /// <summary>
        /// The sleep comes before the reads, so the first values appear about a second after
        /// connecting. Each good reply's first two bytes are a big-endian signed 16-bit value,
        /// reversed for BitConverter on a little-endian machine and then scaled. For example 0x09
        /// 0xC4 gives 0x09C4 = 2500, or 25.00 at /100, and 0xFF 0x38 gives -200, or -2.00; the Gpm
        /// readings divide by 1000 instead.
        /// </summary>
        private void ProcessRequests()
        {
            while (_isActual)
            {
                Thread.Sleep(1000);

                try
                {
                    if (_master.ReadInputRegisters(_temperature1Address, (byte)SlaveId, out _buffer) == ModBusFuncResult.Ok)
                    {
                        Temperature1 = BitConverter.ToInt16(_buffer.Take(2).Reverse().ToArray(), 0) / 100.0;
                    }
                    else
                    {
                        // On a failed read the property is assigned its own value, which keeps the
                        // old reading but still raises PropertyChanged for it.
                        Temperature1 = Temperature1;
                    }

                    if (_master.ReadInputRegisters(_rh1Address, (byte)SlaveId, out _buffer) == ModBusFuncResult.Ok)
                    {
                        RH1 = BitConverter.ToInt16(_buffer.Take(2).Reverse().ToArray(), 0) / 100.0;
                    }
                    else
                    {
                        RH1 = RH1;
                    }

                    if (_master.ReadInputRegisters(_gpm1Address, (byte)SlaveId, out _buffer) == ModBusFuncResult.Ok)
                    {
                        Gpm1 = BitConverter.ToInt16(_buffer.Take(2).Reverse().ToArray(), 0) / 1000.0;
                    }
                    else
                    {
                        Gpm1 = Gpm1;
                    }

                    if (_master.ReadInputRegisters(_ctr1Address, (byte)SlaveId, out _buffer) == ModBusFuncResult.Ok)
                    {
                        Ctr1 = BitConverter.ToInt16(_buffer.Take(2).Reverse().ToArray(), 0) / 100.0;
                    }
                    else
                    {
                        Ctr1 = Ctr1;
                    }

                    if (_master.ReadInputRegisters(_temperature2Address, (byte)SlaveId, out _buffer) == ModBusFuncResult.Ok)
                    {
                        Temperature2 = BitConverter.ToInt16(_buffer.Take(2).Reverse().ToArray(), 0) / 100.0;
                    }
                    else
                    {
                        Temperature2 = Temperature2;
                    }

                    if (_master.ReadInputRegisters(_rh2Address, (byte) SlaveId, out _buffer) == ModBusFuncResult.Ok)
                    {
                        RH2 = BitConverter.ToInt16(_buffer.Take(2).Reverse().ToArray(), 0)/100.0;
                    }
                    else
                    {
                        RH2 = RH2;
                    }

                    if (_master.ReadInputRegisters(_gpm2Address, (byte) SlaveId, out _buffer) == ModBusFuncResult.Ok)
                    {
                        Gpm2 = BitConverter.ToInt16(_buffer.Take(2).Reverse().ToArray(), 0)/1000.0;
                    }
                    else
                    {
                        Gpm2 = Gpm2;
                    }

                    if (_master.ReadInputRegisters(_ctr2Address, (byte) SlaveId, out _buffer) == ModBusFuncResult.Ok)
                    {
                        Ctr2 = BitConverter.ToInt16(_buffer.Take(2).Reverse().ToArray(), 0)/100.0;
                    }
                    else
                    {
                        Ctr2 = Ctr2;
                    }
                }
                catch (Exception ex)
                {
                    // An exception in one read skips the rest of that round; it is logged and the
                    // loop goes on with the next round.
                    EventsLogger.Error(this, ex, "{5ad88095-7bb0-4f0d-99b0-08adcad485ad}");
                }

            }
        }

        private static readonly byte[] InitPacket = { 0x00, 0x08, 0x00, 0x20, 0x00, 0x01 };

        #region Implementation of IPassiveDevice

        /// <summary>
        /// Must run before any connect, since the handlers, the master and _flatParams are all
        /// created here, and Dispose uses _channel and _flatParams.
        /// </summary>
        public void Init(IPassiveDeviceChannel channel)
        {
            _channel = channel;

            _channel.Connected += ChannelConnected;
            _channel.Disconnected += ChannelDisconnected;
            _channel.DataRecveived += ChannelDataReceived;

            CreateMaster();

            _flatParams = new FlatParams<byte>(this, _channel.Instrument);
        }

        private void CreateMaster()
        {
            // The master is bound to the slave id when it is created, which is why the SlaveId
            // setter rebuilds it.
            _master = new SimplyModBus(_channel, (byte)SlaveId);
        }

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, including one with an unchanged
        /// value.
        /// </summary>
        [MeasuredParameter]
        public double Temperature1
        {
            get { return _temperature1; }
            set
            {
                _temperature1 = value; RaisePropertyChanged(Temperature1PropertyName);

            }
        }

        [AssignedParameter]
        public string Temperature1Address
        {
            get { return GetAddressSring(_temperature1Address); }
            set { SetProperty(ref _temperature1Address, GetAddressUshort(value), "Temperature1Address"); }
        }

        [MeasuredParameter]
        public double RH1
        {
            get { return _rh1; }
            set
            {
                _rh1 = value; RaisePropertyChanged(RH1PropertyName);

            }
        }

        [AssignedParameter]
        public string RH1Address
        {
            get { return GetAddressSring(_rh1Address); }
            set { SetProperty(ref _rh1Address, GetAddressUshort(value), "RH1Address"); }
        }

        [MeasuredParameter]
        public double Gpm1
        {
            get { return _gpm1; }
            set
            {
                _gpm1 = value; RaisePropertyChanged(Gpm1PropertyName);

            }
        }

        [AssignedParameter]
        public string Gpm1Address
        {
            get { return GetAddressSring(_gpm1Address); }
            set { SetProperty(ref _gpm1Address, GetAddressUshort(value), "Gpm1Address"); }
        }

        [MeasuredParameter]
        public double Ctr1
        {
            get { return _ctr1; }
            set
            {
                _ctr1 = value; RaisePropertyChanged(Ctr1PropertyName);

            }
        }

        [AssignedParameter]
        public string Ctr1Address
        {
            get { return GetAddressSring(_ctr1Address); }
            set { SetProperty(ref _ctr1Address, GetAddressUshort(value), "Ctr1Address"); }
        }

        [MeasuredParameter]
        public double Temperature2
        {
            get { return _temperature2; }
            set
            {
                _temperature2 = value; RaisePropertyChanged(Temperature2PropertyName);

            }
        }

        [AssignedParameter]
        public string Temperature2Address
        {
            get { return GetAddressSring(_temperature2Address); }
            set { SetProperty(ref _temperature2Address, GetAddressUshort(value), "Temperature2Address"); }
        }

        [MeasuredParameter]
        public double RH2
        {
            get { return _rh2; }
            set
            {
                _rh2 = value; RaisePropertyChanged(RH2PropertyName);

            }
        }

        [AssignedParameter]
        public string RH2Address
        {
            get { return GetAddressSring(_rh2Address); }
            set { SetProperty(ref _rh2Address, GetAddressUshort(value), "RH2Address"); }
        }

        [MeasuredParameter]
        public double Gpm2
        {
            get { return _gpm2; }
            set
            {
                _gpm2 = value; RaisePropertyChanged(Gpm2PropertyName);

            }
        }

        [AssignedParameter]
        public string Gpm2Address
        {
            get { return GetAddressSring(_gpm2Address); }
            set { SetProperty(ref _gpm2Address, GetAddressUshort(value), "Gpm2Address"); }
        }

        [MeasuredParameter]
        public double Ctr2
        {
            get { return _ctr2; }
            set
            {
                _ctr2 = value; RaisePropertyChanged(Ctr2PropertyName);

            }
        }

        [AssignedParameter]
        public string Ctr2Address
        {
            get { return GetAddressSring(_ctr2Address); }
            set { SetProperty(ref _ctr2Address, GetAddressUshort(value), "Ctr2Address"); }
        }

        private int _slaveId = 1;

        [AssignedParameter]
        public int SlaveId
        {
            get { return _slaveId; }
            // The master is rebuilt only once a channel exists, so a value set before Init never
            // touches a null channel. The polling loop reads _master on every request, so the new
            // master is used from the next read on.
            set
            {
                SetProperty(ref _slaveId, value, () => SlaveId);
                if (_channel != null)
                    CreateMaster();
            }
        }

        /// <summary>
        /// X4 pads to four uppercase hex digits, so 538 (0x021A) shows as "021A".
        /// </summary>
        private static string GetAddressSring(ushort address)
        {
            return address.ToString("X4");
        }

        /// <summary>
        /// Parses hex digits with no 0x prefix, so "21A" gives 538. Empty, non-hex or too-large
        /// text (over FFFF) is caught and yields 0, so a bad entry sets the address to 0 instead of
        /// throwing.
        /// </summary>
        private static ushort GetAddressUshort(string address)
        {
            try
            {
                return ushort.Parse(address, NumberStyles.HexNumber);
            }
            catch
            {
                return 0;
            }
        }

        #endregion

        /// <summary>
        /// The measured setters raise change notifications with these strings, so each must match
        /// its property's name.
        /// </summary>
        public const string Temperature1PropertyName = "Temperature1";
        double _temperature1;
        public const string Temperature1AddressPropertyName = "Temperature1Address";

        public const string RH1PropertyName = "RH1";
        double _rh1;
        public const string RH1AddressPropertyName = "RH1Address";

        public const string Gpm1PropertyName = "Gpm1";
        double _gpm1;
        public const string Gpm1AddressPropertyName = "Gpm1Address";

        public const string Ctr1PropertyName = "Ctr1";
        double _ctr1;
        public const string Ctr1AddressPropertyName = "Ctr1Address";

        public const string Temperature2PropertyName = "Temperature2";
        double _temperature2;
        public const string Temperature2AddressPropertyName = "Temperature2Address";

        public const string RH2PropertyName = "RH2";
        double _rh2;
        public const string RH2AddressPropertyName = "RH2Address";

        public const string Gpm2PropertyName = "Gpm2";
        double _gpm2;
        public const string Gpm2AddressPropertyName = "Gpm2Address";

        public const string Ctr2PropertyName = "Ctr2";
        double _ctr2;
        public const string Ctr2AddressPropertyName = "Ctr2Address";

        public const string SlaveIdPropertyName = "SlaveId";
    }

}
