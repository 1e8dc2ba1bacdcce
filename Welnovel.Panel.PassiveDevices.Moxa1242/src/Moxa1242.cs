/*
 * Exposes a four-channel analog input device to the panel as a passive device, whose parameters
 * are found through the MeasuredParameter, AssignedParameter and AllowableParameter attributes on
 * its properties. The calls are expected in this order: the constructor, then Init, which binds
 * the instrument whose Settings back every assigned value, then InitConnection, which opens the
 * device connection and starts a 500 ms timer, and finally Dispose. Each timer tick only raises
 * change notifications. The measured getters then read raw values from the device channels, and
 * the CalcedValue getters scale those values linearly through CalcValue, using the channel's own
 * Amin, Amax and range. Settings keys are built from the connection id, so each connection keeps
 * its own stored values.
 */
namespace Welnovel.Panel.PassiveDevices.Moxa1242
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using AnalogTransmitter;
    using AnalogTransmitter.Helpers;
    using Panel.Common;
    using Panel.Common.Helpers;
    using Panel.Common.ParamsModelPresenter;
    using Panel.Common.Primitives.Helpers;
    using PassiveDevices.Common;
    using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;

    internal class Moxa1242 : NotifyPropertyChanged, ISelfConnectedPassiveDevice
    {
        /// <summary>
        /// Prefix of every settings key built by GetKey, so two connections on the same instrument
        /// read and write separate entries.
        /// </summary>
        private readonly string _connectionId;

        /// <summary>
        /// The password goes through GetKey directly, so its key is connectionId_Moxa1242_Password
        /// and does not carry the MOXA1242 prefix that GetValue and SetValue add.
        /// </summary>
        private const string MoxaPasswordKey = "Moxa1242_Password";

        private readonly HybridDevice _moxaDevice;

        /// <summary>
        /// Both stay null until Init runs, and every settings-backed getter and setter, as well as
        /// Dispose, dereferences them.
        /// </summary>
        private IPassiveDeviceChannel _channel;
        private FlatParams<byte> _flatParams;

        private readonly AccurateTimer _timer;

        /// <summary>
        /// Analog channels of the device in device order. The ChannelN properties index 0 to 3
        /// directly, so this array needs at least four entries.
        /// </summary>
        private AnalogDeviceChannel[] Channels { get; set; }

        public Moxa1242(string connectionId)
        {
            _connectionId = connectionId;
            _moxaDevice = HybridDevice.Create(MoxaType.E1242, 4, 4);

            Channels = _moxaDevice.Channels.OfType<AnalogDeviceChannel>().ToArray();

            // The timer is created stopped; InitConnection starts it and Dispose stops it.
            _timer = new AccurateTimer(Update, "Moxa1242_UpdateData") { Interval = TimeSpan.FromMilliseconds(500) };
        }

        /// <summary>
        /// Runs on every timer tick and only raises change notifications for the eight measured
        /// properties. Listeners then call the getters, which read Channels and recompute the
        /// scaled values.
        /// </summary>
        private void Update()
        {
            RaisePropertyChanged(
                Channel0ValuePropertyName, Channel0CalcedValuePropertyName,
                Channel1ValuePropertyName, Channel1CalcedValuePropertyName,
                Channel2ValuePropertyName, Channel2CalcedValuePropertyName,
                Channel3ValuePropertyName, Channel3CalcedValuePropertyName);
        }

        #region IPassiveDevice Members

        /// <summary>
        /// Removal of the parameters registered through _flatParams is queued on a worker thread,
        /// so it can complete after Dispose returns. Init must have run first, because the queued
        /// work uses both _flatParams and _channel.
        /// </summary>
        public void Dispose()
        {
            _moxaDevice.Dispose();
            _timer.Stop();
            PanelThreadHelper.QueueUserWorkItem(() => _flatParams.ProcessAll(fp => _channel.Instrument.RemoveParam(fp)));
        }

        public void Init(IPassiveDeviceChannel channel)
        {
            _channel = channel;
            _flatParams = new FlatParams<byte>(this, _channel.Instrument);
            // Loading the stored password through the Password setter also pushes it to the
            // device, writes it back to Settings and raises a change. A missing entry becomes an
            // empty string there.
            Password = _channel.Instrument.Settings[GetKey(MoxaPasswordKey)];
        }

        public void InitConnection(ConnectionParameters connectionParameters)
        {
            // Address holds an IPv4 address in the numeric form that IPAddress accepts and returns
            // (see Plugin.DefaultParameters). It is turned into dotted text because the device's
            // Ip is a string.
            _moxaDevice.Ip = new IPAddress(connectionParameters.Address).ToString();
            _moxaDevice.Connection.Open();
            // The timer starts only after Open returns, so if opening throws, no notifications are
            // raised.
            _timer.Start();
        }

        #endregion

        #region fields

        public const string IpPropertyName = "Ip";

        [MeasuredParameter(Alias = IpPropertyName)]
        public string Ip
        {
            get { return _moxaDevice.Ip; }
            set { }
        }

        public const string PasswordPropertyName = "Password";

        [AssignedParameter(Alias = PasswordPropertyName)]
        public string Password
        {
            get { return _moxaDevice.Password; }
            set
            {
                // A null password is stored as an empty string, both on the device and in
                // Settings.
                if (value == null)
                    value = string.Empty;
                _moxaDevice.Password = value;
                _channel.Instrument.Settings[GetKey(MoxaPasswordKey)] = value;
                RaisePropertyChanged(PasswordPropertyName);
            }
        }

        public const string Channel0VisiblePropertyName = "Channel0Visible";

        [AssignedParameter(Alias = Channel0VisiblePropertyName)]
        public bool Channel0Visible
        {
            // MethodBase.GetCurrentMethod() here is the get_Channel0Visible accessor. GetValue
            // strips the four-character get_ prefix, and SetValue strips set_ the same way, so the
            // getter and setter reach one settings entry. An unset entry reads as false.
            get { return GetValue<bool>(MethodBase.GetCurrentMethod()); }
            set
            {
                SetValue(MethodBase.GetCurrentMethod(), value);
                RaisePropertyChanged(Channel0VisiblePropertyName);
            }
        }

        public const string Channel0ValuePropertyName = "Channel0Value";

        [MeasuredParameter(Alias = Channel0ValuePropertyName)]
        public double Channel0Value
        {
            // Raw, unscaled channel reading. The empty setter discards writes, as it does for
            // every measured property here.
            get { return Channels[0].Value; }
            set { }
        }

        public const string Channel0CalcedValuePropertyName = "Channel0CalcedValue";

        [MeasuredParameter(Alias = Channel0CalcedValuePropertyName)]
        public double Channel0CalcedValue
        {
            // Scaled reading, computed by CalcValue; the getter throws if the channel range is one
            // CalcValue does not handle.
            get { return CalcValue(Channel0Value, Channel0Amax, Channel0Amin, Channel0InputAnalogRange); }
            set { }
        }

        public const string Channel0CommentPropertyName = "Channel0Comment";

        [AssignedParameter(Alias = Channel0CommentPropertyName)]
        public string Channel0Comment
        {
            // GetValue returns null for a missing entry, so the label falls back to the AI 0 text.
            // The other channels do the same with their own number.
            get { return GetValue<string>(MethodBase.GetCurrentMethod()) ?? "AI 0"; }
            set
            {
                SetValue(MethodBase.GetCurrentMethod(), value);
                RaisePropertyChanged(Channel0CommentPropertyName);
            }
        }

        public const string Channel0InputAnalogRangePropertyName = "Channel0InputAnalogRange";

        [AssignedParameter(Alias = Channel0InputAnalogRangePropertyName)]
        public InputAnalogRange Channel0InputAnalogRange
        {
            // The range lives on the device channel, not in Settings, so this property neither
            // reads nor writes a stored value.
            get { return Channels[0].Range; }
            set
            {
                Channels[0].Range = value;
                RaisePropertyChanged(Channel0InputAnalogRangePropertyName);
            }
        }

        /// <summary>
        /// Range values offered for the channel's InputAnalogRange parameter: the two current
        /// ranges and Unknown3. Closed and Unknown0 are not offered, though CalcValue still accepts
        /// them. Each of the four getters builds a new array with the same three values on every
        /// call.
        /// </summary>
        [AllowableParameter(Alias = Channel0InputAnalogRangePropertyName)]
        public int[] Channel0AllowableRange
        {
            get { return new[] { (int)InputAnalogRange.mA420, (int)InputAnalogRange.mA020, (int)InputAnalogRange.Unknown3 }; }
        }

        [AllowableParameter(Alias = Channel1InputAnalogRangePropertyName)]
        public int[] Channel1AllowableRange
        {
            get { return new[] { (int)InputAnalogRange.mA420, (int)InputAnalogRange.mA020, (int)InputAnalogRange.Unknown3 }; }
        }

        [AllowableParameter(Alias = Channel2InputAnalogRangePropertyName)]
        public int[] Channel2AllowableRange
        {
            get { return new[] { (int)InputAnalogRange.mA420, (int)InputAnalogRange.mA020, (int)InputAnalogRange.Unknown3 }; }
        }

        [AllowableParameter(Alias = Channel3InputAnalogRangePropertyName)]
        public int[] Channel3AllowableRange
        {
            get { return new[] { (int)InputAnalogRange.mA420, (int)InputAnalogRange.mA020, (int)InputAnalogRange.Unknown3 }; }
        }

        public const string Channel0AminPropertyName = "Channel0Amin";

        [AssignedParameter(Alias = Channel0AminPropertyName)]
        public double Channel0Amin
        {
            // Amin is the scaled value at the bottom of the input range. It defaults to 0 when
            // unset, so while Amax is also 0, every reading scales to 0.
            get { return GetValue<double>(MethodBase.GetCurrentMethod()); }
            set
            {
                SetValue(MethodBase.GetCurrentMethod(), value);
                RaisePropertyChanged(Channel0AminPropertyName);
            }
        }

        public const string Channel0AmaxPropertyName = "Channel0Amax";

        [AssignedParameter(Alias = Channel0AmaxPropertyName)]
        public double Channel0Amax
        {
            // Scaled value at the top of the input range, reached when the reading equals maxI in
            // CalcValue.
            get { return GetValue<double>(MethodBase.GetCurrentMethod()); }
            set
            {
                SetValue(MethodBase.GetCurrentMethod(), value);
                RaisePropertyChanged(Channel0AmaxPropertyName);
            }
        }

        public const string Channel1VisiblePropertyName = "Channel1Visible";

        [AssignedParameter(Alias = Channel1VisiblePropertyName)]
        public bool Channel1Visible
        {
            get { return GetValue<bool>(MethodBase.GetCurrentMethod()); }
            set
            {
                SetValue(MethodBase.GetCurrentMethod(), value);
                RaisePropertyChanged(Channel1VisiblePropertyName);
            }
        }

        public const string Channel1ValuePropertyName = "Channel1Value";

        [MeasuredParameter(Alias = Channel1ValuePropertyName)]
        public double Channel1Value
        {
            get { return Channels[1].Value; }
            set { }
        }

        public const string Channel1CalcedValuePropertyName = "Channel1CalcedValue";

        [MeasuredParameter(Alias = Channel1CalcedValuePropertyName)]
        public double Channel1CalcedValue
        {
            // Same scaling as channel 0, using channel 1's own Amax, Amin and range.
            get { return CalcValue(Channel1Value, Channel1Amax, Channel1Amin, Channel1InputAnalogRange); }
            set { }
        }

        public const string Channel1CommentPropertyName = "Channel1Comment";

        [AssignedParameter(Alias = Channel1CommentPropertyName)]
        public string Channel1Comment
        {
            get { return GetValue<string>(MethodBase.GetCurrentMethod()) ?? "AI 1"; }
            set
            {
                SetValue(MethodBase.GetCurrentMethod(), value);
                RaisePropertyChanged(Channel1CommentPropertyName);
            }
        }

        public const string Channel1InputAnalogRangePropertyName = "Channel1InputAnalogRange";

        [AssignedParameter(Alias = Channel1InputAnalogRangePropertyName)]
        public InputAnalogRange Channel1InputAnalogRange
        {
            get { return Channels[1].Range; }
            set
            {
                // Only the range change is notified here; the scaled value that depends on it is
                // refreshed on the next timer tick.
                Channels[1].Range = value;
                RaisePropertyChanged(Channel1InputAnalogRangePropertyName);
            }
        }

        public const string Channel1AminPropertyName = "Channel1Amin";

        [AssignedParameter(Alias = Channel1AminPropertyName)]
        public double Channel1Amin
        {
            get { return GetValue<double>(MethodBase.GetCurrentMethod()); }
            set
            {
                SetValue(MethodBase.GetCurrentMethod(), value);
                RaisePropertyChanged(Channel1AminPropertyName);
            }
        }

        public const string Channel1AmaxPropertyName = "Channel1Amax";

        [AssignedParameter(Alias = Channel1AmaxPropertyName)]
        public double Channel1Amax
        {
            get { return GetValue<double>(MethodBase.GetCurrentMethod()); }
            set
            {
                SetValue(MethodBase.GetCurrentMethod(), value);
                RaisePropertyChanged(Channel1AmaxPropertyName);
            }
        }

        public const string Channel2VisiblePropertyName = "Channel2Visible";

        [AssignedParameter(Alias = Channel2VisiblePropertyName)]
        public bool Channel2Visible
        {
            get { return GetValue<bool>(MethodBase.GetCurrentMethod()); }
            set
            {
                SetValue(MethodBase.GetCurrentMethod(), value);
                RaisePropertyChanged(Channel2VisiblePropertyName);
            }
        }

        public const string Channel2ValuePropertyName = "Channel2Value";

        [MeasuredParameter(Alias = Channel2ValuePropertyName)]
        public double Channel2Value
        {
            get { return Channels[2].Value; }
            set { }
        }

        public const string Channel2CalcedValuePropertyName = "Channel2CalcedValue";

        [MeasuredParameter(Alias = Channel2CalcedValuePropertyName)]
        public double Channel2CalcedValue
        {
            // Scaled with channel 2's settings; it throws for a range outside those CalcValue
            // handles.
            get { return CalcValue(Channel2Value, Channel2Amax, Channel2Amin, Channel2InputAnalogRange); }
            set { }
        }

        public const string Channel2CommentPropertyName = "Channel2Comment";

        [AssignedParameter(Alias = Channel2CommentPropertyName)]
        public string Channel2Comment
        {
            get { return GetValue<string>(MethodBase.GetCurrentMethod()) ?? "AI 2"; }
            set
            {
                SetValue(MethodBase.GetCurrentMethod(), value);
                RaisePropertyChanged(Channel2CommentPropertyName);
            }
        }

        public const string Channel2InputAnalogRangePropertyName = "Channel2InputAnalogRange";

        [AssignedParameter(Alias = Channel2InputAnalogRangePropertyName)]
        public InputAnalogRange Channel2InputAnalogRange
        {
            get { return Channels[2].Range; }
            set
            {
                // Written straight to the device channel; the next CalcedValue read uses the new
                // range.
                Channels[2].Range = value;
                RaisePropertyChanged(Channel2InputAnalogRangePropertyName);
            }
        }

        public const string Channel2AminPropertyName = "Channel2Amin";

        [AssignedParameter(Alias = Channel2AminPropertyName)]
        public double Channel2Amin
        {
            get { return GetValue<double>(MethodBase.GetCurrentMethod()); }
            set
            {
                SetValue(MethodBase.GetCurrentMethod(), value);
                RaisePropertyChanged(Channel2AminPropertyName);
            }
        }

        public const string Channel2AmaxPropertyName = "Channel2Amax";

        [AssignedParameter(Alias = Channel2AmaxPropertyName)]
        public double Channel2Amax
        {
            get { return GetValue<double>(MethodBase.GetCurrentMethod()); }
            set
            {
                SetValue(MethodBase.GetCurrentMethod(), value);
                RaisePropertyChanged(Channel2AmaxPropertyName);
            }
        }

        public const string Channel3VisiblePropertyName = "Channel3Visible";

        [AssignedParameter(Alias = Channel3VisiblePropertyName)]
        public bool Channel3Visible
        {
            get { return GetValue<bool>(MethodBase.GetCurrentMethod()); }
            set
            {
                SetValue(MethodBase.GetCurrentMethod(), value);
                RaisePropertyChanged(Channel3VisiblePropertyName);
            }
        }

        public const string Channel3ValuePropertyName = "Channel3Value";

        [MeasuredParameter(Alias = Channel3ValuePropertyName)]
        public double Channel3Value
        {
            get { return Channels[3].Value; }
            set { }
        }

        public const string Channel3CalcedValuePropertyName = "Channel3CalcedValue";

        [MeasuredParameter(Alias = Channel3CalcedValuePropertyName)]
        public double Channel3CalcedValue
        {
            // Scaled with channel 3's settings, like the other three channels.
            get { return CalcValue(Channel3Value, Channel3Amax, Channel3Amin, Channel3InputAnalogRange); }
            set { }
        }

        public const string Channel3CommentPropertyName = "Channel3Comment";

        [AssignedParameter(Alias = Channel3CommentPropertyName)]
        public string Channel3Comment
        {
            get { return GetValue<string>(MethodBase.GetCurrentMethod()) ?? "AI 3"; }
            set
            {
                SetValue(MethodBase.GetCurrentMethod(), value);
                RaisePropertyChanged(Channel3CommentPropertyName);
            }
        }

        public const string Channel3InputAnalogRangePropertyName = "Channel3InputAnalogRange";

        [AssignedParameter(Alias = Channel3InputAnalogRangePropertyName)]
        public InputAnalogRange Channel3InputAnalogRange
        {
            get { return Channels[3].Range; }
            set
            {
                Channels[3].Range = value;
                RaisePropertyChanged(Channel3InputAnalogRangePropertyName);
            }
        }

        public const string Channel3AminPropertyName = "Channel3Amin";

        [AssignedParameter(Alias = Channel3AminPropertyName)]
        public double Channel3Amin
        {
            get { return GetValue<double>(MethodBase.GetCurrentMethod()); }
            set
            {
                SetValue(MethodBase.GetCurrentMethod(), value);
                RaisePropertyChanged(Channel3AminPropertyName);
            }
        }

        public const string Channel3AmaxPropertyName = "Channel3Amax";

        [AssignedParameter(Alias = Channel3AmaxPropertyName)]
        public double Channel3Amax
        {
            get { return GetValue<double>(MethodBase.GetCurrentMethod()); }
            set
            {
                SetValue(MethodBase.GetCurrentMethod(), value);
                RaisePropertyChanged(Channel3AmaxPropertyName);
            }
        }

        #endregion

        #region properties storage

        /// <summary>
        /// Builds the key from the accessor name: for connection id c1, get_Channel2Amin gives
        /// c1_MOXA1242Channel2Amin. A null entry returns default(T), meaning false, 0 or null.
        /// Otherwise Convert.ChangeType turns the stored entry into T and throws if it cannot be
        /// converted to that type.
        /// </summary>
        private T GetValue<T>(MethodBase method)
        {
            var name = "MOXA1242" + method.Name.Substring(4);
            var v = _channel.Instrument.Settings[GetKey(name)];
            if (v == null)
                return default(T);
            return (T)Convert.ChangeType(v, typeof(T));
        }

        /// <summary>
        /// Stores the value as text through Convert.ToString under the same key GetValue reads, so
        /// any T written here must convert back from that text.
        /// </summary>
        private void SetValue<T>(MethodBase method, T value)
        {
            var name = "MOXA1242" + method.Name.Substring(4);
            _channel.Instrument.Settings[GetKey(name)] = Convert.ToString(value);
        }

        /// <summary>
        /// Prefixes subKey with the connection id and an underscore; for example, c1 and
        /// Moxa1242_Password give c1_Moxa1242_Password.
        /// </summary>
        private string GetKey(string subKey)
        {
            return _connectionId + "_" + subKey;
        }

        #endregion

        #region methods

        private double CalcValue(double I, double Amax, double Amin, InputAnalogRange range)
        {
            double minI;
            double maxI;
            switch (range)
            {
                // Closed and Unknown0 give 0 without looking at I, Amin or Amax.
                case InputAnalogRange.Closed:
                case InputAnalogRange.Unknown0:
                    return 0;
                case InputAnalogRange.mA420:
                    minI = 4;
                    maxI = 20;
                    break;
                case InputAnalogRange.mA020:
                    minI = 0;
                    maxI = 20;
                    break;
                // The 0 to 1.55 V range.
                case InputAnalogRange.Unknown3:
                    minI = 0;
                    maxI = 1.55;
                    break;
                // Any other range value throws, and the exception reaches whoever reads the
                // CalcedValue property.
                default:
                    throw new ArgumentOutOfRangeException("range", range, null);
            }
            // maxI - minI is nonzero for all three handled ranges. When Amax equals Amin, k = 0
            // and every result is Amin.
            var k = (Amax - Amin) / (maxI - minI);
            var b = Amin - k * minI;
            // Readings below minI return b instead of k * I + b; in the example above, I = 2 gives
            // -25. For the two ranges starting at 0, b equals Amin. A NaN reading fails the < test
            // and so goes through k * I + b, giving NaN.
            if (!(I < minI))
                return k * I + b;
            return b;
        }

        #endregion

    }
}
