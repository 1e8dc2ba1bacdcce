/*
 * Manages the instrument's connection lifecycle and processes the command stream it receives. On
 * connect it resets per-connection state, starts a fresh command-processor thread and receive
 * timers, and writes the user hash, date, time and user parameters. On disconnect it counts rapid
 * reconnects and schedules a delayed Disconnected call. Commands in _commandsQueue are dequeued
 * one at a time, each run through ProcessCommand on a worker thread. ProcessCommand handles the
 * clear commands, finds or creates the Param, stores its value, dispatches by device id to
 * specialised handlers and finally signals any event waiting on that parameter.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Communication;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.CommonPM3;
using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.SimplePM3.Helpers;
using Welnovel.Panel.SimplePM3.Properties;
using Welnovel.Panel.Updater;
using Welnovel.RouteHelper;
using Param = Welnovel.Panel.Common.Param;

namespace Welnovel.Panel.SimplePM3
{
public partial class Instrument : NotifyPropertyChanged, IInstrumentSaveModeSupport, IInstrumentAddDeviceSupport, IMsdSupport, IInstrument, IDisposable, IDiagnosticLogSupport, IPeripherySupport, IPeripherySupportS, IChromatographInfo, IPeripheryPluginMasterInstrument, ILcSupport, IFirmwareUploadSupport, ITransferDataSupport, ICommandProcessor, ITrialSupport, IValveRotateSupport, IEnvironmentSupport, IInstrumentSaveConfigSupport, ISendParamSupport, IPassportPermition, IRebootSupport, IPeripheralSupport, IInstrument2, IMultipleStartSource, IMultipleStartInstrument, IMultipleStopSource, IGcInstrument, IRemoveConfigSupport, ISuperReadySupport, IStartUpBlowingSupport, IPowerSupport, IStorageSupport, IMalinaUpdater, IVolumeChaeter, ISampleVolumeProvider, ITouchScreenUpdater
{

private void ConnectionDisconnected(object sender, EventArgs e)
{
// An MSD processor disconnect is handed straight to Disconnected; the reconnect bookkeeping below
// applies only to Client senders.
if (sender is IMsdProcessor)
{
Disconnected(sender);
}
else
{
// Wakes CommandProcessorWork from its wait so its loop re-checks _connection.IsConnected and can
// exit once the queue is empty.
_commandReceived.Set();

ProgressHelperEx.Percents = 0;

var client = sender as Client;
if (client == null) return;
_frameProcessor.Reset();
// A client that is no longer actual is treated as a final disconnect, with no reconnect counting
// and no delayed timer.
if (!client.IsActual)
{
Disconnected(sender);
return;
}

if (!_reconnectStopWatch.IsRunning) _reconnectStopWatch.Start();

// Reconnects within 20 s of the previous disconnect count as one burst. The post-increment
// compares the old count, so with the counter starting at 0 the sixth quick reconnect in a row
// sees 5, sets _needRebootInstrument and resets the counter. A gap of more than 20 s resets the
// counter instead.
if (_reconnectStopWatch.Elapsed.TotalSeconds <= 20)
{
MessageHelper.PopupMessage("Reconnection ({1}) #{0}", new [] { _reconnectCount.ToString(), _connection.ToString() }, 0xFFFF0000);
PanelLog.WarningMessage("Reconnection ({1}) #{0}", null,new [] { _reconnectCount.ToString(), _connection.ToString() });
if (_reconnectCount++ >= 5)
{
_needRebootInstrument = true;
_reconnectCount = 0;
}
}
else
{
_reconnectCount = 0;
}

// Restarting the stopwatch makes the next disconnect measure the time since this one.
_reconnectStopWatch.Reset();
_reconnectStopWatch.Start();

if (_disconnectedTimer != null) _disconnectedTimer.Dispose();
// One-shot timer: Disconnected runs after 10 s unless ConnectionConnected disposes the timer first
// on a successful reconnect.
_disconnectedTimer = new Timer(Disconnected, sender, 10000, 0);
_disconnectedTimer.Change(10000, 0);
}
}


private void ResetParams()
{
ParamInfos = null;
RefParamInfos = null;
var paramInfos = RefParamInfos;
PanelThreadHelper.QueueUserWorkItem(
() => EnumerableHelper.ProcessAll(Params.Where(p => p.IsReal).ToArray(), RemoveParam));
Version = null;
}

private void CreatePeripheryFirmwareParam()
{
// OrderNumber int.MaxValue sorts this entry last. Its Hidden device category routes later updates
// through ProcessPeriphery, and Measured shows the not-flashed text until a version arrives.
var peripheryInfo = new ParamInfo(PeripheryDeviceId, PeripheryVersionParamId, new DeviceInfo(Resources.Instrument_Periphery, DeviceCategory.Hidden, "")) { OrderNumber = int.MaxValue, Name = Resources.Instrument_PeripheryFirmwareVersion, Category = ParamCategory.Info };
// An existing parameter at this id is reused, so repeated connects do not add duplicates.
GetOrCreateParam(new Command() { Device = new Device { Id = PeripheryDeviceId, Number = 1 }, Param = new CommonPM3.Param { Id = PeripheryVersionParamId } }, (s, i, arg3, arg4) => new Param(s, i, arg3, peripheryInfo, this) { Measured = Resources.Instrument_NotFlashed });
}

private void RemovePeripheryFirmwareParam()
{
RemoveParam(Params[PeripheryDeviceId, 1, PeripheryVersionParamId]);
}

private void ConnectionConnected(object sender, EventArgs e)
{
ProgressHelperEx.Percents = 0;
MessageHelper.PopupMessage(string.Empty, Ph.P(new object[0]), 0xFFFF0000);
_valves.Clear();
_pm31FirmwareParamId = null;
CreatePeripheryFirmwareParam();

// The rest runs on a worker under _connectedSync, so connects of the MSD processor and of the main
// connection cannot interleave.
PanelThreadHelper.QueueUserWorkItem(() =>
{
lock (_connectedSync)
{
_allParamsLoadedRaised = false;
// When only the MSD processor is up, the analysis flags are cleared.
if (sender == _msdProcessor && !_connection.IsConnected)
{
// ReSharper disable once ForCanBeConvertedToForeach
for (int i = 0; i < _isOnAnalysis.Length; i++)
_isOnAnalysis[i] = false;
}
RaisePropertyChanged("IsMsdPresent");
RaisePropertyChanged("IsDirectInput");
_methodConfirmations.Clear();

if (_msdProcessor != null && sender == _msdProcessor)
{
// A synthetic Type command for the external device is queued so it goes through ProcessCommand
// like a received one.
_commandsQueue.Enqueue(new Command
{
Device =
new Device
{
Id = ExternalDeviceId,
Number = 1
},
Param =
new CommonPM3.Param
{
Id = "Type",
Type = ParamType.Auto
},
Data =
new Data
{
Item = 1
}
});

if (_connectionParams.ConnectionType == ConnectionType.Virtual && _connectionParams.Address == 0)
{
CreateVirtualStartChannel(() => new MsdVirtualStartChannel(this));
}

if (_msdProcessor.IsMethodTransferedAtLeastOnce) _msdProcessor.RunMethod(_connection.IsConnected);

if (IsConnected) RaiseMsdConnected(this);
}
if (sender == _connection)
{
CurrentDate = null;
// A new thread is started on every connect and passed itself as state; an older thread's loop then
// sees its state differ from _commandProcessor and stops.
_commandProcessor = new Thread(CommandProcessorWork) { Name = "PM3 CommandProcessor" };
_commandProcessor.Start(_commandProcessor);

if (_disconnectedTimer != null)
_disconnectedTimer.Dispose();

// Destroying before creating keeps only one pair of receive timers alive.
DestroyReceiveTimer();
CreateReceiveTimer();
}
if (sender == _connection)
{
WriteParams(new ParamBundle(UserHashParam, ParamType.Int8));

// The date is formatted with dashes and then converted, giving dd/MM/yy; in a .NET format string
// '/' would be replaced by the culture's date separator.
WriteParams(new ParamBundle(new Param("C", 1, "CurrentDate", ParamInfos, this)
{ Assigned = DateTime.Now.ToString("dd-MM-yy").Replace("-", "/") }, ParamType.Auto));

WriteParams(new ParamBundle(new Param("C", 1, "CurrentTime", ParamInfos, this)
{ Assigned = DateTime.Now.ToString("HH:mm") }, ParamType.Auto));


// A reboot requested by a reconnect burst is skipped on Raspberry, and Reboot is not sent while
// any stage is Starting. The flag, counter and stopwatch are still cleared in both cases.
if (_needRebootInstrument && sender == _connection && !CommandLine.Raspberry)
{
MessageHelper.PopupMessage("Instrument {0} rebooting", new[] { _connection.ToString() }, 0xFFFF0000);
PanelLog.WarningMessage("Instrument {0} rebooting", null, new[] { _connection.ToString() });
EventsLogger.Info(this, "Требуется перезагрузка прибора. Отправляю команду.");
if (Stage.All(s => s != InstrumentStage.Starting))
Reboot();
_needRebootInstrument = false;
_reconnectCount = 0;
_reconnectStopWatch.Reset();
_reconnectStopWatch.Stop();
}

if (!Flags.IsTablet)
{
WriteParams(new ParamBundle(MainUserParam, ParamType.Auto));
}
ResendData();

}

// Everything below runs only on the first transition to connected.
if (IsConnected) return;

IsConnected = true;

RaiseConnectedStateChanged();

if (_msdProcessor != null && sender == _msdProcessor)
{
RaiseMsdConnected(this);
// With address 0 and the MSD processor connected, all-params-loaded is raised on a worker.
if (_connectionParams.Address == 0 && _msdProcessor.IsConnected)
PanelThreadHelper.QueueUserWorkItem(RaiseAllParamsLoaded);
}
}
});
}

private void CommandProcessorWork(object state)
{
EventsLogger.Debug(this, "CommandProcessor started...");
// The loop continues while connected or while commands remain, and only while this thread is still
// the current processor.
while ((_connection.IsConnected || _commandsQueue.Count > 0) && object.Equals(state, _commandProcessor))
{
// Reset comes before draining, so a Set arriving during the drain makes the later WaitOne return
// at once instead of losing the signal.
_commandReceived.Reset();

Command currentCommand;
while (_commandsQueue.TryDequeue(out currentCommand))
{
_readEvent.Reset();
var command = currentCommand;
// The current event is captured so the worker sets the event this iteration waits on, even if
// _readEvent is later replaced.
var manualResetEvent = _readEvent;
PanelThreadHelper.QueueUserWorkItem(() =>
{
try
{
ProcessCommand(command);
}
finally
{
manualResetEvent.Set();
}
});

// After a 1 s timeout the event is replaced. A late worker then sets only the old event and cannot
// release the wait for a later command. Commands may overlap as a result, and the lock in
// ProcessCommand serialises them.
if (!_readEvent.WaitOne(1000))
{
EventsLogger.Debug(this, string.Format("Выполнение команды {0} заняло более чем {1}c", command, 1));
_readEvent = new ManualResetEvent(false);
}
}
_commandReceived.WaitOne();
}
EventsLogger.Debug(this, "CommandProcessor stopped...");
}



private void CreateReceiveTimer()
{
if (NoReceiveTimer) return;
// One-shot timer firing after ReceiveDataTimeOut: it logs, reports corrupted data if a stage is
// Starting, and reconnects.
_receiveTimer = new Timer(state =>
{
EventsLogger.Info(this, Resources.Instrument_ReceiveTimeOut);
PanelLog.InfoMessage(Resources.Instrument_ReceiveTimer, MaxParamsPerPacket);

if (Stage.Any(s => s == InstrumentStage.Starting))
OnDataCorrupted?.Invoke(this);

Reconnect();
});
_receiveTimer.Change(ReceiveDataTimeOut, 0);

// Polls every 500 ms and logs whenever more than 0.5 s has passed on _receiveWatch.
_receiveTimeTimer = new Timer(state =>
{
if (_receiveWatch.Elapsed.TotalSeconds > 0.5)
EventsLogger.Debug(
this,
$"Нет пакетов в течении {_receiveWatch.Elapsed.TotalSeconds:F1} секунд.");
}, null, 0, 500);
}

private void DestroyReceiveTimer()
{
if (_receiveTimer != null)
{
_receiveTimer.Dispose();
_receiveTimer = null;
}

if (_receiveTimeTimer != null)
{
_receiveTimeTimer.Dispose();
_receiveTimeTimer = null;
}
}

private void CreateIsAliveTimer()
{
_isAliveParam.Measured = 1;
// The first keep-alive is written after 3 s, then every TransferMethodTimeout ms; writes are
// skipped while uploading.
_isAliveTimer = new Timer(state =>
{
if (IsUploading) return;
WriteParams(new ParamBundle(_isAliveParam, ParamType.Int8));
}, null, 3000, TransferMethodTimeout);
}

private void DestroyIsAliveTimer()
{
if (_isAliveTimer == null) return;
_isAliveTimer.Dispose();
_isAliveTimer = null;
}

private T GetOrCreateParam<T>(Command command, Func<string, int, string, ParamInfo, T> factory)
where T : Param
{
try
{
// ReSharper disable once UnusedVariable
var isSplitMode = command.Param.Id == PrpProcessor.SplitMode;
var param = Params[command.Device.Id, command.Device.Number, command.Param.Id];

#region Форматная команда
// A String-typed command demotes an existing reference parameter to a dummy, removes any other
// existing one, and never creates a parameter.
if (command.Param.Type == ParamType.String)
{
if (param != null)
{
if (param.IsRefParam)
{
param.IsRefParamDummy = true;
param.IsReal = false;
}
else
RemoveParam(param);
}
return null;
}
#endregion

#region Нет параметра
if (param == null)
{
#region Команда нажатия не нажатой кнопки
// Releasing a button that was never seen creates nothing.
if (command.Param.Type == ParamType.Logic && !Convert.ToBoolean(command.Data.Item))
{
return null;
}
#endregion
var info = GetInfo(command.Device.Id, command.Device.Number, command.Param.Id, Params, ParamInfos,
RefParamInfos,
factory);
param = factory(command.Device.Id, command.Device.Number, command.Param.Id, info);
param.Owner = this;
Params.Add(param);
}
#endregion

#region Есть информация об устройстве
// A placeholder info is replaced once real info can be resolved for this id.
if (param.Info.IsDummy)
param.Info = GetInfo(command.Device.Id, command.Device.Number, command.Param.Id, Params, ParamInfos,
RefParamInfos,
factory);
#endregion

// Any failure, including casting an existing parameter that is not a T, is logged and yields null.
return (T)param;
}
catch (Exception e)
{
EventsLogger.Error(this, e, command.Device.Id + command.Device.Number + command.Param.Id + NotPm3QName);
return null;
}
}

private T GetOrCreateParam<T>(string deviceId, int deviceNumber, string paramId, Func<string, int, string, ParamInfo, T> factory, Params @params)
where T : Param
{
// AddParam is called only when the lookup finds nothing.
return (T)(@params[deviceId, deviceNumber, paramId] ?? AddParam(deviceId, deviceNumber, paramId, factory));
}

private void RemoveDeviceParams(Command command, Predicate<ParamCategory> category)
{
// Only parameters of this device with a matching category and neither a Measured nor a Controlled
// value are removed; Channel and InPortType are kept.
RemoveParameters(
p =>
p != null && p.Id.DeviceId == command.Device.Id && p.Id.DeviceNumber == command.Device.Number && category(p.Info.Category) &&
p.Measured == null && p.Controlled == null && p.Id.ParamId != "Channel" &&
p.Id.ParamId != "InPortType");
}

private void RemoveStateParams(Command command)
{
// State parameters of the device are removed whatever values they hold.
RemoveParameters(
p =>
p != null && p.Id.DeviceId == command.Device.Id && p.Id.DeviceNumber == command.Device.Number &&
p.Info.Category.HasFlag(ParamCategory.State));
}

public void ProcessCommand(Command command)
{
// Serialises commands, since a timed-out command may still be running when the next one starts.
lock (_commandSync)
{
string registryDeviceId = command.Device.Id;
int registryDeviceNumber = command.Device.Number;
string registryParamId = command.Param.Id;
try
{
// THRErrorMTOverMax triggers ResendData and is then processed normally.
if (registryParamId == "THRErrorMTOverMax")
{
ResendData();
}
// CC, CM and CV are clear commands and return before any parameter is created.
if (registryParamId == "CC")
{
RemoveDeviceParams(command, IsConfig);
return;
}
if (registryParamId == "CM")
{
RemoveDeviceParams(command,
category => category == ParamCategory.Method || category == ParamCategory.Hidden);
return;
}
if (registryParamId == "CV")
{
RemoveStateParams(command);
return;

}
try
{
var param = GetOrCreateParam(command,
(deviceId, number, paramId, info) =>
new Param(deviceId, number, paramId, info, this));
// Null means a format command, an unknown released button, or a failed lookup.
if (param == null) return;
param.IsReal = true;
param.IsRefParamDummy = false;

// _updatingParam names the parameter being applied and is cleared in the finally block.
_updatingParam = param;

var paramDeviceId = param.Id.DeviceId;
var paramDeviceNumber = param.Id.DeviceNumber;
var paramParamId = param.Id.ParamId;

var value = SetParamValue(param, command);
RaiseParamReceived(param);

if (paramParamId == "PRG")
{
// The buffer size is keyed by device id joined with number, e.g. "PM" and 1 give "PM1".
_pm31BufferSize[paramDeviceId + paramDeviceNumber] = Convert.ToInt32(value, CultureInfo.InvariantCulture);
return;
}

if (paramParamId == "PRGFN")
{
PRGFN();
return;
}

if (paramParamId == "PRGS")
{
PRGS(param);
return;
}

if (param.Info.Category.HasFlag(ParamCategory.AlarmState) &&
command.Param.Type == ParamType.Int8)
{
// Alarm messages are always raised, except the N/CF alarm once all parameters are loaded.
if (param.Id.DeviceId != "N" || param.Id.ParamId != "CF" || !IsAllParamsLoaded)
{
var message = GetMessage(param);
RaiseOnMessage(param, new LocalizableString(message.Message, Ph.P(message.Parameters)));
PanelLog.InfoMessage(message.Message, message.Parameters);
}
}
// Debug messages go only to the error log, not to the user.
if (param.Info.Category.HasFlag(ParamCategory.Debug) &&
command.Param.Type == ParamType.Int8)
{
var message = GetMessage(param);
EventsLogger.Error(this,
new Exception(string.Format(message.Message, message.Parameters)),
"HIDDEN GC MESSAGE");
}
if (param.Info.Category.HasFlag(ParamCategory.ErrorState) &&
command.Param.Type == ParamType.Int8)
{
var message = GetMessage(param);
RaiseOnMessage(param, new LocalizableString(message.Message, Ph.P(message.Parameters)));
PanelLog.ErrorMessage(message.Message, null, message.Parameters);
}

switch (paramDeviceId)
{
case "H":
ProcessStartChannelDevice(param, command, paramDeviceNumber, paramParamId, value);
break;
case "PM":
case "ARM":
case "C":
case "TH":
case "ASP":
case TdsDeviceId:
case "TCD":
case FLRDeviceId:
case CLDDeviceId:
ProcessMainDevice(param, paramDeviceId, paramParamId, command, value);
break;
case "N":
ProcessCommandDevice(param, paramParamId, command);
break;
case "P":
// InletsCount rises to the highest P device number seen, e.g. P3 after P1 gives 3; it never
// decreases here.
if (InletsCount >= paramDeviceNumber) break;
InletsCount = paramDeviceNumber;
break;
case "V":
case "RV":
// Each valve device id and number is added once.
if (_valves.Any(p => p.Id.DeviceId == paramDeviceId && p.Id.DeviceNumber == paramDeviceNumber)) break;
_valves.Add(param);
RaisePropertyChanged("Valves");
break;
case "J":
if (paramParamId == "Channel")
{
// J devices are numbered from 1, so number n maps to _columns[n-1].
_columns[paramDeviceNumber - 1].StartChannel = Convert.ToInt32(value);
}
if (paramParamId == "Name")
{
_columns[paramDeviceNumber - 1].Name = value as string;
}
break;

case "CHB":
if (paramParamId == "Stage")
{
_crioVolumeExParam = GetOrCreateParam(paramDeviceId, paramDeviceNumber, "AccumulatedVolume",
(s, i, arg3, arg4) => new Param(s, i, arg3, arg4, (IInstrument)this), Params);
var newvalue = ParamValueHelper.GetValue<int>(param,
p => p.Measured);
// Acts only on a stage change. Stages 4 and 5 start the focus if it is not running, and any other
// stage stops it if it is running.
if (_lastCHBStage != newvalue)
{
if (newvalue == 4 || newvalue == 5)
{
if (_isCrioFocusStarted == false)
StartCrioFocus();
}
else
{
if (_isCrioFocusStarted)
{
StopCrioFocus();
}
}
_lastCHBStage = newvalue;
}
}

if (paramParamId=="Vol")
{
_crioVolume = ParamValueHelper.GetValue<double>(param,
p => p.Assigned);
}
if (paramParamId=="Char")
{
_crioSpeed = ParamValueHelper.GetValue<double>(param,
p => p.Assigned);
}
break;
case "AAD":
// With _ppm set, the S values are copied to S1 scaled by 1.5, e.g. 2.0 becomes 3.0; non-double
// items are dropped.
if (_ppm && paramParamId == "S")
{
var s1 = GetOrCreateParam(
new Command { Device = command.Device, Param = new CommonPM3.Param { Id = "S1" } },
(deviceId, number, paramId, info) => new Param(deviceId, number, paramId, info, this));
s1.Measured =
command.Data.Items.OfType<double>().Select(s => s * 1.5).ToArray();
}
break;
}

if (param.Info.Device.Category == DeviceCategory.Hidden)
ProcessPeriphery(param, command.Param.Type, value);

// The lookup uses the command's own ids, and setting the event releases any caller waiting for
// this parameter.
var myEvent = _paramEvents[registryDeviceId, registryDeviceNumber, registryParamId];
if (myEvent != null)
myEvent.Set();

// Lost removes every parameter of that device.
if (registryParamId == "Lost")
{
RemoveParameters(
p => p.Id.DeviceId == registryDeviceId && p.Id.DeviceNumber == registryDeviceNumber);
}

}
finally
{
_updatingParam = null;
}
}
catch (Exception e)
{
EventsLogger.Error(this, e, registryDeviceId + registryDeviceNumber + registryParamId + "{6680091C-ABF1-48B8-87F5-00064554C9D3}");
}
}
}

private void ProcessCommandDevice(Param param, string paramIdParamId, Command command)
{
switch (paramIdParamId)
{
// Marks configuration as applied: all-params-loaded handling runs first, then names are corrected.
case "CF": // Флаг применения конфигурации
AllParamsLoaded();
CorrectNames();
break;
case "LM":
// StoredFiles is updated only for string-array data.
if (command.Data.Type == DataType.StringArray)
StoredFiles = command.Data.Items.OfType<string>();
break;
case "RD":
_deleteDeviceAllowableParam = param;
break;
case MethodHashParamId:// Хэш метода
_methodHashParam = param;
break;
case "CCR": // Требует сохранения конфигурации
#region Конфигурация изменена

// Confirmation is shown on the UI thread. Accepting writes CCC = 0 to N1, and declining does
// nothing.
PanelThreadHelper.BeginInvoke((Action)(() => MessageHelper.Confirm(Resources.Instrument_ConfigurationChanged, Ph.P(new object[0]), () =>
{
WriteParams(new ParamBundle(new Param("N", 1, "CCC", ParamInfos, null) { Measured = 0 }, ParamType.Int8));
}, () => { })));
break;
#endregion
case "SDC": // ошибка
RaiseOnShutDown();
break;
case "MSX":
RaiseDataChanged(command.Data.Item as string);
break;
}
}
}
}
