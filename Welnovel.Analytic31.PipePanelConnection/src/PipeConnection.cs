/*
 * Adapts a PanelPipeClient to ConnectionBase. DoConnect takes a named mutex, connects the client
 * and subscribes its session events, which are forwarded to the base handlers. Most panel queries
 * wrap one client call in try/catch, log any exception and return a fallback such as false, 0 or
 * an empty string. PrepareAnalyse must build the channel list before PrepareChannels,
 * GetSimpleChannels or UpdateChannels use it. DoDisconnect releases the client and the mutex so
 * that DoConnect can run again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.Connection;
using Welnovel.Chromatogram.Model;
using ConnectionPanelStage = Welnovel.Analytic31.CommonClasses.Connection.PanelStage;

namespace Welnovel.Analytic31.PipePanelConnection
{
    public class PipeConnection : ConnectionBase<PanelPipeClient>
    {
        /// <summary>
        /// Named after the connection string and created with initial ownership in DoConnect.
        /// DoDisconnect closes it and sets it back to null.
        /// </summary>
        private Mutex _panelMutex;
        /// <summary>
        /// Channel count from the last successful GetChannels call in PrepareAnalyse; it stays 0
        /// until that call succeeds.
        /// </summary>
        private int _totalChannelsCount;
        /// <summary>
        /// Null until PrepareAnalyse first runs. PrepareChannels iterates it without a null check,
        /// so PrepareAnalyse has to run first.
        /// </summary>
        private List<PipeChannel> _channels;

        /// <summary>
        /// Does nothing; no message goes to the panel over the pipe.
        /// </summary>
        protected override void InformPanelToDisconnect()
        {
        }

        /// <summary>
        /// Does nothing over the pipe.
        /// </summary>
        public override void InformPanelCalcExecuted()
        {
        }

        /// <summary>The pipe protocol has no command to stop the scheduler.</summary>
        public override void StopScheduler(string explanation)
        {
        }

        /// <summary>
        /// Exceptions from panel.Disconnect are swallowed so that Client is still cleared and the
        /// mutex is still closed; a later DoConnect depends on Client being null.
        /// </summary>
        protected override void DoDisconnect()
        {
            var panel = Client;
            if (panel != null)
            {
                LogPanel("Panel Close");
                try
                {
                    panel.Disconnect();
                }
                catch (Exception)
                {
                }
                Client = null;
            }

            var mut = _panelMutex;
            if (mut != null)
            {
                mut.Close();
                _panelMutex = null;
            }

        }

        /// <summary>
        /// Returns true only when the client connects. If Client is already set, the exception
        /// thrown is caught here, logged, and the method returns false. When Connect returns false,
        /// Client stays assigned and the mutex stays held, so DoDisconnect must run before another
        /// attempt.
        /// </summary>
        protected override bool DoConnect(string connectionString)
        {
            try
            {
                LogPanel("Pipe DoConnect {0}", connectionString);
                if (Client != null)
                    throw new Analytic31Exception("Перед подключением необходимо разорвать старое соединение");
                _panelMutex = new Mutex(true, connectionString);

                // The client is assigned to Client before Connect is called.
                var panel = Client = new PanelPipeClient();
                if (panel.Connect(connectionString, "Analytic31", 1000))
                {
                    // Events are subscribed only after a successful Connect, so a failed attempt
                    // leaves no handlers attached.
                    panel.SessionStart += OnStart;
                    panel.SessionStop += OnStop;
                    panel.Recompose += OnRecompose;
                    panel.ShutDown += OnShutDown;
                    return true;
                }
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, true);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Each of these four event handlers logs the event and forwards it to the matching base
        /// handler.
        /// </summary>
        public void OnStart()
        {
            StaticLog.Log("Panel", "PIPE OnStart");
            OnBaseStart();
        }

        public void OnStop()
        {
            StaticLog.Log("Panel", "PIPE OnStop");
            OnBaseStop();
        }

        public void OnRecompose()
        {
            StaticLog.Log("Panel", "PIPE OnRecompose");
            OnBaseRecompose();
        }

        public void OnShutDown()
        {
            StaticLog.Log("Panel", "PIPE OnShutDown");
            OnBaseShutDown();
        }

        /// <summary>
        /// The fields are filled one by one, so if a call throws, the fields already set keep their
        /// new values and the rest stay unchanged.
        /// </summary>
        protected override void GetPanelChromatogramInfo(Welnovel.Chromatogram.Model.Chromatogram chromatogram)
        {
            try
            {
                var panel = Client;

                LogPanel("Pipe GetModeText");
                chromatogram.Instrument = panel.GetStateText();
                chromatogram.InstrumentXml = panel.GetStateXML();
                var enviroment = panel.GetEnviroment();
                chromatogram.AmbientPressure = enviroment.Pressure;
                chromatogram.AmbientTemperature = enviroment.Temperature;
            }
            catch (Exception ex)
            {
                Log(ex, false);
            }
        }

        protected override int GetGraduationLevel()
        {
            return 0;
        }

        protected override PeripheryData GetPeripheryData()
        {
            return PeripheryData.Empty;
        }

        /// <summary>
        /// A null stage is stored as the same out-of-range value that Convert returns for unknown
        /// stages, with StageTime 0. If an exception is thrown, it is logged and Stage and
        /// StageTime keep their previous values.
        /// </summary>
        protected override void UpdateStage()
        {
            try
            {
                var stage = Client.GetStage();
                if (stage == null)
                {
                    Log("Error", "Этап панели пустой");
                    Stage = (ConnectionPanelStage)123456;
                    StageTime = 0;
                    return;
                }

                Stage = Convert(stage.Stage);
                StageTime = stage.Time;
            }
            catch (Exception ex)
            {
                Log(ex, false);
            }
        }

        /// <summary>
        /// Maps each GCStage member to a panel stage one to one; for example, stgWaitingForBlowing
        /// maps to BlowingPreparation. Any value outside the enum falls to default.
        /// </summary>
        private ConnectionPanelStage Convert(GCStage stage)
        {
            switch (stage)
            {

                case GCStage.stgNull: return ConnectionPanelStage.Null;
                case GCStage.stgPreparing: return ConnectionPanelStage.Preparation;
                case GCStage.stgFiring: return ConnectionPanelStage.Firing;
                case GCStage.stgWaiting: return ConnectionPanelStage.Waiting;
                case GCStage.stgReady: return ConnectionPanelStage.Ready;
                case GCStage.stgAnalysis: return ConnectionPanelStage.Analysis;
                case GCStage.stgBlowing: return ConnectionPanelStage.Blowing;
                case GCStage.stgCooling: return ConnectionPanelStage.Cooling;
                case GCStage.stgSleeping: return ConnectionPanelStage.Sleeping;
                case GCStage.stgEconomy: return ConnectionPanelStage.Economy;
                case GCStage.stgWaitingForBlowing: return ConnectionPanelStage.BlowingPreparation;

                default:
                    return (ConnectionPanelStage)123456;
            }
        }
        

        /// <summary>
        /// On failure it logs and reports that no analysis is running.
        /// </summary>
        protected override bool GetIsAnalyse()
        {
            try
            {
                return Client.GetIsAnalys();
            }
            catch (Exception ex)
            {
                Log(ex, false);
                return false;
            }
        }

        /// <summary>
        /// On failure it logs and returns 0.
        /// </summary>
        protected override double GetAnalysisTme()
        {
            try
            {
                return Client.GetAnalyseTime();
            }
            catch (Exception ex)
            {
                Log(ex, false);
                return 0;
            }
        }

        /// <summary>
        /// On failure it logs and returns an empty string, not null.
        /// </summary>
        protected override string GetPlannerMethod()
        {
            try
            {
                return Client.GetPlannerFileName();
            }
            catch (Exception ex)
            {
                Log(ex, false);
                return string.Empty;
            }
        }

        /// <summary>
        /// On failure it logs and returns 0.
        /// </summary>
        protected override double GetDuration()
        {
            try
            {
                return Client.GetAnalyseDuration();
            }
            catch (Exception ex)
            {
                Log(ex, false);
                return 0;
            }
        }

        /// <summary>
        /// On failure it logs and reports the planner as inactive.
        /// </summary>
        protected override bool GetIsPlannerActive()
        {
            try
            {
                return Client.GetIsPlannerActive();
            }
            catch (Exception ex)
            {
                Log(ex, false);
                return false;
            }
        }

        /// <summary>
        /// Returns the cached value and does not query the client.
        /// </summary>
        protected override int GetTotalChannelsCount()
        {
            return _totalChannelsCount;
        }

        protected override void PrepareAnalyse()
        {
            try
            {
                LogPanel("GetChannels");
                var channels = Client.GetChannels();
                // If GetChannels throws, _totalChannelsCount and _channels keep their old values.
                // The first time, _channels is set to an empty list instead.
                _totalChannelsCount = channels.Count;
                _channels = new List<PipeChannel>(_totalChannelsCount);

                for (int i = 0; i < _totalChannelsCount; i++)
                {
                    // The delegate reads Client each time it is called, so count requests go
                    // through whichever client is current at that moment. For example, three
                    // channel infos give a list of three PipeChannel wrappers in the order the
                    // client returned them.
                    _channels.Add(new PipeChannel(channels[i], guid => Client.GetCount(guid)));
                }
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
                if (_channels == null)
                    _channels = new List<PipeChannel>();
            }
        }

        /// <summary>
        /// Throws if _channels is still null, that is, if PrepareAnalyse has never run.
        /// </summary>
        protected override void PrepareChannels()
        {
            foreach (var c in _channels)
            {
                c.Update();
            }
        }

        /// <summary>
        /// Returns the _channels list itself, which is null before the first PrepareAnalyse.
        /// </summary>
        protected override IEnumerable<IPanelChannel> GetSimpleChannels()
        {
            return _channels;
        }

        protected override IEnumerable<IPanelChannel> Get3DChannels()
        {
            return Enumerable.Empty<IPanelChannel>(); ;
        }

        /// <summary>
        /// The pipe carries no 3D channels (Get3DChannels is empty), so there are no 3D parameters.
        /// </summary>
        protected override Params3D GetParams3D(IPanelChannel panelChannel)
        {
            return null;
        }

        public override void ShowDevice()
        {
            try
            {
                Client.ShowPanel();
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }
        }

        /// <summary>
        /// Applies the flags 0x1 | 0x2 | 0x8 | 0x10 = 0x1B (mode, configuration, ignition and
        /// cooling). TransferExpertModeToPanel sends only 0x4, so the two methods never overlap in
        /// the settings they apply.
        /// </summary>
        public override void TransferModeToPanel(Welnovel.Chromatogram.Model.Chromatogram chromatogram)
        {
            try
            {
                Client.SetStateXML(chromatogram.InstrumentXml, ModeFlags.sxConfig | ModeFlags.sxMode | ModeFlags.sxIgnition | ModeFlags.sxCooling);
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }
        }

        protected override void TransferExpertModeToPanel(Welnovel.Chromatogram.Model.Chromatogram chromatogram)
        {
            try
            {
                Client.SetStateXML(chromatogram.InstrumentXml, ModeFlags.sxExpert);
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }
        }

        /// <summary>
        /// The work is handed to Utils.BeginInvoke, and exceptions are caught inside the delegate.
        /// InRecord chooses between stop and start, and force chooses the forced session call over
        /// the normal analysis call.
        /// </summary>
        public override void StartStopAnalyse(bool force)
        {
           Utils.BeginInvoke(() =>
           {                
                try
                {
                    if (InRecord)
                    {
                        LogPanel("Pipe Stop {0}", force);
                        if (force)
                            Client.ForceStopSession();
                        else
                            Client.StopAnalyse();
                    }
                    else
                    {
                        LogPanel("Pipe Start {0}", force);
                        if (force)
                            Client.ForceStartSession();
                        else
                            Client.StartAnalyse();
                    }
                }
                catch (Exception ex)
                {
                    StaticLog.Log(ex, false);
                }
            });
        }

        /// <summary>
        /// On failure it returns an MSDInfo with a null file name; the cast to string selects the
        /// string constructor.
        /// </summary>
        protected override MSDInfo GetMsdInfo()
        {
            try
            {
                return new MSDInfo(Client.GetMsdFileName());
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
                return new MSDInfo((string)null);
            }
        }

        /// <summary>
        /// The pipe protocol has no scan count command; MSD scans come only through the MSD file.
        /// </summary>
        public override int GetMsdScanCount()
        {
            return 0;
        }

        /// <summary>
        /// There is no try/catch here, so exceptions from the client or from reading the stream
        /// reach the caller.
        /// </summary>
        protected override PassportInfo GetPassportInfo()
        {
            return new PassportInfoPipe(Client.GetPassportInfoStream());
        }

        /// <summary>
        /// Channels are matched by Id. A channel with no matching info keeps its old data, and
        /// infos with no matching channel are ignored, so the channel count never changes here.
        /// </summary>
        protected override void UpdateChannels()
        {
            try
            {
                // The local copy keeps the null check and the loop on the same list even if
                // PrepareAnalyse replaces _channels while this runs.
                var chnls = _channels;
                if (chnls == null)
                {
                    LogPanel("ERROR При вызове UpdateChannels() отсутсвовали каналы для обновления ");
                    return;
                }

                LogPanel("UpdateChannels GetChannels");
                var infoList = Client.GetChannels();
                foreach (var curChannel in chnls)
                {
                    var curInfo = infoList.FirstOrDefault(a => a.Id == curChannel.Id);
                    if (curInfo != null)
                        curChannel.UpdatePipeChannel(curInfo);
                }
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }
        }

        /// <summary>
        /// Does nothing; the chromatogram name is not sent to the panel.
        /// </summary>
        public override void SetCurrentChromatogram(string chromatogramName)
        {
        }
    }
}
