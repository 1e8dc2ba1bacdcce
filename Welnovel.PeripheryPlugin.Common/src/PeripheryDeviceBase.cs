/*
 * Generic device base built around a configuration object of type T. The constructor hooks the
 * channel events, creates a UniversalStorage and loads saved settings, either from a file under
 * StorageHelper.RootPath or from a supplied IPeripheralStorage entry keyed by device id. Assigning
 * Config registers selected config properties with the storage and saves it. Later property
 * changes on the config arrive as weak events, which save the storage and call OnConfigChanged.
 * Start, Stop, Pause and Resume set flags that the polling loops WaitWhile and WaitFreeDevice
 * check. GetModeConfig builds display parameters from the running method's stages and the syringe,
 * matching property names to ParamInfos of the "ASCommon" device.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Xml.Serialization;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.PeripheryPlugin.Common.Properties;
using Welnovel.Panel.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.SimplePM3;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Pairs a property with a fallback value, which CreateParamsFromPropertyInfo assigns when the
    /// property reads null.
    /// </summary>
    public struct ModeConfPropertyDescription
    {
        public PropertyInfo PropertyInfo;
        public object DefaultValue;

        public ModeConfPropertyDescription(PropertyInfo propertyInfo, object defaultValue = null)
        {
            PropertyInfo = propertyInfo;
            DefaultValue = defaultValue;
        }
    }

    public abstract class PeripheryDeviceBase<T> : BasePeripheralDevice, IModeConfigParamsPeripheralDevice, IWeakEventListener where T : BaseASConfig
    {
        /// <summary>
        /// Source of the ParamInfos used to build mode and mode-configuration parameters.
        /// </summary>
        protected readonly PeripheryInstrumentWrapper _instrument;

        /// <summary>
        /// Key of this device's entry in the supplied internal storage.
        /// </summary>
        private string configId;

        protected PeripheryDeviceBase(IPeripheralCommunication channel, string deviceId, string name, IPeripheralStorage storage = null)
        {
            Communication = channel;
            Id = deviceId;
            // Text before the first '_' of the id: "X_2" gives "X", and an id with no underscore
            // is used whole.
            PluginId = Id.Split('_')[0];
            Name = name;

            // Passing true removes any earlier handlers before adding, so each channel event is
            // wired exactly once.
            Subscribe(Communication, true);

            Storage = new UniversalStorage();

            // Runs before anything is loaded, so types registered here are known when stored data
            // is read. As a virtual call from a constructor, it runs before the derived
            // constructor body.
            AddCustomTypes();

            if (storage == null)
            {
                // Example: device id "D" gives RootPath\D\!config.cfg. If LoadFile returns null,
                // the storage stays empty.
                ConfigFileName = Path.Combine(StorageHelper.RootPath, deviceId, "!config.cfg");
                var stream = StorageHelper.LoadFile(ConfigFileName);
                if (stream != null) Storage.LoadFromStream(stream, true);
            }
            else
            {
                _isInternal = true;
                _intStorage = storage;
                // The device id and the file name are joined with no separator.
                configId = deviceId + "!config.cfg";
                LoadFromInternalStorage();
            }

            // Created last, so overrides called during construction, such as AddCustomTypes, must
            // not use _instrument.
            _instrument = new PeripheryInstrumentWrapper("ASCommon");
        }

        protected virtual void AddCustomTypes()
        {
            // можно регистрировать дополнительные типы в UniversalStorage
        }

        protected string StorageString
        {
            // Works only when an IPeripheralStorage was passed to the constructor; otherwise
            // _intStorage is null.
            get { return _intStorage[configId]; }
            set { _intStorage[configId] = value; }
        }

        #region Внутреннее состояние устройства. Прибор освобожден только если InternalDeviceBusy = false
        // эта хрень нужна, чтобы не изменять состояние устройства, если прибор занят пробоподготовкой или запущенным методом.
        protected bool InternalDeviceBusy { get; private set; }

        protected void TakeDevice()
        {
            // Marks the instrument as busy, for example during sample preparation or a running
            // method, so that state-changing code can wait for it. Start and Stop both clear the
            // flag again.
            InternalDeviceBusy = true;
        }

        protected void FreeDevice()
        {
            InternalDeviceBusy = false;
        }

        /// <summary>
        /// Blocks the calling thread, polling every 100 ms with no timeout. It returns false
        /// whenever IsStoped is set at the end, even if the device became free at the same time.
        /// </summary>
        protected bool WaitFreeDevice(string stageId)
        {
            LogInfo2File("Ожидаем освобождения... {0}", stageId);

            while (InternalDeviceBusy && !IsStoped)
            {
                Thread.Sleep(100);
            }

            if (IsStoped)
            {
                LogInfo2File("Не дождались - анализ остановили раньше... {0}", stageId);
                return false;
            }

            LogInfo2File("Устройство свободно {0}", stageId);
            return true;
        }

        #endregion

        #region Storage

        private bool _isInternal;
        private IPeripheralStorage _intStorage;

        private void LoadFromInternalStorage()
        {
            Storage.LoadFromString(StorageString);
        }

        private void SaveToInternalStorage()
        {
            StorageString = Storage.SaveToString();
        }

        protected UniversalStorage Storage { get; private set; }

        #endregion

        #region Version

        protected string GetVersion()
        {
            // This default resource text is returned when there is no Communication or the channel
            // does not support firmware versions.
            string dfltVersion = Resources.PeripheryDeviceBase_GetVersion_неизвестно;

            var com = Communication;
            if (com == null) return dfltVersion;

            var channel = com.Channel as IPeripheralChannelFirmwareVersionSupport;
            if (channel == null) return dfltVersion;

            return channel.Version;
        }

        /// <summary>
        /// On each pass while condition holds, it leaves if the device was stopped or Error is not
        /// None, otherwise runs act and sleeps 100 ms. Callers must check IsStoped and Error
        /// themselves to learn why the wait ended.
        /// </summary>
        protected void WaitWhile(Func<bool> condition, Action act = null)
        {
            while (condition())
            {
                if (IsStoped || Error != ErrorCode.None)
                {
                    break;
                }
                if (act != null) act();
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Property name forwarded from the channel's PropertyChanged as this device's own Version
        /// notification.
        /// </summary>
        internal const string VersionStr = "Version";

        public string Version
        {
            get { return GetVersion(); }
        }

        public object MethodStorage { get; set; }
        public object SamplePreparationStorage { get; set; }

        #endregion

        #region Subscribe

        protected void Subscribe(IPeripheralCommunication communication, bool flg)
        {
            if (communication == null) return;
            var channel = communication.Channel;
            if (channel == null) return;

            // Removing before adding keeps repeated calls from adding the same handler twice, and
            // false only unsubscribes.
            channel.DataReceived -= ChannelDataReceived;
            if (flg) channel.DataReceived += ChannelDataReceived;

            channel.ConnectedStateChanged -= ChannelConnected;
            if (flg) channel.ConnectedStateChanged += ChannelConnected;

            // Channel property changes are observed only if the channel implements
            // INotifyPropertyChanged; otherwise the call returns at once.
            Subscribe(channel as INotifyPropertyChanged, flg);
        }

        protected void Subscribe(INotifyPropertyChanged sender, bool flg)
        {
            if (sender == null) return;

            sender.PropertyChanged -= SenderPropertyChanged;
            if (flg) sender.PropertyChanged += SenderPropertyChanged;
        }

        private void SenderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VersionStr)
            {
                OnPropertyChanged(VersionStr);
            }
        }

        #endregion

        #region Dispose

        protected virtual void OnDispose()
        {
        }

        public override void Dispose()
        {
            // Unhooks the channel events before the derived cleanup in OnDispose runs.
            Subscribe(Communication, false);

            OnDispose();
        }

        #endregion

        public ErrorCode Error { get; set; }
        public string ErrorStr { get; set; }

        protected virtual void SendStartToPeriphery()
        {
            // Default start command, written directly to Communication.Channel; derived devices
            // may override it.
            Communication.Channel.SendData(new byte[] { 5, 3 });
        }

        public override void Start()
        {
            LogInfo2File("OnStart ('{0}')", Id);
            // Every flag is reset so that waits left from an earlier stop or pause do not end the
            // new run at once.
            FreeDevice();
            IsPaused = false;
            IsStoped = false;
            OnStart();
        }

        public override void Stop()
        {
            LogInfo2File("OnStop ('{0}')", Id);
            FreeDevice();
            IsPaused = false;
            // IsStoped ends the WaitFreeDevice and WaitWhile loops running on other threads.
            IsStoped = true;
            OnStop();
        }

        public override void Pause()
        {
            LogInfo2File("OnPause ('{0}')", Id);
            // Only sets the flag; the waiting loops in this class do not check IsPaused.
            IsPaused = true;
            OnPause();
        }

        public override void Resume()
        {
            LogInfo2File("Resume ('{0}')", Id);
            IsPaused = false;
            // Resume clears IsStoped too, but leaves InternalDeviceBusy as it was.
            IsStoped = false;
            OnResume();
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void ChannelDataReceived(byte[] obj)
        {
        }

        protected virtual void ChannelConnected(IPeripheralChannel channel, bool isConnected)
        {
        }

        public bool IsPaused { get; set; }
        public bool IsStoped { get; set; }

        [XmlIgnore]
        public T Config
        {
            get { return _config; }
            // The setter subscribes to the new config's changes and then registers it with the
            // storage, which also saves. A null value skips both steps.
            protected set
            {
                _config = value;
                WeakSubscribe(value, true);
                RegisterInStorage();
            }
        }

        protected void WeakSubscribe(INotifyPropertyChanged val, bool flg)
        {
            if (val == null) return;
            // An empty property name listens to every property. The weak manager means the config
            // does not keep this device alive, and removing first prevents a duplicate listener.
            PropertyChangedEventManager.RemoveListener(val, this, string.Empty);
            if (flg) PropertyChangedEventManager.AddListener(val, this, string.Empty);
        }

        protected string ConfigFileName { get; private set; }

        protected virtual void RegisterConfig(T config)
        {
        }

        protected void RegisterInStorage()
        {
            T config = Config;
            // Nothing is registered until the config reports IsInit.
            if (config == null || !config.IsInit) return;

            try
            {
                // The listener is removed while registering, so property changes raised during
                // registration, for example by the setters, do not trigger ReceiveWeakEvent. The
                // finally block restores the listener even after an exception, and exceptions are
                // logged and not rethrown.
                WeakSubscribe(config, false);

                // The syringe is stored by its Guid and restored by looking that key up in
                // config.Syringes. The getters read the captured config, while the first three
                // setters go through Config, the object current when they run.
                Storage.Register("Syringe", () => config.Syringe.Guid, // регистрируем ссылку на шприц
                    a => Config.Syringe = config.Syringes[a as string]);
                Storage.Register("SlivVialDepth", () => (object)config.SlivVialDepth,
                    a => Config.SlivVialDepth = (double)a);
                Storage.Register("SolventVialDepth", () => (object)config.SolventVialDepth,
                    a => Config.SolventVialDepth = (double?)a);
                Storage.Register("ShowSamplePreparation", () => (object)config.ShowSamplePreparation,
                    a => config.ShowSamplePreparation = (bool)a);
                // Hook for derived classes to register further entries before the single save that
                // follows.
                RegisterConfig(config);
                SaveStorage();
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }
            finally
            {
                WeakSubscribe(config, true);
            }
        }

        protected void SaveStorage()
        {
            // Internal storage gets a string; otherwise the storage is serialized into memory and
            // written to ConfigFileName.
            if (_isInternal) SaveToInternalStorage();
            else
            {
                using (var stream = new MemoryStream())
                {
                    Storage.SaveToStream(stream);
                    StorageHelper.SaveToFile(stream, ConfigFileName);
                }
            }
        }

        private T _config;

        protected virtual void OnConfigChanged(T config, PropertyChangedEventArgs e)
        {
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Any property change on a T saves the whole storage first, then calls the hook. The
            // method returns true for every event, including events from other senders.
            if (sender is T)
            {
                SaveStorage();
                OnConfigChanged(sender as T, e as PropertyChangedEventArgs);
            }

            return true;
        }

        /// <summary>
        /// Set by SetRunningMethod and read by GetModeParameters; a vial number of 0 means no
        /// VialNumber parameter is produced.
        /// </summary>
        protected BasePeripheryMethod _runningMethod;
        private int _vialNumber = 0;

        public void SetRunningMethod<M>(M method, int vialNumber) where M : BasePeripheryMethod
        {
            LogInfo2File("SetRunningMethod \"{0}\" for vial {1}", (method as BasePeripheryMethod)?.Name, vialNumber);
            _runningMethod = method;
            _vialNumber = vialNumber;
        }

        public IEnumerable<Param> GetModeConfig()
        {
            // Mode parameters come first, followed by syringe parameters looked up under the
            // Syringe type with no extra config properties. This needs Config to be set whenever
            // any ModeConfiguration parameters exist.
            return GetModeParameters().Concat(GetConfigParameters<Syringe>(null));
        }

        protected virtual IEnumerable<Param> GetModeParameters()
        {
            // Returns an empty list if no method is running or no Mode ParamInfos exist. Otherwise
            // the order is: Name, then VialNumber, then for each active stage one entry for the
            // stage itself and one per eligible property.
            var result = new List<Param>();

            if (_runningMethod == null)
                return result;

            var _params = _instrument.GetParamsByCategory(ParamCategory.Mode);
            if (!_params.Any())
                return result;

            var deviceNumber = Communication.Master.GetDeviceNumber(this);

            var namePi = _params.FirstOrDefault(pi => pi.Id.ParamId == "Name");
            if (namePi != null)
            {
                SetParamInfoUnordered(namePi);
                var param = new Param(namePi.Id.DeviceId, deviceNumber, namePi.Id.ParamId, namePi, null);
                param.Assigned = _runningMethod.Name;
                result.Add(param);
            }

            var vialNumberPi = _params.FirstOrDefault(pi => pi.Id.ParamId == "VialNumber");
            if (vialNumberPi != null && _vialNumber != 0)
            {
                SetParamInfoUnordered(vialNumberPi);
                var param = new Param(vialNumberPi.Id.DeviceId, deviceNumber, vialNumberPi.Id.ParamId, vialNumberPi, null);
                param.Assigned = _vialNumber;
                result.Add(param);
            }

            var activeStages = _runningMethod?.Stages?.Where(st => st.IsActive);
            foreach (var stage in activeStages ?? Enumerable.Empty<Stage>())
            {
                var stageType = stage.GetType();

                // With a null name the key is the stage's type name alone, found by walking base
                // types up to Stage. This entry gets no assigned value.
                var isActiveInfo = GetParamInfoParameter<Stage>(stageType, null, _params);
                if (isActiveInfo != null)
                {
                    SetParamInfoUnordered(isActiveInfo);
                    var param = new Param(isActiveInfo.Id.DeviceId, deviceNumber, isActiveInfo.Id.ParamId, isActiveInfo, null);
                    result.Add(param);
                }

                var stageProps = stage.GetType().GetProperties().OrderBy(a => MethodHelper.GetOrder(a));
                foreach (var pi in stageProps)
                {
                    // A property is kept if it carries ReadOnlyAttribute or can be both read and
                    // written, and it must also be browsable and carry no Hide attribute.
                    var hide = pi.GetCustomAttributes(typeof(Hide), true);

                    // только те, которые мы будем показывать
                    if (!pi.GetCustomAttributes(typeof(ReadOnlyAttribute), true).Any() && (!pi.CanRead || !pi.CanWrite))
                        continue;

                    if (!MethodHelper.GetBrowsable(pi))
                        continue;

                    if (hide.Any())
                        continue;

                    var paramInfo = GetParamInfoParameter<Stage>(stageType, pi.Name, _params);
                    if (paramInfo != null)
                    {
                        SetParamInfoUnordered(paramInfo);
                        var param = new Param(paramInfo.Id.DeviceId, deviceNumber, paramInfo.Id.ParamId, paramInfo, null);

                        var value = pi.GetValue(stage, null);
                        // Array values become one string: int[] {1, 2, 3} builds ";1;2;3", and
                        // TrimStart makes it "1;2;3". An empty array gives "".
                        if (value != null && value.GetType().IsArray)
                        {
                            string s = "";
                            foreach (var obj in value as Array)
                            {
                                s += ";" + obj.ToString();
                            }
                            s = s.TrimStart(';');
                            param.Assigned = s;
                        }
                        else param.Assigned = value;

                        result.Add(param);
                    }
                }
            }

            return result;
        }

        protected virtual IEnumerable<Param> GetConfigParameters<TSyringe>(Func<List<ModeConfPropertyDescription>> propInfoFunc, BaseASConfig config = null,
            bool withSyringeDetails = true) where TSyringe : ISyringe
        {
            var result = new List<Param>();

            // An empty list is returned if there are no ModeConfiguration ParamInfos, before
            // Config is touched. A config passed in takes the place of Config.
            var _params = _instrument.GetParamsByCategory(ParamCategory.ModeConfiguration);
            if (!_params.Any())
                return result;

            var currentConfig = config ?? Config;

            var syringeType = currentConfig.Syringe.GetType();
            var syringeList = new List<ModeConfPropertyDescription>
            {
                new ModeConfPropertyDescription(syringeType.GetProperty("MaxVolume"))
            };
            // MaxVolume is always included, and the four detail properties only when
            // withSyringeDetails is true. GetProperty returns null for names the syringe type
            // lacks, and those entries are skipped later.
            if (withSyringeDetails)
            {
                syringeList.AddRange(new[]{
                    new ModeConfPropertyDescription(syringeType.GetProperty("NeedleLength")),
                    new ModeConfPropertyDescription(syringeType.GetProperty("ScaleLength")),
                    new ModeConfPropertyDescription(syringeType.GetProperty("IsUpWashingEnabled")),
                    new ModeConfPropertyDescription(syringeType.GetProperty("IsAirSyringe"))
                });
            }
            result.AddRange(CreateParamsFromPropertyInfo<TSyringe>(syringeList, currentConfig.Syringe, _params));

            if (propInfoFunc != null)
            {
                // Extra properties are matched against the config object with BaseASConfig as the
                // topmost type searched.
                result.AddRange(CreateParamsFromPropertyInfo<BaseASConfig>(propInfoFunc(), currentConfig, _params));
            }

            return result;
        }

        protected IEnumerable<Param> CreateParamsFromPropertyInfo<TObj>(IEnumerable<ModeConfPropertyDescription> props, object obj, List<ParamInfo> _params)
        {
            var result = new List<Param>();
            // Lookups use the object's runtime type, which must be TObj or a class derived from
            // it, or no ParamInfo matches.
            var type = obj.GetType();
            int deviceNumber = Communication.Master.GetDeviceNumber(this);

            foreach (var prop in props.Where(p => p.PropertyInfo != null))
            {
                var pi = prop.PropertyInfo;
                var paramInfo = GetParamInfoParameter<TObj>(type, pi.Name, _params);
                if (paramInfo != null )
                {
                    SetParamInfoUnordered(paramInfo);
                    var param = new Param(paramInfo.Id.DeviceId, deviceNumber, paramInfo.Id.ParamId, paramInfo, null);

                    var value = pi.GetValue(obj, null);
                    if (value != null && value.GetType().IsArray)
                    {
                        string s = "";
                        foreach (var o in value as Array)
                        {
                            s += ";" + o.ToString();
                        }
                        s = s.TrimStart(';');
                        param.Assigned = s;
                    }
                    else param.Assigned = value ?? prop.DefaultValue;

                    result.Add(param);
                }
            }

            return result;
        }

        protected void SetParamInfoUnordered(ParamInfo pi)
        {
            pi.OrderNumber = 0; // для более эффективного отображения. Порядок настраивается в Конфигураторе. Если мы присвоим здесь конкретный номер, то рискуем затереть настройку.
        }

        /// <summary>
        /// Example: a type CleanStage derived from Stage with name "Volume" tries
        /// "CleanStage_Volume", then "Stage_Volume", and stops at Stage. The most derived match
        /// wins, and the string comparison is exact.
        /// </summary>
        protected virtual ParamInfo GetParamInfoParameter<TBase>(Type type, string parameterName, List<ParamInfo> paramInfos)
        {
            ParamInfo pi = null;
            var currentType = type;

            // Types outside the TBase hierarchy return null at once, which also keeps the loop
            // from climbing past object.
            if (!currentType.IsSubclassOf(typeof(TBase)) && !currentType.Equals(typeof(TBase)))
                return null;

            while (true)
            {
                var key = GetParamKey(currentType, parameterName);
                if (!string.IsNullOrEmpty(key))
                {
                    pi = paramInfos.FirstOrDefault(p => p.Id.ParamId == key);
                }

                if (pi != null || currentType == typeof(TBase))
                    break;

                currentType = currentType.BaseType;
            }

            return pi;
        }

        protected virtual string GetParamKey(Type type, string parameterName)
        {
            // A null type gives no key, so that step of the search does no lookup.
            if (type == null)
                return null;

            if (!string.IsNullOrEmpty(parameterName))
                return type.Name + "_" + parameterName;

            return type.Name;
        }
    }

    /// <summary>
    /// Exposes the ParamInfos of a new Instrument filtered to one device id; each call filters the
    /// list again.
    /// </summary>
    public class PeripheryInstrumentWrapper
    {
        private readonly string _deviceId;

        private readonly Instrument _instrument;

        public PeripheryInstrumentWrapper(string deviceId)
        {
            _deviceId = deviceId;
            _instrument = new Instrument();
        }

        public List<ParamInfo> GetAllDeviceParams()
        {
            return _instrument.ParamInfos.Where(param => param.Id.DeviceId == _deviceId).ToList();
        }

        public List<ParamInfo> GetParamsByCategory(ParamCategory paramCategory)
        {
            // A parameter matches when every bit of its category is set in the requested value, so
            // a combined flag value returns several categories.
            return GetAllDeviceParams().Where(param => paramCategory.HasFlag(param.Category)).ToList();
        }

        public ParamInfo GetParamInfoById(string paramId)
        {
            // Returns the first parameter of this device with the given id, or null.
            return GetAllDeviceParams().FirstOrDefault(param => param.Id.ParamId == paramId);
        }
    }
}
