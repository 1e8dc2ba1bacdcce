/*
 * Turns the tab-separated text lines a device sends over a passive channel into ten numeric
 * properties. Init subscribes to the channel, whose received bytes go to a FrameProcessor. Each
 * complete line comes back through PacketReaded, which decodes it, splits it on tabs and parses
 * fields by position, raising a change notification for each property it assigns. The first line
 * after each connect also triggers a command sequence written back to the channel. Init must run
 * before Dispose or any channel event, since both use the channel it stores.
 */
using System;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.PassiveDevices.Common;
using System.Text;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.PassiveDevices.HydrogenGenerator.Properties;

namespace Welnovel.Panel.PassiveDevices.HydrogenGenerator
{
    class HydrogenGenerator : NotifyPropertyChanged, IPassiveDevice
    {
        /// <summary>
        /// Its callback is wired in the constructor, so every complete line reaches PacketReaded.
        /// </summary>
        private readonly FrameProcessor _frameProcessor = new FrameProcessor();

        /// <summary>
        /// Set only by Init; null until then.
        /// </summary>
        private IPassiveDeviceChannel _channel;
        /// <summary>
        /// Created in Init from this object and the channel's instrument; Dispose walks it to
        /// remove each param from the instrument.
        /// </summary>
        private FlatParams<byte> _flatParams;
        /// <summary>
        /// False after construction and after each connect, and set once the command sequence is
        /// queued, so the commands go out once per connection.
        /// </summary>
        private bool _requestSended;

        public HydrogenGenerator(){
            // Wired at construction so the frame processor's callback is set before any data can
            // arrive.
            _frameProcessor.PacketBuilded += PacketReaded;
        }

        /// <summary>
        /// Receives one line without its newline; the segment points into the frame processor's
        /// reused buffer, so it is copied into a string here and not kept.
        /// </summary>
        private void PacketReaded(ArraySegment<byte> data){
            try{
                // The command sequence is triggered by the first line received, not by the connect
                // event; ChannelConnected clears the flag.
                if (!_requestSended){
                    // Queued rather than called inline, so the two 500 ms pauses in SendRequest
                    // are not spent in this handler.
                    PanelThreadHelper.QueueUserWorkItem(() => {
                                                            SendRequest();
                                                        });
                    _requestSended = true;
                }
                // An empty line decodes to an empty string.
                string incomingPacket = Encoding.GetEncoding(1251).GetString(data.Array, data.Offset, data.Count);
                // Removing carriage returns lets CRLF-terminated lines parse. Split returns at
                // least one element, so an empty line gives one empty field, which fails to parse
                // and sets ModuleCurrent to 0 while the other properties keep their values.
                string[] incomingPacketParts = incomingPacket.Replace("\r", "").Replace("\n", "").Split('\t');

                // Fields are positional: 0 current, 1 module voltage, 2 valve voltage, 3 main
                // voltage, 4 pressure, 5 work time, 6 module temperature, 7 hydrogen temperature,
                // 8 humidity, 9 water resistance. A shorter line leaves the properties past its
                // end unchanged. Each field has its unit suffix stripped and is then parsed, with
                // 0 assigned on failure; "1.5A" becomes "1.5", giving 1.5.
                if (incomingPacketParts.Length > 0){
                    double moduleCurent;
                    // NumberStyles.Any with the invariant culture takes '.' as the decimal point
                    // and allows ',' group separators, signs and exponents, so "1,234.5" parses as
                    // 1234.5.
                    ModuleCurrent = double.TryParse(incomingPacketParts[0].Replace("A", ""),
                                                          System.Globalization.NumberStyles.Any,
                                                          System.Globalization.CultureInfo.InvariantCulture,
                                                          out moduleCurent) ? moduleCurent : 0;
                }
                if (incomingPacketParts.Length > 1){
                    double moduleVoltage;
                    ModuleVoltage = double.TryParse(incomingPacketParts[1].Replace("V", ""),
                                                          System.Globalization.NumberStyles.Any,
                                                          System.Globalization.CultureInfo.InvariantCulture,
                                                          out moduleVoltage) ? moduleVoltage : 0;
                    
                }
                if (incomingPacketParts.Length > 2){
                    double valveVoltage;
                    ValveVoltage = double.TryParse(incomingPacketParts[2].Replace("V", ""),
                                                          System.Globalization.NumberStyles.Any,
                                                          System.Globalization.CultureInfo.InvariantCulture,
                                                          out valveVoltage) ? valveVoltage : 0;
                    
                }
                if (incomingPacketParts.Length > 3){
                    double mainVoltage;
                    MainVoltage = double.TryParse(incomingPacketParts[3].Replace("V", ""),
                                                          System.Globalization.NumberStyles.Any,
                                                          System.Globalization.CultureInfo.InvariantCulture,
                                                          out mainVoltage) ? mainVoltage : 0;
                    
                }
                if (incomingPacketParts.Length > 4){
                    double pressure;
                    // Both pressure unit suffixes are stripped and the number is stored without
                    // conversion, whichever unit the device sent.
                    Pressure = double.TryParse(incomingPacketParts[4].Replace("gPa", "").Replace("kPa", ""),
                                                          System.Globalization.NumberStyles.Any,
                                                          System.Globalization.CultureInfo.InvariantCulture,
                                                          out pressure) ? pressure : 0;
                    
                }
                if (incomingPacketParts.Length > 5){
                    double workTimeInMs;
                    workTimeInMs = double.TryParse(incomingPacketParts[5].Replace("ms", ""),
                                                          System.Globalization.NumberStyles.Any,
                                                          System.Globalization.CultureInfo.InvariantCulture,
                                                          out workTimeInMs) ? workTimeInMs : 0;
                    // Stored in minutes, not milliseconds: "90000ms" parses to 90000 and WorkTime
                    // becomes 1.5; a failed parse stores 0.
                    WorkTime = TimeSpan.FromMilliseconds(workTimeInMs).TotalMinutes;
                }
                if (incomingPacketParts.Length > 6){
                    double moduleTemp;
                    ModuleTemp = double.TryParse(incomingPacketParts[6].Replace("C", ""),
                                                          System.Globalization.NumberStyles.Any,
                                                          System.Globalization.CultureInfo.InvariantCulture,
                                                          out moduleTemp) ? moduleTemp : 0;
                    
                }
                if (incomingPacketParts.Length > 7){
                    double hydrogenTemp;
                    HydrogenTemp = double.TryParse(incomingPacketParts[7].Replace("C", ""),
                                                          System.Globalization.NumberStyles.Any,
                                                          System.Globalization.CultureInfo.InvariantCulture,
                                                          out hydrogenTemp) ? hydrogenTemp : 0;
                    
                }
                if (incomingPacketParts.Length > 8){
                    double hydrogenHumidity;
                    HydrogenHumidity = double.TryParse(incomingPacketParts[8].Replace("%", ""),
                                                          System.Globalization.NumberStyles.Any,
                                                          System.Globalization.CultureInfo.InvariantCulture,
                                                          out hydrogenHumidity) ? hydrogenHumidity : 0;
                    
                }
                if (incomingPacketParts.Length > 9){
                    double waterResistance;
                    // Only uppercase K is removed; the number is stored as given, with no scaling.
                    WaterResistance = double.TryParse(incomingPacketParts[9].Replace("K", ""),
                                                          System.Globalization.NumberStyles.Any,
                                                          System.Globalization.CultureInfo.InvariantCulture,
                                                          out waterResistance) ? waterResistance : 0;
                    
                }
            }
            catch (Exception ex){
                // Any exception from decoding, parsing or a property-change handler is logged with
                // this tag and the rest of the line is dropped; properties already assigned from
                // it keep their new values.
                EventsLogger.Error(this, ex, "{35668210-83CA-49FF-8A76-D7043567AACE}");
            }
        }

