/*
 * Turns text lines from a passive device channel into measured-parameter properties for a second
 * line format. It has the same flow as the other generator: Init subscribes and creates
 * FlatParams, bytes pass through FrameProcessor, and each line reaches PacketReaded. Numeric
 * readings use TryParse, so a missing or unreadable field leaves its old value and does not stop
 * the others. It also reads FCompr and takes TReact from a "TR 1=" label.
 */
using System;
using System.Globalization;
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
    class NitrogenGeneratorHplc : NotifyPropertyChanged, IPassiveDevice
    {
        private const string CompressorOff = "Compressor Off";
        private const string CompressorOn = "Compressor On";
        
        private readonly FrameProcessor _frameProcessor = new FrameProcessor();
        private IPassiveDeviceChannel _channel;
        private FlatParams<byte> _flatParams;
        public NitrogenGeneratorHplc()
        {
            _frameProcessor.PacketBuilded += PacketReaded;
        }

        /// <summary>
        /// Exceptions are logged. Because numbers go through TryParse, a missing label no longer
        /// aborts the line.
        /// </summary>
        private void PacketReaded(ArraySegment<byte> data)
        {
            try
            {
                // Decoded as Windows Cyrillic, code page 1251; '\r' and '\n' are removed so that
                // CRLF endings leave no trailing characters.
                var paramsString = Encoding.GetEncoding(1251).GetString(data.Array, data.Offset, data.Count).Replace("\r", "").Replace("\n", "");
            
                // Matches only when the line begins with the status text, case-insensitively. The
                // status line sets CompressorIsOn and returns, with no readings parsed.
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

                    // These three still assign unconditionally, so a line without a date, time or
                    // stage sets them to "".
                    Date = DateExp.Match(paramsString).Groups[0].Value;
                     Time = TimeExp.Match(paramsString).Groups[0].Value;
                      // The whole match is kept, spaces included; for example, " 4 " gives Stage "
                      // 4 ".
                      Stage = StageExp.Match(paramsString).Groups[0].Value;
                       double concO;
                        // An absent label gives an empty group, TryParse returns false, and ConcO
                        // keeps its value with no change raised. "Conc O= 21.5" gives 21.5.
                        if (Double.TryParse(ConcOExp.Match(paramsString).Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out concO))
                        {
                            ConcO = concO;
                        }
                         double tReact;
                        if (Double.TryParse(TreactExp.Match(paramsString).Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out tReact))
                        {
                            TReact = tReact;
                        }
                        double fCompr;
                        // Only this property reads "Fcompr=". Like the others, it is skipped
                        // rather than zeroed when absent.
                        if (Double.TryParse(FcomprExp.Match(paramsString).Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out fCompr))
                        {
                            FCompr = fCompr;
                        }
                        double p1;
                        if (Double.TryParse(P1Exp.Match(paramsString).Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out p1))
                        {
                            P1 = p1;
                        }
                    double p2;
                        if (Double.TryParse(P2Exp.Match(paramsString).Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out p2))
                        {
                            P2 = p2;
                        }
                    double q;
                        if (Double.TryParse(QExp.Match(paramsString).Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out q))
                        {
                            Q = q;
                        }
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{1815EF4A-D738-4421-B559-99DD0A10E234}");
            }

        }

        private static readonly Regex DateExp = new Regex(@"([0-9]{2}-[0-9]{2}-[0-9]{4})");
        private static readonly Regex TimeExp = new Regex(@"([0-9]{2}:[0-9]{2})");
        private static readonly Regex StageExp = new Regex(@"( [0-9]{1} )");
        /// <summary>
        /// Each numeric group is digits with an optional fraction after the label and optional
        /// spaces, with no sign. NumberStyles.Float is therefore wider than anything these groups
        /// can capture.
        /// </summary>
        private static readonly Regex FcomprExp = new Regex(@"Fcompr=\s*(\d+(?:\.\d+)?)");
        /// <summary>
        /// Unlike the other generator, the TReact value here comes from the "TR 1=" label.
        /// </summary>
        private static readonly Regex TreactExp = new Regex(@"TR 1=\s*(\d+(?:\.\d+)?)");
        private static readonly Regex ConcOExp = new Regex(@"Conc O=\s*(\d+(?:\.\d+)?)");
        private static readonly Regex P1Exp = new Regex(@"P1=\s*(\d+(?:\.\d+)?)");
        private static readonly Regex P2Exp = new Regex(@"P2=\s*(\d+(?:\.\d+)?)");
        private static readonly Regex QExp = new Regex(@"Q=\s*(\d+(?:\.\d+)?)");
        /// <summary>
        /// Needs Init first for _channel. It unsubscribes from all three events, then queues
        /// removal of each flat param from the instrument through PanelThreadHelper.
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

        /// <summary>
        /// Both connect and disconnect clear the partial line, so bytes from before a reconnect
        /// never prefix the next line.
        /// </summary>
        private void ChannelDisconnected()
        {
            _frameProcessor.Reset();
        }

        private void ChannelConnected()
        {
            _frameProcessor.Reset();
        }

        /// <summary>
        /// Keeps the channel for Dispose and subscribes to it, then builds FlatParams over this
        /// object and the channel's instrument.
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
        /// Stays at 2, a value no status line sets, until the first Compressor On or Off line.
        /// </summary>
        private int _compressorIsOn = 2;

        [MeasuredParameter(Alias = CompressorIsOnPropertyName)]
        public int CompressorIsOn
        {
            get
            {
                return _compressorIsOn;
            }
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

        public const string FComprPropertyName = "FCompr";
        private double _fCompr;

        [MeasuredParameter(Alias = FComprPropertyName)]
        public double FCompr
        {
            get
            {
                return _fCompr;
            }
            set
            {
                // This is the only numeric property set through SetProperty; the others assign and
                // raise a change on each call.
                SetProperty(ref _fCompr, value, FComprPropertyName);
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
