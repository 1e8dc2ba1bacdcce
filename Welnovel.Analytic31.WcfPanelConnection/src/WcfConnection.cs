/*
 * Connects to a panel process over a local named pipe and answers the panel's duplex callbacks on
 * the same object. DoConnect builds the binding, reads the panel version, rejects panels that fail
 * the version check and registers. PrepareAnalyse reads the channel list once and splits it into
 * plain and 3D WcfChannel wrappers by index. Later, UpdateChannels fetches a fresh channel array,
 * or takes one pushed through OnUpdate or OnStopEx, and PrepareChannels hands that array to every
 * wrapper. The same cache also supplies the MSD scan count, and the start, recompose and update
 * callbacks decide when the cache is replaced or cleared.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.Connection;
using Welnovel.Analytic31.CommonClasses.Properties;
using Welnovel.Analytic31.WcfPanelConnection.Panel2;
using Welnovel.Chromatogram.Model;
using Connection = Welnovel.Analytic31.CommonClasses.Connection;
using PanelCommand = Welnovel.Panel.IPC.PanelCommand;


namespace Welnovel.Analytic31.WcfPanelConnection
{
    using Chromatogram = Welnovel.Chromatogram.Model.Chromatogram;

    public class WcfConnection : ConnectionBase<PanelClient>, IPanelCallback
    {
        /// <summary>
        /// Keys passed to the panel's GetData call. The strings come back as text and are parsed or
        /// wrapped by the methods below.
        /// </summary>
        public const string GraduationLevel = "GraduationLevel";
        public const string InstrumentInfoXml = "InstrumentInfoXml";
        public const string PeripheryIcon = "PeripheryIcon";
        public const string PeripheryName = "PeripheryName";
        public const string TaskManagerProgress = "TaskManagerProgress";

        private IMSDEmulator _msdEmulator;
        /// <summary>
        /// Set only by GetMsdInfo when the emulator is actually started. GetMsdScanCount uses it to
        /// decide where the count comes from.
        /// </summary>
        private bool _isEmulatorWork;

        /// <summary>
        /// Replaced by the callbacks. An instance built with no arguments holds nothing, so every
        /// query falls through to a live pipe call.
        /// </summary>
        private CacheInfo _cacheInfo = new CacheInfo();

        /// <summary>
        /// StartStopAnalyse checks CurVersion against this to choose between StopEx and Stop.
        /// </summary>
        private Version PanelStopVersion = new Version(2, 0, 1812, 600);
        /// <summary>
        /// DoConnect refuses the panel when CheckVersion fails for the panel's version against this
        /// value.
        /// </summary>
        public Version MinPanelWorkVersion = new Version(2, 0, 2102, 2600);

        /// <summary>
        /// Uses 20-second open, close, send and receive timeouts, buffered transfer and no
        /// transport security. Message and buffer limits are 1,000,000,000 bytes so large channel
        /// arrays fit in one reply. Because the method is static, it can build the binding without
        /// a connection instance.
        /// </summary>
        public static NetNamedPipeBinding CreateNetNamedPipeBinding()
        {
            var timeSpan = new TimeSpan(0, 0, 20);
            return new NetNamedPipeBinding
            {
                TransferMode = TransferMode.Buffered,
                ReceiveTimeout = timeSpan,
                CloseTimeout = timeSpan,
                OpenTimeout = timeSpan,
                SendTimeout = timeSpan,
                Security =
                {
                    Mode = NetNamedPipeSecurityMode.None
                },
                MaxBufferSize       = 1000000000, 
                MaxReceivedMessageSize = 1000000000L,
                MaxBufferPoolSize      = 1000000000L,
                // размерность кол.-во символов в XML-строке, (по умолчанию 8192) 
                ReaderQuotas = { MaxStringContentLength = 1000000 }
            };
        }

        public void SetMSDEmulator( IMSDEmulator msdEmulator )
        {
            LogPanel( "MSD Emulator" );
            _msdEmulator = msdEmulator;
        }

        [System.ComponentModel.Localizable(false)]
        protected override bool DoConnect( string connectionString )
        {
            try
            {
                if ( Client != null )
                {
                    throw new Analytic31Exception( Resources.WcfConnection_DoConnect_Перед_подключением_необходимо_сначала_разорвать_старое_подключение );
                }                

                var clientName = connectionString;
                var binding = CreateNetNamedPipeBinding();
                var pipe = "net.pipe://localhost/" + clientName + "/Service";
                var endpoint = new EndpointAddress(pipe);
                // Passing this object as the callback instance makes the panel's OnStart,
                // OnUpdate, OnStop and similar calls arrive at the methods at the end of this
                // class.
                var instanceContext = new InstanceContext(this);
                                
                Client = new PanelClient(instanceContext, binding, endpoint);

                // The version is stored because StartStopAnalyse needs it again later.
                CurVersion = Client.GetPanelVersion();
                if (!CheckVersion(CurVersion, MinPanelWorkVersion))
                    throw new Analytic31Exception("Не правильная версия панели");

                // Registration happens only after the version check passes.
                Client.Register();

                return true;
            }
            catch ( Exception exception )
            {
                StaticLog.Log( exception, true );
                return false;
            }
        }
        public override void SetCurrentChromatogram( string chromatogramName )
        {
            LogPanel("Передача имени файла панели");
            Client.SetCurrentChromatogram(chromatogramName);
        }

        /// <summary>
        /// Checked in order: a real MSD reported by the panel, then the emulator if one is set and
        /// reports an MSD, and otherwise an MSDInfo with no file name. The emulator flag is reset
        /// on every call. An error also yields the empty MSDInfo.
        /// </summary>
        protected override MSDInfo GetMsdInfo()
        {
            try
            {
                LogPanel( "GetMsdInfo" );
                bool isMsdExists = Client.GetIsMsdExists();
                _isEmulatorWork = false;
                StaticLog.Log( "Panel",  "Наличие МСД = {0}", isMsdExists );

                if ( isMsdExists )
                {
                    string msdFileName = Client.GetMsdFileName();
                    StaticLog.Log( "Panel", "Имя файла МСД = {0}", msdFileName );
                    return new MSDInfo( msdFileName );
                }

                if ( _msdEmulator == null || !_msdEmulator.GetIsMsdExists() )
                {
                    return new MSDInfo (null);
                }

                // The emulator is started here so that later scan counts come from it.
                _msdEmulator.Start();
                _isEmulatorWork = true;
                StaticLog.Log( "Panel", "Эмулятор имя файла МСД = {0}", _msdEmulator.FileName );
                return new MSDInfo(_msdEmulator.FileName);
            }
            catch ( Exception e )
            {
                StaticLog.Log( e, false );
                return new MSDInfo(null);
            }
  
        }

        /// <summary>
        /// The count comes from the first of three sources that applies: the running emulator, then
        /// a count cached by a callback, then a live pipe call. Any error returns 0.
        /// </summary>
        public override int GetMsdScanCount()
        {
            try
            {
                if (_isEmulatorWork && _msdEmulator != null)
                {
                    LogPanel( "MsdEmulatorScanCount..." );
                    int msdEmulatorScanCount = _msdEmulator.GetMsdScanCount();
                    LogPanel( "MsdEmulatorScanCount = {0}", msdEmulatorScanCount );
                    return msdEmulatorScanCount;
                }

                if (_cacheInfo.HaveMsdScansCount)
                {
                    int useCacheMsdScanCount = _cacheInfo.GetMsdScansCount();
                    LogPanel( "UseCacheMsdScanCount = {0}", useCacheMsdScanCount );
                    return useCacheMsdScanCount;
                }
             
                LogPanel( "MsdScanCount..." );
                int msdScanCount = Client.GetMsdScanCount();
                LogPanel( "MsdScanCount = {0}", msdScanCount );
                return msdScanCount;

            }
            catch ( Exception e )
            {
                StaticLog.Log( e, false );
                return 0;
            }
        }

        /// <summary>
        /// Copies the panel's passport fields into the shared type. On failure, a
        /// default-constructed PassportInfo is returned instead.
        /// </summary>
        protected override Connection.PassportInfo GetPassportInfo()
        {
            try
            {
                LogPanel( "GetPassportInfo" );
                var pasportInfo = Client.GetPassportInfo();
                return new Connection.PassportInfo
                {
                    Analyst = pasportInfo.Analyst,
                    ModifyChromatogramName = pasportInfo.ModifyChromatogramName,                    
                    Purpose = pasportInfo.Purpose,
                    SampleDilution = pasportInfo.SampleDilution,
                    SampleName = pasportInfo.SampleName,
                    SampleVolume = pasportInfo.SampleVolume,
                    SamplingDate = pasportInfo.SamplingDate,
                    SamplingPlace = pasportInfo.SamplingPlace,
                    ShouldBeApplied = pasportInfo.ShouldBeApplied     
                };
            }
            catch ( Exception e )
            {
                StaticLog.Log( e, false );
                return new Connection.PassportInfo();
            }
        }

        protected override void InformPanelToDisconnect()
        {
            try
            {
                // Client is read once into a local, so the null check and the call use the same
                // instance. Exceptions are logged and not rethrown.
                PanelClient client = Client;
                if (client == null)
                {
                    return;
                }

                client.ProcessCommandEx( (int)PanelCommand.ReleaseAnalytic, 0 );
            }
            catch ( Exception e )
            {
                StaticLog.Log( e, true );
            }
        }

        public override void InformPanelCalcExecuted()
        {
            try
            {
                // Same single read of Client as in InformPanelToDisconnect. Errors are only
                // logged.
                PanelClient client = Client;
                if ( client == null )
                    return;
                client.ProcessCommandEx( (int) PanelCommand.CalculationComplete, 0 );
            }
            catch ( Exception e )
            {
                StaticLog.Log( e, true );
            }
        }

        public override void StopScheduler(string explanation)
        {
            try
            {
                // Without a client, nothing is sent. A pipe error is logged and swallowed.
                PanelClient client = Client;
                if ( client == null )
                    return;
                client.StopScheduler( explanation );
            }
            catch ( Exception e )
            {
                StaticLog.Log( e, true );
            }
        }

        /// <summary>
        /// Close errors are ignored. Client is cleared in every case so that DoConnect, which
        /// refuses to run while Client is set, can connect again.
        /// </summary>
        protected override void DoDisconnect()
        {
            var client = Client;
            if ( client != null )
            {
                LogPanel( "Panel Close" );

                try
                {
                    client.Close();
                }
                catch ( Exception )
                {
                }
                Client = null;
            }
        }

        /// <summary>
        /// Fields are filled one at a time. If a call fails, the values set before it stay on the
        /// chromatogram and the exception is only logged.
        /// </summary>
        protected override void GetPanelChromatogramInfo(Chromatogram chromatogram)
        {
            try
            {
                var client = Client;

                LogPanel( "GetModeText" );
                chromatogram.Instrument = client.GetModeText();
                chromatogram.InstrumentXml = client.GetModeXml();

                chromatogram.InstrumentInfoXml = client.GetData(InstrumentInfoXml);
                PanelEnvironment env = client.GetEnvironment();
                chromatogram.AmbientPressure = env.Pressure;
                chromatogram.AmbientTemperature = env.Temperature;

            }
            catch ( Exception exception )
            {
                Log( exception, false );
            }
        }

        /// <summary>
        /// An empty or missing value, and any parse or pipe error, all give -1; for example, "3"
        /// gives 3 and "abc" gives -1.
        /// </summary>
        protected override int GetGraduationLevel()
        {
            try
            {
                LogPanel( "GetData {0}", GraduationLevel );
                string levelText = Client.GetData(GraduationLevel);
                if ( string.IsNullOrEmpty(levelText))
                {
                    return -1;
                }
                return int.Parse(levelText);
            }
            catch ( Exception )
            {
                return -1;
            }
        }

        /// <summary>
        /// Any failure returns PeripheryData.Empty rather than a partly filled object.
        /// </summary>
        protected override PeripheryData GetPeripheryData()
        {
            try
            {
                var client = Client;

                LogPanel( "GetData Periphery" );

                var peripheryIconBase64 = client.GetData(PeripheryIcon);                
                var peripheryData = new PeripheryData(client.GetData(PeripheryName), peripheryIconBase64);
                peripheryData.SetPlannerState(client.GetData(TaskManagerProgress));
                return peripheryData;
            }
            catch ( Exception )
            {
                return PeripheryData.Empty;
            }
        }

        /// <summary>
        /// Returns null for channels whose 3D parameters are absent or not of the panel's
        /// Channel3DParams type. Source must be a PanelChannel, as WcfChannel supplies. A null
        /// FixChannels list becomes an empty array.
        /// </summary>
        protected override Connection.Params3D GetParams3D(IPanelChannel panelChannel)
        {
            var baseParamSource = panelChannel.Channel3DParams as Channel3DParams;
            if (baseParamSource == null)
            {
                return null;
            }
            var panelChannel1 = (PanelChannel) panelChannel.Source;

            var result = new Connection.Params3D();
            result.StartTime = baseParamSource.StartTime;
            result.StartScan = baseParamSource.StartScan;
            result.EndScan = baseParamSource.EndScan;
            result.CountPerScan = baseParamSource.CountPerScan;
            // Single-format channels hold floats and every other format holds doubles.
            result.DataType = panelChannel1.DataFormat == ChannelDataFormat.Single ? DataType.FloatFloat : DataType.DoubleFloat;
            var fixChannels = baseParamSource.FixChannels;
            var resultFixChannels = new List<Connection.FixChannel>();
            if (fixChannels != null)
            {
                foreach (var fixChannel in fixChannels)
                {
                    resultFixChannels.Add(new Connection.FixChannel()
                    {
                        ChannelWidth = fixChannel.ChannelWidth,
                        WaveLength = fixChannel.WaveLength
                    });
                }
            }
            result.FixChannels = resultFixChannels.ToArray();
            return result;
        }

        public override void ShowDevice()
        {
            LogPanel("Show");
            Client.Show();
        }

        /// <summary>
        /// A null chromatogram is ignored. The mode, config, ignition and cooling sections are sent
        /// together as one combined flag value.
        /// </summary>
        public override void TransferModeToPanel(Chromatogram chromatogram)
        {
            if ( chromatogram == null )
                return;

            LogPanel("TransferModeToPanel");

            Client.SetModeXml( chromatogram.Provider, ModeType.Mode | ModeType.Config | ModeType.Ignition | ModeType.Cooling );
        }

        /// <summary>
        /// Sends only the expert section of the same mode XML.
        /// </summary>
        protected override void TransferExpertModeToPanel(Chromatogram chromatogram)
        {
            if (chromatogram == null)
                return;

            LogPanel("TransferModeToPanelExpert");

            Client.SetModeXml(chromatogram.Provider, ModeType.Expert);

        }

        public Version CurVersion { get; set; }

        /// <summary>
        /// The panel call runs inside a delegate passed to Utils.BeginInvoke. While recording, the
        /// call stops the run, and newer panels get StopEx with the force flag while others get
        /// Stop, which takes no flag. Otherwise the call starts a run with the flag.
        /// </summary>
        public override void StartStopAnalyse(bool force)
        {            
            Utils.BeginInvoke( () =>
            {
                if (InRecord)
                {
                    if (CheckVersion(CurVersion, PanelStopVersion))
                    {
                        LogPanel("StopEx({0})", force);
                        Client.StopEx(force);
                    }
                    else
                    {
                        Client.Stop();
                    }
                }
                else
                {
                    LogPanel("Start");
                    Client.Start(force);
                }
            } );            
        }

        /// <summary>
        /// A null state is logged, Stage is set to a fixed numeric code and StageTime is reset to
        /// 0, so callers always see a value.
        /// </summary>
        protected override void UpdateStage()
        {
            var state = Client.GetState();
            if ( state == null )
            {
                Log("Error", "Этап панели пустой");
                Stage = (Connection.PanelStage) 123456;
                StageTime = 0;
            }
            else
            {
                Stage = state.Stage;
                StageTime = state.StageTime;
            }


        }

        protected override bool GetIsAnalyse()
        {
            LogPanel("GetIsAnalyse");
            return Client.GetIsAnalysis();
        }

        /// <summary>
        /// The emulator receives the panel's value multiplied by 60, so 2.5 becomes 150, while the
        /// caller gets the unscaled value.
        /// </summary>
        protected override double GetAnalysisTme()
        {
            var analysisTme = Client.GetAnalysisTme();
            if ( _msdEmulator != null )
            {
                _msdEmulator.SetAnalysisTime( analysisTme * 60 );
            }
            return analysisTme;
        }

        protected override string GetPlannerMethod()
        {
            LogPanel("GetSchedulerFileName");
            return Client.GetSchedulerFileName();
        }

        protected override double GetDuration()
        {
            return Client.GetDuration();
        }

        protected override bool GetIsPlannerActive()
        {
            return Client.GetIsSchedulerActive();
        }

        /// <summary>
        /// Set by PrepareAnalyse and still 0 before that has run.
        /// </summary>
        protected override int GetTotalChannelsCount()
        {
            return _totalChannelsCount;
        }

        /// <summary>
        /// The index i is the position in the full array, not in the split lists, so each wrapper
        /// can find its own record later. For example, channels [A, B with 3D params, C] give plain
        /// A(0) and C(2) and 3D B(1).
        /// </summary>
        protected override void PrepareAnalyse()
        {
            PanelClient client = Client;
            LogPanel("GetChannels");
            var channels = client.GetChannels();

            _totalChannelsCount = channels.Length;
            _normalChannels = new List<WcfChannel>();
            _3dChannels = new List<WcfChannel>();

            for ( var i = 0; i < channels.Length; i++ )
            {
                var panelChannel = channels[i];
                if ( panelChannel.Channel3DParams == null )
                {
                    var channel = new WcfChannel( panelChannel, i );
                    LogPanel( "Channel({0}|{1}) IsIntegrable={2}", channel.Name, channel.Frequency, channel.IsIntegrable );
                    _normalChannels.Add( channel );
                }
                else
                {
                    var channel = new WcfChannel( panelChannel, i );
                    LogPanel( "3DChannel({0}) Capacity={1}", channel.Name, channel.Capacity );
                    _3dChannels.Add( channel );
                }
            }
        }

        protected override IEnumerable<IPanelChannel> GetSimpleChannels()
        {
            return _normalChannels;
        }

        protected override IEnumerable<IPanelChannel> Get3DChannels()
        {
            return _3dChannels;
        }

        /// <summary>
        /// The latest array from UpdateChannels, which PrepareChannels reads.
        /// </summary>
        private PanelChannel[] _channels;
        private int _totalChannelsCount;
        private List<WcfChannel> _normalChannels;
        private List<WcfChannel> _3dChannels;

        /// <summary>
        /// A cached array is not cleared after use and is reused until OnStart, OnRecompose,
        /// OnUpdate or OnStopEx replaces the cache.
        /// </summary>
        protected override void UpdateChannels()
        {
            if ( _cacheInfo.HaveChannels )
            {
                _channels =  _cacheInfo.GetChannels();
                LogPanel( "UseCacheChannels = {0}", _channels.Length );
                return;
            }
            LogCollapsed( "GetChannels", "Panel", "GetChannels up..." );
            _channels = Client.GetChannels();
            LogCollapsed( "GetChannels", "Panel", "GetChannels ({0})", _channels == null ? "-" : _channels.Length.ToString() );
        }

        /// <summary>
        /// Needs PrepareAnalyse to have built both lists and UpdateChannels to have filled
        /// _channels. Without the lists, the foreach throws on null.
        /// </summary>
        protected override void PrepareChannels()
        {
            var channels = _channels;
            
            foreach ( WcfChannel normalChannel in _normalChannels )
            {
                normalChannel.Update( channels );
            }

            foreach (var wcfChannel3D in _3dChannels)
            {
                wcfChannel3D.Update( channels );
            }
        }


        /// <summary>
        /// The cache is cleared before the base handler runs, so the new run reads live data
        /// instead of the last run's snapshot.
        /// </summary>
        public void OnStart()
        {
            StaticLog.Log("Panel", "OnStart");
            _cacheInfo = new CacheInfo();
            if (_msdEmulator != null)
            {
                _msdEmulator.Start();
            }
            OnBaseStart();
        }

      
        /// <summary>
        /// Stores the pushed channels and scan count, so the next UpdateChannels and
        /// GetMsdScanCount calls skip the pipe. A null scan count leaves only the channels cached.
        /// </summary>
        public void OnUpdate( PanelChannel[] channels, int? msdScanCount )
        {
            LogPanel( "OnUpdate channels={0} msdScanCount={1}", channels.Length, msdScanCount );
            _cacheInfo = new CacheInfo( channels, msdScanCount );
        }

        public void OnStop()
        {
            StaticLog.Log("Panel", "OnStop");
            if (_msdEmulator != null)
            {
                _msdEmulator.Stop();
            }
            OnBaseStop();
        }

        /// <summary>
        /// Caches the final channels and scan count just like OnUpdate, then stops the emulator and
        /// the base recording.
        /// </summary>
        public void OnStopEx( PanelChannel[] channels, int? msdScanCount )
        {
            StaticLog.Log( "Panel", "OnStopEx channels={0} msdScanCount={1}", channels.Length, msdScanCount );
            _cacheInfo = new CacheInfo( channels, msdScanCount );
            if (_msdEmulator != null)
            {
                _msdEmulator.Stop();
            }
            OnBaseStop();
        }

        /// <summary>
        /// Clears the cache so that channel data is read live after the recompose.
        /// </summary>
        public void OnRecompose()
        {
            StaticLog.Log("Panel", "OnRecompose");
            _cacheInfo = new CacheInfo();
            OnBaseRecompose();
        }

        public void OnShutDown()
        {
            StaticLog.Log("Panel", "OnShutDown");
            OnBaseShutDown();
        }

        public bool ProcessCommand( string command )
        {
            return OnBaseProcessCommand(command);
        }
    }

    /// <summary>
    /// A read-only snapshot of data pushed by the panel. The parameterless constructor creates the
    /// empty state, in which both Have checks are false.
    /// </summary>
    public class CacheInfo
    {
        private readonly PanelChannel[] _channels;
        private readonly int? _msdScansCount;

        public CacheInfo()
        {
        }

        public CacheInfo( PanelChannel[] channels, int? msdScansCount )
        {
            _channels = channels;
            _msdScansCount = msdScansCount;
        }

        public bool HaveChannels
        {
            get { return _channels != null; }
        }

        public PanelChannel[] GetChannels()
        {
            return _channels;
        }

        public bool HaveMsdScansCount
        {
            get { return _msdScansCount != null; }
        }

        /// <summary>
        /// Returns -1 when no count was cached. Callers in this file check HaveMsdScansCount first.
        /// </summary>
        public int GetMsdScansCount()
        {
            return _msdScansCount != null ? (int)_msdScansCount : -1;
        }
    }
}