        /// <summary>
        /// Unsubscribes from all three channel events, then queues removal of each flat param from
        /// the instrument; it uses the channel stored by Init, so Init must have run first.
        /// </summary>
        public void Dispose(){
            _channel.Connected -= ChannelConnected;
            _channel.Disconnected -= ChannelDisconnected;
            _channel.DataRecveived -= ChannelDataReceived;
            PanelThreadHelper.QueueUserWorkItem(() =>{
                _flatParams.ProcessAll(fp => _channel.Instrument.RemoveParam(fp));
            });
        }

        public void Init(IPassiveDeviceChannel channel){
            _channel = channel;
            _channel.Connected += ChannelConnected;
            _channel.Disconnected += ChannelDisconnected;
            _channel.DataRecveived += ChannelDataReceived;
            _flatParams = new FlatParams<byte>(this, _channel.Instrument);
        }

        /// <summary>
        /// A chunk may hold part of a line or several lines; FrameProcessor joins and splits them
        /// and calls PacketReaded once per line.
        /// </summary>
        private void ChannelDataReceived(ArraySegment<byte> data){
            _frameProcessor.Read(data);
        }

        /// <summary>
        /// Drops any partial line so bytes from the old connection are not joined to the next one.
        /// </summary>
        private void ChannelDisconnected(){
            _frameProcessor.Reset();
        }

        /// <summary>
        /// Writes three newline-terminated ASCII commands with a 500 ms pause between each,
        /// blocking its thread for about a second in total.
        /// </summary>
        private void SendRequest(){
            _channel.WriteData(new ArraySegment<byte>(Encoding.ASCII.GetBytes("start\n")));
            Thread.Sleep(500);
            _channel.WriteData(new ArraySegment<byte>(Encoding.ASCII.GetBytes("set disp_mode 2\n")));
            Thread.Sleep(500);
            _channel.WriteData(new ArraySegment<byte>(Encoding.ASCII.GetBytes("exit\n")));

        }

