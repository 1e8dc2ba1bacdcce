/*
 * Exposes three 32-bit alarm bit masks for one channel of the global error store as a ModBus
 * block. Serialize reads Panel, Analytic and AnalogTransmitter from
 * GlobalErrorsBuses.Instance.Items[Channel], in that order. The same three values are offered as
 * properties, whose change notices follow both the store and Channel. The constructor subscribes
 * to the store's ItemChanged event and Dispose unsubscribes, so an instance keeps receiving
 * updates from the shared singleton until it is disposed.
 */
using Welnovel.ModBus.Slave;
using Welnovel.ModBus.Slave.Helpers;
using Welnovel.GlobalError.Storage;
using Welnovel.Panel.ModBus.Properties;

namespace Welnovel.Panel.ModBus.ModBusParams
{
    public class GlobalErrorParam : ModBusParam
    {
        public const string ChannelPropertyName = "Channel";
        private int _channel;

        public const string AnalyticProjectPropertyName = "AnalyticProject";
        private string _analyticProject;

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public GlobalErrorParam()
        {
            GlobalErrorsBuses.Instance.ItemChanged += ItemChanged;
        }

        private void ItemChanged(GlobalErrorsBus obj)
        {
            // Any changed item, whichever channel it belongs to, triggers notices for all three
            // masks, and readers then re-read their own channel.
            RaisePropertyChanged(PanelPropertyName, AnalyticPropertyName, AnalogTransmitterPropertyName);
        }

        #region Overrides of ModBusParam

        public override ushort Length
        {
            // Three 32-bit values take two 16-bit registers each, six in all.
            get { return 6; }
        }

        public override string Description
        {
            get { return "1-2 Панель управления; 3-4 Аналитик; 5-6 Analog transmitter"; }
        }

        public override string ParamTypeStr
        {
            get { return "Bit Mask"; }
        }

        public override byte Serialize(StreamWrapper wrapper)
        {
            // The setter lambdas are empty, so a write to these registers changes nothing, and
            // StatusOk is still returned.
            wrapper.AsUInt32(() => GlobalErrorsBuses.Instance.Items[Channel].Panel, u => { });
            wrapper.AsUInt32(() => GlobalErrorsBuses.Instance.Items[Channel].Analytic, u => { });
            wrapper.AsUInt32(() => GlobalErrorsBuses.Instance.Items[Channel].AnalogTransmitter, u => { });
           
            return BoolToModBusError.StatusOk;
        }

        #endregion

        #region Overrides of Param

        public override string Name
        {
            get { return ToString(); }
        }

        #endregion

        #region Overrides of ModBusParam

        public override void Dispose()
        {
            base.Dispose();
            GlobalErrorsBuses.Instance.ItemChanged -= ItemChanged;
        }

        #endregion

        #region Overrides of Object

        public override string ToString()
        {
            return Resources.GeneralAlarmSignal;
        }

        #endregion

        public int Channel
        {
            get { return _channel; }
            // Changing the channel also announces the three masks, because each getter indexes the
            // store by Channel.
            set { SetProperty(ref _channel, value, ChannelPropertyName, AnalyticPropertyName, PanelPropertyName, AnalogTransmitterPropertyName); }
        }

        public string AnalyticProject
        {
            get { return _analyticProject; }
            set { SetProperty(ref _analyticProject, value, AnalyticProjectPropertyName); }
        }

        public uint Panel
        {
            get { return GlobalErrorsBuses.Instance.Items[Channel].Panel; }
        }
        public const string PanelPropertyName = "Panel";

        public uint Analytic
        {
            get { return GlobalErrorsBuses.Instance.Items[Channel].Analytic; }
        }
        public const string AnalyticPropertyName = "Analytic";

        public uint AnalogTransmitter
        {
            get { return GlobalErrorsBuses.Instance.Items[Channel].AnalogTransmitter; }
        }
        public const string AnalogTransmitterPropertyName = "AnalogTransmitter";
    }
}
