/*
 * Connects a passive pyrolytic evaporator to the panel over an IPassiveDeviceChannel, translating
 * between framed binary packets and notifying properties. Incoming bytes go through the frame
 * processor, then the packet serializer. Each packet that raises Updated has its values copied
 * into the properties by the property mapper. In the other direction, RunMethod copies the method
 * properties into the method packet and sends it, analysis start and stop send command packets,
 * and a timer sends the instrument's current stage every second. A second timer resets the channel
 * when no data has arrived for five seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.PassiveDevices.Common;
using Timer = System.Threading.Timer;

namespace Welnovel.Panel.PassiveDevices.PyrolyticEvaporator {
    using _TT = MethodPacketWritable.ProgramStage;

    /// <summary>
    /// Init must be called before the channel connects, because every handler reads _channel;
    /// Dispose undoes the subscriptions Init makes.
    /// </summary>
    public class PyrolyticEvaporator: NotifyPropertyChanged, IPassiveDevice {
        /// <summary>
        /// Assigned only in Init and read by every send, timer callback and Dispose.
        /// </summary>
        private IPassiveDeviceChannel _channel;
        /// <summary>
        /// Built in Init from this object and the channel's instrument; Dispose removes each of its
        /// parameters from the instrument.
        /// </summary>
        private FlatParams<byte> _flatParams;

        /// <summary>
        /// Turns raw channel bytes into whole packets (delivered to PacketReaded) and wraps
        /// outgoing serialized bytes into a frame in SendPacket.
        /// </summary>
        private readonly FrameProcessor _frameProcessor = new FrameProcessor();
        private readonly ParametersPacket _parametersPacket = new ParametersPacket();
        private readonly DevicePacket _devicePacket = new DevicePacket();

        /// <summary>
        /// Serves both directions: it is registered with the serializer, so incoming method data
        /// updates it, and RunMethod fills it from the properties and sends it.
        /// </summary>
        private readonly MethodPacketWritable _methodPacketWritable
            = new MethodPacketWritable();

        /// <summary>
        /// Mapped to the same properties as _methodPacketWritable by MapMethodPacket, and its
        /// Updated event also goes to PacketWritableUpdated.
        /// </summary>
        private readonly MethodPacketWritable _methodPacketReadable
            = new MethodPacketWritable();

        /// <summary>
        /// Holds one map per packet instance, looked up by the packet object, in the constructor,
        /// PacketWritableUpdated and RunMethod.
        /// </summary>
        private readonly PropertyMapper _mapper = new PropertyMapper();
        /// <summary>
        /// Created in the constructor with a SelfHeaderPacket factory and the four packets it can
        /// fill when deserializing.
        /// </summary>
        private readonly PacketSerializer<byte> _packetSerializer;
        /// <summary>
        /// Reused for every stage report; only its Stage byte changes before each send.
        /// </summary>
        private readonly StagePacket _stagePacket = new StagePacket();
        private readonly DeviceCommandPacket _deviceCommandePacket = new DeviceCommandPacket();
        /// <summary>
        /// One send buffer shared by all sends and rewound each time, which is why SendPacket holds
        /// a lock while using it.
        /// </summary>
        private readonly MemoryStream _sendSrStream = new MemoryStream(1024);
        /// <summary>
        /// Milliseconds of silence after the last received data before the alive timer resets the
        /// channel.
        /// </summary>
        private const int ReceiveTimeout = 5000;
        /// <summary>
        /// Milliseconds between stage reports sent by the stage timer.
        /// </summary>
        private const int StageUpdateInterval = 1000;
        /// <summary>
        /// Created on connect but first armed by DataReceived, so the silence watchdog only starts
        /// once data has arrived.
        /// </summary>
        private Timer _aliveTimer;
        /// <summary>
        /// Created and started on connect; disposed on disconnect and in Dispose.
        /// </summary>
        private Timer _stageTimer;

        /// <summary>
        /// Wires the packet pipeline and declares every packet field to property mapping; nothing
        /// is sent or received until Init and a channel connection.
        /// </summary>
        public PyrolyticEvaporator() {
            // The setter also sets IsConnectedWrong to true, so a new device starts out flagged as
            // not connected.
            IsConnected = false;

            // Complete frames from the frame processor are handed to PacketReaded for
            // deserialization.
            _frameProcessor.PacketReaded = PacketReaded;
            // Reverse is set to None, so no byte order reversal is applied.
            _packetSerializer = new PacketSerializer<byte>(() => new SelfHeaderPacket(), 
                _parametersPacket, _devicePacket, _methodPacketWritable, _deviceCommandePacket) {
                    Reverse = ReverseFlag.None
                };

            // Every packet shares one handler, which uses the sender to find that packet's map and
            // copy its values into the properties.
            _parametersPacket.Updated += PacketWritableUpdated;
            _devicePacket.Updated += PacketWritableUpdated;
            _methodPacketWritable.Updated += PacketWritableUpdated;
            _methodPacketReadable.Updated += PacketWritableUpdated;
            _deviceCommandePacket.Updated += PacketWritableUpdated;

            // Each AddMap takes four delegates in order: set the property, read the property, set
            // the packet field, read the packet field.
            var parametersMap = _mapper[_parametersPacket];
            // Properties held as int are cast to byte when written to the packet, so only the low
            // eight bits survive; 300 becomes 44.
            parametersMap.AddMap( b => DeviceType = b, () => DeviceType, 
                b => _parametersPacket.DeviceType = (byte)b, () => _parametersPacket.DeviceType);
            parametersMap.AddMap(b => CurrentIsotherm = b, () => CurrentIsotherm, 
                b => _parametersPacket.CurrentIsotherm = (byte)b, () => _parametersPacket.CurrentIsotherm);

            // Double-valued temperatures and times pass between property and packet without
            // conversion.
            parametersMap.AddMap(b => CoolingDeviceTemperature= b, () => CoolingDeviceTemperature,
                b => _parametersPacket.CoolingDeviceTemperature = b, 
                () => _parametersPacket.CoolingDeviceTemperature);
    
            parametersMap.AddMap(b => TransferLineTemperature = b, () => TransferLineTemperature,
                b => _parametersPacket.TransferLineTemperature = b, 
                () => _parametersPacket.TransferLineTemperature);

            parametersMap.AddMap(b => ColdJunctionTemperature = b, () => ColdJunctionTemperature,
                b => _parametersPacket.ColdJunctionTemperature = b,
                () => _parametersPacket.ColdJunctionTemperature);

            parametersMap.AddMap(b => TDTemperature = b, () => TDTemperature,
                b => _parametersPacket.TDTemperature = b, () => _parametersPacket.TDTemperature);

            parametersMap.AddMap(b => TDRemainingHeatingTime = b, () => TDRemainingHeatingTime,
                b => _parametersPacket.TDRemainingHeatingTime = b,
                () => _parametersPacket.TDRemainingHeatingTime);

            parametersMap.AddMap(b => CoolingDeviceRemainingHeatingTime = b, () => CoolingDeviceRemainingHeatingTime,
                b => _parametersPacket.CoolingDeviceRemainingHeatingTime = b,
                () => _parametersPacket.CoolingDeviceRemainingHeatingTime);
 
            // Writing StateFlag from the packet also decodes its bits into Stage, Annealing and
            // the three heating/cooling properties via the StateFlag setter.
            parametersMap.AddMap(b => StateFlag = b, () => StateFlag,
                b => _parametersPacket.StateFlag = (byte)b, () => _parametersPacket.StateFlag);

            parametersMap.AddMap(b => CoolingDeviceTemperatureControlled = b,
                () => CoolingDeviceTemperatureControlled,
                b => _parametersPacket.CoolingDeviceTemperatureControlled = b,
                () => _parametersPacket.CoolingDeviceTemperatureControlled);

            parametersMap.AddMap(b => TransferLineTemperatureControlled = b,
                () => TransferLineTemperatureControlled,
                b => _parametersPacket.TransferLineTemperatureControlled = b,
                () => _parametersPacket.TransferLineTemperatureControlled);
            
            parametersMap.AddMap(b => TDTeperatureControlled = b,
                () => TDTeperatureControlled,
                b => _parametersPacket.TDTeperatureControlled = b,
                () => _parametersPacket.TDTeperatureControlled);

            // Device packet values only flow from the packet: the property getters return 0 and
            // the packet setters do nothing. The crash code becomes a message through
            // CrashConverter, which also sets CrashWrong and CrashExists.
            _mapper[_devicePacket].AddMap(b => Crash = CrashConverter(b), () => (byte)0,
                b => { }, () => _devicePacket.Crash);
            // Same one-way mapping as Crash, with the periphery byte stored directly as an int.
            _mapper[_devicePacket].AddMap(b => Periphery = b, () => (byte)0,
                b => { }, () => _devicePacket.Periphery);

            // Both method packets get identical maps, so an update from either one overwrites the
            // same method properties.
            MapMethodPacket(_methodPacketWritable);
            MapMethodPacket(_methodPacketReadable);

            _mapper[_deviceCommandePacket].AddMap(s => Version = s == null? null: string.Join(".", s), 
                () => new[] { (byte)0, (byte)0, (byte)0, (byte)0 }, s => _deviceCommandePacket.Version = s, 
                () => _deviceCommandePacket.Version);
        }

        /// <summary>
        /// Declares the mappings between one method packet and the method properties; called once
        /// for each method packet.
        /// </summary>
        private void MapMethodPacket(MethodPacketWritable methodPacket)
        {
            var tdmap = _mapper[methodPacket];
            // Incoming stages are flattened into a list of doubles. Outgoing, the list is
            // regrouped into exactly five stages, so TDIsotherm must not be null when RunMethod
            // runs.
            tdmap.AddMap(d => TDIsotherm = GetProgramDoubles(d),
                () => GetProgramStages(5, TDIsotherm), stages => methodPacket.TDTemperature = stages,
                () => methodPacket.TDTemperature);

            // Same as TDIsotherm but regrouped into exactly three stages.
            tdmap.AddMap(d => CoolingDeviceIsotherm = GetProgramDoubles(d),
                () => GetProgramStages(3, CoolingDeviceIsotherm), 
                stages => methodPacket.CoolingDeviceTemperature = stages,
                () => methodPacket.CoolingDeviceTemperature);

            tdmap.AddMap(d => TransferLineHeatingTemperature = d, () => TransferLineHeatingTemperature, 
                d => methodPacket.TransferLineHeatingTemperature = d, 
                () => methodPacket.TransferLineHeatingTemperature);

            tdmap.AddMap(d => TransferLineHeatingTimeOffset = d, () => TransferLineHeatingTimeOffset,
                d => methodPacket.TransferLineHeatingTimeOffset = d,
                () => methodPacket.TransferLineHeatingTimeOffset);

            tdmap.AddMap(d => CollingDeviceCoolingTemp = d, () => CollingDeviceCoolingTemp,
                d => methodPacket.CollingDeviceCoolingTemp = d,
                () => methodPacket.CollingDeviceCoolingTemp);

            tdmap.AddMap(d => TDAnnealingTemperature = d, () => TDAnnealingTemperature,
                d => methodPacket.TDAnnealingTemperature = d,
                () => methodPacket.TDAnnealingTemperature);

            tdmap.AddMap(d => TDAnnealingTime = d, () => TDAnnealingTime,
                d => methodPacket.TDAnnealingTime = d,
                () => methodPacket.TDAnnealingTime);

            // TDMode is cast to byte on the way to the packet, keeping only its low eight bits.
            tdmap.AddMap(d => TDMode = d, () => TDMode,
                d => methodPacket.TDMode = (byte)d,
                () => methodPacket.TDMode);

            tdmap.AddMap(d => TransferLineAnnealingTemperature = d, () => TransferLineAnnealingTemperature,
                d => methodPacket.TransferLineAnnealingTemperature = d,
                () => methodPacket.TransferLineAnnealingTemperature);

            tdmap.AddMap(d => TransferLineAnnealingHeatingSpeed = d, () => TransferLineAnnealingHeatingSpeed,
                d => methodPacket.TransferLineAnnealingHeatingSpeed = d,
                () => methodPacket.TransferLineAnnealingHeatingSpeed);

            tdmap.AddMap(d => CoolingDeviceAnnealingTemperature = d, () => CoolingDeviceAnnealingTemperature,
                d => methodPacket.CoolingDeviceAnnealingTemperature = d,
                () => methodPacket.CoolingDeviceAnnealingTemperature);

            tdmap.AddMap(d => CoolingDeviceAnnealingHeatingSpeed = d, () => CoolingDeviceAnnealingHeatingSpeed,
                d => methodPacket.CoolingDeviceAnnealingHeatingSpeed = d,
                () => methodPacket.CoolingDeviceAnnealingHeatingSpeed);

             tdmap.AddMap(d => TDAnnealingHeatingSpeed = d, () => TDAnnealingHeatingSpeed,
                d => methodPacket.TDAnnealingHeatingSpeed = d,
                () => methodPacket.TDAnnealingHeatingSpeed);
        }

        /// <summary>
        /// Flattens stages into consecutive temperature, time, speed triples; two stages give six
        /// doubles, and an empty array gives an empty list.
        /// </summary>
        private List<double> GetProgramDoubles(_TT[] stages) {
            var program = new List<double>();
             
            foreach (var stage in stages) {
                program.Add(stage.Temperature);
                program.Add(stage.Time);
                program.Add(stage.Speed);
            }

            return program;
        }

        /// <summary>
        /// Rebuilds stages from a flat triple list and forces the result to exactly count stages.
        /// Example with count 5 and program {100, 5, 10, 200, 3}: stage 1 is (100, 5, 10), stage 2
        /// is (200, 3) with speed left at its default, and three default stages are appended. A
        /// seven-stage list with count 5 loses its last two stages.
        /// </summary>
        private _TT[] GetProgramStages(int count, List<double> program)
        {
            List<_TT> ret = new List<_TT>();
            _TT st = new _TT();
            for (int i = 0; i < program.Count; i++)
            {
                // Each index that is a multiple of three starts a new stage; the next two indices
                // fill that stage's time and speed. Because the list always starts at index 0, st
                // always refers to the stage just added when cases 1 and 2 run.
                switch (i % 3) {
                    case 0:
                        st = new _TT() {Temperature = program[i]};
                        ret.Add(st);
                        break;
                    case 1:
                        st.Time = program[i];
                        break;
                    case 2:
                        st.Speed = program[i];
                        break;
                }
            }
            // Short programs are padded with default stages, so the packet always receives count
            // entries.
            while (ret.Count < count)
            {
                ret.Add(new _TT());
            }
            // Extra stages are removed from the end, keeping the first count stages.
            while (ret.Count > count)
            {
                ret.RemoveAt(ret.Count-1);
                
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Maps the device crash code to a fixed message for codes 1 through 22; it is called from
        /// the mapper, so it runs on every device packet update.
        /// </summary>
        private string CrashConverter(byte code)
        {
            // Both flags follow only whether the code is nonzero. A code above 22 sets them true
            // but yields a null message; code 0 clears them and also yields null.
            CrashWrong = code > 0;
            CrashExists = code > 0;
            switch (code) {
                case 1: return "Блокировка по заданной температуре переходной линии";
                case 2: return "Блокировка по заданной температуре нагрева захолаживающего устройства";
                case 3: return "Блокировка по заданной температуре охлаждения захолаживающего устройства";
                case 4: return "Блокировка по заданной температуре ПИ";
                case 5: return "Обрыв датчика переходной линии";
                case 6: return "Обрыв датчика термостата захолаживающего устройства";
                case 7: return "Обрыв датчика холодного спая";
                case 8: return "Обрыв датчика термостата ПИ";
                case 9: return "Перегрев выше блокировочной переходной линии";
                case 10: return "Перегрев выше блокировочной температуры термостата захолаживающего устройства";
                case 11: return "Перегрев выше блокировочной температуры холодного спая";
                case 12: return "Перегрев выше блокировочной температуры термостата ПИ";
                case 13: return "Короткое замыкание датчика переходной линии";
                case 14: return "Короткое замыкание датчика термостата захолаживающего устройства";
                case 15: return "Короткое замыкание датчика холодного спая";
                case 16: return "Короткое замыкание датчика термостата ПИ";
                case 17: return "Обрыв спирали термостата переходной линии";
                case 18: return "Обрыв спирали термостата ПИ";
                case 19: return "Обрыв спирали термостата захолаживающего устройства";
                case 20: return "Не охлаждается захолаживающее устройство";
                case 21: return "Ошибка внутреннего преобразования АЦП";
                case 22: return "Ошибка/предупреждение: закончился хладагент";
                default: return null;
            }
        }

        /// <summary>
        /// The sender is the packet that changed, so its own map copies just that packet's values
        /// into the properties.
        /// </summary>
        private void PacketWritableUpdated(object sender, EventArgs e) {
            _mapper[sender].ToOwner();
        }

        /// <summary>
        /// Receives each complete frame from the frame processor and deserializes it into whichever
        /// registered packet matches, which then raises Updated.
        /// </summary>
        void PacketReaded(ArraySegment<byte> arraySegment) {
            // A segment with no backing array carries nothing to parse, so it is dropped.
            if (arraySegment.Array == null) return;

            using (var mem = new MemoryStream(arraySegment.Array))
                _packetSerializer.Deserialize(mem);
        }

        #region IPassiveDevice members

        /// <summary>
        /// Stores the channel and subscribes to its connection, data, method and analysis events;
        /// call it once before the channel connects.
        /// </summary>
        public void Init(IPassiveDeviceChannel channel) {
            _channel = channel;
            channel.Connected += ChannelConnected;
            channel.Disconnected += ChannelDisconnected;
            _channel.DataRecveived += DataReceived;
            _channel.OnRunMethod += RunMethod;
            _channel.OnAnalysisStarted += AnalysisStarted;
            _channel.OnAnalysisStopped += AnalysisStopped;
            // Created after the channel is set, because it needs the channel's instrument.
            _flatParams = new FlatParams<byte>(this, _channel.Instrument);
        }

        /// <summary>
        /// The channel number and flag are ignored; each stop event sends one StopAnalysis command.
        /// </summary>
        private void AnalysisStopped(int channel, bool b) {
            SendPacket(new CommandPacket { Command = Command.StopAnalysis}); 
        }

        private void AnalysisStarted(int channel, bool b) {
            SendPacket(new CommandPacket { Command = Command.StartAnalysis });
        }

        /// <summary>
        /// Called by the channel's OnRunMethod event or directly; the index is ignored.
        /// </summary>
        public void RunMethod(int i) {
            //i не используется, одинарный метод (слейв используется в приборе как метод по умолчанию)
            _mapper[_methodPacketWritable].ToMember();
            // Sends the packet after ToMember has copied the current method properties into it, so
            // the device gets the latest values.
            SendPacket(_methodPacketWritable);
        }

        /// <summary>
        /// Serializes a packet into the shared buffer, frames it, and writes it to the channel.
        /// Callers include timer callbacks and channel event handlers.
        /// </summary>
        void SendPacket(IPacket<byte> packet) {
            // The lock keeps two sends from writing into _sendSrStream at once, since the stage
            // timer fires on a thread-pool thread.
            lock (this) {
                _sendSrStream.Position = 0; // не вызывать метод Seek пока не вычитаем весь буфера

                // Because the stream is rewound rather than cleared, its buffer can still hold
                // bytes from a longer earlier packet. If the previous packet was 40 bytes and this
                // one is 12, Position is 12, and only those 12 bytes are taken.
                _packetSerializer.Serialize(_sendSrStream, packet);
                // вычитаем данные из памяти только до конца записанных данных
                var buffer = _frameProcessor.CreatePacket(_sendSrStream.GetBuffer().
                    Take((int) _sendSrStream.Position));
                // The framed bytes are written while the lock is still held, so frames from
                // concurrent sends go out one after another.
                _channel.WriteData(buffer);
            }
        }

        /// <summary>
        /// Every chunk from the channel re-arms the watchdog before it is fed to the frame
        /// processor, which calls PacketReaded for each complete frame.
        /// </summary>
        void DataReceived(ArraySegment<byte> arraySegment) {
            // Due time 5000 and period 0 make a one-shot timer; each new chunk pushes the reset
            // back another five seconds.
            _aliveTimer.Change(ReceiveTimeout, 0);
            _frameProcessor.Read(arraySegment);
        }

        /// <summary>
        /// Marks the device disconnected and stops both timers; ChannelConnected creates new ones
        /// on the next connection.
        /// </summary>
        private void ChannelDisconnected() {
            IsConnected = false;
            _aliveTimer.Dispose();
            _stageTimer.Dispose();
        }

        /// <summary>
        /// Creates both timers, starts periodic stage reporting, resets framing, then marks the
        /// device connected.
        /// </summary>
        private void ChannelConnected() {
            // This constructor leaves the timer unarmed, so the channel is only reset after
            // DataReceived arms it and five seconds then pass without data.
            _aliveTimer = new Timer((state) => _channel.Reset());
            // The instrument must implement IMultipleStartInstrument, or the cast throws inside
            // the timer callback. Its first stage value is converted through int to a byte before
            // sending.
            _stageTimer = new Timer(state => {
                var ch = (IMultipleStartInstrument)_channel.Instrument;
                _stagePacket.Stage = (byte)(int)ch.Stage[0];
                SendPacket(_stagePacket);
            });
      
            // Due time 0 sends the first stage report at once, then every second.
            _stageTimer.Change(0, StageUpdateInterval);
            _frameProcessor.Reset();
            IsConnected = true;
        }

        /// <summary>
        /// Unsubscribes every handler Init added and stops any timers. It then removes the flat
        /// parameters from the instrument on a work item, so that removal finishes after Dispose
        /// returns.
        /// </summary>
        public void Dispose() {
            _channel.Connected -= ChannelConnected;
            _channel.Disconnected -= ChannelDisconnected;
            _channel.DataRecveived -= DataReceived;
            _channel.OnRunMethod -= RunMethod;
            _channel.OnAnalysisStarted -= AnalysisStarted;
            _channel.OnAnalysisStopped -= AnalysisStopped;
            // Timers exist only after a connection, so each one is checked before disposing.
            if (_aliveTimer != null) _aliveTimer.Dispose();
            if (_stageTimer != null) _stageTimer.Dispose();
            // _flatParams is read when the work item runs, so Init must have been called before
            // Dispose.
            PanelThreadHelper.QueueUserWorkItem(() => 
                _flatParams.ProcessAll(fp => _channel.Instrument.RemoveParam(fp)));
        }
        #endregion

        #region Properties

        /// <summary>
        /// Each property name constant is passed to SetProperty, which uses it to name the property
        /// in change notifications.
        /// </summary>
        public const string PeripheryPropertyName = "Periphery";
        private int _periphery;

        public int Periphery {
            get { return _periphery; }
            set { SetProperty(ref _periphery, value, PeripheryPropertyName); }
        }

        public const string CrashPropertyName = "Crash";
        private string _crash;

        /// <summary>
        /// Set only from the device packet through CrashConverter; null for code 0 or an unknown
        /// code.
        /// </summary>
        [MeasuredParameter()]
        public string Crash {
            get { return _crash; }
            set { SetProperty(ref _crash, value, CrashPropertyName); }
        }

        public const string CrashWrongPropertyName = "CrashWrong";
        private bool _crashWrong;

        /// <summary>
        /// Carries the same alias as Crash and mirrors CrashExists; both are set together in
        /// CrashConverter.
        /// </summary>
        [WarningParameter(Alias = "Crash")]
        public bool CrashWrong {
            get { return _crashWrong; }
            set { SetProperty(ref _crashWrong, value, CrashWrongPropertyName); }
        }

        public const string CrashExistsPropertyName = "CrashExists";
        private bool _crashExists;

        /// <summary>
        /// True for any nonzero crash code, including codes with no message.
        /// </summary>
        [MeasuredParameter()]
        public bool CrashExists {
            get { return _crashExists; }
            set { SetProperty(ref _crashExists, value, CrashExistsPropertyName); }
        }

        public const string DeviceTypePropertyName = "DeviceType";
        private int _deviceType;

        /// <summary>
        /// Copied from the parameters packet and written back to it as a byte.
        /// </summary>
        [MeasuredParameter()]
        public int DeviceType {
            get { return _deviceType; }
            set { SetProperty(ref _deviceType, value, DeviceTypePropertyName); }
        }

        public const string CurrentIsothermPropertyName = "CurrentIsotherm";
        private int _currentIsotherm;

        /// <summary>
        /// Copied from the parameters packet and written back to it as a byte.
        /// </summary>
        [MeasuredParameter()]
        public int CurrentIsotherm {
            get { return _currentIsotherm; }
            set { SetProperty(ref _currentIsotherm, value, CurrentIsothermPropertyName); }
        }

        public const string CoolingDeviceTemperaturePropertyName = "CoolingDeviceTemperature";
        private double _coolingDeviceTemperature;

        [MeasuredParameter()]
        public double CoolingDeviceTemperature {
            get { return _coolingDeviceTemperature; }
            set { SetProperty(ref _coolingDeviceTemperature, value, CoolingDeviceTemperaturePropertyName); }
        }

        public const string TransferLineTemperaturePropertyName = "TransferLineTemperature";
        private double _transferLineTemperature;

        [MeasuredParameter()]
        public double TransferLineTemperature {
            get { return _transferLineTemperature; }
            set { SetProperty(ref _transferLineTemperature, value, TransferLineTemperaturePropertyName); }
        }

        public const string ColdJunctionTemperaturePropertyName = "ColdJunctionTemperature";
        private double _coldJunctionTemperature;

        [MeasuredParameter()]
        public double ColdJunctionTemperature {
            get { return _coldJunctionTemperature; }
            set { SetProperty(ref _coldJunctionTemperature, value, ColdJunctionTemperaturePropertyName); }
        }

        public const string TDTemperaturePropertyName = "TDTemperature";
        private double _tdTemperature;

        [MeasuredParameter()]
        public double TDTemperature {
            get { return _tdTemperature; }
            set { SetProperty(ref _tdTemperature, value, TDTemperaturePropertyName); }
        }

        public const string TDRemainingHeatingTimePropertyName = "TDRemainingHeatingTime";
        private double _tdRemainingHeatingTime;

        [MeasuredParameter()]
        public double TDRemainingHeatingTime {
            get { return _tdRemainingHeatingTime; }
            set { SetProperty(ref _tdRemainingHeatingTime, value, TDRemainingHeatingTimePropertyName); }
        }

        public const string CoolingDeviceRemainingHeatingTimePropertyName = "CoolingDeviceRemainingHeatingTime";
        private double _coolingDeviceRemainingHeatingTime;

        [MeasuredParameter()]
        public double CoolingDeviceRemainingHeatingTime {
            get { return _coolingDeviceRemainingHeatingTime; }
            set { SetProperty(ref _coolingDeviceRemainingHeatingTime, value, CoolingDeviceRemainingHeatingTimePropertyName); }
        }

        public const string StateFlagPropertyName = "StateFlag";
        private int _stateFlag;

        /// <summary>
        /// Holds the raw flag byte from the parameters packet; its setter fans the bits out into
        /// five separate properties.
        /// </summary>
        [MeasuredParameter()]
        public int StateFlag {
            get { return _stateFlag; }
            set {
                SetProperty(ref _stateFlag, value, StateFlagPropertyName);
                // Bit 0 gives Stage, bit 1 Annealing, bit 2 TDHeating, bit 3 CoolingDeviceHeating
                // and bit 4 CoolingDeviceCooling, each as 0 or 1. For 0x13 (binary 10011), Stage,
                // Annealing and CoolingDeviceCooling are 1 and the other two are 0.
                Stage = value & 1;
                Annealing = (value & 0x2) >> 1;
                TDHeating = (value & 0x4) >> 2;
                CoolingDeviceHeating = (value & 0x8) >> 3;
                CoolingDeviceCooling = (value & 0x10) >> 4;
            }
        }

        public const string StagePropertyName = "Stage";
        private int _stage;

        /// <summary>
        /// Derived from bit 0 of StateFlag; separate from the stage byte that the stage timer reads
        /// from the instrument and sends.
        /// </summary>
        [MeasuredParameter()]
        public int Stage {
            get { return _stage; }
            set { SetProperty(ref _stage, value, StagePropertyName); }
        }

        public const string AnnealingPropertyName = "Annealing";
        private int _annealing;

        [MeasuredParameter()]
        public int Annealing {
            get { return _annealing; }
            set { SetProperty(ref _annealing, value, AnnealingPropertyName); }
        }

        public const string TDHeatingPropertyName = "TDHeating";
        private int _tdHeating;

        [MeasuredParameter()]
        public int TDHeating {
            get { return _tdHeating; }
            set { SetProperty(ref _tdHeating, value, TDHeatingPropertyName); }
        }

        public const string CoolingDeviceHeatingPropertyName = "CoolingDeviceHeating";
        private int _coolingDeviceHeating;

        [MeasuredParameter()]
        public int CoolingDeviceHeating {
            get { return _coolingDeviceHeating; }
            set { SetProperty(ref _coolingDeviceHeating, value, CoolingDeviceHeatingPropertyName); }
        }

        public const string CoolingDeviceCoolingPropertyName = "CoolingDeviceCooling";
        private int _coolingDeviceCooling;

        [MeasuredParameter()]
        public int CoolingDeviceCooling {
            get { return _coolingDeviceCooling; }
            set { SetProperty(ref _coolingDeviceCooling, value, CoolingDeviceCoolingPropertyName); }
        }

        public const string CoolingDeviceTemperatureControlledPropertyName = "CoolingDeviceTemperatureControlled";
        private double _coolingDeviceTemperatureControlled;

        /// <summary>
        /// Carries the alias CoolingDeviceTemperature and maps both ways to the parameters packet
        /// field of the same name.
        /// </summary>
        [ControlledParameter(Alias = "CoolingDeviceTemperature")]
        public double CoolingDeviceTemperatureControlled {
            get { return _coolingDeviceTemperatureControlled; }
            set { SetProperty(ref _coolingDeviceTemperatureControlled, value, CoolingDeviceTemperatureControlledPropertyName); }
        }

        public const string TransferLineTemperatureControlledPropertyName = "TransferLineTemperatureControlled";
        private double _transferLineTemperatureControlled;

        [ControlledParameter(Alias = "TransferLineTemperature")]
        public double TransferLineTemperatureControlled {
            get { return _transferLineTemperatureControlled; }
            set { SetProperty(ref _transferLineTemperatureControlled, value, TransferLineTemperatureControlledPropertyName); }
        }

        public const string TDTeperatureControlledPropertyName = "TDTeperatureControlled";
        private double _tdTeperatureControlled;

        [ControlledParameter(Alias = "TDTemperature")]
        public double TDTeperatureControlled {
            get { return _tdTeperatureControlled; }
            set { SetProperty(ref _tdTeperatureControlled, value, TDTeperatureControlledPropertyName); }
        }

        #region Test methods

        public const string TDIsothermPropertyName = "TDIsotherm";
        private List<double> _tdIsotherm;

        /// <summary>
        /// Flat list of temperature, time, speed triples; only the first five stages are sent, and
        /// missing stages go as defaults.
        /// </summary>
        [AssignedParameter()]
        public List<double> TDIsotherm {
            get { return _tdIsotherm; }
            set { SetProperty(ref _tdIsotherm, value, TDIsothermPropertyName); }
        }

        public const string CoolingDeviceIsothermPropertyName = "CoolingDeviceIsotherm";
        private List<double> _coolingDeviceIsotherm;

        /// <summary>
        /// Same layout as TDIsotherm, but only the first three stages are sent.
        /// </summary>
        [AssignedParameter()]
        public List<double> CoolingDeviceIsotherm {
            get { return _coolingDeviceIsotherm; }
            set { SetProperty(ref _coolingDeviceIsotherm, value, CoolingDeviceIsothermPropertyName); }
        }

        public const string TransferLineHeatingTemperaturePropertyName = "TransferLineHeatingTemperature";
        private double _transferLineHeatingTemperature;

        [AssignedParameter()]
        public double TransferLineHeatingTemperature {
            get { return _transferLineHeatingTemperature; }
            set { SetProperty(ref _transferLineHeatingTemperature, value, TransferLineHeatingTemperaturePropertyName); }
        }

        public const string TransferLineHeatingTimeOffsetPropertyName = "TransferLineHeatingTimeOffset";
        private double _transferLineHeatingTimeOffset;

        [AssignedParameter()]
        public double TransferLineHeatingTimeOffset {
            get { return _transferLineHeatingTimeOffset; }
            set { SetProperty(ref _transferLineHeatingTimeOffset, value, TransferLineHeatingTimeOffsetPropertyName); }
        }

        public const string CollingDeviceCoolingTempPropertyName = "CollingDeviceCoolingTemp";
        private double _collingDeviceCoolingTemp;

        [AssignedParameter()]
        public double CollingDeviceCoolingTemp {
            get { return _collingDeviceCoolingTemp; }
            set { SetProperty(ref _collingDeviceCoolingTemp, value, CollingDeviceCoolingTempPropertyName); }
        }

        public const string TDAnnealingTemperaturePropertyName = "TDAnnealingTemperature";
        private double _tdAnnealingTemperature;

        [AssignedParameter()]
        public double TDAnnealingTemperature {
            get { return _tdAnnealingTemperature; }
            set { SetProperty(ref _tdAnnealingTemperature, value, TDAnnealingTemperaturePropertyName); }
        }

        public const string TDAnnealingTimePropertyName = "TDAnnealingTime";
        private double _tdAnnealingTime;

        [AssignedParameter()]
        public double TDAnnealingTime {
            get { return _tdAnnealingTime; }
            set { SetProperty(ref _tdAnnealingTime, value, TDAnnealingTimePropertyName); }
        }

        public const string TDModePropertyName = "TDMode";
        private int _tdMode;

        /// <summary>
        /// Sent to the method packet as a byte.
        /// </summary>
        [AssignedParameter()]
        public int TDMode {
            get { return _tdMode; }
            set { SetProperty(ref _tdMode, value, TDModePropertyName); }
        }

        public const string TransferLineAnnealingTemperaturePropertyName = "TransferLineAnnealingTemperature";
        private double _transferLineAnnealingTemperature;

        [AssignedParameter()]
        public double TransferLineAnnealingTemperature {
            get { return _transferLineAnnealingTemperature; }
            set { SetProperty(ref _transferLineAnnealingTemperature, value, TransferLineAnnealingTemperaturePropertyName); }
        }

        public const string TransferLineAnnealingHeatingSpeedPropertyName = "TransferLineAnnealingHeatingSpeed";
        private double _transferLineAnnealingHeatingSpeed;

        [AssignedParameter()]
        public double TransferLineAnnealingHeatingSpeed {
            get { return _transferLineAnnealingHeatingSpeed; }
            set { SetProperty(ref _transferLineAnnealingHeatingSpeed, value, TransferLineAnnealingHeatingSpeedPropertyName); }
        }

        public const string CoolingDeviceAnnealingTemperaturePropertyName = "CoolingDeviceAnnealingTemperature";
        private double _coolingDeviceAnnealingTemperature;

        [AssignedParameter()]
        public double CoolingDeviceAnnealingTemperature {
            get { return _coolingDeviceAnnealingTemperature; }
            set { SetProperty(ref _coolingDeviceAnnealingTemperature, value, CoolingDeviceAnnealingTemperaturePropertyName); }
        }

        public const string CoolingDeviceAnnealingHeatingSpeedPropertyName = "CoolingDeviceAnnealingHeatingSpeed";
        private double _coolingDeviceAnnealingHeatingSpeed;

        [AssignedParameter()]
        public double CoolingDeviceAnnealingHeatingSpeed {
            get { return _coolingDeviceAnnealingHeatingSpeed; }
            set { SetProperty(ref _coolingDeviceAnnealingHeatingSpeed, value, CoolingDeviceAnnealingHeatingSpeedPropertyName); }
        }

        public const string TDAnnealingHeatingSpeedPropertyName = "TDAnnealingHeatingSpeed";
        private double _tdAnnealingHeatingSpeed;

        [AssignedParameter()]
        public double TDAnnealingHeatingSpeed {
            get { return _tdAnnealingHeatingSpeed; }
            set { SetProperty(ref _tdAnnealingHeatingSpeed, value, TDAnnealingHeatingSpeedPropertyName); }
        }
        #endregion

        public const string IsConnectedPropertyName = "IsConnected";
        private bool _isConnected;

        /// <summary>
        /// Its setter keeps IsConnectedWrong as the opposite of this value.
        /// </summary>
        [MeasuredParameter(Alias = "IsConnected")]
        public bool IsConnected {
            get { return _isConnected; }
            set { SetProperty(ref _isConnected, value, IsConnectedPropertyName);
                    // Assigned on every write, so IsConnectedWrong follows IsConnected even when
                    // SetProperty is passed the same value again.
                    IsConnectedWrong = !value; } 
        }

        public const string IsConnectedWrongPropertyName = "IsConnectedWrong";
        private bool _isConnectedWrong;

        /// <summary>
        /// Carries the same alias as IsConnected; it is set only by the IsConnected setter.
        /// </summary>
        [WarningParameter(Alias = "IsConnected")]
        public bool IsConnectedWrong {
            get { return _isConnectedWrong; }
            set { SetProperty(ref _isConnectedWrong, value, IsConnectedWrongPropertyName); }
        }

        public const string VersionPropertyName = "Version";
        private string _version;

        /// <summary>
        /// Set from the device command packet as dot-joined version bytes, or null when the packet
        /// has none.
        /// </summary>
        [MeasuredParameter()]
        public string Version {
            get { return _version; }
            set { SetProperty(ref _version, value, VersionPropertyName);}
        }
        #endregion
    }
}
