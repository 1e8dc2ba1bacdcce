/*
 * Adapts the instrument to periphery plugins, stored modes, device add and remove, and bulk data
 * transfer. Nearly every operation builds a Param, wraps it in a ParamBundle and hands it to
 * WriteParams. PeripheryProcessor maps each plugin to the Param whose device id and number address
 * it, and the sequence, method and data calls all look that Param up first. Block transfers wait
 * for confirmation set outside these methods: TransferData waits on an event in _paramEvents plus
 * the acknowledge Param, and TransferMethod polls _methodConfirmations. TransferMethod and
 * DataToPeripheryEx share _transferMethodSync, so their writes never interleave.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Welnovel.Converter.Logger;
using Welnovel.MoxaManagement;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Communication;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.CommonPM3;
using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;
using Param = Welnovel.Panel.Common.Param;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.SimplePM3.Helpers;
using Welnovel.Panel.SimplePM3.Properties;


namespace Welnovel.Panel.SimplePM3
{
	public partial class Instrument : NotifyPropertyChanged,
							  IInstrumentSaveModeSupport,
							  IInstrumentAddDeviceSupport,
							  IMsdSupport,
							  IInstrument,
							  IDisposable,
                              IDiagnosticLogSupport,
							  IPeripherySupport,
							  IChromatographInfo,
							  IPeripheryPluginMasterInstrument,
							  ILcSupport,
							  IFirmwareUploadSupport,
							  ITransferDataSupport,
							  ICommandProcessor,
							  ITrialSupport,
							  IValveRotateSupport,
							  IEnvironmentSupport,
							  IInstrumentSaveConfigSupport,
							  ISendParamSupport,
							  IPassportPermition,
							  IRebootSupport,
							  IPeripheralSupport,
							  IPeripherySupportS,
							  IInstrument2,
							  IMultipleStartSource,
							  IMultipleStartInstrument,
							  IMultipleStopSource,
							  IGcInstrument,
							  IRemoveConfigSupport,
							  ISuperReadySupport,
							  IStartUpBlowingSupport,
							  IPowerSupport,
							  IStorageSupport,
							  IMalinaUpdater,
							  IVolumeChaeter,
							  ISampleVolumeProvider,
							  ITouchScreenUpdater
	{
		#region IInstrumentConfigSupport Implementation
        /// <summary>
        /// Turns a Param property change into a write of the matching value kind to the instrument.
        /// </summary>
        void OnParameterChanged(object sender, EventArgs e)
		{
            // Skips the change that is being applied by the instrument itself, so an update coming
            // in is not echoed back out.
            if (sender == _updatingParam) return;
            // Only exact Param instances go on. Always-writable params, the PeripheryParam objects
            // created by RegisterParameters and any Param subclass are never written from here.
            if ((sender is IAllwaysWritableParam) ||
                (sender is PeripheryParam) ||
                (sender.GetType().IsSubclassOf(typeof(Param)))) return;

            PropertyChangedEventArgs args = e as PropertyChangedEventArgs;
            if (args == null) return;

            var param = sender as Param;
            if (param == null) return;

            switch (args.PropertyName)
            {
                // A Measured change is written as a Measured value, except for device "H".
                case "Measured":
                    if (param.Id.DeviceId != "H")//костыль. Дозатор должен мерять температуру, а не стартовать монитор
                    {
                        WriteParams(new ParamBundle(param, ParamType.Measured));
                    }
                    break;
                case "Assigned":
                    // Any of the method-like category flags makes an Assigned change go out as a
                    // Method value. A plain setpoint goes out as Assigned.
                    var category = param.Info.Category;
                    WriteParams(new ParamBundle(param, category.HasFlag(ParamCategory.Method) || category.HasFlag(ParamCategory.AsTableOld) || category.HasFlag(ParamCategory.MSD) ||
                                                                        category.HasFlag(ParamCategory.ValveState) || category.HasFlag(ParamCategory.MethodDuration) 
                                                                        ? ParamType.Method 
                                                                        : ParamType.Assigned));
                    break;

                case "Controlled":
                    WriteParams(new ParamBundle(param, ParamType.Controlled));
                    break;
            }
		}
		#endregion
		#region Methods

		#region IInstrumentSaveModeSupport Members

		void IInstrumentSaveModeSupport.SaveModeToInstrument(string fileName)
		{
            // The file name travels in the MethodName parameter of device C, number 1. It is
            // written before SaveModeParam, so the name is queued ahead of the save command.
            var methodParam = new Param("C", 1, "MethodName", new ParamInfos(), this) { Assigned = fileName };

            WriteParams(new ParamBundle(methodParam, type: ParamType.Assigned));
            WriteParams(new ParamBundle(SaveModeParam));
		}

		void IInstrumentSaveModeSupport.LoadModeFromInstrument(string fileName)
		{
			// The instrument addresses stored modes by position. The position of the name in
			// StoredFiles is sent, and with duplicate names IndexOf picks the first one. An
			// unknown name sends nothing.
			var files = new List<string>(StoredFiles);
			int fileIndex = files.IndexOf(fileName);
			if (fileIndex < 0) return;
			LoadModeParam.Measured = fileIndex;
            WriteParams(new ParamBundle(LoadModeParam));
		}

		void IInstrumentSaveModeSupport.DeleteModeFromInstrument(string fileName)
		{
			// Same lookup as in loading: the position of the first matching name goes into
			// DeleteModeParam, and an unknown name is ignored.
			var files = new List<string>(StoredFiles);
			int fileIndex = files.IndexOf(fileName);
			if (fileIndex < 0) return;
			DeleteModeParam.Measured = fileIndex;
            WriteParams(new ParamBundle(DeleteModeParam));
		}

#endregion
		
		#region StoredFilesProperty

        public IEnumerable<string> StoredFiles
		{
			get
			{
				return _storedFiles;
			}
			private set
			{
				if (!SetProperty(ref _storedFiles, value)) return;
			}
		}

		#endregion
		#endregion

		#region IInstrumentAddDeviceSupport
		void IInstrumentAddDeviceSupport.AddDevice(object deviceId)
		{
			// Only a boxed Devices value is accepted. Its numeric enum value is sent as the AD
			// parameter of device N.
			if (!(deviceId is Devices)) return;
            var addDeviceParam = new Param("N", 1, "AD", new ParamInfos(), this) { Measured = (int)(Devices)deviceId };

            this.WriteParams(new ParamBundle(addDeviceParam));
		}

		/// <summary>
		/// Casting any int to Devices passes the type check in AddDevice, so an index that names no
		/// enum member is still sent.
		/// </summary>
		public void AddDeviceByIndex(int index)
		{

            (this as IInstrumentAddDeviceSupport).AddDevice((Devices)index);
		}

		void IInstrumentAddDeviceSupport.RemoveDevice(string deviceId, int deviceNumber)
		{
            // The RD parameter carries the position of the device in the instrument's removable
            // list, not its name.
            var addDeviceParam = new Param("N", 1, "RD", new ParamInfos(), this);

            var devices = GetRemovableDevices();
            if (devices == null) return;
            // List entries are the device id joined with its number, e.g. "H" and 2 give "H2".
            // Removing something not on the list sends nothing.
            var index = devices.IndexOf(deviceId + deviceNumber);
            if (index < 0) return;
            
            addDeviceParam.Measured = index;
			WriteParams(new ParamBundle(addDeviceParam));
        }

        IEnumerable<object> IInstrumentAddDeviceSupport.AvailableDevices
		{
			get { return Enum.GetValues(typeof(Devices)).OfType<object>(); }
		}

		/// <summary>
		/// Uses the same list and the same key format as RemoveDevice, so a true result means
		/// RemoveDevice will write.
		/// </summary>
		public bool CanRemoveDevice( string deviceId, int deviceNumber )
        {
            if (_deleteDeviceAllowableParam == null) return false;
            var devices = GetRemovableDevices();
            if (devices == null) return false;
            return devices.IndexOf(deviceId + deviceNumber) >= 0;
        }

        /// <summary>
        /// Reads the removable devices from the allowable value of _deleteDeviceAllowableParam.
        /// Returns null when that param is absent.
        /// </summary>
        IList<string> GetRemovableDevices()
        {
            if (_deleteDeviceAllowableParam == null) return null;
            var availableValues = _deleteDeviceAllowableParam.AllowableValue as System.Collections.IEnumerable;
            // A string is itself enumerable, so it is excluded here and handled below as a single
            // entry. Non-string items of a collection are dropped by OfType.
            if (availableValues != null && !(availableValues is string))
                return availableValues.OfType<string>().ToList();
            var singleValue = _deleteDeviceAllowableParam.AllowableValue as string;
            // A value that is neither a collection nor a string gives a one-item list holding
            // null.
            return new[] { singleValue };
        }
        #endregion

        #region ITransferDataSupport

        /// <summary>
        /// Sends the stream in blocks of TransferDataBlockLength as byte-typed X parameters of
        /// device N. After each write it waits for the instrument's acknowledgement. Returns true
        /// only after every block is confirmed with a value of 1.
        /// </summary>
        public bool TransferData(Stream data)
        {
            TransferDataProgress = 0;
            try
            {
                var ackEvent = _paramEvents["N", 1, AcknowledgeParamId];
                // The acknowledge event and parameter are created on first use, so later replies
                // from the instrument have something to signal and update.
                if (ackEvent == null) _paramEvents["N", 1, AcknowledgeParamId] = ackEvent = new ManualResetEvent(false);
                ackEvent.Reset();
                var ackParam = Params["N", 1, AcknowledgeParamId];
                if (ackParam == null)
                {
                    ackParam = new Param("N", 1, AcknowledgeParamId, ParamInfos, this)
                    {
                        Measured = 0
                    };
                    Params.Add(ackParam);
                }

                var blocks = DataSplitter.Split(data, TransferDataBlockLength).ToArray();

                var transferDataParam = new Param("N", 1, "X", new ParamInfo("N", "X", new DeviceInfo("N", DeviceCategory.Panel, null)) { Type = typeof(byte) }, this);
                var parambundle = new ParamBundle(transferDataParam);
                int i = 0;
                EventsLogger.Debug(this, "Blocks.Count=" + blocks.Length);
                foreach (var block in blocks)
                {
                    transferDataParam.Measured = block;
                    int tryCounter = 0;
                    do
                    {
                        // The event is reset before each write, so a signal left over from the
                        // previous block does not count as confirmation of this one.
                        ackEvent.Reset();
                        EventsLogger.Debug(this, "SendBlock..");
                        WriteParams(parambundle);
                        // The timeout is in milliseconds, as the division by 1000 for the log
                        // shows. A missing reply aborts the whole transfer.
                        if (!ackEvent.WaitOne(TransferBlockConfirmationTimeOut))
                        {
                            EventsLogger.Info(this, "Прошивка не завершена!!! Прибор не отправил подтверждение блока в течении {0} секунд.", TransferBlockConfirmationTimeOut / 1000);
                            return false;
                        }
                        // Checked after each acknowledged write. The fourth write of the same
                        // block returns false whatever the reply was, so a block is written at
                        // most four times.
                        if (tryCounter++ > 2) return false;
                    } while (Convert.ToInt32(ackParam.Measured) != 1);
                    // Percent of blocks done. With 4 blocks, the second confirmed block gives 2 *
                    // 100 / 4 = 50.
                    TransferDataProgress = ((++i) * 100.0) / (blocks.Length * 1.0);
                }
                return true;
            }
            finally
            {
                // Progress goes back to 0 on success, failure and exception alike.
                TransferDataProgress = 0;
            }
        }

        /// <summary> Прогресс записи данных в контроллер </summary>
        public double TransferDataProgress
        {
            get { return _transferDataProgress; }
            private set
            {
                if (!SetProperty(ref _transferDataProgress, value, "TransferDataProgress", "IsUploading")) return;
            }
        }

        #endregion

        public IMsdProcessor MsdProcessor
        {
            get
            {
                return _msdProcessor;
            }
        }
        public bool IsMsdPresent
        {
            get
            {
                return _msdProcessor != null && _msdProcessor.IsConnected;
            }
        }
        public bool IsGCConnected
        {
            get
            {
                return _connection != null && _connection.IsConnected;
            }
        }

        public string CheckMethod(string method)
        {
            // Without a present MSD no check is made and null is returned.
            return !IsMsdPresent ? null : ModeHelper.CheckMsdMode(this, method, ParamInfos);
        }
		

	    public event Action<IMsdSupport> MsdConnected = null;
	    public event Action<IMsdSupport> MsdDisconnected = null;

        public bool IsDirectInput
        {
            get { return _msdProcessor != null && _msdProcessor.IsDirectInput; }
        }

		public event Action<IPeripheralSupport, Param, byte[]> PeripheralDataReceived;

		protected virtual void RaisePeripheralDataReceived(Param param, byte[] data)
		{
			if (PeripheralDataReceived != null)
			{
				PeripheralDataReceived(this, param, data);
			}
		}

		public event Action<IPeripheralSupport, Param> PeripheralLost;

		/// <summary>
		/// A null param raises nothing.
		/// </summary>
		protected virtual void RaisePeripheralLost(Param param)
		{
			if (param == null) return;

			if (PeripheralLost != null)
			{
				PeripheralLost(this, param);
			}
		}

		/// <summary>
		/// Sends a copy of the param whose Measured is the data as upper-case hex with no
		/// separators, e.g. bytes 0x0A and 0xFF give "0AFF".
		/// </summary>
		public void SendDataToPeripheral(Param param, byte[] data)
		{
            param = new Param(param){ Measured = string.Join("", data.Select(b => b.ToString("X2"))) };
            WriteParams(new ParamBundle(param));
		}

		/// <summary> Кол-во дозаторов </summary>
		public int InletsCount
		{
			get { return _inletsCount; }
			set
			{
				if (!SetProperty(ref _inletsCount, value)) return;
			}
		}

		/// <summary> Кол-во стартовых каналов </summary>
		public int StartChannelsCount
		{
			get { return _startChannelsCount; }
			set
			{
				// StartChannelsCountChanged fires only when SetProperty reports that the value
				// changed.
				if (!SetProperty(ref _startChannelsCount, value)) return;
				RaiseStartChannelsCountChanged();
			}
		}

		public event Action<IMultipleStopSource> StartChannelsCountChanged;

		public event InstrumentMultiStartEventHandler SequenceStarted;

		void RaiseSequenceStarted(int channel)
		{
		    var handler = SequenceStarted;
            if (handler == null) return;
			handler(this, new InstrumentMultiStartEventArgs { StartChannel = channel });
		}

		#region IInstrumentMultiStopSupport Members

		public bool IsSequenceStarted
		{
			get
			{
				return _isSequenceStarted;
			}
			private set
			{
				if (!SetProperty(ref _isSequenceStarted, value)) return;
			}
		}

		#endregion


		#region IPeripherySupport Members

		/// <summary>
		/// A passive plugin is attached only while no plugin is registered.
		/// </summary>
		void IPeripherySupport.ActivatePassivePeriphery(string pluginId)
		{
            if (PeripheryProcessor.PluginsCount > 0) return;
			if (string.IsNullOrEmpty(pluginId)) return;
		    var plugin = PeripheryProcessor.GetPlugin(pluginId);
            if (plugin == null) return;
            // The mapping key is a Param whose device id is the plugin name, with number 1 and no
            // param id.
            var param = new Param(plugin.Name, 1, null, (ParamInfo)null, this);
            
			PeripheryProcessor[param] = plugin;
			RaisePeripheryConnected(plugin, pluginId);
		}

		public event Action<IPeripherySupport, IPeripheryPlugin, bool> PeripheryLost;

		internal void RaisePeripheryLost(IPeripheryPlugin plugin, bool change = false)
		{
		    if (PeripheryLost == null) return;
			PeripheryLost(this, plugin, change);
		}

		public event Action<IPeripherySupport, IPeripheryPlugin, string> PeripheryConnected;

		void RaisePeripheryConnected(IPeripheryPlugin plugin, string peripheryId)
		{
			// The plugin is given this instrument before listeners hear about the connection.
			plugin.Inform(this);
		    if (PeripheryConnected == null) return;
			PeripheryConnected(this, plugin, peripheryId);
		}
		#endregion

        /// <summary>
        /// Marks the sequence as started at once, then finds the plugin and starts it on a separate
        /// STA thread, so the caller is not blocked. An unknown plugin leaves the flag set and does
        /// nothing else.
        /// </summary>
        void IPeripherySupport.StartSequence(IPeripheryPlugin plugin, string peripheryState)
		{
			if (!PeripheryProcessor.Plugins.Any()) return;
            IsSequenceStarted = true;
            PanelThreadHelper.StartThread(() =>
            {

                IPeripheryPlugin paramsPlugin = PeripheryProcessor.Plugins.FirstOrDefault(p => p == plugin);
                if (paramsPlugin == null) return;

                Param param = PeripheryProcessor[paramsPlugin];
                var passivePlugin = paramsPlugin as IPassivePeripheryPlugin;
                if (passivePlugin != null)
                    PanelLog.InfoMessage(Resources.Instrument_StartPassiveSequence, passivePlugin.Name);
                else if (param != null) 
                    PanelLog.InfoMessage(Resources.Instrument_StartActiveSequence, param.Info.Device.Name, param.Id.DeviceNumber);

                // The start channel comes from the Assigned value of the Channel parameter on the
                // plugin's device. It defaults to 1.
                int channel = 1;
                if (param != null)
                {
                    var channelParam = Params[param.Id.DeviceId, param.Id.DeviceNumber, "Channel"];
                    channel = channelParam == null ? 1 : channelParam.GetValue<int>(p => p.Assigned);
                }
                // Channels are 1-based, so 0 or a negative value becomes 1.
                channel = channel < 1 ? 1 : channel;


                paramsPlugin.StartSequence(channel, peripheryState);
            }, "StartSequence", true, ApartmentState.STA);
			
		}

		/// <summary>
		/// When no channel is in the Ready stage, each active plugin's device first gets ForcedStop
		/// set to 1. Then every plugin is told to stop.
		/// </summary>
		void IPeripherySupport.StopSequence(int channel)
		{
		    IsSequenceStarted = false;
            bool noChannelReady = Stage.All(s => s != InstrumentStage.Ready);
            if (noChannelReady)
			{
                foreach (var activePlugin in PeripheryProcessor.Plugins.OfType<IActivePeripheryPlugin>())
				{
					Param workParam = PeripheryProcessor[(IActivePeripheryPlugin)activePlugin];
					if (workParam != null)
					{
						var param = new Param(workParam.Id.DeviceId, workParam.Id.DeviceNumber, "ForcedStop", ParamInfos, this) { Measured = 1 };
						WriteParams(new ParamBundle(param));
					}
				}
			}
            // Iterates a snapshot, so plugins removed while stopping do not disturb the loop.
            foreach (var plugin in PeripheryProcessor.Plugins.ToArray())
		    {
                plugin.StopSequence();
		    }
		}
		
        public bool CanStopSequenceWithoutStopAnalysis
		{
			get
			{
				return false;
			}
		}

        #region ITransferMethodsSupport Members

        /// <summary>
        /// Sends a method to the plugin's device as 64-byte hex packets and waits for confirmation.
        /// The whole send is repeated up to three times. Returns true only when confirmed while the
        /// connection stays up.
        /// </summary>
        bool IPeripheryPluginMasterInstrument.TransferMethod(IPeripheryPlugin sender, byte[] method)
		{
		    lock (_transferMethodSync)
		    {
		        try
		        {
		            if (!IsConnected) return false;
		            var transferParam = PeripheryProcessor[sender];
		            if (transferParam == null)
		            {
		                EventsLogger.Debug(this, "Cannot transfer method, param not found.");
		                return false;
		            }
                    var methodPackets = SplitPeripheryMethod(method, 64).ToArray();
		            // The flag is cleared before sending, so only a confirmation that arrives
		            // after this call ends the wait below.
		            _methodConfirmations[transferParam] = false;
		            // Integer division sets about one second per full 100 bytes, never less than
		            // TransferMethodTimeout. For 250 bytes that is 250/100*1000 = 2000 ms.
		            int timeout = Math.Max(method.Length/100*1000, TransferMethodTimeout);
		            for (int tryCounter = 0; tryCounter < 3; tryCounter++)
		            {
		                EventsLogger.Debug(this, string.Format(Resources.Instrument_TransferMethodAttempt, tryCounter + 1));
		                PanelLog.InfoMessage(Resources.Instrument_MetodicTransferring, transferParam.Info.Device.Name, transferParam.Id.DeviceId);
		                foreach (var packet in methodPackets)
		                {
                            var param = new Param(transferParam.Id.DeviceId, transferParam.Id.DeviceNumber, transferParam.Id.ParamId, ParamInfos, this) { Assigned = packet };
                            WriteParams(new ParamBundle(param, ParamType.Assigned));
		                }
		                var sw = new Stopwatch();
		                sw.Start();
		                // Polls every 10 ms until the timeout, a confirmation, or loss of the
		                // connection.
		                while ((sw.ElapsedMilliseconds < timeout) &&
		                       (!_methodConfirmations[transferParam]) && _connection.IsConnected)
		                {
		                    Thread.Sleep(10);
		                }
		                // Если связи нет
		                if (!_connection.IsConnected)
		                {
		                    EventsLogger.Info(this, "Отправка методы дозатору прервана потерей связи с хроматографом");
		                    return false;
		                }
		                if (_methodConfirmations[transferParam])
		                {
		                    PanelLog.InfoMessage(Resources.Instrument_MethodicTransferred, transferParam.Info.Device.Name,
		                                         transferParam.Id.DeviceId);
		                    EventsLogger.Debug(this, "Жду 5 секунд по просьбе Петрова.");
		                    // A fixed 5 s pause after confirmation, before reporting success.
		                    Thread.Sleep(5000);
		                    EventsLogger.Debug(this, "5 секунд прошли.");
		                    return true;
		                }
		            }

                    // Reached after three unconfirmed attempts. The method then falls through to
                    // return false.
                    PanelLog.ErrorMessage(Resources.Instrument_TransferMethodicFailed, null, transferParam.Info.Device.Name, transferParam.Id.DeviceId);
		            
		        }
		        catch (Exception ex)
		        {
		            EventsLogger.Error(this, ex, "{F6F5B4E0-020A-4A3F-B028-7471579D8136}");
		        }
		    }
		    EventsLogger.Debug(this, Resources.Instrument_MethodTransferringNotConfirmed);
			return false;
		}

		void IPeripheryPluginMasterInstrument.DataToPeriphery(IPeripheryPlugin sender, byte[] data)
		{
            // The plugin's mapped Param only names the device; the data goes to the C parameter of
            // that device.
            var transferParam = PeripheryProcessor[sender];
            if (transferParam == null)
            {
                EventsLogger.Debug(this, "Transfer param not found.");
                return;
            }
            
            // For the plugin with id As2MOldId, the data is deserialized into an AsOldMode and
            // applied directly to Params. Nothing is written.
            if (((IPluginMetadata)sender).Id == As2MOldId)
            {
                AsOldHelper.SetParams(data.DeserializeFromByteArray<AsOldMode>(), Params, transferParam.Id.DeviceNumber);
                return;
            }

		    transferParam = Params[transferParam.Id.DeviceId, transferParam.Id.DeviceNumber, "C"];
            if (transferParam == null)
            {
                EventsLogger.Debug(this, "Transfer param not found.");
                return;
            }
            // The data is sent as Base64 text in the Assigned value.
            var param = new Param(transferParam.Id.DeviceId, transferParam.Id.DeviceNumber, transferParam.Id.ParamId, ParamInfos, this) { Assigned = Convert.ToBase64String(data)};
		    var prmEvent = _paramEvents[param.Id.DeviceId, param.Id.DeviceNumber, param.Id.ParamId] ??
		                   _paramEvents.AddNew(param.Id.DeviceId, param.Id.DeviceNumber, param.Id.ParamId);
            WriteParams(new ParamBundle(param, ParamType.Assigned));
		    // Waits at most 3 s on the event kept for this parameter. The method returns whether
		    // or not it was signalled.
		    prmEvent.WaitOne(3000);
		}

		public void DataToPeripheryEx(IPeripheryPlugin sender, byte[] data)
		{
		    lock (_transferMethodSync)
		    {
		        try
		        {
		            if (!IsConnected) return;
		            var transferParam = PeripheryProcessor[sender];
		            if (transferParam == null)
		            {
		                EventsLogger.Debug(this, "DataToperipheryEx param not found.");
		                return;
		            }

		            // Unlike SendDataToPeripheral, the hex here is lower case, e.g. 0x0A and 0xFF
		            // give "0aff".
		            var method = string.Join("", data.Select(d => d.ToString("x2")));
		            var param = new Param(transferParam.Id.DeviceId, transferParam.Id.DeviceNumber, transferParam.Id.ParamId, ParamInfos, this) { Assigned = method };
		            WriteParams(new ParamBundle(param, ParamType.Assigned));
		        }
		        catch (Exception ex)
		        {
		            EventsLogger.Error(this, ex, "{616E5A79-E493-4EF4-BB56-901FA50B3086}");
		        }
		    }
		}

		 #endregion

        /// <summary>
        /// The plugin argument is not used; only the channel decides what is started.
        /// </summary>
        public void PreStart(IPeripheryPlugin sender, int channel)
        {
            SendStartCommand(channel);
            
        }

        void IPeripheryPluginMasterInstrument.StopSequences()
        {
            IsSequenceStarted = false;
        }

        InstrumentStage IPeripheryPluginMasterInstrument.GetStage(int channel)
        {
            // Plugin channels are 1-based and Stage is 0-based, so channel 1 reads Stage[0].
            return Stage[channel - 1];
        }

        /// <summary>
        /// Creates a PeripheryParam on the plugin's device for each name and returns them as an
        /// array. Returns null when the plugin has no mapped Param. Changes to these params are
        /// never written back by OnParameterChanged.
        /// </summary>
        public System.Collections.IEnumerable RegisterParameters(IPeripheryPlugin sender, IEnumerable<string> paramNames)
		{
		    var param = PeripheryProcessor[sender];
		    if (param == null) return null;
		    return paramNames
		        .Select(name => this.AddParam(param.Id.DeviceId, param.Id.DeviceNumber, name,
                                         (devId, num, parId, info) => new PeripheryParam(devId, num, parId, info, this))
		        ).ToArray();
		}

        /// <summary>
        /// Builds the hex packets for TransferMethod. On an exception it logs the error and returns
        /// the packets built so far.
        /// </summary>
        private IEnumerable<string> SplitPeripheryMethod(byte[] source, int bytesPerPacket = 64)
        {
            var result = new List<string>();
            if (source == null) return result;

            try
            {
                // The CRC of the method, turned into bytes, is appended so it is sent inside the
                // packets.
                source = source.Concat(BitConverter.GetBytes(Crc.CalcCrc(source))).ToArray();
                var packetBuffer = new byte[bytesPerPacket];

                using (var stream = new MemoryStream(source))
                {
                    while (stream.Position < stream.Length)
                    {
                        // Each packet starts with a zero byte and then the packet index, which is
                        // cut to a byte. After that come up to bytesPerPacket - 2 data bytes.
                        packetBuffer[0] = 0;
                        packetBuffer[1] = (byte)result.Count;
                        int readedLength = stream.Read(packetBuffer, 2, bytesPerPacket - 2);
                        // Only the header and the bytes actually read are encoded, so stale bytes
                        // from an earlier packet in the reused buffer are not sent.
                        string packetData = string.Concat((packetBuffer.Take(readedLength + 2).Select(b => b.ToString("X2"))));
                        result.Add(packetData);
                    }

                    // A full last packet is followed by one holding only the header. For example,
                    // 124 bytes including the CRC give two full 62-byte packets and then "0002".
                    if (result.Count > 0 && result[result.Count - 1].Length == bytesPerPacket * 2)
                    {
                        packetBuffer[1] = (byte)result.Count;
                        result.Add(string.Concat((packetBuffer.Take(2).Select(b => b.ToString("X2")))));
                    }
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{701C8C07-601E-4219-9CA6-F5A58A602E69}");
            }
            return result;
        }
	}
}
