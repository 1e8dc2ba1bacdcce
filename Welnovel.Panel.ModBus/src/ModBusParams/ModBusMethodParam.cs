/*
 * Maps two ModBus registers to method selection on the instrument: the first holds the method
 * index and the second the mode count for StartChannel. A write to the first register goes through
 * SetIndex, which looks up the method name in the informer's Methods list and passes it to the
 * executor's SetMode. ModeCount lives in the informer rather than here, so the class re-announces
 * it whenever the informer or StartChannel changes.
 */
using Welnovel.ModBus.Slave;
using Welnovel.ModBus.Slave.Helpers;
using Welnovel.Panel.ModBus.Helper;
using Welnovel.Panel.ModBus.Properties;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace Welnovel.Panel.ModBus.ModBusParams
{
    public class ModBusMethodParam : ModBusParam
    {
        #region Overrides of ModBusParam

        public ModBusMethodParam()
        {
            ModBusInformerProvider.Changed += InformerChanged;
        }

        private void InformerChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("ModeCount");
        }

        #endregion

        #region Overrides of Param

        public override string Name
        {
            get { return ToString(); }
            set { }
        }

        #endregion

        #region Overrides of ModBusParam

        public override ushort Length
        {
            get { return 2; }
        }

        public override string Description
        {
            get { return "Method number"; }
        }

        public override string ParamTypeStr
        {
            get { return "-"; }
        }

        public override byte Serialize(StreamWrapper wrapper)
        {
            byte result = 0;
            // result starts at 0, which equals StatusOk, and changes only when the wrapper invokes
            // this setter.
            wrapper.AsUInt16(() => MethodIndex, obj =>
            {
                result = SetIndex(obj);
            });

            // The empty setter discards any value written to the mode count register.
            wrapper.AsUInt16(() => ModeCount, obj => { });
            

            return result;
        }

        protected byte SetIndex(ushort value)
        {
            var informer = ModBusInformerProvider.Informer;
            var commandExecutor = ModBusCommandExecutorProvider.CommandExecutor;
            // Both providers are required. If either is missing, nothing is stored and
            // StatusOtherError is returned.
            if (informer == null || commandExecutor == null) return BoolToModBusError.StatusOtherError;
            // An index past the end gives a null name rather than an exception. For example, with
            // 3 methods, a value of 3 or more yields null, Method becomes null
            // (GetFileNameWithoutExtension returns null for null) and SetMode receives null.
            var methodName = informer.Methods.Length <= value
                ? null
                : informer.Methods[value];
            // MethodIndex and Method are updated before SetMode, so they keep the requested index
            // even when the executor reports failure.
            MethodIndex = value;
            Method = Path.GetFileNameWithoutExtension(methodName);

            return commandExecutor.SetMode(methodName, StartChannel).ToModBusError();
        }

        #endregion

        private ushort _methodIndex;
        /// <summary>
        /// Номер метода.
        /// </summary>
        [XmlIgnore]
        public ushort MethodIndex
        {
            get { return _methodIndex; }
            set { SetProperty(ref _methodIndex, value); }
        }

        /// <summary>
        /// Количество режимов в методе.
        /// </summary>
        [XmlIgnore]
        public ushort ModeCount
        {
            get
            {
                var informer = ModBusInformerProvider.Informer;
                if (informer == null) return 0;
                return informer.ModeCounts[StartChannel];
            }
            set
            {
                var informer = ModBusInformerProvider.Informer;
                if (informer == null) return;
                // Writes through to the informer's array, then notifies, since there is no local
                // field for SetProperty to compare.
                informer.ModeCounts[StartChannel] = value;
                RaisePropertyChanged("ModeCount");
            }
        }

        private string _method;
        /// <summary>
        /// Имя метода.
        /// </summary>
        [XmlIgnore]
        public string Method
        {
            get { return _method; }
            set { SetProperty(ref _method, value); }
        }

        private ushort _startChannel = 1;
        public ushort StartChannel
        {
            get { return _startChannel; }
            // Also announces ModeCount, which is read from the informer at this channel.
            set { SetProperty(ref _startChannel, value, "ModeCount"); }
        }

        #region Overrides of Object

        public override string ToString()
        {
            return Resources.ModBusMethodParam_Name;
        }

        #endregion

        #region Overrides of ModBusParam

        public override void Dispose()
        {
            base.Dispose();
            ModBusInformerProvider.Changed -= InformerChanged;
        }

        #endregion
    }
}
