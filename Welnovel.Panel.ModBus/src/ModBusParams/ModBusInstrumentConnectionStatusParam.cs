/*
 * Reports the instrument connection state as an unsigned 16-bit ModBus value, computed on each
 * read from ModBusInformerProvider.Informer. Nothing stores the value, so the class listens to
 * ModBusInformerProvider.Changed and re-announces Value; Dispose removes that handler.
 */
using Welnovel.ModBus.Slave;
using Welnovel.ModBus.Slave.Helpers;
using System;
using System.ComponentModel;
using Welnovel.Panel.ModBus.Helper;
using Welnovel.Panel.ModBus.Properties;

namespace Welnovel.Panel.ModBus.ModBusParams
{
    public class ModBusInstrumentConnectionStatusParam : UShortParam
    {
        #region Overrides of ModBusParam

        public ModBusInstrumentConnectionStatusParam()
        {
            ModBusInformerProvider.Changed += InformerChanged;
        }

        public override string Description
        {
            get { return string.Join(", ", Enum.GetNames(typeof(InstrumentConnectionStatus))); }
        }

        #endregion

        #region Overrides of UShortParam

        protected override ushort GetValue()
        {
            var informer = ModBusInformerProvider.Informer;
            if (informer == null) return 0;
            // Connected and ready gives OnSession, and connected but not ready gives OffSession.
            // Not connected gives OffConnect whatever ReadyToWork says. With no informer, the raw
            // value 0 is returned.
            if (informer.IsConnected && informer.ReadyToWork) return (ushort)InstrumentConnectionStatus.OnSession;
            return informer.IsConnected ? (ushort)InstrumentConnectionStatus.OffSession : (ushort)InstrumentConnectionStatus.OffConnect;
        }

        #endregion
        
        #region Overrides of Param

        public override string Name
        {
            get { return ToString(); }
            set { }
        }

        #endregion

        #region Overrides of Object
        
        public override string ToString()
        {
            return Resources.ModBusInstrumentConnectionStatusParam_Name;
        }

        #endregion

        #region Overrides of ModBusParam

        public override void Dispose()
        {
            ModBusInformerProvider.Changed -= InformerChanged;
            base.Dispose();
        }

        #endregion

        private void InformerChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any informer property change raises Value, whichever property changed, so bound
            // views re-read the derived state.
            RaisePropertyChanged("Value");
        }
    }
}
