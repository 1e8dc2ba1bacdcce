/*
 * Base class for peripheral devices. Derived classes supply the lifecycle, stage execution and
 * settings, and this class supplies the shared event plumbing: plain and extended messages, data
 * sent to the UI, property changes and sample-preparation completion. Parameter registration and
 * channel-stage queries are forwarded to Communication.Master, so Communication must be set before
 * CreateParam, RemoveParam or any stage query is used. InformEvent sends analysis start and stop
 * to overridable hooks. Log drops a message identical to the one it sent just before, and
 * CombinedLog also writes the text to the file log.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Welnovel.Panel.Common;
using Welnovel.Panel.Peripheral.Common;

namespace Welnovel.PeripheryPlugin.Common
{
    public abstract class BasePeripheralDevice : BasePeripheralDeviceLogging, ISettingsExportSupportDevice, ILocalizableMessageSupportPeripheralDevice
    {
        /// <summary>
        /// Last text passed through Log, kept so that an identical message right after it can be
        /// dropped.
        /// </summary>
        private string _lastJournalLog = string.Empty;

        public abstract void Dispose();
        public abstract IEnumerable<IPanelStage> GetStages(IPeripheralSettings settings);

        public event Action<IPeripheralDevice, bool, string> OnMessage;
        public abstract PeripheralStageExecutionResult Execute(IPanelStage stage);
        public abstract void Start();
        public abstract void Stop();
        public abstract void Pause();
        public abstract void Resume();

        public override string Id { get; protected set; }
        public string PluginId { get; protected set; }
        public string Name { get; protected set; }
        public abstract string GetSettings();
        public abstract void SetSettings(string settings);
        public abstract void DataFromUI(string data);
        public override string ToString()
        {
            return string.Format("AS({0})", Id);
        }

        public IPeripheralCommunication Communication { get; protected set; }

        public void InformEvent(GCEvents ev, int startChannel)
        {
            // Only StartAnalysis and StopAnalysis reach the hooks; any other GCEvents value is
            // ignored.
            switch (ev)
            {
                case GCEvents.StartAnalysis:
                    OnStartAnalysis(startChannel);
                    break;
                case GCEvents.StopAnalysis:
                    OnStopAnalysis(startChannel);
                    break;
            }
        }

        protected virtual void OnStartAnalysis(int startChannel)
        {
        }

        protected virtual void OnStopAnalysis(int startChannel)
        {
        }

        protected Action<IPeripheralDevice, bool, string> GetHandler()
        {
            // Gives derived classes the current OnMessage delegate, which is null while nobody is
            // subscribed.
            return OnMessage;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so an unsubscribe on another thread between
            // the null check and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void ExecuteSamplePreparation(object samplePreparation)
        {
        }

        public event Action<BasePeripheralDevice> OnSamplePreparationExecuted;

        protected void CallOnSamplePreparationExecuted()
        {
            var handler = OnSamplePreparationExecuted;
            if (handler != null) handler(this);
        }

        private string _methodId;
        public string MethodId
        {
            // Falls back to Id while no explicit value is set, and assigning null brings the
            // fallback back.
            get { return _methodId ?? Id; }
            set { _methodId = value; }
        }

        public event Action<ISettingsExportSupportDevice, string> OnDataToUI;
        public event Action<IPeripheralDevice, bool, string, string[]> OnMessageEx;

        protected void LogEx(string message, bool isFatal, params string[] args)
        {
            // Unlike Log, there is no duplicate suppression, and the message and args go to
            // subscribers unformatted.
            if (OnMessageEx != null) OnMessageEx(this, isFatal, message, args);
        }

        protected void Log(string formatMessage, bool isFatal, params object[] args)
        {
            // With no args the text is used as it is, so a plain message containing braces does
            // not reach string.Format.
            string mess = args.Length == 0 ? formatMessage : string.Format(formatMessage, args);

            // Example: Log("Waiting", false) twice in a row raises OnMessage once, and a different
            // message in between lets the next "Waiting" through. The stored text is updated even
            // when no handler is attached.
            if (_lastJournalLog == mess) return;

            _lastJournalLog = mess;

            var handler = GetHandler();
            if (handler != null) handler(this, isFatal, mess);
        }

        protected void CombinedLog(string formatMessage, bool isFatal, params object[] args)
        {
            // Unlike Log, this always formats, even with no args, so formatMessage must be a valid
            // format string. The file log gets the formatted text through "{0}" so it is not
            // parsed as a format a second time.
            string mess = string.Format(formatMessage, args);
            Log(formatMessage, isFatal, args);

            if (isFatal) LogError2File("{0}", mess);
            else LogInfo2File("{0}", mess);
        }

        protected void DataToUI(string data)
        {
            if (OnDataToUI != null) OnDataToUI(this, data);
        }


        protected Param CreateParam(string deviceName, string paramId, string paramName, ParamCategory category,
                                    int orderNumber)
        {
            // Master must implement IPeripheralMasterParamsSupport, or the cast throws. The
            // factory applies category, display name, device name and order only when the
            // ParamInfo's Name still equals paramId, and otherwise leaves the info as it is.
            return ((IPeripheralMasterParamsSupport)Communication.Master).AddParam<Param>(PluginId, Communication.Master.GetDeviceNumber(this), paramId, (a, b, c, paramInfo) =>
            {
                if (paramInfo.Name == paramId)
                {
                    paramInfo.Category = category;
                    paramInfo.Name = paramName;
                    paramInfo.Device.Name = deviceName;
                    paramInfo.OrderNumber = orderNumber;
                }
                return new Param(a, b, c, paramInfo, null);
            });
        }

        protected void RemoveParam(Param param)
        {
            // A null param is ignored, so a parameter that was never created can be passed safely.
            if (param == null) return;

            ((IPeripheralMasterParamsSupport)Communication.Master).RemoveParam(param);
        }

        public ChannelStage GetStage(int channelStart)
        {
            return (ChannelStage)Communication.Master.GetStage(channelStart);
        }

        public double GetStageTime(int channelStart)
        {
            return Communication.Master.GetStageTime(channelStart);
        }

        public double GetAnalysisTime(int channelStart)
        {
            return Communication.Master.GetAnalysisTime(channelStart);
        }

        public bool IsReady(int startChannel)
        {
            // Both checks read the current stage of the given start channel from Master on every
            // call.
            return GetStage(startChannel) == ChannelStage.Ready;
        }

        public bool IsAnalyse(int startChannel)
        {
            return GetStage(startChannel) == ChannelStage.Analysis;
        }
    }
}
