/*
 * Connects a liquid autosampler to the panel's peripheral framework. It turns scheduler requests
 * into sampler stages, passes run control to an LASCommunication instance, and sends JSON messages
 * from the UI to handlers for modes, program modes, calibration and service. Standard modes and
 * program modes are held here. Configuration, calibration and service live on the autosampler
 * model shared with the data manager. All of them are loaded from storage at construction and
 * written back on each storage Saving event. Device commands pass through CommandToManager, and
 * status changes come back through PropertyChanged handlers into DeviceState and UI messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Periphery.LAS2.Helpers;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData;
using MethodHelper = Welnovel.Periphery.LAS2.Helpers.MethodHelper;
using Serializer = Welnovel.Panel.Common.Primitives.Helpers.Serializer;
using DataManager = Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.DataManager;

namespace Welnovel.Periphery.LAS2
{
    /// <summary>
    /// Apart from the base peripheral contract, it reports busy state, supplies mode and config
    /// parameters, adds optional washing pre-stages and declares how many analyses may run in
    /// parallel.
    /// </summary>
    public class LASDevice : BasePeripheralDevice, IPeripheralBusyDevice, IModeConfigParamsPeripheralDevice,
        IPreStagesDevice, IParallelAnalysesDevice
    {
        /// <summary>
        /// Used as the device id of the instrument wrapper that supplies parameter descriptors to
        /// GetParams.
        /// </summary>
        internal const string LASDeviceId = "LAS";

        /// <summary>
        /// Its Mode and Config parameter descriptors decide which values GetModeConfig returns.
        /// </summary>
        private readonly PeripheryInstrumentWrapper _instrument;
        private DataManager _dataManager;
        /// <summary>
        /// The same object the data manager's processing updates, so configuration written here is
        /// seen by the command processor unless the LasModel setter replaces it.
        /// </summary>
        private AutoSamplerModel _lasModel;
        private LASUserModes _progModes = new LASUserModes();
        private LASCommunication _communication;
        /// <summary>
        /// Held for the whole of CommandToManager, so the device-type check and the send happen as
        /// one step per command across threads.
        /// </summary>
        private object _lockObj = new object();
        private LASModes _modes = new LASModes();
        /// <summary>
        /// Background program-mode run started by StartMode; StopMode waits on it after sending
        /// Stop.
        /// </summary>
        private Task task;

        /// <summary>
        /// Set by ModeChange before the service or work command is sent, and included in the
        /// GetSettings JSON.
        /// </summary>
        public bool WorkMode = true;

        /// <summary>
        /// The model and manager are taken before LoadSettings runs, because LoadSettings writes
        /// into the model's configuration. PluginId is the id up to its first underscore, so
        /// "LAS_2" gives "LAS" and an id with no underscore is used whole.
        /// </summary>
        public LASDevice(IPeripheralCommunication communication, string id, string name, DataManager manager)
        {
            Communication = communication;
            Id = id;
            Name = name;
            PluginId = Id.Split('_')[0];
            _lasModel = manager.CommandProcessor.Processing.AutoSamplerModel;
            _dataManager = manager;
            Communication.Master.Storage.Saving += StorageOnSaving;
            LoadSettings();
            _instrument = new PeripheryInstrumentWrapper(LASDeviceId);
            _communication = new LASCommunication(this, _dataManager, Communication);
            _communication.OnJournalMessage += CommunicationOnJournalMessage;
        }

        private void CommunicationOnJournalMessage(string messageFormat, string[] args)
        {
            Log(messageFormat, false, args);
        }

        /// <summary>
        /// Not set here; StartModeCanExecute requires it false and StopModeCanExecute requires it
        /// true.
        /// </summary>
        public bool Work { get; set; }

        public List<IAsModeCommand> AsCommands => _dataManager.AsCommands;


        public AutoSamplerModel LasModel
        {
            get { return _lasModel; }
            set { _lasModel = value; }
        }

        public LASModes Modes => _modes;

        /// <summary>
        /// Must be true, together with Work and a connected channel, for StopMode to act.
        /// </summary>
        public bool IsProgModeOn { get; set; }

        public LASUserModes ProgModes => _progModes;


        /// <summary>
        /// Encodes the command id, with parameter bytes when given, into the string form
        /// DataFromPanel accepts. A rejected command shows a popup and sends nothing.
        /// </summary>
        public void CommandToManager(CommandId id, byte[] parameters = null)
        {
            lock (_lockObj)
            {
                // Only Init may be sent while the connected device is not reported as this
                // sampler type, so initialization can still reach the device before the check is
                // able to pass.
                if (!IsCorrectDevice && id != CommandId.Init)
                {
                    MessageHelper.PopupMessage(Properties.Resources.Check_IncorrectDevice, null);
                    return;
                }
                LogInfo2File("LAS::CommandToManager::id => {0}", id);
                _dataManager.DataFromPanel(parameters == null
                    ? CommandHelper.CommandEncoderToString(id)
                    : CommandHelper.CommandEncoderToString(id, parameters));
            }
        }

        /// <summary>
        /// Creates a read-only info parameter named Version whose measured value is the version
        /// string from the command processor.
        /// </summary>
        internal void CreateParams(IPeripheralCommunication communication)
        {
            var ver = CreateParam(Properties.Resources.PluginName, "Version", "Version", ParamCategory.Info | ParamCategory.Read, 1);
            ver.Measured = _dataManager.CommandProcessor.Processing.VersionStr();
        }


        /// <summary>
        /// Configuration falls back in order: the stored one, then the model's existing one, then a
        /// new default, so the model always ends with a configuration.
        /// </summary>
        private void LoadSettings()
        {
            LASStorage.LoadMode(Modes, Communication.Master.Storage);
            LASStorage.LoadProgMode(ProgModes, Communication.Master.Storage);
            var config = LASStorage.LoadConfig(Communication.Master.Storage);
            _lasModel.Configuration = config ?? _lasModel.Configuration ?? new LASConfiguration();
        }

        /// <summary>
        /// Mirrors LoadSettings, so whatever is saved here is what the next construction loads.
        /// </summary>
        private void StorageOnSaving(IPeripheralStorage peripheralStorage)
        {
            LASStorage.SaveMode(Modes, peripheralStorage);
            LASStorage.SaveProgMode(ProgModes, peripheralStorage);
            LASStorage.SaveConfig(_lasModel.Configuration, Communication.Master.Storage);
        }

        /// <summary>
        /// True only while the channel is connected and the device's initialization data reports
        /// DeviceType equal to 1.
        /// </summary>
        internal bool IsCorrectDevice => Communication.Channel.IsConnected &&
                                         (_dataManager.CommandProcessor.Processing.AutoSamplerModel.Initialization
                                             .DeviceType == 1);


        /// <summary>
        /// Checks run only while the scheduler is busy. The vial range is inclusive: with Min 1 and
        /// Max 100, vials 0 and 101 throw, with the vial number passed as a message parameter. Both
        /// returned stages share the same settings object, and it is null when the settings are not
        /// LASSettings.
        /// </summary>
        public override IEnumerable<IPanelStage> GetStages(IPeripheralSettings settings)
        {
            if (Communication.Master.Scheduler.IsBusy)
            {
                if (!IsCorrectDevice)
                {
                    throw new PeripheryException(Properties.Resources.Check_IncorrectDevice);
                }
                if (settings.VialNumber < _lasModel.Configuration.MinVialNumber ||
                    settings.VialNumber > _lasModel.Configuration.MaxVialNumber)
                {
                    throw new PeripheryException(Properties.Resources.Check_IncorrectVialNumber)
                    {
                        Parameters = new[] {settings.VialNumber.ToString()}
                    };
                }
            }
            LogInfo2File("GetStages:settings='{0}'", settings);
            return new List<IPanelStage>
            {
                new LASStage(Properties.Resources.Stage_Sample_PreInjection, LASStageTypes.PreInjection)
                {
                    Settings = settings as LASSettings
                },
                new LASStage(Properties.Resources.Stage_Sample_PostInjection, LASStageTypes.PostInjection)
                {
                    Settings = settings as LASSettings
                }
            };
        }

        public override PeripheralStageExecutionResult Execute(IPanelStage stage)
        {
            return _communication.Execute(stage);
        }

        /// <summary>
        /// Runs a stored program mode by method id; StartMode calls it from a background task.
        /// </summary>
        public void ProgExecute(string methodId)
        {
            _communication.StartExecute(methodId);
        }

        public override void Start()
        {
            _communication.SetStart();
        }

        public override void Stop()
        {
            _communication.SetStop();
        }

        public override void Pause()
        {
            _communication.SetPause();
        }

        public override void Resume()
        {
            _communication.SetResume();
        }

        /// <summary>
        /// Detaches every handler this class attached in the constructor so the device can no
        /// longer receive storage or journal callbacks.
        /// </summary>
        public override void Dispose()
        {
            _communication.Dispose();
            _communication.OnJournalMessage -= CommunicationOnJournalMessage;
            Communication.Master.Storage.Saving -= StorageOnSaving;
            LasModel.Status.PropertyChanged -= UIStatus_PropertyChanged;
        }

        /// <summary>
        /// Snapshot of everything the UI edits. UploadMode also sends it back so the UI can reload
        /// after an upload.
        /// </summary>
        public override string GetSettings()
        {
            return
                SerializerHelper.ToJSONString<LASUISettings>(new LASUISettings
                {
                    Modes = Modes,
                    Configuration = LasModel.Configuration,
                    ProgModes = ProgModes,
                    Calibration = LasModel.Calibration,
                    Service = LasModel.Service,
                    WorkMode = this.WorkMode
                });
        }

        /// <summary>
        /// A JSON string that does not deserialize leaves everything unchanged. Collections are
        /// refilled in place rather than replaced, so observers of the existing instances keep
        /// working. A section missing from the JSON keeps its current value.
        /// </summary>
        public override void SetSettings(string settings)
        {
            var sets = SerializerHelper.FromJSONString<LASUISettings>(settings);
            if (sets == null)
            {
                return;
            }
            if (sets.Modes != null)
            {
                Modes.Clear();
                foreach (var mode in sets.Modes)
                {
                    Modes.Add(mode);
                }
            }
            if (sets.ProgModes != null)
            {
                ProgModes.Clear();
                foreach (var m in sets.ProgModes)
                {
                    ProgModes.Add(m);
                }
            }
            _lasModel.Configuration = sets.Configuration ?? _lasModel.Configuration;
            _lasModel.Calibration = sets.Calibration ?? LasModel.Calibration;
            _lasModel.Service = sets.Service ?? LasModel.Service;
        }

        /// <summary>
        /// Dispatches on the message id, reading fields from the dynamic Data payload. Ids without
        /// a case are ignored.
        /// </summary>
        public override void DataFromUI(string data)
        {
            var message = SerializerHelper.FromJSONString<LASUIData>(data);
            switch (message.Id)
            {
                    #region Modes

                case UICommand.AddMode:
                    AddMode();
                    break;

                case UICommand.DeleteMode:
                    dynamic removeModePar = message.Data;
                    RemoveMode(removeModePar);
                    break;

                case UICommand.StartProgMode:
                    dynamic startModePar = message.Data;
                    StartMode(startModePar);
                    break;

                case UICommand.StopProgMode:
                    StopMode();
                    break;

                case UICommand.DownloadMode:
                    dynamic downloadMode = message.Data;
                    // Casting the dynamic members gives the method id and the choice between
                    // standard and program modes.
                    var downloadModeId = (string) downloadMode.MethodId;
                    var downloadModeStandard = (bool) downloadMode.IsStandardMode;
                    DownloadMode(downloadModeId, downloadModeStandard);
                    break;

                case UICommand.UploadMode:
                    dynamic uploadMode = message.Data;
                    var uploadModeMethod = (string) uploadMode.Method;
                    var isUploadModeStandard = (bool) uploadMode.IsStandardMode;
                    UploadMode(uploadModeMethod, isUploadModeStandard);
                    break;

                    #endregion //Modes

                    #region CalibrationService

                // Only Id and Name are taken from the payload; SendCommand picks the action from
                // Id.
                case UICommand.SamplerCommand:
                    var param = new CalibrationUiData
                    {
                        Id = message.Data.Id,
                        Name = message.Data.Name
                    };
                    SendCommand(param);
                    break;

                // Replies with the device's initialization data as held in the model.
                case UICommand.Init:
                    DataToUI(new LASUIData {Id = UICommand.Init, Data = LasModel.Initialization});
                    break;

                    #endregion

                    #region ProgModes

                case UICommand.AddProgMode:
                    AddProgMode();
                    break;

                case UICommand.DeleteProgMode:
                    dynamic removeProgModePar = message.Data;
                    RemoveProgMode(removeProgModePar);
                    break;

                case UICommand.ModeCommands:
                    // The list of available program-mode commands comes from the data manager.
                    DataToUI(new LASUIData {Id = UICommand.ModeCommands, Data = AsCommands});
                    break;

                case UICommand.SetCommand:
                    // The payload is copied field by field into a typed object so
                    // ProgModeCommandHandler works without dynamic access.
                    var newData = new LasProgModeUiData
                    {
                        CommandId = message.Data.CommandId,
                        CommandName = message.Data.CommandName,
                        MethodId = message.Data.MethodId,
                        Operation = message.Data.Operation,
                        Position = new Position
                        {
                            NewId = message.Data.Position.NewId,
                            OldId = message.Data.Position.OldId
                        }
                    };
                    ProgModeCommandHandler(newData);
                    break;

                    #endregion //ProgModes
            }
        }

        internal virtual void DataToUI(LASUIData data)
        {
            // Wraps the typed message as JSON for the base class.
            base.DataToUI(SerializerHelper.ToJSONString<LASUIData>(data));
        }

        /// <summary>
        /// An unknown mode id sends no reply. Otherwise the reply carries the serialized mode and,
        /// as fJ, its name.
        /// </summary>
        private void DownloadMode(string modeId, bool standardMode)
        {
            string fJ;
            var json = standardMode
                ? DownloadingMode(Modes, modeId, out fJ)
                : DownloadingMode(ProgModes, modeId, out fJ);
            if (json == null) return;
            DataToUI(new LASUIData {Id = UICommand.DownloadMode, Data = new {json, fJ}});
        }

        /// <summary>
        /// Takes the first mode whose MethodId matches. The out value is the mode's name, not its
        /// id.
        /// </summary>
        private string DownloadingMode<T>(System.Collections.ObjectModel.ObservableCollection<T> modes, string modeId,
            out string id) where T : IMode
        {
            var mode = modes.FirstOrDefault(m => m.MethodId == modeId);
            if (mode == null)
            {
                id = null;
                return null;
            }
            id = mode.MethodName;
            return Serializer.SerializeToStrig(mode, null);
        }

        /// <summary>
        /// The JSON becomes a LASMode or a LasProgMode according to standardMode. The reply carries
        /// null on failure. On success it carries the full settings, the id the mode was stored
        /// under (new if it clashed) and the standardMode flag.
        /// </summary>
        private void UploadMode(string mode, bool standardMode)
        {
            IMode modeItem;
            if (standardMode)
            {
                var sMode = Serializer.DeserializeFromString<LASMode>(mode, null);
                modeItem = UploadingMode(Modes, sMode);
            }
            else
            {
                var lasProgMode = Serializer.DeserializeFromString<LasProgMode>(mode, null);
                modeItem = UploadingMode(ProgModes, lasProgMode);
            }
            if (modeItem == null)
            {
                DataToUI(new LASUIData {Id = UICommand.UploadMode, Data = null});
            }
            else
            {
                DataToUI(new LASUIData {Id = UICommand.UploadMode, Data = new {settings = GetSettings(), modeItem.MethodId, standardMode}});
            }
        }

        /// <summary>
        /// A mode whose id is already present gets a fresh id, so the existing mode keeps its id.
        /// Any exception during the add or the name check yields null.
        /// </summary>
        public T UploadingMode<T>(System.Collections.ObjectModel.ObservableCollection<T> modes, T mode) where T : IMode
        {
            try
            {
                if (modes.FirstOrDefault(m => m.MethodId == mode.MethodId) != null)
                {
                    mode.MethodId = BasePeripheryMethod.CreateID();
                }
                modes.Add(mode);
                MethodHelper.CheckMethodNames(modes);
                return mode;
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        /// <summary>
        /// Each new mode gets the default name, and the whole collection then goes through
        /// CheckMethodNames.
        /// </summary>
        private void AddMode()
        {
            Modes.Add(new LASMode
            {
                MethodName = Properties.Resources.DefaultModeName
            });
            MethodHelper.CheckMethodNames(Modes);
        }

        /// <summary>
        /// With fewer than two modes nothing is removed, so at least one mode always remains. An
        /// unknown id is ignored.
        /// </summary>
        private void RemoveMode(string modeId)
        {
            if (Modes.Count < 2)
            {
                return;
            }
            var item = Modes.FirstOrDefault(m => m.MethodId == modeId);
            if (item != null)
            {
                Modes.Remove(item);
            }
        }

        /// <summary>
        /// A program may start only when the scheduler is idle, the channel is connected, Work is
        /// false and the device stage is 0.
        /// </summary>
        private bool StartModeCanExecute()
        {
            if (SchedulerFlags.Instance.IsBusy || !Communication.Channel.IsConnected || Work ||
                LasModel.Status.DeviceStage != 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Start is sent on the calling thread and program execution runs on a pool task. With an
        /// empty method id the task does nothing, but Start has already been sent.
        /// </summary>
        private void StartMode(string methodId)
        {
            if (!StartModeCanExecute())
            {
                return;
            }

            Start();
            task = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                if (!String.IsNullOrEmpty(methodId)) ProgExecute(methodId);
            });
        }

        /// <summary>
        /// All three conditions must hold: Work, IsProgModeOn and a connected channel.
        /// </summary>
        private bool StopModeCanExecute()
        {
            if (Work && IsProgModeOn && Communication.Channel.IsConnected)
            {
                return true;
            }
            return false;
        }

        private void StopMode()
        {
            if (!StopModeCanExecute())
            {
                return;
            }
            // Blocks the caller until the background program run started by StartMode has
            // returned.
            Stop();
            task.Wait();
        }


        private void AddProgMode()
        {
            // Same naming rule as AddMode, applied to the program-mode collection.
            ProgModes.Add(new LasProgMode
            {
                MethodName = Properties.Resources.DefaultModeName
            });
            MethodHelper.CheckMethodNames(ProgModes);
        }

        private void RemoveProgMode(string modeId)
        {
            // As with standard modes, the last program mode can never be removed.
            if (ProgModes.Count < 2)
            {
                return;
            }
            var item = ProgModes.FirstOrDefault(m => m.MethodId == modeId);
            if (item != null)
            {
                ProgModes.Remove(item);
            }
        }

        /// <summary>
        /// Works on the program whose MethodId matches and ignores unknown programs. Add works only
        /// at top level: with commands [A,B,C] and NewId B the result is [A,new,B,C]. An empty
        /// NewId, an empty list or an id not found appends instead. Remove, Insert and Positioning
        /// first find the list, top-level or nested, that holds the target id.
        /// </summary>
        private void ProgModeCommandHandler(LasProgModeUiData data)
        {
            var program = ProgModes.FirstOrDefault(m => m.MethodId == data.MethodId);
            if (program == null) return;

            if (data.Operation == LasProgModeCommand.Add)
            {
                var newCommand = CreateModeCommand(data.CommandId, data.CommandName) as AsModeCommand;
                if (newCommand == null) return;
                if (String.IsNullOrEmpty(data.Position.NewId) || program.Commands.Count == 0)
                {
                    program.Commands.Add(newCommand);
                    return;
                }
                var indexCommand =
                    program.Commands.IndexOf(program.Commands.FirstOrDefault(c => c.Id == data.Position.NewId));
                if (indexCommand == -1)
                {
                    program.Commands.Add(newCommand);
                }
                else program.Commands.Insert(indexCommand, newCommand);
            }
            else if (data.Operation == LasProgModeCommand.Remove)
            {
                // Removes the command from whichever nested list directly contains NewId; nothing
                // changes when it is not found.
                var newSetOfCommands = FindCommands(program.Commands, data.Position.NewId);
                if (newSetOfCommands != null)
                    newSetOfCommands.Remove(newSetOfCommands.FirstOrDefault(c => c.Id == data.Position.NewId));
            }
            else if (data.Operation == LasProgModeCommand.Insert)
            {
                var setOfCommands = FindCommands(program.Commands, data.Position.NewId);
                var cycleCommand = setOfCommands?.FirstOrDefault(c => c.Id == data.Position.NewId);
                // A command is added into a loop only when the target is a RepeatCommand; any
                // other target is ignored.
                if (cycleCommand?.CommandId != AsModeCommandId.RepeatCommand) return;
                var newCommand = CreateModeCommand(data.CommandId, data.CommandName) as AsModeCommand;
                if (newCommand == null) return;
                // The new command is appended at the end of the loop's own elements.
                cycleCommand.ModeElements.Add(newCommand);
            }
            else if (data.Operation == LasProgModeCommand.Positioning)
            {
                // Both ids are looked up in the list that holds OldId. If NewId sits in another
                // list its index is -1 and nothing moves. With [A,B,C], OldId A and NewId C,
                // Move(0,2) gives [B,C,A].
                var setOfCommands = FindCommands(program.Commands, data.Position.OldId);
                int burIndexOldId =
                    setOfCommands.IndexOf(setOfCommands.FirstOrDefault(c => c.Id == data.Position.OldId));
                int burIndexNewId =
                    setOfCommands.IndexOf(setOfCommands.FirstOrDefault(c => c.Id == data.Position.NewId));
                if (burIndexOldId != -1 && burIndexNewId != -1)
                {
                    setOfCommands.Move(burIndexOldId, burIndexNewId);
                }
            }
        }

        /// <summary>
        /// Depth-first search. It returns the list that directly holds the id, checking the current
        /// list before descending into each command's ModeElements in order, or null when the id
        /// occurs nowhere.
        /// </summary>
        private AsModeCommands FindCommands(AsModeCommands commands, string id)
        {
            if (commands.Contains(commands.FirstOrDefault(c => c.Id == id)))
                return commands;
            foreach (var com in commands)
            {
                if (com.ModeElements.Count > 0)
                {
                    var found = FindCommands(com.ModeElements, id);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }


        /// <summary>
        /// An empty name yields null. The type is found by the enum member's name in the Helpers
        /// namespace of the assembly that defines AsModeCommand. Each instance gets a new GUID
        /// string as its id.
        /// </summary>
        private IAsModeCommand CreateModeCommand(AsModeCommandId commandId, string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                return null;
            }
            string command = Enum.GetName(typeof (AsModeCommandId), commandId);
            var type =
                GetType(typeof (AsModeCommand), "Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers." + command);
            if (type == null) return null;
            return GetAsModeCommandInstance(type, name, Guid.NewGuid().ToString());
        }

        private IAsModeCommand GetAsModeCommandInstance(Type type, string name, string id)
        {
            // The type needs a constructor taking name and id strings in that order, or
            // Activator.CreateInstance throws.
            return (IAsModeCommand)Activator.CreateInstance(type, name, id);
        }

        private Type GetType(Type tp, string strFullyQualifiedName)
        {
            Assembly asm = Assembly.GetAssembly(tp);
            return asm?.GetType(strFullyQualifiedName);
        }


        // Service

        private void RunTest()
        {
            // Counters are reset before the test is started.
            CommandToManager(CommandId.ResetCounters);
            var serviceData = LasModel.Service;
            if (serviceData == null) return;
            // The byte order is service mode, motor test, valve test, light test.
            byte[] testBytes = {serviceData.ServiceMode, serviceData.MotorTest, serviceData.ValveTest, serviceData.LightTest};
            CommandToManager(CommandId.RunTest, testBytes);
        }


        //Calibration
        private void SendCommand(ICalibrationUiData data)
        {
            // Tap positions go straight to the device, mode ids go through ModeChange, and
            // calibration uses the button name. Other ids are ignored.
            switch (data.Id)
            {
                case CommandId.TapAPosition:
                case CommandId.TapBPosition:
                {
                    SetTapPosition(data.Id);
                    break;
                }
                case CommandId.ServiceMode:
                case CommandId.WorkMode:
                {
                    ModeChange(data.Id);
                    break;
                }
                case CommandId.Calibration:
                {
                    CalibrationHandler(data.Name);
                    break;
                }
                case CommandId.RunTest:
                {
                    RunTest();
                    break;
                }
            }
        }

        private void SetTapPosition(CommandId command)
        {
            CommandToManager(command);
        }

        private void ModeChange(CommandId commandId)
        {
            if (commandId == CommandId.ServiceMode)
            {
                // Service mode sets WorkMode to false and work mode sets
                // it to true before the command is sent.
                WorkMode = false;
                CommandToManager(CommandId.ServiceMode);
            }
            else if (commandId == CommandId.WorkMode)
            {
                WorkMode = true;
                CommandToManager(CommandId.WorkMode);
            }
        }


        /// <summary>
        /// The button name selects the step. Save sets stage 1 and Cancel stage 2 before sending.
        /// Moves set direction 1 (Left), 2 (Right), 3 (Down) or 4 (Up), send it, then reset it to 0
        /// so later sends carry no movement. Unknown names do nothing.
        /// </summary>
        private void CalibrationHandler(string commandName)
        {
            var calibration = LasModel.Calibration;
            switch (commandName)
            {
                case "Start":
                    PrepareCalibrationDataAndSend();
                    calibration.CalibrationStarted = true;
                    break;

                case "Save":
                    calibration.CalibrationStage = 1;
                    PrepareCalibrationDataAndSend();
                    calibration.CalibrationStarted = false;
                    break;

                case "Cancel":
                    calibration.CalibrationStage = 2;
                    PrepareCalibrationDataAndSend();
                    calibration.CalibrationStarted = false;
                    break;

                case "Left":
                    calibration.MotionDirection = 1;
                    PrepareCalibrationDataAndSend();
                    calibration.MotionDirection = 0;
                    break;

                case "Down":
                    calibration.MotionDirection = 3;
                    PrepareCalibrationDataAndSend();
                    calibration.MotionDirection = 0;
                    break;

                case "Right":
                    calibration.MotionDirection = 2;
                    PrepareCalibrationDataAndSend();
                    calibration.MotionDirection = 0;
                    break;

                case "Up":
                    calibration.MotionDirection = 4;
                    PrepareCalibrationDataAndSend();
                    calibration.MotionDirection = 0;
                    break;
            }
        }

        private void PrepareCalibrationDataAndSend()
        {
            var calibration = LasModel.Calibration;
            // The byte order is stage, direction, step number, read from the model at the time of
            // the call.
            byte[] calibrationBytes = {calibration.CalibrationStage, calibration.MotionDirection, calibration.StepNumber};
            CommandToManager(CommandId.Calibration, calibrationBytes);
        }


        public void SubscribeToServiceParameters()
        {
            // The handler only chooses the message type; the data sent is read from the model.
            _dataManager.CommandProcessor.Processing.OnServiceData += Processing_OnServiceData;
        }

        /// <summary>
        /// The argument's type picks whether diagnostics or service data is pushed; other types are
        /// ignored.
        /// </summary>
        private void Processing_OnServiceData(object obj)
        {
            if (obj is LASDiagnosticsResult)
            {
                DataToUI(new LASUIData {Id = UICommand.Diagnostics, Data = LasModel.DiagnosticResults});
            }
            else if (obj is LASService)
            {
                DataToUI(new LASUIData {Id = UICommand.Service, Data = LasModel.Service});
            }
        }

        /// <summary>
        /// Removing first means repeated calls leave at most one subscription, and false only
        /// unsubscribes.
        /// </summary>
        public void SubscribeToStatus(bool flag = true)
        {
            LasModel.Status.PropertyChanged -= Status_PropertyChanged;
            if (flag)
            {
                LasModel.Status.PropertyChanged += Status_PropertyChanged;
            }
        }

        private void Status_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only stage changes matter here; they drive DeviceState.
            if (e.PropertyName == "DeviceStage")
            {
                var lasStatus = sender as LASStatus;
                if (lasStatus != null)
                {
                    UpdatePeripheralBusyStatus(lasStatus);
                }
            }
        }

        private void UIStatus_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Either a stage change or an error change pushes the whole status object to the UI.
            if (e.PropertyName == "DeviceStage" || e.PropertyName == "DeviceError")
            {
                var status = sender as LASStatus;
                if (status != null) DataToUI(new LASUIData { Id = UICommand.Status, Data = status });
            }
        }

        private bool _isBusy;

        public bool IsBusy
        {
            get { return _isBusy; }
            // Only code in this assembly can change it, and each set raises a property change even
            // when the value is the same.
            internal set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        private string _deviceState;

        public string DeviceState
        {
            get { return _deviceState; }
            set
            {
                _deviceState = value;
                OnPropertyChanged("DeviceState");
            }
        }

        internal void ClearDeviceState()
        {
            DeviceState = "";
        }

        /// <summary>
        /// Last stage seen. It starts at 0, so repeated notifications for the same stage are
        /// skipped.
        /// </summary>
        private int _deviceStage;

        private void UpdatePeripheralBusyStatus(LASStatus status)
        {
            if (_deviceStage == status.DeviceStage) return;
            _deviceStage = status.DeviceStage;
            // Stage 0 clears the text. Any other stage takes its MethodStage description as a
            // resource key, and a missing description shows "Unknown stage!". A key absent from
            // the resources makes GetString return null.
            if (_deviceStage == 0)
            {
                ClearDeviceState();
            }
            else
            {
                var txt = EnumHandler.GetDescription((MethodStage) _deviceStage);
                DeviceState = txt == null ? "Unknown stage!" : Properties.Resources.ResourceManager.GetString(txt);
            }
        }
        public IEnumerable<Param> GetModeConfig()
        {
                return GetParams();
        }

        /// <summary>
        /// Each Mode or Config descriptor is matched by reflection to a property of the same name.
        /// A category equal to neither, a missing property or a null value drops the parameter. The
        /// query is lazy, so values are read when the result is enumerated.
        /// </summary>
        private IEnumerable<Param> GetParams()
        {
            return _instrument.GetParamsByCategory(ParamCategory.Mode | ParamCategory.Config)
                .Select(param =>
                {
                    var box = new Param(param.Id.DeviceId, 1, param.Id.ParamId, param, null);
                    object value = null;
                    // Config parameters are read from the configuration, and mode parameters
                    // from the current mode, by property name equal to the parameter id.
                    if (box.Info.Category == ParamCategory.Config)
                    {
                        value = _lasModel.Configuration.GetType()
                            .GetProperty(box.Id.ParamId)
                            ?.GetValue(_lasModel.Configuration, null);
                    }
                    else if (box.Info.Category == ParamCategory.Mode)
                    {
                        value = LasModel.Mode.GetType().GetProperty(box.Id.ParamId)?.GetValue(LasModel.Mode, null);
                    }
                    if (value == null)
                    {
                        return null;
                    }
                    box.Assigned = value;

                    return box;
                })
                .Where(p => p != null);
        }

        public override string ToString()
        {
            return $"LAS({Id})";
        }

        public IEnumerable<IPanelStage> GetPreStages(IPeripheralSettings settings)
        {
            // As in GetStages, the device-type check applies only while the scheduler is busy.
            if (Communication.Master.Scheduler.IsBusy && !IsCorrectDevice)
            {
                throw new PeripheryException(Properties.Resources.Check_IncorrectDevice);
            }
            LogInfo2File("GetPreStages:settings='{0}'", settings);
            var laSsettings = settings as LASSettings;
            // A washing stage is added only when Preparation is enabled and the run is not in
            // program mode.
            if (LasModel.Configuration.Preparation && !laSsettings.LasModeState.IsProgMode)
            {
                return new IPanelStage[]
                {
                    new LASStage(Properties.Resources.Stage_Washing, LASStageTypes.Washing)
                    {
                        Settings = laSsettings
                    }
                };
            }
            return Enumerable.Empty<IPanelStage>();
        }

        /// <summary>
        /// Two parallel analyses only when Preparation is enabled, the same flag that lets
        /// GetPreStages add a washing stage; otherwise one.
        /// </summary>
        public int MaxParallelsCount => LasModel.Configuration.Preparation ? 2 : 1;
    }
}
