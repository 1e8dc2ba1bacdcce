/*
 * Handles three jobs for the instrument: connection and environment state properties,
 * chromatograph start and stop notifications, and periphery traffic in both directions. Incoming
 * periphery parameters go through ProcessPeriphery. It splits binary payloads into packets and
 * reads each packet's first byte to decide how to handle it. It then binds, replaces or drops
 * plugins in PeripheryProcessor, raises connected or lost events and queues packet data to plugins
 * on worker threads. Outgoing parameters go the other way: WriteParams turns them into commands,
 * and WriteCommand serialises them into the shared _writeBuffer under a lock, frames them and
 * writes them to the connection. Shared state includes the per-channel _isOnAnalysis flags
 * (indexed by channel - 1), _lostInSequencePlugins and _methodConfirmations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Timers;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Communication;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.CommonPM3;
using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;
using Param = Welnovel.Panel.Common.Param;
using Welnovel.Panel.CommonPM3.Helpers;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.SimplePM3.Properties;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.SimplePM3
{
    public partial class Instrument : NotifyPropertyChanged, IInstrumentSaveModeSupport,
                              IInstrumentAddDeviceSupport, IMsdSupport, IInstrument, IDisposable, IDiagnosticLogSupport,
                              IPeripherySupport,IPeripherySupportS, IChromatographInfo, IPeripheryPluginMasterInstrument, ILcSupport, IFirmwareUploadSupport,
                              ITransferDataSupport, ICommandProcessor, ITrialSupport, IValveRotateSupport, IEnvironmentSupport,
                              IInstrumentSaveConfigSupport, ISendParamSupport, IPassportPermition, IRebootSupport,
                              IPeripheralSupport, IInstrument2,IMultipleStartSource,IMultipleStartInstrument , IMultipleStopSource,
							  IGcInstrument, IRemoveConfigSupport, ISuperReadySupport, IStartUpBlowingSupport, IPowerSupport, IStorageSupport, IMalinaUpdater, IVolumeChaeter, ISampleVolumeProvider, ITouchScreenUpdater
    {
        public bool IsFakeConnected
        {
            get { return _isFakeConnected; }
            set
            {
                // SetProperty stores the value and raises change notification under the
                // IsFakeConnectedPropertyName constant rather than a literal.
                SetProperty(ref _isFakeConnected,
                    value,
                     IsFakeConnectedPropertyName);
            }
        }

        public bool IsConnected
        {
            get { return _isConnected; }
            // Only the field is updated and PropertyChanged raised here; the ConnectedStateChanged
            // event declared below is not raised by this setter.
            set { SetProperty(ref _isConnected, value, "IsConnected"); }
        }

        public bool IsAllParamsLoaded
        {
            get { return _isAllParamsLoaded; }
            // AllParamsLoaded reads this flag to decide whether to log its message, but does not
            // set it itself.
            set { SetProperty(ref _isAllParamsLoaded, value, "IsAllParamsLoaded"); }
        }

        public double EnvironmentTemperature
        {
            get { return _environmentTemperature; }
            // The setter is private, so only code inside this class can change the reading;
            // SetProperty notifies bindings of each change.
            private set
            {
                SetProperty(ref _environmentTemperature, value, "EnvironmentTemperature");
            }
        }

        public double EnvironmentPressure
        {
            get { return _environmentPressure; }
            private set
            {
                SetProperty(ref _environmentPressure, value, "EnvironmentPressure");
            }
        }

        public string GetModeText
        {
            get
            {
                // Sets the calling thread's culture and UI culture to _cultureInfo before building
                // the text, so ModeHelper produces culture-dependent text in that culture; the
                // change stays on the thread after the getter returns.
                System.Threading.Thread.CurrentThread.CurrentCulture = _cultureInfo;
                System.Threading.Thread.CurrentThread.CurrentUICulture = _cultureInfo;

                return ModeHelper.GetModeText(Params, PeripheryProcessor, MsdProcessor);
            }
        }

        public event EventHandler ConnectedStateChanged;
        public event InstrumentMultiStartEventHandler Started;

        protected virtual void RaiseStarted(int channel)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot produce a null invocation.
            var handler = Started;
            if (handler != null) handler(this, new InstrumentMultiStartEventArgs() { StartChannel = channel });
        }

        public event Action<IInstrument, int, double> AnalysisTimeChanged;

        /// <summary>
        /// Raises AnalysisTimeChanged with this instrument, the channel and the time, using the
        /// same local-copy pattern; with no subscribers it returns without doing anything.
        /// </summary>
        private void RaiseAnalysisTimeChanged(int channel, double time)
        {
            var handler = AnalysisTimeChanged;
            if (handler == null) return;
            handler(this, channel, time);
        }

        public event InstrumentMultiStartEventHandler Stopped;
        public event InstrumentMultiStartEventHandler SequenceStopped;

        /// <summary>
        /// Raises SequenceStopped for the given channel; nothing happens when no handler is
        /// attached.
        /// </summary>
        private void RaiseSequenceStopped(int channel)
        {
            var handler = SequenceStopped;
            if (handler == null) return;
            handler(this, new InstrumentMultiStartEventArgs() { StartChannel = channel });
        }        

        public event Action<IInstrument> AllParametersLoaded;

        /// <summary>
        /// Only parameters that have an OriginalName are processed, and the pressure and vacuum
        /// masks are applied in turn. Display text is always rebuilt from the Original* values, so
        /// calling this again never replaces an already replaced unit a second time.
        /// </summary>
        private void CorrectNames()
        {
            foreach (ParamInfo info in ParamInfos.Where(pi => !string.IsNullOrEmpty(pi.OriginalName)))
            {
                CorrectUnits(info, UnitMasks.Pressure, Units.Pressure);
                CorrectUnits(info, UnitMasks.Vacuum, Units.Vacuum);
            }
        }

        /// <summary>
        /// Replaces mask with unit in the parameter's name, then in the item names of an enum or
        /// program parameter, then in its comment. Each target is only overwritten when its
        /// original text contains the mask; otherwise the current display text is left as it is.
        /// </summary>
        private void CorrectUnits(ParamInfo paramInfo, string mask, string unit)
        {
            if (paramInfo.OriginalName.Contains(mask))
            {
                paramInfo.Name = paramInfo.OriginalName.Replace(mask, unit);
            }

            // A parameter is handled as an EnumInfo or a ProgInfo, not both; the else branch is
            // only tried when the cast to EnumInfo fails.
            EnumInfo enumInfo = paramInfo as EnumInfo;
            if (enumInfo != null)
            {
                for (int i = 0; i < enumInfo.Names.Count; i++)
                {
                    if (enumInfo.OriginalNames[i].Contains(mask))
                    {
                        enumInfo.Names[i] = enumInfo.OriginalNames[i].Replace(mask, unit);
                    }
                }
            }
            else
            {
                ProgInfo progInfo = paramInfo as ProgInfo;
                if (progInfo != null)
                {
                    for (int i = 0; i < progInfo.OriginalNames.Count; i++)
                    {
                        if (progInfo.OriginalNames[i].Contains(mask))
                        {
                            progInfo.Names[i] = progInfo.OriginalNames[i].Replace(mask, unit);
                        }
                    }
                }
            }

            // When the current comment is null or empty, the comment step is skipped entirely.
            if (string.IsNullOrEmpty(paramInfo.Comment))
            {
                return;
            }
            if (paramInfo.OriginalComment.Contains(mask))
            {
                paramInfo.Comment = paramInfo.OriginalComment.Replace(mask, unit);
            }
        }

        protected virtual void ChromatographStopped(int channel)
        {
            try
            {
                // The cryo volume is reset to NaN at every stop so that a value from this run is
                // not carried into the next.
                _crioVolumeEx = double.NaN;

                EventsLogger.Debug(this, "ChromatographStopped+");

                EventsLogger.Debug(this, "FinishSave+");
                // Saving on the MSD is finished before Stopped is raised, and the MSD is stopped
                // only after the Stopped subscribers have run.
                if (IsMsdPresent)
                {
                    _msdProcessor.FinishSave();
                }
                EventsLogger.Debug(this, "FinishSave-");

                EventsLogger.Debug(this, "RaiseStopped+");
                RaiseStopped(channel);
                EventsLogger.Debug(this, "RaiseStopped-");

                EventsLogger.Debug(this, "_msdProcessor.Stop+");
                if (IsMsdPresent)
                {
                    _msdProcessor.Stop();
                }
                EventsLogger.Debug(this, "_msdProcessor.Stop-");

                if (IsMsdPresent)
                {
                    // The MSD method is re-run with the current connection state as its argument.
                    _msdProcessor.RunMethod(_connection.IsConnected);
                }

                // Plugins hear about the stop only while a sequence runs and the connection is up.
                // They are informed on a worker thread over a snapshot of the plugin list, and the
                // empty handler discards exceptions from individual plugins.
                if (IsSequenceStarted && _connection.IsConnected)
                {
                    PanelThreadHelper.QueueUserWorkItem(() => PeripheryProcessor.Plugins.ToArray().ProcessAll(p => p.Inform(ChromEvent.StopAnalyse, channel), exception => { }));
                }
            }
            finally
            {
                // Runs even when a step above throws, so the channel is always marked idle.
                // Channels are 1-based: channel 1 clears index 0.
                _isOnAnalysis[channel - 1] = false;
                EventsLogger.Debug(this, "ChromatographStopped-");
            }
        }


        protected virtual void ChromatographStarted(int channel)
        {
            // The channel is marked busy before anything else, so the flag is already set when the
            // MSD starts and when plugins and Started subscribers run.
            _isOnAnalysis[channel - 1] = true;

            // The MSD is started only when it exists and reports a connection, and it is passed
            // whether the GC is connected.
            if (_msdProcessor != null && _msdProcessor.IsConnected)
            {
                _msdProcessor.Start(IsGCConnected);
            }

            if (IsSequenceStarted)
            {
                // As on stop, plugins are informed of the start asynchronously and their
                // exceptions are swallowed; this happens only during a sequence.
                PanelThreadHelper.QueueUserWorkItem(() => PeripheryProcessor.Plugins.ToArray()
                    .ProcessAll(p => p.Inform(ChromEvent.StartAnalyse, channel), exception => { }));
            }

            // Started is raised last, after the channel flag, the MSD and the plugin notifications
            // are in place.
            RaiseStarted(channel);
        }

        private void AllParamsLoaded()
        {
            // Bindings re-read StartChannelsCount, because the loaded parameters can change the
            // number of start channels.
            RaisePropertyChanged("StartChannelsCount");
            if (PeripheryProcessor != null)
            {
                // Each plugin currently in the processor receives a reference to this instrument
                // through Inform.
                foreach (IPeripheryPlugin plugin in PeripheryProcessor.Plugins)
                {
                    plugin.Inform(this);
                }
            }

            // AllParametersLoaded subscribers run on a worker thread and do not block this call.
            PanelThreadHelper.QueueUserWorkItem(RaiseAllParamsLoaded);
            // The alive timer is destroyed before it is created, so repeated loads do not leave
            // two timers running.
            DestroyIsAliveTimer();
            CreateIsAliveTimer();
            _resendDataFlag = false;
            // The information message is logged only while IsAllParamsLoaded is still false.
            if (!IsAllParamsLoaded)
            {
                PanelLog.InfoMessage(Resources.Instrument_AllParamsLoaded);
            }
            CheckTrial();
        }

        private void ProcessPeriphery(Param param, ParamType paramType, object value)
        {
            // Every binary "C" parameter is first split into packets and each packet is raised as
            // peripheral data. The inner try keeps one failing handler from stopping the remaining
            // packets, and the outer try covers failures while splitting.
            if (param.Id.ParamId == "C" && paramType == ParamType.Binary)
            {
                try
                {
                    foreach (byte[] data in GetPeripheryData(value))
                    {
                        try
                        {
                            RaisePeripheralDataReceived(param, data);
                        }
                        catch (Exception exception)
                        {
                            EventsLogger.Error(this, exception, "{385cb314-f5d6-4d0b-93cd-e87d54245481}");
                        }
                    }
                }
                catch (Exception exception)
                {
                    EventsLogger.Error(this, exception, "{81e151cf-3962-4bae-8747-dd6e7319a634}");
                }
            }
            try
            {
                // A "Lost" parameter announces that a device disappeared. The device's "C"
                // parameter is reported as lost whether or not a periphery processor exists.
                if (param.Id.ParamId == "Lost")
                {
                    RaisePeripheralLost(Params[param.Id.DeviceId, param.Id.DeviceNumber, "C"]);

                    if (PeripheryProcessor == null)
                    {
                        return;
                    }
                    IPeripheryPlugin plugin = PeripheryProcessor[p => p.Id.DeviceId == param.Id.DeviceId && p.Id.DeviceNumber == param.Id.DeviceNumber];

                    // Outside a sequence, all of the device's parameters are removed. During a
                    // sequence the plugin is only recorded in _lostInSequencePlugins, so a later
                    // identification packet can announce it as connected again without the
                    // parameters being torn down mid-run.
                    if (!IsSequenceStarted)
                    {
                        // ToArray takes a snapshot, because RemoveParam changes Params while the
                        // loop runs.
                        foreach (Param item in Params.Where(p => p.Id.DeviceId == param.Id.DeviceId && p.Id.DeviceNumber == param.Id.DeviceNumber).ToArray())
                        {
                            RemoveParam(item);
                            PeripheryProcessor.Remove(item);
                        }
                    }
                    else
                    {
                        _lostInSequencePlugins[plugin] = true;
                    }

                    if (plugin != null)
                    {
                        RaisePeripheryLost(plugin);
                    }
                    return;
                }
                if (PeripheryProcessor == null)
                {
                    return;
                }
                // Binary packets from the three autosampler device kinds are decoded here, one
                // packet at a time.
                if (param.Id.DeviceId == AutosamplerDeviceId || param.Id.DeviceId == AutosamplerDDeviceId || param.Id.DeviceId == AutosamplerTdsDeviceId)
                {
                    if (param.Id.ParamId == "C")
                    {
                        // The packet capacity forms part of the plugin id: TDS autosamplers use
                        // MaxParamsPerPacket and the others use 10. For example, capacity 10 and
                        // identification byte 3 give the id "10 3".
                        int paramCnt = param.Id.DeviceId == AutosamplerTdsDeviceId ? MaxParamsPerPacket : 10;

                        // Creates a version parameter showing the not-flashed text when the device
                        // has none yet, so the version always has an entry.
                        if (Params[param.Id.DeviceId, param.Id.DeviceNumber, PeripheryVersionParamId] == null)
                        {
                            Params.Add(new Param(param.Id.DeviceId, param.Id.DeviceNumber, PeripheryVersionParamId, ParamInfos, this) { Measured = Resources.Instrument_NotFlashed });
                        }
                        if (param.Id.ParamId == "C" && paramType == ParamType.Binary)
                        {
                            foreach (byte[] data in GetPeripheryData(value))
                            {
                                // Packets shorter than two bytes are skipped, because byte 0 holds
                                // the packet type and byte 1 holds the device id or a status.
                                if (data.Length >= 2)
                                {
                                    EventsLogger.Info(this, string.Join(" ", data.Select(b => b.ToString("X2"))));
                                    switch ((AutosamplerPacketType)data[0])
                                    {
                                        case AutosamplerPacketType.Identification:
                                            // Any plugin whose internal Id equals the reported
                                            // byte is announced lost and removed first, so the
                                            // identified device is then bound anew rather than
                                            // kept under a stale plugin.
                                            IPeripheryPlugin plugin = PeripheryProcessor.Plugins.FirstOrDefault(p => ((IPeripheryPluginInternal)p).Id == data[1]);
                                            if (plugin != null)
                                            {
                                                RaisePeripheryLost(plugin);

                                                PeripheryProcessor.Remove(plugin);
                                            }

                                            string id = string.Format("{0} {1}", paramCnt, data[1]);

                                            // A plugin already bound either to this "C" parameter
                                            // or to the same device's PeripheryID parameter is
                                            // reused, and it is re-keyed to this parameter.
                                            IPeripheryPlugin cacheplugin = PeripheryProcessor[param] ?? PeripheryProcessor[p => p.Id.ParamId == "PeripheryID" && p.Id.DeviceId == param.Id.DeviceId && p.Id.DeviceNumber == param.Id.DeviceNumber];

                                            IPeripheryPlugin periplugin = cacheplugin;

                                            if (periplugin != null)
                                            {
                                                PeripheryProcessor[periplugin] = param;
                                            }

                                            // An active plugin that rejects the new id is unbound,
                                            // the device's parameters are removed and a lost event
                                            // with the extra true flag is raised. Clearing
                                            // periplugin makes the lookup below search for a
                                            // suitable plugin.
                                            if (periplugin is IActivePeripheryPlugin && !((IActivePeripheryPlugin)periplugin).CheckSupport(id))
                                            {
                                                PeripheryProcessor.Remove(param);

                                                foreach (Param item in Params.ToArray().Where(p => p.Id.DeviceId == param.Id.DeviceId && p.Id.DeviceNumber == param.Id.DeviceNumber))
                                                {
                                                    RemoveParam(item);
                                                }
                                                RaisePeripheryLost(periplugin, true);

                                                periplugin = null;
                                            }

                                            if (periplugin == null)
                                            {
                                                // Looks up a plugin for the id. Only when the
                                                // parameter has no binding yet is the device
                                                // renamed, the connection logged, the binding
                                                // stored, the firmware parameter removed and the
                                                // connected event raised.
                                                periplugin = PeripheryProcessor.GetPlugin(id);
                                                if (periplugin != null)
                                                {
                                                    if (PeripheryProcessor[param] == null)
                                                    {
                                                        if (!string.IsNullOrEmpty(periplugin.Name))
                                                        {
                                                            param.Info.Device.Name = periplugin.Name;
                                                        }

                                                        PanelLog.InfoMessage(Resources.Instrument_PeripheryConnected, param.Info.Device.Name, param.Id.DeviceNumber);
                                                        PeripheryProcessor[param] = periplugin;

                                                        RemovePeripheryFirmwareParam();

                                                        RaisePeripheryConnected(periplugin, id);
                                                    }
                                                    // Once a real plugin is found, every passive plugin
                                                    // is dropped.
                                                    RemovePassivePeriphery();

                                                }
                                            }

                                            if (periplugin == null)
                                            {
                                                // With no plugin for this id, the packet is skipped;
                                                // continue moves to the next packet of the foreach,
                                                // not out of the switch.
                                                continue;
                                            }

                                            bool removedPlugin;
                                            // A plugin that was lost during a sequence and now
                                            // identifies again is taken off the lost list and
                                            // announced as connected.
                                            if (_lostInSequencePlugins.TryGetValue(periplugin, out removedPlugin))
                                            {
                                                _lostInSequencePlugins.Remove(periplugin);

                                                RaisePeripheryConnected(periplugin, id);
                                            }

                                            // The current packet is captured for the queued call,
                                            // so the plugin also receives the identification
                                            // packet itself.
                                            byte[] data1 = data;
                                            PanelThreadHelper.QueueUserWorkItem(() => periplugin.DataFromPerihery(data1));

                                            // The device name is updated only when the plugin has
                                            // a name that differs from the current one.
                                            if (string.IsNullOrEmpty(periplugin.Name) || String.Equals(param.Info.Device.Name, periplugin.Name))
                                            {
                                                continue;
                                            }

                                            param.Info.Device.Name = periplugin.Name;
                                            
                                            continue;
                                        case AutosamplerPacketType.TransmittionControl:
                                            EventsLogger.Debug(this, string.Format("Method transfer completed.. {0}", string.Join(" ", data.Select(b => b.ToString("X2")))));
                                            // A status byte of 0 marks a completed method
                                            // transfer; any other status is only logged. Both
                                            // cases continue, so these packets are not forwarded
                                            // to the plugin.
                                            if (data[1] != 0)
                                            {
                                                continue;
                                            }
                                            TransferMethodCompleted(param);
                                            continue;
                                        case AutosamplerPacketType.CompletionControl:
                                            // These packet types, and any type not listed, leave
                                            // the switch and go to the generic forwarding below.
                                            break;
                                        case AutosamplerPacketType.ExternalButtonManipulation:
                                            break;
                                        case AutosamplerPacketType.TransferToPlugin:
                                            break;
                                    }

                                    // Forwards the packet on a worker thread to the plugin bound
                                    // to this parameter, if there is one.
                                    IPeripheryPlugin plgn = PeripheryProcessor[param];
                                    if (plgn != null)
                                    {
                                        PanelThreadHelper.QueueUserWorkItem(() => plgn.DataFromPerihery(data));
                                    }
                                }
                            }
                        }
                    }
                }

                if (param.Id.DeviceId.EndsWith("Autosampler"))
                {
                    // For devices whose id ends in "Autosampler", PeripheryID carries a plugin id
                    // as text. Parameters that are already bound, and ids with no matching plugin,
                    // are ignored. Otherwise the plugin is bound, passive plugins are dropped and
                    // the connection is logged and announced.
                    switch (param.Id.ParamId)
                    {
                        case "PeripheryID":
                            string id = Convert.ToString(value);
                            if (PeripheryProcessor[param] != null)
                            {
                                return;
                            }
                            IPeripheryPlugin plugin = PeripheryProcessor.GetPlugin(id);
                            if (plugin == null)
                            {
                                return;
                            }
                            PeripheryProcessor[param] = plugin;

                            RemovePassivePeriphery();
                            PanelLog.InfoMessage(Resources.Instrument_PeripheryConnected, param.Info.Device.Name, param.Id.DeviceNumber);
                            RaisePeripheryConnected(plugin, id);
                            if (!string.IsNullOrEmpty(plugin.Name))
                            {
                                param.Info.Device.Name = plugin.Name;
                            }
                            break;
                        case "C":
                            // Here "C" carries Base64 text. It is decoded and passed synchronously
                            // to whichever plugin is bound to any parameter of the same device and
                            // number.
                            IPeripheryPlugin peripheryPlugin = PeripheryProcessor[p => p.Id.DeviceId == param.Id.DeviceId && p.Id.DeviceNumber == param.Id.DeviceNumber];
                            if (peripheryPlugin == null)
                            {
                                return;
                            }

                            peripheryPlugin.DataFromPerihery(Convert.FromBase64String(Convert.ToString(value)));
                            break;
                    }
                }
                if (param.Id.DeviceId == AutosamplerDeviceId || param.Id.DeviceId == AutosamplerDDeviceId)
                {
                    // A FirstVial parameter binds the As2MOldId plugin to the device once; later
                    // FirstVial values return early because the parameter is already bound.
                    if (param.Id.ParamId == "FirstVial")
                    {
                        if (PeripheryProcessor[param] != null)
                        {
                            return;
                        }
                        IPeripheryPlugin plugin = PeripheryProcessor.GetPlugin(As2MOldId);
                        if (plugin == null)
                        {
                            return;
                        }
                        PeripheryProcessor[param] = plugin;

                        RemovePassivePeriphery();
                        PanelLog.InfoMessage(Resources.Instrument_PeripheryConnected, param.Info.Device.Name, param.Id.DeviceNumber);
                        RaisePeripheryConnected(plugin, As2MOldId);
                        if (!string.IsNullOrEmpty(plugin.Name))
                        {
                            param.Info.Device.Name = plugin.Name;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Failures in periphery handling are logged with an identifier and not rethrown,
                // so one bad packet does not interrupt the caller.
                EventsLogger.Error(this, exception, "{CD4D5EF3-F48F-4291-B935-46F1597A3FC6}");
            }
        }

        private void RemovePassivePeriphery()
        {
            try
            {
                if (PeripheryProcessor == null)
                {
                    return;
                }
                // ToArray snapshots the passive plugins, because Remove changes Plugins during the
                // loop. Each plugin has its sequence stopped before it is removed and announced
                // lost.
                foreach (IPeripheryPlugin removePlugin in PeripheryProcessor.Plugins.OfType<IPassivePeripheryPlugin>().ToArray())
                {
                    removePlugin.StopSequence();

                    PeripheryProcessor.Remove(removePlugin);
                    RaisePeripheryLost(removePlugin);
                }
            }
            catch (Exception exception)
            {
                EventsLogger.Error(this, exception, "{B7EB972B-33C3-413F-BE68-C78A84A270F5}");
            }
        }

        private void TransferMethodCompleted(Param param)
        {
            // Records that the method transfer for this parameter was confirmed; a repeated
            // confirmation simply sets true again.
            _methodConfirmations[param] = true;
            EventsLogger.Debug(this, string.Format(Resources.Instrument_TransferMethodCompleted, param.Info.Device.Name, param.Id.DeviceNumber));
        }
        private void OnNeedData(Stream stream)
        {

        }

        private void WriteParams(params ParamBundle[] bundle)
        {
            // Takes the same lock as WriteCommand. Monitor locks are re-entrant, so the nested
            // lock in WriteCommand does not block this thread.
            lock (_writeBuffer)
            {
                try
                {
                    // Each bundle is converted to a command by _paramWriter using its parameter
                    // type, and the whole batch is sent in one call. Any failure is logged.
                    WriteCommand(bundle.Select(param => _paramWriter.ToCommand(param.Param, param.ParamType)).ToArray());
                }
                catch (Exception e)
                {
                    EventsLogger.Error(this, e, "{b540d8e2-cb37-4c9e-a0f7-90e5621fc0ac}");
                }
            }
        }

        public void WriteCommand(params Command[] commands)
        {
            lock (_writeBuffer)
            {
                try
                {
                    // The connection is read once into a local, so a concurrent change to
                    // _connection cannot swap it between the check and the write. When there is no
                    // connection or it is not connected, the commands are dropped silently.
                    Client connection = _connection;
                    if (connection == null || !connection.IsConnected)
                    {
                        return;
                    }
                    // The buffer is reused across calls: Position is rewound, and only the bytes
                    // up to the new Position are framed.
                    _writeBuffer.Position = 0;

                    commands.ProcessAll(c => _paramWriter.WriteCommand(c, _writeBuffer));
                        

                    if (_writeBuffer.Length == 0)
                    {
                        return;
                    }

                    // The buffer's backing array, cut to the bytes written for this batch, is
                    // wrapped by _frameProcessor into one packet.
                    ArraySegment<byte> packet = _frameProcessor.CreatePacket(_writeBuffer.GetBuffer().Take((int)_writeBuffer.Position));
                    connection.Write(packet);
                    // After the write, the raw packet is reported, and then each command's text is
                    // reported for diagnostics.
                    RaiseTx(packet);
                    foreach (Command item in commands)
                    {
                        RaiseTextTx(item.ToString());
                    }
                }
                catch (Exception e)
                {
                    // Errors while serialising or writing are logged and not rethrown, so callers
                    // of WriteCommand do not see them.
                    EventsLogger.Error(this, e, "{a59d8a36-835e-4a3a-a86b-c9004578eae9}");
                }
            }
        }
    }
}
