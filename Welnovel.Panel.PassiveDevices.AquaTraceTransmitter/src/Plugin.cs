/*
 * Polls a transmitter over a serial port (9600 baud, CTS on) using a line-based text protocol.
 * Once the channel connects, a background thread goes through the public read/write properties
 * marked MeasuredParameter and sends "<name>?\r" for each one. It then waits up to three seconds
 * for a reply. Incoming bytes pass through FrameProcessor, which cuts them into newline-terminated
 * frames, and PacketReaded parses each frame into the shared TransmitterParam and wakes the
 * waiting request. Init wires the channel events and builds the FlatParams that Dispose later
 * detaches and clears.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.PassiveDevices.Common;

namespace Welnovel.Panel.PassiveDevices.AquaTraceTransmitter
{
    public class Plugin : IConnectionParametersPassiveDevicePlugin
    {
        private const string ID = "Welnovel.Panel.PassiveDevices.AquaTraceTransmitter";
        public string Id { get { return ID; } }
        public string Name { get { return "AuaTrace Transmitter"; } }
        /// <summary>
        /// connectionId is ignored, and each call creates a separate device instance.
        /// </summary>
        public IPassiveDevice GetDevice(string connectionId)
        {
            return new AquaTraceTransmitter();
        }

        /// <summary>
        /// One static instance backs ChannelSettings, so every caller receives this same object.
        /// </summary>
        private static readonly ConnectionParameters DefaultParameters = new ConnectionParameters()
        {
             ConnectionType = ConnectionType.SerialPort,                                       
             Cts = true,
             SerialPortBaudRate = 9600
        };
        public ConnectionParameters ChannelSettings { get { return DefaultParameters; } }
    }

    class AquaTraceTransmitter:NotifyPropertyChanged, IPassiveDevice
    {
        /// <summary>
        /// Reused for every outgoing request, and also serves as the lock object that serializes
        /// requests.
        /// </summary>
        private readonly byte[] _writeBuffer = new byte[1024];
        /// <summary>
        /// Reset at the start of each request and set by PacketReaded when any frame has been
        /// parsed.
        /// </summary>
        private readonly ManualResetEvent _requestEvent = new ManualResetEvent(false);
        /// <summary>
        /// A single instance is overwritten by each parsed frame, and Request returns this object
        /// rather than a copy.
        /// </summary>
        private readonly TransmitterParam _currentParam = new TransmitterParam();
        private readonly FrameProcessor _frameProcessor = new FrameProcessor();
        private IPassiveDeviceChannel _channel;
        private FlatParams<byte> _flatParams;
        /// <summary>
        /// True between Connected and Disconnected or Dispose; the polling loop runs only while it
        /// holds.
        /// </summary>
        private bool _isActual;
        public AquaTraceTransmitter()
        {
            _frameProcessor.PacketReaded = PacketReaded;
        }

        private void PacketReaded(ArraySegment<byte> data)
        {
            // Example: "O 12.5 mg\r\n" loses its CRLF and splits on spaces into ["O","12.5","mg"],
            // which become Id, Value and AdditionalData.
            var operation = Encoding.ASCII.GetString(data.Array, data.Offset, data.Count).Replace("\r\n", "").Split(new[] {" "}, StringSplitOptions.RemoveEmptyEntries).ToArray();
            // Tokens after the third are ignored, and a frame with fewer tokens leaves the
            // previous frame's values in the missing fields.
            for(int i=0; i<operation.Length;i++)
            {
                switch(i)
                {
                    case 0:
                        _currentParam.Id = operation[i];
                        break;
                    case 1:
                        _currentParam.Value = operation[i];
                        break;
                    case 2:
                        _currentParam.AdditionalData = operation[i];
                        break;
                }
            }
            // Signals for any frame, including unsolicited ones; Request checks the Id to filter
            // out mismatches.
            _requestEvent.Set();

        }

        public void Dispose()
        {
            _channel.Connected -= ChannelConnected;
            _channel.Disconnected -= ChannelDisconnected;
            _channel.DataRecveived -= ChannelDataReceived;
            _isActual = false;
            // Parameter removal is queued on a panel worker thread instead of running inline.
            PanelThreadHelper.QueueUserWorkItem(() => _flatParams.ProcessAll(fp => _channel.Instrument.RemoveParam(fp)));            
        }

        private void ChannelDataReceived(ArraySegment<byte> data)
        {
            _frameProcessor.Read(data);
        }

        private void ChannelDisconnected()
        {
            _isActual = false;
        }

        private void ChannelConnected()
        {
            _isActual = true;
            // Drops any partial frame left from an earlier connection before new data arrives.
            _frameProcessor.Reset();
            // A new polling thread starts on each connect and exits once _isActual turns false.
            PanelThreadHelper.StartThread(Processor, "AquTraceTransmitter Requesting");
        }

        private void Processor()
        {
            // Collects the attributed public properties that have both a getter and a setter, such
            // as V through S below.
            var propertyInfos = GetType().GetProperties().Where(p=>p.CanRead && p.CanWrite && p.GetCustomAttributes(typeof(MeasuredParameterAttribute), true).Any()).ToArray();
            while (_isActual)
            {
                foreach (var propertyInfo in propertyInfos)
                {                    
                    // String properties are requested only until they hold a non-null value. After
                    // that only the double properties O and M keep being polled on each pass.
                    if (propertyInfo.PropertyType == typeof(string) && propertyInfo.GetValue(this, null) != null) continue;
                    if(!_isActual) break;
                    var tp = Request(propertyInfo.Name);
                    // Null means the request timed out. An Id that differs from the property name
                    // means the reply belongs to another parameter, so it is dropped.
                    if (tp == null || tp.Id != propertyInfo.Name) continue;                        
                    try
                    {
                        Thread.Sleep(200);
                        // Doubles are parsed with the invariant culture, so "12.5" reads as twelve
                        // and a half. A value such as "---" throws, the error is logged below, and
                        // the property keeps its old value.
                        propertyInfo.SetValue(this, propertyInfo.PropertyType == typeof(double) ? 
                            double.Parse(tp.Value, CultureInfo.InvariantCulture) : 
                            (object)tp.Value, null);
                    }
                    catch (Exception ex)
                    {
                        EventsLogger.Error(this,ex,"Param:{0} Value: {1} Additional: {2}", tp.Id,tp.Value, tp.AdditionalData);
                    }
                }
            }
            
        }
        [MeasuredParameter]
        public string V
        {
            get { return _v; }
            set { SetProperty(ref _v, value); }
        }
        public const string VPropertyName="V";
        private string _v;

        [MeasuredParameter]
        public string W1
        {
            get { return _w1; }
            set { SetProperty(ref _w1, value); }
        }
        public const string W1PropertyName = "W1";
        private string _w1;
           
        [MeasuredParameter]
        public string W2
        {
            get { return _w2; }
            set { SetProperty(ref _w2, value); }
        }
        public const string W2PropertyName = "W2";
        private string _w2;

        [MeasuredParameter]
        public string W3
        {
            get { return _w3; }
            set { SetProperty(ref _w3, value); }
        }
        public const string W3PropertyName = "W3";
        private string _w3;

        [MeasuredParameter]
        public string X
        {
            get { return _x; }
            set { SetProperty(ref _x, value); }
        }
        public const string XPropertyName = "X";
        private string _x;

        /// <summary>
        /// Raises PropertyChanged on every assignment.
        /// </summary>
        [MeasuredParameter]
        public double O
        {
            get { return _o; }
            set
            {
                _o = value;
                RaisePropertyChanged(OPropertyName);
            }
        }
        public const string OPropertyName = "O";
        private double _o;

        [MeasuredParameter(Alias = "Measured")]
        public double M
        {
            get { return _m; }
            set
            {
                _m = value;
                RaisePropertyChanged(MPropertyName);
            }
            
            
        }
        public const string MPropertyName = "M";
        private double _m;

        [MeasuredParameter]
        public string U
        {
            get { return _u; }
            set { SetProperty(ref _u, value); }
        }
        public const string UPropertyName = "U";
        private string _u;

        [MeasuredParameter]
        public string S
        {
            get { return _s; }
            set { SetProperty(ref _s, value); }
        }
        public const string SPropertyName = "S";
        private string _s;

        public void Init(IPassiveDeviceChannel channel)
        {
            _channel = channel;
            _channel.Connected += ChannelConnected;
            _channel.Disconnected += ChannelDisconnected;
            _channel.DataRecveived += ChannelDataReceived;
            // Binds this device's parameters to the channel's instrument; Dispose removes them
            // again.
            _flatParams = new FlatParams<byte>(this,_channel.Instrument);
        }

        private TransmitterParam Request(string paramId)
        {
            // Holding the lock across reset, send and wait keeps two requests from interleaving on
            // the shared event and result.
            lock (_writeBuffer)
            {
                // Reset comes before sending so that a frame signalled earlier cannot satisfy this
                // wait.
                _requestEvent.Reset();
                using (var ms = new MemoryStream(_writeBuffer))
                using (var sw = new StreamWriter(ms))
                {
                    // For "O" the bytes written are "O?\r". ms.Position after Flush gives the byte
                    // count to send.
                    sw.Write("{0}?\r", paramId);
                    sw.Flush();
                    _channel.WriteData(new ArraySegment<byte>(_writeBuffer, 0, (int)ms.Position));
                }
                // Waits up to 3000 ms for PacketReaded; on timeout the caller gets null.
                if (!_requestEvent.WaitOne(3000))
                {
                    EventsLogger.Debug(this, "Request [{0}] has no response...", paramId);
                    return null;
                }
                return _currentParam;
            }
        }

        internal class FrameProcessor
        {
            private readonly byte[] _buffer = new byte[1024];
            private byte Current;
            private int _cursor;
            private bool _discarding;
            public void Read(ArraySegment<byte> data)
            {
                for (var index = data.Offset; index < data.Offset + data.Count; index++)
                {
                    // After 1024 bytes without a newline the cursor wraps and the frame is marked
                    // as discarding. Everything up to the next '\n' is then dropped instead of
                    // being delivered truncated.
                    if (_cursor >= _buffer.Length)
                    {
                        _cursor = 0;
                        _discarding = true;
                    }
                    // The '\n' is stored too, so "M 3.2\r\n" arrives as a 7-byte segment ending in
                    // the newline.
                    Current = _buffer[_cursor++] = data.Array[index];
                    if (Current == '\n')
                    {
                        if (!_discarding)
                            PacketReaded(new ArraySegment<byte>(_buffer, 0, _cursor));
                        _discarding = false;
                        _cursor = 0;
                    }
                }
            }

            public Action<ArraySegment<byte>> PacketReaded { get; set; }

            /// <summary>
            /// Forgets any partially received frame.
            /// </summary>
            public void Reset()
            {
                Current = 0;
                _cursor = 0;
                _discarding = false;
            }
        }

    }

    /// <summary>
    /// Holds the up to three space-separated fields of the most recently parsed reply.
    /// </summary>
    class TransmitterParam
    {
        public string Id { get; set; }
        public string Value { get; set; }
        public string AdditionalData { get; set; }
    }
}