        /// <summary>
        /// Clears the flag so the first line of this connection sends the commands again, and
        /// discards any buffered partial line.
        /// </summary>
        private void ChannelConnected(){
            _requestSended = false;
            _frameProcessor.Reset();
        }

        /// <summary>
        /// Each property pairs a name constant, used both as the MeasuredParameter alias and in the
        /// change notification, with a backing field; the setter notifies on every assignment, even
        /// when the value is unchanged.
        /// </summary>
        public const string ModuleCurrentPropertyName = "ModuleCurrent";
        private double _moduleCurrent;
        [MeasuredParameter(Alias = ModuleCurrentPropertyName)]
        public double ModuleCurrent
        {
            get
            {
                return _moduleCurrent;
            }
            set
            {
                _moduleCurrent = value;
                RaisePropertyChanged(ModuleCurrentPropertyName);
            }
        }

        public const string ModuleVoltagePropertyName = "ModuleVoltage";
        private double _moduleVoltage;
        [MeasuredParameter(Alias = ModuleVoltagePropertyName)]
        public double ModuleVoltage
        {
            get
            {
                return _moduleVoltage;
            }
            set
            {
                _moduleVoltage = value;
                RaisePropertyChanged(ModuleVoltagePropertyName);
            }
        }

        /// <summary>
        /// Holds the number from field 4 with its pressure unit suffix removed.
        /// </summary>
        public const string PressurePropertyName = "Pressure";
        private double _pressure;
        [MeasuredParameter(Alias = PressurePropertyName)]
        public double Pressure
        {
            get
            {
                return _pressure;
            }
            set
            {
                _pressure = value;
                RaisePropertyChanged(PressurePropertyName);
            }
        }

        public const string ValveVoltagePropertyName = "ValveVoltage";
        private double _valveVoltage;
        [MeasuredParameter(Alias = ValveVoltagePropertyName)]
        public double ValveVoltage
        {
            get
            {
                return _valveVoltage;
            }
            set
            {
                _valveVoltage = value;
                RaisePropertyChanged(ValveVoltagePropertyName);
            }
        }

        public const string MainVoltagePropertyName = "MainVoltage";
        private double _mainVoltage;
        [MeasuredParameter(Alias = MainVoltagePropertyName)]
        public double MainVoltage
        {
            get
            {
                return _mainVoltage;
            }
            set
            {
                _mainVoltage = value;
                RaisePropertyChanged(MainVoltagePropertyName);
            }
        }

        /// <summary>
        /// Holds minutes, computed in PacketReaded from the millisecond count in field 5.
        /// </summary>
        public const string WorkTimePropertyName = "WorkTime";
        private double _workTime;
        [MeasuredParameter(Alias = WorkTimePropertyName)]
        public double WorkTime
        {
            get
            {
                return _workTime;
            }
            set
            {
                _workTime = value;
                RaisePropertyChanged(WorkTimePropertyName);
            }
        }

        public const string ModuleTempPropertyName = "ModuleTemp";
        private double _moduleTemp;
        [MeasuredParameter(Alias = ModuleTempPropertyName)]
        public double ModuleTemp
        {
            get
            {
                return _moduleTemp;
            }
            set
            {
                _moduleTemp = value;
                RaisePropertyChanged(ModuleTempPropertyName);
            }
        }

        public const string HydrogenTempPropertyName = "HydrogenTemp";
        private double _hydrogenTemp;
        [MeasuredParameter(Alias = HydrogenTempPropertyName)]
        public double HydrogenTemp
        {
            get
            {
                return _hydrogenTemp;
            }
            set
            {
                _hydrogenTemp = value;
                RaisePropertyChanged(HydrogenTempPropertyName);
            }
        }

        public const string HydrogenHumidityPropertyName = "HydrogenHumidity";
        private double _hydrogenHumidity;
        [MeasuredParameter(Alias = HydrogenHumidityPropertyName)]
        public double HydrogenHumidity
        {
            get
            {
                return _hydrogenHumidity;
            }
            set
            {
                _hydrogenHumidity = value;
                RaisePropertyChanged(HydrogenHumidityPropertyName);
            }
        }

        /// <summary>
        /// Field 9 is the last one read; any further tab-separated fields are ignored.
        /// </summary>
        public const string WaterResistancePropertyName = "WaterResistance";
        private double _waterResistance;
        [MeasuredParameter(Alias = WaterResistancePropertyName)]
        public double WaterResistance
        {
            get
            {
                return _waterResistance;
            }
            set
            {
                _waterResistance = value;
                RaisePropertyChanged(WaterResistancePropertyName);
            }
        }

    }
}
