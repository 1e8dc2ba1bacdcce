/*
 * Adapts an IConnection for the UI. Its members forward to the wrapped connection, and that
 * connection's StartRecord, FinishRecord and Disconnected events are raised again with the wrapper
 * as sender. PropertyChanged names pass through unchanged. The constructor builds commands for
 * showing the device panel, starting and stopping analysis, forced data collection, and sending a
 * mode or method to the device. Recording start and finish refresh the two commands whose look
 * depends on the recording state, so they switch between their start and stop icon and hint.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses.Connection;
using Welnovel.Analytic31.CommonClasses.PDA;
using Welnovel.Analytic31.CommonClasses.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses.UI
{
    public class ConnectionWrapper: BasePropertyChanged, IConnection, IConnectionEvents
    {
        #region OnUpdateInterface, ManagersInterop, ConnectionOld

        public ConnectionWrapper(IConnection connection)
        {
            // Connection is assigned before the subscriptions and CreateCommands, because the
            // command delegates read it.
            Connection = connection;
            connection.StartRecord += ConnectionStartRecord;
            connection.FinishRecord += ConnectionFinishRecord;
            connection.Disconnected += ConnectionDisconnected;
            connection.PropertyChanged += (sender, args) => OnPropertyChanged(args.PropertyName);
            CreateCommands();
        }

        #region wrapper
        private void ConnectionFinishRecord(object sender)
        {
            // The commands are refreshed before outside handlers run, so those handlers see the
            // updated display.
            RefreshCommands();
            var handler = FinishRecord;
            if (handler != null) handler(this);
        }

        private void ConnectionStartRecord(object sender)
        {
            RefreshCommands();
            var handler = StartRecord;
            if (handler != null) handler(this);
        }

        private void ConnectionDisconnected(object sender)
        {
            // Unlike start and finish, disconnection refreshes no command here.
            var handler = Disconnected;
            if (handler != null) handler(this);
        }

        private void RefreshCommands()
        {
            // Only the two commands whose stage condition depends on InRecord are refreshed.
            GuiUtils.Refresh(StartAnalyse);
            GuiUtils.Refresh(ForceStart);
        }

        public bool IsConnected
        {
            // These members read the wrapped connection on every call and keep no copy.
            get { return Connection.IsConnected; }
        }

        public bool InRecord
        {
            get { return Connection.InRecord; }
        }

        public bool IsDeviceReady { get { return Connection.IsDeviceReady; } }

        public bool IsPlannerActive { get { return Connection.IsPlannerActive; } }

        public List<FixChannel3D> Channels3D { get { return Connection.Channels3D; } }

        public MSDInfo MsdInfo { get { return Connection.MsdInfo; } }

        public int GetMsdScanCount()
        {
            return Connection.GetMsdScanCount();
        }

        public void ShowDevice()
        {
            Connection.ShowDevice();
        }

        public void StartStopAnalyse(bool force)
        {
            Connection.StartStopAnalyse(force);
        }

        public bool Connect(string connectionString)
        {
            return Connection.Connect(connectionString);
        }

        public bool CheckForAnalyse()
        {
            return Connection.CheckForAnalyse();
        }

        public string ConnectionString
        {
            get { return Connection.ConnectionString; }
        }

        public void Disconnect()
        {
            Connection.Disconnect();
        }

        public void SyncChannels(Chromatogram.Model.Chromatogram chromatogram)
        {
            Connection.SyncChannels(chromatogram);
        }

        /// <summary>
        /// ProcessData, OnPanelCommand and OnMethodTransfered are never raised by this class and
        /// are not linked to the wrapped connection's events.
        /// </summary>
        public event ProcessDataDelegate ProcessData;
        public void SetCurrentChromatogram(string chromatogramName)
        {
            Connection.SetCurrentChromatogram(chromatogramName);
        }

        public ChromatogramPackage GetChromatogramPackage(string id)
        {
            return Connection.GetChromatogramPackage(id);
        }


        public void TransferModeToPanel(Chromatogram.Model.Chromatogram chromatogram)
        {
            Connection.TransferModeToPanel(chromatogram);
        }

        public void CallOnMethodTransfered(ChromatogramPackage package)
        {
            Connection.CallOnMethodTransfered(package);
        }

        public void TransferModeToPanelExpert(object param)
        {
            Connection.TransferModeToPanelExpert(param);
        }

        /// <summary>
        /// The setter writes through, so the wrapper and the wrapped connection share one delegate.
        /// </summary>
        public Func<ChromatogramPackage> Analytic31ChromatogramPackageDelegate
        {
            get { return Connection.Analytic31ChromatogramPackageDelegate; }
            set { Connection.Analytic31ChromatogramPackageDelegate = value; }
        }

        public ChromatogramPackage Analytic31ViewChromatogramPackage
        {
            get { return Connection.Analytic31ViewChromatogramPackage; }
        }

        public Func<string, ChromatogramPackage> Analytic31ChromatogramLoader
        {
            get { return Connection.Analytic31ChromatogramLoader; }
            set { Connection.Analytic31ChromatogramLoader = value; }
        }

        public PeripheryData PeripheryData { get { return Connection.PeripheryData; } }

        public string PlannerMethod {get { return Connection.PlannerMethod; }}

        public string DeviceName { get { return Connection.DeviceName; } }

        public double StageTime { get { return Connection.StageTime;}}

        public PanelStage Stage { get { return Connection.Stage; } }

        public double AnalyseTime { get { return Connection.AnalyseTime; } }

        public double AnalyseDuration { get { return Connection.AnalyseDuration; } }

        public Chromatogram.Model.Chromatogram Chromatogram { get { return Connection.Chromatogram; } }

        public void InformPanelCalcExecuted()
        {
            Connection.InformPanelCalcExecuted();
        }

        public void StopScheduler(string explanation)
        {
            Connection.StopScheduler(explanation);
        }
        #endregion wrapper

        private void CreateCommands()
        {
            // Every command here passes Undefined or no type, so none is stored in
            // Analytic31Commands. For Device, SetText with false keeps the text visible. Its
            // Ctrl+Q gesture is bound on the main window or, if there is none yet, only recorded
            // in CommandWithGesture.
            Device = Analytic31Command.CreateCommand(a => Connection.ShowDevice(),
                                                       a => Connection.IsConnected,
                                                       "BlueDevice", "DarkDevice",
                                                       Resources.ConnectionBase_CreateCommands_Показать_панель_управления, Analytic31CommandType.Undefined)
                .SetText(Resources.ConnectionBase_CreateCommands_Панель__управления, false)
                .SetKeyGesture(new KeyGesture(Key.Q, ModifierKeys.Control));
            // Enabled while connected. The second stage (connected and recording) shows the stop
            // icon and hint, and otherwise the start ones show. The action goes through
            // StartStopAnalyseEx so that stopping can be vetoed.
            StartAnalyse = Analytic31Command.CreateCommand(a => StartStopAnalyseEx(),
                                                             a => Connection.IsConnected,
                                                             () => Connection.IsConnected && Connection.InRecord,
                                                             "ActionStartIcon", "StopReadyIcon", "DisabledActionsStartAnalysBrush", "StopReadyDisabledIcon",
                                                             Resources.ConnectionBase_CreateCommands_Старт_анализа,
                                                             Resources.ConnectionBase_CreateCommands_Стоп_анализа);
            // Disabled while the planner is active. Both stages use the same icon, so only the
            // hint changes. Unlike StartAnalyse it passes force true, and it is bound to
            // Ctrl+Shift+S.
            ForceStart = Analytic31Command.CreateCommand(a => Connection.StartStopAnalyse(true),
                                                           a => Connection.IsConnected && !Connection.IsPlannerActive,
                                                           () => Connection.IsConnected && Connection.InRecord,
                                                           "ForceStartIcon", "ForceStartIcon", "DisabledForceStartIcon", "DisabledForceStartIcon",
                                                           Resources.ConnectionBase_CreateCommands_Сбор_данных,
                                                           Resources.ConnectionBase_CreateCommands_Остановить_сбор_данных)
                .SetKeyGesture(new KeyGesture(Key.S, ModifierKeys.Control | ModifierKeys.Shift));
            // ModeToPanel and ModeToPanelExpert are available only while connected and not
            // recording. The command parameter selects the chromatogram.
            ModeToPanel = Analytic31Command.CreateCommand(a => TransferModeToPanel(a, false),
                                                            a => Connection.IsConnected && !Connection.InRecord,
                                                            "PanelRegimIcon", "PanelRegimDisabledIcon", Resources.ConnectionBase_CreateCommands_Режим_в_прибор,
                                                            Analytic31CommandType.Undefined);
            ModeToPanelExpert = Analytic31Command.CreateCommand(a => Connection.TransferModeToPanelExpert(a),
                                                                 a => Connection.IsConnected && !Connection.InRecord,
                                                                 "PanelRegimIcon", "PanelRegimDisabledIcon",
                                                                 Resources.ConnectionBase_CreateCommands_Передать_экспертные_параметры_в_прибор,
                                                                 Analytic31CommandType.Undefined);
            // Same availability as ModeToPanel but with no icons. storeMethod true also reports
            // the transferred method.
            MethodToPanel = Analytic31Command.CreateCommand(a => TransferModeToPanel(a, true),
                                                              a => Connection.IsConnected && !Connection.InRecord,
                                                              Resources.ConnectionBase_CreateCommands_Метод_в_прибор,
                                                              Analytic31CommandType.Undefined);
        }

        public Func<bool> CheckStopDelegate { get; set; }
        /// <summary>
        /// With no delegate set, stopping is allowed.
        /// </summary>
        private bool CheckStop()
        {
            var de = CheckStopDelegate;
            return de == null || de();
        }

        protected virtual void TransferModeToPanel(object param, bool storeMethod)
        {
            // A null parameter uses the package currently viewed. Otherwise the parameter is cast
            // to string as an id, so a non-string parameter passes null to GetChromatogramPackage.
            // Nothing happens if no package is found.
            var chrom = param == null ? Connection.Analytic31ViewChromatogramPackage : Connection.GetChromatogramPackage(param as string);
            if (chrom == null) return;
            var channel = chrom.Chromatogram;
            // Nothing is sent unless the user answers OK. storeMethod chooses the message, and the
            // mode-only message names the chromatogram's Provider.
            if (
                GuiUtils.ShowWarningCancelMessageBox(storeMethod
                    ? Resources.ConnectionBase_TransferModeToPanel_В_прибор_будет_передан_режим__а_Аналитик_запомнит_этот_метод_для_последующих_анализов
                    : string.Format(Resources.ConnectionBase_TransferModeToPanel_В_прибор_из_текущей_хроматограммы___0___будет_передан_режим_и_конфигурация,
                                    channel.Provider)) == System.Windows.MessageBoxResult.OK)
            {
                Connection.TransferModeToPanel(channel);
                // Only the method path calls CallOnMethodTransfered, and it passes the whole
                // package rather than the chromatogram.
                if (storeMethod)
                {
                    Connection.CallOnMethodTransfered(chrom);
                }
            }
        }

        /// <summary>
        /// Stopping is gated by CheckStopDelegate, while starting is not. Both paths use non-forced
        /// StartStopAnalyse.
        /// </summary>
        public void StartStopAnalyseEx()
        {
            if (Connection.InRecord)
            {

                if (CheckStop())
                {
                    Connection.StartStopAnalyse(false);
                }
            }
            else
            {
                Connection.StartStopAnalyse(false);
            }
        }

        /// <summary>
        /// Private setter, assigned only in the constructor.
        /// </summary>
        public IConnection Connection { get; private set; }

        public IAnalytic31Command Device { get; private set; }

        public IAnalytic31Command StartAnalyse { get; private set; }

        public IAnalytic31Command ForceStart { get; private set; }

        public IAnalytic31Command ModeToPanel { get; private set; }

        public IAnalytic31Command ModeToPanelExpert { get; private set; }

        public IAnalytic31Command MethodToPanel { get; private set; }

        public event PanelEvent Disconnected;
        public event PanelEvent StartRecord;
        public event PanelEvent FinishRecord;
        public event PanelCommandEvent OnPanelCommand;
        public event PanelModeEvent OnMethodTransfered;
        #endregion
    }
}
