/*
 * Receives bytes from a passive device channel and passes them to a FrameProcessor, which splits
 * them into lines. Each complete line holds space-separated name=value tokens, and each value is
 * written into the measured property of the same name. Init must run before Dispose: it subscribes
 * to the channel events and builds the FlatParams over this object and the channel's instrument.
 * Dispose unsubscribes and removes those params from the instrument on a panel worker thread.
 * Connecting or disconnecting resets the frame processor, so a partial line from an earlier
 * session is never joined to new data.
 */
using System;
using System.Globalization;
using System.Linq;
using Welnovel.Panel.PassiveDevices.Common;

namespace Welnovel.Panel.PassiveDevices.FilerRegenerationDevice
{
    internal class FilterRegenerator : Welnovel.Panel.Common.Helpers.NotifyPropertyChanged, IPassiveDevice
    {
        #region [  Fields  ]

        /// <summary>
        /// Set only by Init; every handler and Dispose use it.
        /// </summary>
        private IPassiveDeviceChannel _channel;

        private readonly FrameProcessor _frameProcessor = new FrameProcessor();

        #endregion

        #region [  Ctor  ]

        public FilterRegenerator()
        {
            // Subscribed once here, so each line that the FrameProcessor completes is parsed in
            // PacketReaded on the thread that called Read.
            _frameProcessor.PacketBuilded += PacketReaded;
        }

        private void PacketReaded(ArraySegment<byte> data)
        {
            // Decoded at once, because the segment points into the FrameProcessor's reused buffer,
            // which the next incoming bytes overwrite.
            var frame = System.Text.Encoding.ASCII.GetString(data.Array, data.Offset, data.Count);

            // Example: "St=3 Pr1=1.5 foo ADC1=x" sets St to 3 and Pr1 to 1.5; "foo" is skipped for
            // lacking '=', and "ADC1=x" fails to parse and is dropped.
            var values = frame.Split(' ').Where(s => s.Contains("=")).Select(s =>
                    {
                        try
                        {
                            // The name is the text before the first '=', so "Pr1=1.5" gives "Pr1"
                            // and leaves "1.5" as the value text.
                            var property = new string(s.TakeWhile(c => c != '=').ToArray());
                            var text = s.Replace(property + "=", "");

                            // The double properties Pr1 and Pr2 take numbers such as "Pr1=1.5", the
                            // others only integers; an empty or non-numeric value throws and the
                            // token is dropped as null.
                            return new { Property = property, Value = SelfType.GetProperty(property)?.PropertyType == typeof(double) ? (object)double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture) : int.Parse(text) };
                        }
                        catch
                        {
                            return null;

                        }

                    }).Where(p => p != null);

            foreach (var pair in values)
            {
                // Type.GetProperty is case-sensitive here, so a token such as "st=3" matches no
                // property and is ignored.
                var p = SelfType.GetProperty(pair.Property);

                // The value was parsed as the property's type, so it is set through reflection as
                // it is.
                if (p != null)
                    p.SetValue(this, pair.Value, null);
            }
        }

        #endregion

        #region [  IDisposable implementation  ]

        public void Dispose()
        {
            _channel.Connected -= ChannelConnected;

            _channel.Disconnected -= ChannelDisconnected;

            _channel.DataRecveived -= ChannelDataReceived;
            // Queued to a worker thread, so the params are removed after Dispose has returned.
            Welnovel.Panel.Common.Primitives.Helpers.PanelThreadHelper.QueueUserWorkItem(() =>
                Welnovel.Panel.Common.Helpers.EnumerableHelper.ProcessAll(_flatParams, fp => _channel.Instrument.RemoveParam(fp)));
        }

        #endregion

        #region [  IPassiveDevice implementation  ]

        public void Init(IPassiveDeviceChannel channel)
        {
            _channel = channel;

            _channel.Connected += ChannelConnected;

            _channel.Disconnected += ChannelDisconnected;

            _channel.DataRecveived += ChannelDataReceived;

            // A new FlatParams is made on each Init over this object and the instrument, and it is
            // the set that Dispose later removes.
            _flatParams = new Welnovel.Panel.Common.ParamsModelPresenter.FlatParams<byte>(this, channel.Instrument);
        }

        /// <summary>
        /// Cached once for the name-based reflection lookups in PacketReaded.
        /// </summary>
        private static readonly Type SelfType = typeof(FilterRegenerator);
        private Welnovel.Panel.Common.ParamsModelPresenter.FlatParams<byte> _flatParams;

        #endregion


        #region [  Event Handlers  ]

        private void ChannelDataReceived(ArraySegment<byte> data)
        {
            _frameProcessor.Read(data);
        }

        /// <summary>
        /// Drops any half-received line so it is not glued to data that arrives later.
        /// </summary>
        private void ChannelDisconnected()
        {
            _frameProcessor.Reset();
        }

        private void ChannelConnected()
        {
            _frameProcessor.Reset();
        }

        #endregion

        #region [  Measured parameters  ]

        
        /// <summary>
        /// The same text serves as the parameter alias, the change-notification name and the
        /// property name that frame tokens must match.
        /// </summary>
        public const string StPropertyName = "St";
        private int _st;
        [Welnovel.Panel.Common.ParamsModelPresenter.MeasuredParameter(Alias = StPropertyName)]
        public int St
        {
            get { return this._st; }
            set
            {
                this._st = value;
                RaisePropertyChanged(StPropertyName);
            }
        }

        public const string TimePropertyName = "Time";
        private int _time;
        [Welnovel.Panel.Common.ParamsModelPresenter.MeasuredParameter(Alias = TimePropertyName)]
        public int Time
        {
            get
            {
                return _time;
            }
            set
            {
                _time = value;
                RaisePropertyChanged(TimePropertyName);
            }
        }
        
        /// <summary>
        /// Pr1 and Pr2 are the only double properties, so only their tokens are parsed as
        /// floating-point numbers.
        /// </summary>
        public const string Pr1PropertyName = "Pr1";
        private double _pr1;
        [Welnovel.Panel.Common.ParamsModelPresenter.MeasuredParameter(Alias = Pr1PropertyName)]
        public double Pr1
        {
            get { return this._pr1; }
            set
            {
                _pr1 = value;
                RaisePropertyChanged(Pr1PropertyName);
            }
        }


        public const string Pr2PropertyName = "Pr2";

        private double _pr2;
        [Welnovel.Panel.Common.ParamsModelPresenter.MeasuredParameter(Alias = Pr2PropertyName)]
        public double Pr2
        {
            get
            {
                return _pr2;
            }
            set
            {
                _pr2 = value;
                RaisePropertyChanged(Pr2PropertyName);
            }
        }
        
        public const string ADC1PropertyName = "ADC1";
        private int _adc1;
        [Welnovel.Panel.Common.ParamsModelPresenter.MeasuredParameter(Alias = ADC1PropertyName)]
        public int ADC1
        {
            get { return this._adc1; }
            set
            {
                _adc1 = value;
                RaisePropertyChanged(ADC1PropertyName);
            }
        }
        
        public const string ADC2PropertyName = "ADC2";
        private int _adc2;
        [Welnovel.Panel.Common.ParamsModelPresenter.MeasuredParameter(Alias = ADC2PropertyName)]
        public int ADC2
        {
            get { return this._adc2; }
            set
            {
                this._adc2 = value;
                RaisePropertyChanged(ADC2PropertyName);
            }
        }
        #endregion
    }
}
