/*
 * Turns text lines from a passive device channel into measured-parameter properties. Init
 * subscribes to the channel and creates FlatParams over this object. Received bytes go to
 * FrameProcessor.Read, which calls PacketReaded once per line. PacketReaded either sets
 * CompressorIsOn from a status line or pulls the date, time, stage and numeric readings out with
 * regexes. Connect and disconnect reset the frame processor, so a partial line is never joined to
 * later bytes.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.PassiveDevices.Common;

namespace Welnovel.Panel.PassiveDevices.NitrogenGenerator
{
    class NitrogenGenerator : NotifyPropertyChanged, IPassiveDevice
    {
        private const string CompressorOff = "Compressor Off";
        private const string CompressorOn = "Compressor On";
        
        private readonly FrameProcessor _frameProcessor = new FrameProcessor();
        private IPassiveDeviceChannel _channel;
        private FlatParams<byte> _flatParams;
        public NitrogenGenerator()
        {
            _frameProcessor.PacketBuilded += PacketReaded;
        }

        /// <summary>
        /// A single exception anywhere in parsing is logged and the rest of the line is skipped, so
        /// the next line's parsing is not affected.
        /// </summary>
        private void PacketReaded(ArraySegment<byte> data)
        {
            try
            {
                // Code page 1251 is Windows Cyrillic; the TReact label contains Cyrillic letters,
                // so this decoding is needed for that pattern to match. A '\r' left by CRLF line
                // endings is stripped here.
                var paramsString = Encoding.GetEncoding(1251).GetString(data.Array, data.Offset, data.Count).Replace("\r", "").Replace("\n", "");
            
                // IndexOf returning 0 means the line starts with the status text, ignoring case;
                // for example, "COMPRESSOR ON" sets 1. Status lines carry no readings, so parsing
                // stops there.
                if (paramsString.IndexOf(CompressorOn, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    CompressorIsOn = 1;
                    return;
                }
                if (paramsString.IndexOf(CompressorOff, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    CompressorIsOn = 0;
                    return;
                }
                // Groups[0] is the whole match. When a pattern is absent, Value is an empty
                // string, so Date, Time and Stage are overwritten with "" rather than kept.
                Date = DateExp.Match(paramsString).Groups[0].Value;
                 Time = TimeExp.Match(paramsString).Groups[0].Value;
                  // The match includes the surrounding spaces, so " 2 " in the line gives Stage "
                  // 2 ". The first lone digit between spaces wins.
                  Stage = StageExp.Match(paramsString).Groups[0].Value;
                  // Group 1 holds digits with an optional fraction; for example, "Conc O= 20.9"
                  // gives 20.9. If a label is missing, Double.Parse gets "" and throws. Properties
                  // assigned before that point keep their new values, and the later ones keep
                  // their old values.
                  ConcO = Double.Parse(ConcOExp.Match(paramsString).Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
                   TReact = Double.Parse(TreactExp.Match(paramsString).Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            
                   P1 = Double.Parse(P1Exp.Match(paramsString).Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
                   P2 = Double.Parse(P2Exp.Match(paramsString).Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
                    Q = Double.Parse(QExp.Match(paramsString).Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{16d7eb70-ac9b-4a6d-a49b-4c8ab6309ce7}");
            }

        }

        /// <summary>
        /// The numeric patterns allow spaces after '=' but no sign or exponent.
        /// </summary>
        private static readonly Regex DateExp = new Regex(@"([0-9]{2}-[0-9]{2}-[0-9]{4})");
        private static readonly Regex TimeExp = new Regex(@"([0-9]{2}:[0-9]{2})");
        private static readonly Regex StageExp = new Regex(@"( [0-9]{1} )");
        private static readonly Regex ConcOExp = new Regex(@"Conc O=\s*(\d+(?:\.\d+)?)");
        private static readonly Regex TreactExp = new Regex("Tреакт=\\s*(\\d+(?:\\.\\d+)?)");
        private static readonly Regex P1Exp = new Regex(@"P1=\s*(\d+(?:\.\d+)?)");
        private static readonly Regex P2Exp = new Regex(@"P2=\s*(\d+(?:\.\d+)?)");
        private static readonly Regex QExp = new Regex(@"Q=\s*(\d+(?:\.\d+)?)");
        /// <summary>
        /// Requires Init to have run first, because it uses _channel. Removal of each flat param
        /// from the instrument is queued through PanelThreadHelper instead of being done here.
        /// </summary>
        public void Dispose()
        {
            _channel.Connected -= ChannelConnected;
            _channel.Disconnected -= ChannelDisconnected;
            _channel.DataRecveived -= ChannelDataReceived;
            PanelThreadHelper.QueueUserWorkItem(() => _flatParams.ProcessAll(fp => _channel.Instrument.RemoveParam(fp)));
        }

        private void ChannelDataReceived(ArraySegment<byte> obj)
        {
            _frameProcessor.Read(obj);
        }

        private void ChannelDisconnected()
        {
            _frameProcessor.Reset();
        }

        private void ChannelConnected()
        {
            _frameProcessor.Reset();
        }

        /// <summary>
        /// The event handlers are attached before FlatParams is built over this object and the
        /// channel's instrument.
        /// </summary>
        public void Init(IPassiveDeviceChannel channel)
        {
            _channel = channel;
            _channel.Connected += ChannelConnected;
            _channel.Disconnected += ChannelDisconnected;
            _channel.DataRecveived += ChannelDataReceived;
            _flatParams = new FlatParams<byte>(this, _channel.Instrument, null);
        }

        public const string CompressorIsOnPropertyName = "CompressorIsOn";
        /// <summary>
        /// Starts at 2, a value neither status line produces, and stays there until the first
        /// Compressor On or Off line arrives.
        /// </summary>
        private int _compressorIsOn = 2;

        [MeasuredParameter(Alias = CompressorIsOnPropertyName)]
        public int CompressorIsOn
        {
            get
            {
                return _compressorIsOn;
            }
            // Raises a change on every assignment, even when the value is unchanged.
            set
            {
                _compressorIsOn = value;
                RaisePropertyChanged(CompressorIsOnPropertyName);
            }
        }

        public const string DatePropertyName = "Date";
        private string _date;
        [MeasuredParameter(Alias = DatePropertyName)]
        public string Date
        {
            get
            {
                return _date;
            }
            set
            {
                SetProperty(ref _date, value, DatePropertyName);
            }
        }

        public const string TimePropertyName = "Time";
        private string _time;
        [MeasuredParameter(Alias = TimePropertyName)]
        public string Time
        {
            get
            {
                return _time;
            }
            set
            {
                SetProperty(ref _time, value, TimePropertyName);
            }
        }

        public const string StagePropertyName = "Stage";
        private string _stage;
        [MeasuredParameter(Alias = StagePropertyName)]
        public string Stage
        {
            get
            {
                return _stage;
            }
            set
            {
                SetProperty(ref _stage, value, StagePropertyName);
            }
        }

        public const string ConcOPropertyName = "ConcO";
        private double _concO;
        [MeasuredParameter(Alias = ConcOPropertyName)]
        public double ConcO
        {
            get
            {
                return _concO;
            }
            set
            {
                _concO = value;
                RaisePropertyChanged(ConcOPropertyName);
            }
        }

        public const string TReactPropertyName = "TReact";
        private double _tReact;
        [MeasuredParameter(Alias = TReactPropertyName)]
        public double TReact
        {
            get
            {
                return _tReact;
            }
            set
            {
                _tReact = value;
                RaisePropertyChanged(TReactPropertyName);
            }
        }

        public const string P1PropertyName = "P1";
        private double _p1;
        [MeasuredParameter(Alias = P1PropertyName)]
        public double P1
        {
            get
            {
                return _p1;
            }
            set
            {
                _p1 = value;
                RaisePropertyChanged(P1PropertyName);
            }
        }

        public const string P2PropertyName = "P2";
        private double _p2;
        [MeasuredParameter(Alias = P2PropertyName)]
        public double P2
        {
            get
            {
                return _p2;
            }
            set
            {
                _p2 = value;
                RaisePropertyChanged(P2PropertyName);
            }
        }

        public const string QPropertyName = "Q";
        private double _q;
        [MeasuredParameter(Alias = QPropertyName)]
        public double Q
        {
            get
            {
                return _q;
            }
            set
            {
                _q = value;
                RaisePropertyChanged(QPropertyName);
            }
            
        }
    }
}
