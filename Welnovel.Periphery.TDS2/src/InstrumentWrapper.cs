/*
 * Wraps one TDS instrument connection so the panel can read its parameters, run and apply modes,
 * and fetch journal files from the device. The constructor subscribes to the instrument's events
 * before connecting and then loads saved modes from the master storage. Parameters that arrive
 * through ParamsCollectionChanged feed the shared _state and _modes objects, and the firmware
 * objects pick up their version and serial values there. TDSA setting and configuration parameters
 * are registered with the master in _params. Journal transfers run as a request sent by a public
 * method, then a sequence of replies handled in ParamReceived, which writes lines into a single
 * open file stream. Disconnecting removes the registered parameters, and Dispose saves the modes
 * and detaches every handler the constructor attached.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Communication;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.SimplePM3;

namespace Welnovel.Periphery.TDS2
{
    /// <summary>
    /// Inherits property-change notification and owns the instrument, its diagnostic log and any
    /// open journal file stream until Dispose.
    /// </summary>
    public class InstrumentWrapper : NotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Journal file names reported by the device; it is cleared and filled only through
        /// PanelThreadHelper.BeginInvoke, so it changes on the panel thread.
        /// </summary>
        public ObservableCollection<string> LogFiles { get; } = new ObservableCollection<string>();

        /// <summary>
        /// Device ids used to route incoming Version and SerialNumber parameters to the matching
        /// firmware object.
        /// </summary>
        public const string TdsDeviceId = "TDSA";
        public const string PowerModuleDeviceId = "PM";
        public const string ManipulatorDeviceId = "ARM";

        private const string StartChannelDeviceId = "H";
        private const string InjectedParamId = "Injected";
        private const string TriggerParamId = "Trigger";

        private readonly IPeripheralCommunication _communication;
        private readonly TdsDevice _device;

        /// <summary>
        /// Maps each instrument parameter to the TdsParam registered for it with the master; keys
        /// are added on arrival and removed when the parameter leaves the collection or the
        /// connection drops.
        /// </summary>
        private readonly ConcurrentDictionary<Param, TdsParam> _params =
            new ConcurrentDictionary<Param, TdsParam>();
        private readonly TdsModes _modes = new TdsModes();
        private readonly TdsState _state = new TdsState();
        /// <summary>
        /// Инструмент, взаимодействующий с прибором
        /// </summary>
        internal readonly Instrument _instrument;
        /// <summary>
        /// Лог инструмента
        /// </summary>
        private DiagnosticLog _log;
        /// <summary>
        /// Ссылка на входную ячейку
        /// </summary>
        private Param _injectedParam;
        /// <summary>
        /// Ссылка на ТранзитРежим
        /// </summary>
        private Param _transitParam;
        /// <summary>
        /// Исходные параметры инструмента
        /// </summary>
        private readonly SynchronizedObservableCollection<Param> _originalParams;
        /// <summary>
        /// Прошивка ТД
        /// </summary>
        private readonly TdsFirmware _tdsFirmware;
        /// <summary>
        /// Прошивка руки
        /// </summary>
        private readonly TdsFirmware _armFirmware;
        /// <summary>
        /// Прошивка модуля питания
        /// </summary>
        private readonly TdsFirmware _pmFirmware;
        /// <summary>
        /// Ссылка на триггерный выход
        /// </summary>
        private Param _triggerParam;
        /// <summary>
        /// Последний установленный режим
        /// </summary>
        private TdsMode _lastMode;
        /// <summary>
        /// Name of the last journal file requested by DownloadFile or DownloadBinaryFile;
        /// CreateLogStream reuses it for the local file name.
        /// </summary>
        private string _logFileName;
        /// <summary>
        /// Non-null only between a JournalContent start reply and the matching stop or JournalEnd.
        /// </summary>
        private FileStream _logFileStream;

        public InstrumentWrapper(IPeripheralCommunication communication, TdsDevice device)
        {
            // The firmware objects are created before any event is subscribed, because
            // ParamsCollectionChanged hands Version and SerialNumber parameters to them.
            _tdsFirmware = new TdsFirmware(this, TdsDeviceId);
            _armFirmware = new TdsFirmware(this, ManipulatorDeviceId);
            _pmFirmware = new TdsFirmware(this, PowerModuleDeviceId);

            _communication = communication;
            _device = device;
            // Modes are written back whenever the master storage saves, not only on Dispose.
            _communication.Master.Storage.Saving += StorageSaving;

            _instrument = new Instrument();
            _instrument.ConnectedStateChanged += InstrumentConnectedStateChanged;
            _instrument.Params.CollectionChanged += ParamsCollectionChanged;
            _instrument.AllParametersLoaded += InstrumentAllParamsLoaded;
            _instrument.NeedFirmwareServices += NeedFirmwareServices;
            _instrument.OnMessage += InstrumentOnMessage;
            _instrument.ParamReceived += ParamReceived;
            // Keeps a synchronized view over the instrument's own parameter collection for
            // OriginalParams.
            _originalParams = new SynchronizedObservableCollection<Param>(_instrument.Params);

            // All handlers are attached before Connect, so parameters and state changes raised
            // during connection are not missed.
            _instrument.Connect(new ClientWrapper(communication, client => {}));

            // Modes are read from storage under this device's id after connecting.
            TdsStorage.Load(_modes, communication.Master.Storage, device.Id, _instrument);
        }

        /// <summary>
        /// Handles TDSA parameters as the device reports them and ignores those of every other
        /// device. It also drives the journal protocol: JournalFileList with value 1 clears
        /// LogFiles, and each JournalFile adds one name. JournalContent 1 opens the local file and
        /// 2 closes it, each Journal value is one line, and JournalEnd closes the file. Exceptions
        /// are logged here rather than passed back to the instrument's event.
        /// </summary>
        private void ParamReceived(Param param)
        {
            try
            {

                if (param.Id.DeviceId != TdsDeviceId)
                {
                    return;
                }

                switch (param.Id.ParamId)
                {
                    case "JournalFileList":
                        int fileCommand = ParamValueHelper.GetValue<int>(param, p => p.Measured);

                        if (fileCommand == 1)
                        {
                            PanelThreadHelper.BeginInvoke(() =>
                            {
                                LogFiles.Clear();
                            });
                        }
                        break;
                    case "JournalFile":
                        // The value is read on the receiving thread and only the captured string
                        // is passed to the panel thread.
                        string file = ParamValueHelper.GetValue<string>(param, p => p.Measured);
                        PanelThreadHelper.BeginInvoke(() =>
                        {
                            LogFiles.Add(file);
                        });
                        break;
                    case "JournalContent":
                        int command = ParamValueHelper.GetValue<int>(param, p => p.Measured);

                        switch (command)
                        {
                            case 1:
                                CreateLogStream();
                                break;
                            case 2:
                                CloseLogStream();
                                break;
                        }
                        break;
                    case "Journal":
                        // With no open file, journal lines go to the events log instead, so a
                        // Journal value that arrives outside a download is not lost.
                        if (_logFileStream != null)
                        {
                            // Each value gets a CRLF appended, so "A" and "B" arriving in turn
                            // give the two lines "A" and "B".
                            byte[] bytes = Encoding.UTF8.GetBytes(ParamValueHelper.GetValue<string>(param, p => p.Measured) + "\r\n");
                            _logFileStream.Write(bytes, 0, bytes.Length);
                        }
                        else
                        {
                            EventsLogger.Info(this, ParamValueHelper.GetValue<string>(param, p => p.Measured));
                        }
                        break;
                    case "JournalEnd":
                        CloseLogStream();
                        break;
                }

                // The check uses equality, not a flag test, so only parameters whose category is
                // exactly Configuration or Setting raise ConfigChanged.
                if (param.Info.Category == ParamCategory.Configuration || param.Info.Category == ParamCategory.Setting)
                {
                    ConfigChanged?.Invoke(param);
                }

            }
            catch (Exception e)
            {
                EventsLogger.Error(this, e);
            }
        }

        public event Action<Param> ConfigChanged;

        /// <summary>
        /// Opens the target for a journal download. The path is the binary log folder, then a
        /// TDSA_DOWNLOADED subfolder, then the corrected requested name.
        /// </summary>
        private void CreateLogStream()
        {
            // Any previous stream is closed first, so at most one download file is open at a time.
            CloseLogStream();

            // Without a prior DownloadFile or DownloadBinaryFile call no name is known, so no file
            // is opened and Journal lines fall back to the events log.
            if (string.IsNullOrEmpty(_logFileName))
            {
                return;
            }

            string logFolder = Path.Combine(DiagnosticLog.BinaryLogFolder, DiagnosticLog.CorrectFileName("TDSA_DOWNLOADED"));
            Directory.CreateDirectory(logFolder);

            string fileName = Path.Combine(logFolder, DiagnosticLog.CorrectFileName(_logFileName ?? "UnknownFileName.log"));

            _logFileStream = new FileStream(
                fileName,
                FileMode.OpenOrCreate,
                FileAccess.Write,
                FileShare.ReadWrite
                );

            // OpenOrCreate keeps existing bytes, so truncating here makes a repeated download
            // replace the old content instead of overwriting only its start.
            _logFileStream.SetLength(0);
        }

        private void CloseLogStream()
        {
            if (_logFileStream != null)
            {
                _logFileStream.Dispose();
                _logFileStream = null;
            }
        }

        /// <summary>
        /// Requests the device's journal file list; LogFiles is then rebuilt from the
        /// JournalFileList and JournalFile values that ParamReceived handles.
        /// </summary>
        public void UpdateLogFiles()
        {
            _instrument.SendParam(new Param(TdsDeviceId, 1, "JournalFileList", _instrument.ParamInfos), () => 0);
        }

        public void DownloadFile(string fileName)
        {
            _instrument.SendParam(new Param(TdsDeviceId, 1, "JournalContent", _instrument.ParamInfos)
            {
                Measured = fileName
            }, () => 0);

            // CreateLogStream reads this name when the JournalContent start reply arrives.
            _logFileName = fileName;
        }

        public void DownloadBinaryFile(string fileName)
        {
            _instrument.SendParam(new Param(TdsDeviceId, 1, "JournalBinContent", _instrument.ParamInfos)
            {
                Measured = fileName
            }, () => 0);

            _logFileName = fileName;
        }

        public void DeleteFile(string fileName)
        {
            _instrument.SendParam(new Param(TdsDeviceId, 1, "JournalFileDelete", _instrument.ParamInfos)
            {
                Measured = fileName
            }, () => 0);
        }

        public void ClearFiles()
        {
            _instrument.SendParam(new Param(TdsDeviceId, 1, "SdClr", _instrument.ParamInfos)
            {
                Measured = 1
            }, () => 0);
        }

        /// <summary>
        /// Устаревание закрытого лога - разрываем старый и создаем новый файл
        /// </summary>
        private void DiagnosticLogAged(DiagnosticLog obj)
        {
            // The old log is always closed, even when no new one follows.
            CloseDiagnosticLog();
            // Если потеряно соединение с прибором, новый лог не создаем
            if (_instrument == null || !_instrument.IsConnected)
            {
                return;
            }
            OpenDiagnosticLog(_instrument);
        }

        /// <summary>
        /// Закрытие лога
        /// </summary>
        private void CloseDiagnosticLog()
        {
            if (_log == null)
            {
                return;
            }
            _log.Close();
        }

        /// <summary>
        /// Создание лога для инструмента
        /// </summary>
        private void OpenDiagnosticLog(IInstrument instrument)
        {
            // The log name is built from the device id with colons replaced, so an id such as
            // "COM:3" gives "TDS2_LOG_COM_3"; the parameter is not used, and the log is built from
            // _instrument.
            _log = new DiagnosticLog(
                    _instrument,
                    GlobalFlagsManager.Instance["ProfileName"],
                    "TDS2_LOG_" + _device.Id.Replace(":", "_"),
                    3
                );
            // Subscribing here makes each aged log reopen itself through DiagnosticLogAged while
            // the instrument stays connected.
            _log.Aged += DiagnosticLogAged;
        }

        private void InstrumentOnMessage(Instrument instrument, Param param, LocalizableString message)
        {
            // Only messages for parameters whose category has the current-error flag become
            // alarms; the rest are dropped.
            if (param.Info.Category.HasFlag(ParamCategory.FlagErrorCurrent))
            {
                RaiseAlarmMessage(param, message);
            }
        }

        /// <summary>
        /// Yields the three firmware objects in a fixed order: TDS, power module, manipulator.
        /// </summary>
        public IEnumerable<TdsFirmware> Firmwares
        {
            get
            {
                yield return _tdsFirmware;
                yield return _pmFirmware;
                yield return _armFirmware;
            }
        }

        private void StorageSaving(IPeripheralStorage obj)
        {
            SaveModeConfig();
        }

        /// <summary>
        /// Copies the instrument's parameters once, so _modes and _state both receive the same set.
        /// </summary>
        private void UpdateParams()
        {
            Param[] parameters = _instrument.Params.ToArray();
            _modes.UpdateParams(parameters);
            _state.UpdateParams(parameters);
        }

        /// <summary>
        /// Runs after all parameters are loaded: state and modes first, then the mode parameter
        /// refresh, then the firmware parameters are registered with the master.
        /// </summary>
        private void InstrumentAllParamsLoaded(IInstrument instrument)
        {
            UpdateParams();
            RefreshModeParams();
            AddFirmwareParams();
        }

        /// <summary>
        /// Registers a serial and a version parameter for each of the three firmware objects, six
        /// in all.
        /// </summary>
        private void AddFirmwareParams()
        {
            AddParam(_tdsFirmware, FirmwareParamType.Serial);
            AddParam(_tdsFirmware, FirmwareParamType.Version);

            AddParam(_armFirmware, FirmwareParamType.Serial);
            AddParam(_armFirmware, FirmwareParamType.Version);

            AddParam(_pmFirmware, FirmwareParamType.Serial);
            AddParam(_pmFirmware, FirmwareParamType.Version);
        }

        private void AddParam(TdsFirmware firmware, FirmwareParamType paramType)
        {
            lock (this)
            {
                ((IPeripheralMasterParamsSupport)_communication.Master).AddParam(
                    TdsDeviceId + firmware.DeviceId,
                    _communication.Master.GetDeviceNumber(_device),
                    paramType.ToString(),
                    (s, i, arg3, arg4) => new TdsFirmwareParam(
                        firmware,
                        i,
                        paramType,
                        _instrument.ParamInfos
                        )
                );
            }
        }

        /// <summary>
        /// Assigns every index of the Mode enum other than the current one, then the current index
        /// last, so Assigned ends where it started. For example, with three names and a current
        /// mode of 1, it assigns 0, then 2, then 1. It returns without any change when there is no
        /// Mode parameter or its info is not an EnumInfo.
        /// </summary>
        private void RefreshModeParams()
        {
            Param modeParam = _instrument.Params[TdsDeviceId, 1, "Mode"];

            if (modeParam == null)
            {
                return;
            }

            var modeNumber = (int)modeParam.Assigned;
            var modeEnumInfo = modeParam.Info as EnumInfo;

            if (modeEnumInfo == null)
            {
                return;
            }

            for (int i = 0; i < modeEnumInfo.Names.Count; i++)
            {
                if (i != modeNumber)
                {
                    SetMode(i, modeParam);
                }
            }

            SetMode(modeNumber, modeParam);
        }

        private void SetMode(int mode, Param param)
        {
            param.Assigned = mode;
        }

        [Browsable(false)]
        public IEnumerable<Param> OriginalParams => _originalParams;

        /// <summary>
        /// Коллекция состояния
        /// </summary>
        public TdsState State => _state;

        /// <summary>
        /// Коллекция режимов
        /// </summary>
        public TdsModes Modes => _modes;

        /// <summary>
        /// On connect, the stale state parameters are dropped and a fresh diagnostic log starts. On
        /// disconnect, the log is closed, and each registered TdsParam is removed from the master
        /// on a worker thread.
        /// </summary>
        private void InstrumentConnectedStateChanged(object sender, EventArgs e)
        {
            if (_instrument.IsConnected)
            {
                // Запускаем логирование
                _state.Params.Clear();
                OpenDiagnosticLog(_instrument);

            }
            else
            {
                // Закрываем лог
                CloseDiagnosticLog();

                // Удаляем параметры
                PanelThreadHelper.QueueUserWorkItem(() => {
                    _params.ProcessAll(p => ((IPeripheralMasterParamsSupport)_communication.Master).RemoveParam(p.Value));
                    _params.Clear();

                    // Unsubscribing here means a reconnect that adds the Injected parameter again
                    // starts with a single handler.
                    if (_injectedParam != null)
                    {
                        // Отписываемся от параметра перед удалением
                        _injectedParam.PropertyChanged -= InjectedParamChanged;
                    }
                });
            }
        }

        /// <summary>
        /// Only changes to Measured raise Injected; other property changes on the parameter are
        /// ignored.
        /// </summary>
        private void InjectedParamChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Measured")
            {
                return;
            }
            RaiseInjected();
        }

        /// <summary>
        /// Сохранение модов конфигурации
        /// </summary>
        public void SaveModeConfig()
        {
            TdsStorage.Save(_modes, _communication.Master.Storage, _device.Id);
        }

        /// <summary>
        /// Processes added and removed instrument parameters. Added ones are routed by id to the
        /// firmware objects and to the Transit, Injected and Trigger handlers. TDSA setting and
        /// configuration parameters are registered with the master. TDSA parameters and any PRGP
        /// parameter also update _state and _modes. Removed ones may raise an alarm-removed event
        /// and are unregistered from the master.
        /// </summary>
        private void ParamsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Param par in e.NewItems.OfType<Param>())
                {
                    if (par.Id.DeviceId == "Periphery")
                    {
                        // Параметр анализатора, не нужно анализировать
                        continue;
                    }
                    

                    // Получается параметров версии ТД
                    if (par.Id.ParamId == "Version")
                    {
                        switch (par.Id.DeviceId)
                        {
                            case TdsDeviceId:
                                _tdsFirmware.InitVersion(par);
                                break;
                            case PowerModuleDeviceId:
                                _pmFirmware.InitVersion(par);
                                break;
                            case ManipulatorDeviceId:
                                _armFirmware.InitVersion(par);
                                break;
                        }
                    }

                    // Получается параметров серийного номера ТД
                    if (par.Id.ParamId == "SerialNumber")
                    {
                        switch (par.Id.DeviceId)
                        {
                            case TdsDeviceId:
                                _tdsFirmware.InitSerial(par);
                                break;
                            case PowerModuleDeviceId:
                                _pmFirmware.InitSerial(par);
                                break;
                            case ManipulatorDeviceId:
                                _armFirmware.InitSerial(par);
                                break;
                        }
                    }

                    // Инициализация параметра транзитного режима
                    if (par.Id.ParamId == "Transit")
                    {
                        _transitParam = par;
                        // Removing the handler before adding it keeps one subscription when the
                        // same parameter is added again; the same holds for Injected and Trigger
                        // below.
                        _transitParam.PropertyChanged -= TransitParamChanged;
                        _transitParam.PropertyChanged += TransitParamChanged;
                    }

                    // Инициализация параметра приема пробы
                    if (par.Id.DeviceId == StartChannelDeviceId && par.Id.ParamId == InjectedParamId)
                    {
                        _injectedParam = par;
                        _injectedParam.PropertyChanged -= InjectedParamChanged;
                        _injectedParam.PropertyChanged += InjectedParamChanged;
                    }

                    // Инициализация триггера
                    if (par.Id.DeviceId == StartChannelDeviceId && par.Id.ParamId == TriggerParamId)
                    {
                        _triggerParam = par;
                        _triggerParam.PropertyChanged -= TriggerParamChanged;
                        _triggerParam.PropertyChanged += TriggerParamChanged;
                        // Called once directly, so TriggerChanged subscribers get the trigger's
                        // current value as soon as the parameter appears.
                        TriggerParamChanged(par, new PropertyChangedEventArgs("Measured"));
                    }

                    // Skips parameters that are neither from TDSA nor named PRGP, so a PRGP
                    // parameter from any device still reaches _state and _modes.
                    if (par.Id.DeviceId != TdsDeviceId && par.Id.ParamId != "PRGP") continue;

                    if (par.Id.DeviceId == TdsDeviceId)
                    {
                        if (par.Info.Category.HasFlag(ParamCategory.FlagSetting)
                            || par.Info.Category.HasFlag(ParamCategory.FlagConfiguration))
                        {
                            // The indexer overwrites an existing key, so a parameter added twice
                            // keeps only the latest registration in the dictionary.
                            _params[par] = ((IPeripheralMasterParamsSupport)_communication.Master).AddParam(
                                par.Id.DeviceId,
                                _communication.Master.GetDeviceNumber(_device),
                                par.Id.ParamId,
                                (s, i, arg3, arg4) => new TdsParam(par, i)
                                {
                                    IsReal = false
                                }
                            );
                        }
                    }

                    _state.UpdateParams(par);
                    _modes.UpdateParams(par);
                }
            }

            if (e.OldItems != null)
            {
                foreach (Param par in e.OldItems.OfType<Param>())
                {
                    if (par.Info.Category == ParamCategory.FlagErrorCurrent)
                    {
                        RaiseOnAlarmMesaggeRemoved(par);
                    }

                    // Only parameters registered in _params are removed from the master.
                    if (!_params.TryGetValue(par, out TdsParam val))
                    {
                        continue;
                    }

                    _params.TryRemove(par, out val);
                    ((IPeripheralMasterParamsSupport)_communication.Master).RemoveParam(val);
                }
            }
        }

        private void TransitParamChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Reacts to any property change of the trigger parameter, logs the measured value and
        /// raises TriggerChanged with it read as an int.
        /// </summary>
        private void TriggerParamChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is Param par))
            {
                return;
            }
            EventsLogger.Info(this, "TRIGGER <-- {0}", par.Measured);
            RaiseTriggerChanged(ParamValueHelper.GetValue<int>(par, p => p.Measured));
        }

        [Browsable(false)]
        public ConcurrentDictionary<Param, TdsParam> Params => _params;

        /// <summary>
        /// Only TDSA parameters; a new array is built on each read.
        /// </summary>
        [Browsable(false)]
        public Param[] AllParams
            => _instrument.Params.Where(p => p.Id.DeviceId == TdsDeviceId).ToArray();

        /// <summary>
        /// Saves modes and disconnects before detaching the handlers, then closes the diagnostic
        /// log if one was opened.
        /// </summary>
        public void Dispose()
        {
            SaveModeConfig();
            _instrument.Disconnect();
            _instrument.Params.CollectionChanged -= ParamsCollectionChanged;
            _instrument.ConnectedStateChanged -= InstrumentConnectedStateChanged;
            _instrument.AllParametersLoaded -= InstrumentAllParamsLoaded;
            _instrument.NeedFirmwareServices -= NeedFirmwareServices;
            _instrument.OnMessage -= InstrumentOnMessage;
            _communication.Master.Storage.Saving -= StorageSaving;
            _instrument.ParamReceived -= ParamReceived;

            _log?.Close();
        }

        /// <summary>
        /// Every firmware service request from the instrument gets the same shared
        /// FirmwareServiceProvider service.
        /// </summary>
        private IFirmwareService NeedFirmwareServices()
        {
            return FirmwareServiceProvider.Service;
        }

        /// <summary>
        /// Запуск режима
        /// </summary>
        public bool RunMode(TdsMode mode)
        {
            // Stored for GetLastMode before sending, even if the run then fails or times out.
            _lastMode = mode;
            _instrument.SetModeXml(ModeType.Method, mode.GetStateForTransfering(), true);
            // Waits up to 15 seconds (15000 ms) on the handle at index 1 of RunMethod's result;
            // false means it was not signalled in that time.
            return _instrument.RunMethod(1)[1].WaitOne((int)TimeSpan.FromSeconds(15).TotalMilliseconds);
        }

        /// <summary>
        /// Применение режима
        /// </summary>
        public void ApplyMode(TdsMode mode)
        {
            // Same transfer as RunMode, but the method is applied with no wait, so nothing reports
            // whether it took effect.
            _lastMode = mode;
            _instrument.SetModeXml(ModeType.Method, mode.GetStateForTransfering(), true);
            _instrument.ApplyMethod(1);
        }

        public void RunConfig(TdsConfig config)
        {
            // Sends the configuration state as configuration XML, then runs it.
            _instrument.SetModeXml(ModeType.Configuration, config.State);
            _instrument.RunConfig();
        }

        /// <summary>
        /// Returns null until RunMode or ApplyMode has been called.
        /// </summary>
        public TdsMode GetLastMode()
        {
            return _lastMode;
        }

        /// <summary>
        /// Both Waiting (between cycles) and Ready count as idle.
        /// </summary>
        public bool IsIdle
            => State.Stage == TdsInstrumentStage.Waiting || State.Stage == TdsInstrumentStage.Ready;

        public void Start()
        {
            _instrument.Start(1);
        }

        public void SaveConfigToInstrument()
        {
            _instrument.SaveConfigToInstrument();
        }

        public void Stop()
        {
            _instrument.Stop(1);
        }

        public event Action<Param, LocalizableString> OnAlarmMessage;

        protected virtual void RaiseAlarmMessage(Param param, LocalizableString message)
        {
            OnAlarmMessage?.Invoke(param, message);
        }
        public event Action<Param> OnAlarmMessageRemoved;
        public event Action Injected;

        protected virtual void RaiseInjected()
        {
            Injected?.Invoke();
        }

        protected virtual void RaiseOnAlarmMesaggeRemoved(Param obj)
        {
            OnAlarmMessageRemoved?.Invoke(obj);
        }

        public event Action<int> TriggerChanged;

        /// <summary>
        /// Uses the same shared firmware service that NeedFirmwareServices supplies.
        /// </summary>
        public void UploadFirmware(string deviceId)
        {
            _instrument.Upload(deviceId, 1, FirmwareServiceProvider.Service);
        }

        protected virtual void RaiseTriggerChanged(int val)
        {
            TriggerChanged?.Invoke(val);
        }
    }
}
