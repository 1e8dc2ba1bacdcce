/*
 * Links a panel to the autosampler. Panel strings shorter than the length limit are decoded as
 * commands and handled on a background task. Longer strings are deserialized into the shared
 * AutoSamplerModel unless an external model was supplied, and DataToPanel serializes that model
 * back. Some commands enqueue one frame built by CommandProcessor.Processing; others run step
 * sequences (method, pre-sample washing, programmed method) that call CommandProcessor in order
 * and stop at the first step returning false. Sequences report progress by writing
 * Status.DeviceStage, and completed runs end in PostMethodOperation. Programmed methods walk
 * nested AsModeCommands recursively, with _cyclesNums and _incloseDeep holding each level's repeat
 * count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2
{
    /// <summary>
    /// Отвечает за обмен данными с панелью и выполнение команд автосэмплера.
    /// </summary>
    public class DataManager
    {
        #region Variables
        /// <summary>
        /// Every model read and write in this class goes through
        /// CommandProcessor.Processing.AutoSamplerModel, so the constructor must set that model
        /// before any panel data arrives.
        /// </summary>
        public readonly CommandProcessor CommandProcessor;
        /// <summary>
        /// True when the caller supplied its own model; DataFromPanel then does not deserialize
        /// long panel strings into it.
        /// </summary>
        private readonly bool _isExternalStorage;
        /// <summary>
        /// Only copied into Processing.IsInternalProtocolbuilder by the constructor; nothing else
        /// in this class reads it.
        /// </summary>
        private readonly bool _isInternalProtocolBuilder;     
        /// <remarks>
        /// Строки короче этой длины считаются командами панели.
        /// </remarks>
        private int commandLengthLimit = 20;
        /// <summary>
        /// Список команд для режима <see cref="LASMode" />.
        /// </summary>
        public List<IAsModeCommand> AsCommands = new List<IAsModeCommand>();
        /// <summary>
        /// Циклы AsModeCommand'ов 
        /// </summary>
        private readonly List<byte> _cyclesNums = new List<byte> { 1 };
        
        /// <summary>
        /// Глубина вложенности <see cref="AsModeCommandId.RepeatCommand" />.
        /// Изменяется при рекурсивном вызове <see cref="ModeCommandHandler" />.
        /// </summary>
        private byte _incloseDeep = 0;
        /// <summary>
        /// Содержит тип объекта, к которому производится доступ.
        /// Изменяется при выполнении <see cref="AsModeCommandId.SyringePositioningCommand" />.
        /// </summary>
        private SyringeDestinationType _destination;
        /// <summary>
        /// Делегат обработчика входящих данных.
        /// </summary>
        /// <param name="command">Строка входящей команды.</param>
        public delegate void DataHandler(string command);
        /// <summary>
        /// Событие, генерирующееся при получении новых данных.
        /// </summary>
        public event DataHandler PanelCommandHandler;
        #endregion
        #region Constructors
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DataManager"/>.
        /// </summary>
        /// <param name="model">Экземпляр класса, содержащего данные об автосэмплере.</param>
        public DataManager(AutoSamplerModel model = null, bool isInternalProtocolBuilder = false)
        {
            // Fills AsCommands before the processor exists; it needs only the enum, not the model.
            Commands();

            // A supplied model counts as external storage even though it is still handed to the
            // processor below.
            if (model != null) _isExternalStorage = true;
            _isInternalProtocolBuilder = isInternalProtocolBuilder;

            // The processor gets either the caller's model or a fresh AutoSamplerModel, so
            // Processing.AutoSamplerModel is not null after construction.
            CommandProcessor = new CommandProcessor
            {
                Processing =
                {
                    IsInternalProtocolbuilder = _isInternalProtocolBuilder,
                    AutoSamplerModel = model ?? new AutoSamplerModel()
                }
            };
        
			// Makes CommandHandler a subscriber, so DataFromPanel dispatches short strings to it;
			// other code may also subscribe because the event is public.
			PanelCommandHandler += CommandHandler;
        }

        ~DataManager()
        {
            // Detaches CommandHandler when the instance is finalized.
            PanelCommandHandler -= CommandHandler;
        }

        #endregion
        #region Methods
        /// <summary>
        /// Инициализирует список комманд для режима <see cref="LASMode" />.
        /// </summary>
        public void Commands()
        {
            // Each call appends one entry per AsModeCommandId name, so a second call would add a
            // second copy of every entry.
            foreach (var commandName in Enum.GetNames(typeof(AsModeCommandId)))
            {
                // Converts the name back to its enum value so the description and CommandId can be
                // taken from it.
                var commandId = (AsModeCommandId)Enum.Parse(typeof(AsModeCommandId), commandName, true);
                var command = new AsModeCommand(EnumHandler.GetDescription(commandId), "")
                {
                    CommandId = commandId,
                };
                AsCommands.Add(command);
            }
        }

        /// <param name="str">Входящая строка.</param>
        public bool DataFromPanel(string str)
        {
            // The same lock is taken in DataToPanel, so serializing the model never overlaps with
            // deserializing into it here.
            lock (this)
            { 
                // With the limit of 20, a 19-character string is treated as a command and a
                // 20-character string as model data.
                if (str.Length < commandLengthLimit)
                {
                    if((PanelCommandHandler) != null)
                        Task.Factory.StartNew(
                            () => 
                            { 
								// Runs on a pool thread, outside the lock, so long sequences such
								// as RunMethod do not block further panel input; the call returns
								// true before the command has run.
								PanelCommandHandler(str);
                            }
                        );
                    return true;
                }

                // With an external model, long strings are ignored and the method reports false
                // just as it does after deserializing.
                if (_isExternalStorage) return false;

                // The filter returns false for the Initialization, DiagnosticResults and Status
                // parts of the model and true for every other part.
                CommandProcessor.Processing.AutoSamplerModel.Deserialize(str, part =>
                    part != CommandProcessor.Processing.AutoSamplerModel.Initialization &&
                    part != CommandProcessor.Processing.AutoSamplerModel.DiagnosticResults &&
                    part != CommandProcessor.Processing.AutoSamplerModel.Status);

                return false;
            }
        }

        /// <param name="command">Указывает команду.</param>
        private void CommandHandler(String command)
        { 
            // The decoded bytes start with the command id; some cases read the bytes after it as
            // payload.
            var input = CommandHelper.CommandDecoder(command);
            var commandid = (CommandId)input[0];
            // The enum name serves as the label of each enqueued CommandStructure; it is null for
            // an id the enum does not define, and such ids match no case below.
            var label = Enum.GetName(typeof(CommandId), commandid);

            switch (commandid)
            {
                case CommandId.RunMethod:
                    CommandProcessor.methodState = MethodFlowState.Run;
                    RunMethod();
                    break;
                case CommandId.Washing:
                    CommandProcessor.methodState = MethodFlowState.Preparation;
                    RunPreSampleWashing();
                    // With sampling enabled, the closing sequence moves the carriage to the vial
                    // in Mode.VialNumber instead of home.
                    if (CommandProcessor.Processing.AutoSamplerModel.Mode.CheckSampling)
                    {
                        PostMethodOperation(() =>
                        {
                            // The return only leaves this lambda; PostMethodOperation still goes
                            // on to its standby step whether or not preparation or Controller
                            // succeeded here.
                            if (!CommandProcessor.CommandPreparing(SamplerStateId.CarriageMovementToVial)) return;
                            CommandProcessor.CarriageMovementCommand(CommandProcessor.Processing.AutoSamplerModel.Mode.VialNumber);
                            CommandProcessor.Controller("PreSampleWashing : CarriageMovementCommand -> Vial = " + CommandProcessor.Processing.AutoSamplerModel.Mode.VialNumber);
                        });
                    }
                    else
                    {
                        PostMethodOperation();
                    }
                    break;
                case CommandId.Pause:
                    CommandProcessor.methodState = MethodFlowState.Pause;
                    break;
                case CommandId.Resume:
                    CommandProcessor.methodState = MethodFlowState.Resume;
                    break;
                case CommandId.Start:
                    CommandProcessor.methodState = MethodFlowState.Start;
                    break;
                case CommandId.Stop:

                    // PostMethodOperation runs before the state becomes Stop, and only when
                    // washing preparation was active at stage 0.
                    if (CommandProcessor.methodState == MethodFlowState.Preparation &&
                        CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage == 0)
                        PostMethodOperation();

                    CommandProcessor.methodState = MethodFlowState.Stop;
                    break;
                case CommandId.Calibration:
                    // When the decoded input has three or more bytes, every byte after the id
                    // becomes the calibration payload.
                    var commandparts = new List<byte>();
                    if (input.Length >= 3)
                        commandparts.AddRange(input);
                    commandparts.RemoveAt(0);
                    var frame1 = CommandProcessor.Processing.CalibrationFrameBuilder(commandparts.ToArray());
                    CommandProcessor.EnqueueCommand(new CommandStructure(frame1, label));
                    break;
                case CommandId.ServiceMode:
                case CommandId.WorkMode:
                case CommandId.TapAPosition:
                    // These commands need no payload; the frame is built from the id byte alone.
                    var frame2 = CommandProcessor.Processing.CommandFrameBuilder(input[0]);
                    CommandProcessor.EnqueueCommand(new CommandStructure(frame2, label));
                    break;

                case CommandId.Diagnostics:
                    var diagframe = CommandProcessor.Processing.DiagnosticsFrameBuilder();
                    CommandProcessor.EnqueueCommand(new CommandStructure(diagframe, label));
                    break;

                case CommandId.TapBPosition:
                    var frame4 = CommandProcessor.Processing.CommandFrameBuilder(input[0]);
                    CommandProcessor.EnqueueCommand(new CommandStructure(frame4, label));
                    break;

                case CommandId.RunTest:
                    // Every byte after the id is passed to TestFrameBuilder as the test payload.
                    var testticks = new List<byte>();
                    testticks.AddRange(input);
                    testticks.RemoveAt(0);
                    var frame5 = CommandProcessor.Processing.TestFrameBuilder(testticks.ToArray());
                    CommandProcessor.EnqueueCommand(new CommandStructure(frame5, label));
                    break;
                // Sets Run before the programmed sequence starts, as the RunMethod case does for
                // the standard method.
                case CommandId.RunProgMethod:
                    CommandProcessor.methodState = MethodFlowState.Run;
                    ProgPacketManager();
                    break;
                case CommandId.Init:
                    var initframe = CommandProcessor.Processing.InfoRequestFrameBuilder();
                    CommandProcessor.EnqueueCommand(new CommandStructure(initframe, label));
                    break;
                case CommandId.UpdateConfig:
                    SendConfiguration();
                    break;
                case CommandId.Reset:
                    CommandProcessor.ResetSamplerCommand();
                    // The stage is cleared here without running PostMethodOperation.
                    CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 0;
                    break;
                case CommandId.ResetCounters:
                    // Accepted but has no action in this class.
                    break;
            }
        }

        /// <returns>Возвращает строку сериализованной модели <see cref="AutoSamplerModel"/>.</returns>
        public String DataToPanel()
        {
            // Holds the lock shared with DataFromPanel so the panel never reads a partly
            // deserialized model.
            lock (this)
            {
                return CommandProcessor.Processing.AutoSamplerModel.Serialize();
            }
        }

        /// <summary>
        /// Отправляет команду на загрузку конфигурации.
        /// </summary>
        private void SendConfiguration()
        {
            // The frame is built from the model at call time, so later model changes need another
            // call.
            var frame = CommandProcessor.Processing.ConfigurationFrameBuilder();
            CommandProcessor.EnqueueCommand(new CommandStructure(frame, "Configuration"));
        }

        /// <summary>
        /// Запускает метод <see cref="RunMethod"/>.
        /// </summary>
        private void RunMethod()
        {
            // When Preparation is false, RunPreSampleWashing sends the configuration itself; when
            // true, only the configuration is sent. RunPreSampleWashing returns nothing, so the
            // method goes on after it whatever its steps returned.
            if (!CommandProcessor.Processing.AutoSamplerModel.Configuration.Preparation)
                RunPreSampleWashing(); // Running RunPreSampleWashing() only when Configuration.Preparation == false
            else // Or updating configuration
                SendConfiguration();

            // Each step below sets DeviceStage before calling the processor; a false result
            // returns at once, leaving that stage set and skipping PostMethodOperation.
            if (CommandProcessor.Processing.AutoSamplerModel.Mode.Dilution)
            {
                CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 5;
                if (!CommandProcessor.Dilution()) return;
            }

            if (CommandProcessor.Processing.AutoSamplerModel.Mode.Derivatization)
            {
                CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 6;
                if (!CommandProcessor.Derivatization()) return;
            }

            // Loop choice: partial loop filling selects partial sampling; otherwise a loop smaller
            // than the sample volume selects full loop sampling, and any other case falls back to
            // partial sampling. Example: IsPartialLoopFilling false and IsLoopLessSampleVolume
            // true run FullLoopSampling then FullLoopInjection at stages 7 and 8.
            if (CommandProcessor.Processing.AutoSamplerModel.Mode.CheckSampling)
            {
                if (CommandProcessor.IsPartialLoopFilling())
                {
                    CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 7;
                    if (!CommandProcessor.PartialLoopSampling()) return;

                    CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 8;
                    if (!CommandProcessor.PartialLoopInjection()) return;
                }
                else
                {
                    // Reached only when partial filling is off, so this check always holds here.
                    if (!CommandProcessor.IsPartialLoopFilling())
                    {
                        if (CommandProcessor.IsLoopLessSampleVolume())
                        {
                            CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 7;
                            if (!CommandProcessor.FullLoopSampling()) return;

                            CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 8;
                            if (!CommandProcessor.FullLoopInjection()) return;
                        }
                        else
                        {
                            if (!CommandProcessor.IsLoopLessSampleVolume())
                            {
                                CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 7;
                                if (!CommandProcessor.PartialLoopSampling()) return;

                                CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 8;
                                if (!CommandProcessor.PartialLoopInjection()) return;
                            }
                        }
                    }
                }
            }

            // Post-dose washes run in fixed order: port, injection port, then solvent in vial,
            // each with its repeat count from Mode.
            if (CommandProcessor.Processing.AutoSamplerModel.Mode.CheckWashingPortAfterDose)
            {
                CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 2;
                if (!CommandProcessor.PortWashing(CommandProcessor.Processing.AutoSamplerModel.Mode.WashingPortAfterDoseNumber)) return;
            }

            if (CommandProcessor.Processing.AutoSamplerModel.Mode.CheckWashingInjectionPortAfterDose)
            {
                CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 3;
                if (!CommandProcessor.InjectionPortWashing(CommandProcessor.Processing.AutoSamplerModel.Mode.WashingInjectionPortAfterDoseNumber)) return;
            }

            if (CommandProcessor.Processing.AutoSamplerModel.Mode.CheckSolventWashingInVialAfterDose)
            {
                CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 4;
                if (!CommandProcessor.AdditionalSolventWashing(CommandProcessor.Processing.AutoSamplerModel.Mode.SolventWashingInVialAfterDoseNumber)) return;
            }

            // Reached only when every enabled step returned true.
            PostMethodOperation();
        }

        /// <summary>
        /// Sends the configuration, then runs the enabled pre-dose washes in the same port,
        /// injection port, vial order as the post-dose ones, stopping at the first false result.
        /// </summary>
        private void RunPreSampleWashing()
        {
            SendConfiguration();

            if (CommandProcessor.Processing.AutoSamplerModel.Mode.CheckWashingPortBeforeDose)
            {
                CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 2;
                if (!CommandProcessor.PortWashing(CommandProcessor.Processing.AutoSamplerModel.Mode.WashingPortBeforeDoseNumber)) return;
            }

            if (CommandProcessor.Processing.AutoSamplerModel.Mode.CheckWashingInjectionPortBeforeDose)
            {
                CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 3;
                if (!CommandProcessor.InjectionPortWashing(CommandProcessor.Processing.AutoSamplerModel.Mode.WashingInjectionPortBeforeDoseNumber)) return;
            }

            if (CommandProcessor.Processing.AutoSamplerModel.Mode.CheckSolventWashingInVialBeforeDose)
            {
                CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 4;
                if (!CommandProcessor.AdditionalSolventWashing(CommandProcessor.Processing.AutoSamplerModel.Mode.SolventWashingInVialBeforeDoseNumber)) return;
            }
        }

        private void PostMethodOperation(Action positioning = null)
        {
            // Stage 12 skips all movement: the stage is cleared, OperationFlag is reset and
            // nothing is sent to the device.
            if (CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage == 12)
            {
                CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 0;
                CommandProcessor.Processing.AutoSamplerModel.Status.OperationFlag = false;
                return;
            }

            // Each move is guarded twice: CommandPreparing must accept the target state before the
            // command, and Controller must confirm it after; either failing returns with
            // DeviceStage left as it was.
            if (!CommandProcessor.CommandPreparing(SamplerStateId.NeedleSyncUpMovement)) return;
            CommandProcessor.NeedleSyncUpMovementCommand();
            if (!CommandProcessor.Controller("NeedleSyncUpMovementCommand")) return;

            // A caller-supplied positioning replaces the home move; its outcome cannot stop the
            // steps that follow.
            if (positioning != null) positioning();
            else
            {
                if (!CommandProcessor.CommandPreparing(SamplerStateId.CarriageMovementToHome)) return;
                CommandProcessor.CarriageMovementCommand(); // Return the carriage to the initial position
                if (!CommandProcessor.Controller("CarriageMovementCommand -> Home")) return;
            }

            // Standby and FinishMethod close the run after the needle is up and the carriage is
            // placed.
            if (!CommandProcessor.CommandPreparing(SamplerStateId.Standby)) return;
            CommandProcessor.FinishMethod();
            if (!CommandProcessor.Controller("FinishMethod")) return;

            // Cleared only after every step succeeded, so a non-zero stage after a run shows where
            // it stopped.
            CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 0;
        }

        /// <summary>
        /// Наполняет список <see cref="CommandStructure" /> для последующего выполнения.
        /// </summary>
        private void ProgPacketManager()
        {
            SendConfiguration();

            // A null command list returns right after the configuration is sent, with no sink rest
            // and no PostMethodOperation.
            var modeProg = CommandProcessor.Processing.AutoSamplerModel.ProgMode;
            if (modeProg.Commands == null)
                return;
            ModeCommandHandler(modeProg.Commands);

            // Runs even if ModeCommandHandler stopped early on a failed step, since that method
            // reports no result.
            CommandProcessor.RestSink();
            PostMethodOperation();
        }

        /// <summary>
        /// Выполняет заданную в <see cref="Commands" /> последовательность действий.
        /// </summary>
        private void ModeCommandHandler(AsModeCommands commands)
        {
            // A fresh LASMode per call, so volumes set at one nesting level are not seen inside a
            // nested RepeatCommand.
            var modeInfo = new LASMode();
            
            try
            {
            // The base entry 1 makes the top level run once; a nested level runs the count its
            // RepeatCommand pushed. Example: a RepeatCommand with Cycles 3 holding two elements
            // makes _cyclesNums {1, 3} and depth 1, runs six steps, then the finally pops back to
            // {1} and depth 0.
            for (var i = 0; i < _cyclesNums[_incloseDeep]; i++)
            {
                for (var j = 0; j < commands.Count; j++)
                {
                    // An exception thrown while handling one element is caught below and the loop
                    // moves on to the next element.
                    try
                    {
                        var command = commands[j];
                        var model = CommandProcessor.Processing.AutoSamplerModel;
                        switch (command.CommandId)
                        {
                            // Pushes the repeat count and raises the depth before recursing; the
                            // nested call's finally undoes both.
                            case AsModeCommandId.RepeatCommand:
                                _cyclesNums.Add(command.Cycles);
                                _incloseDeep++;
                                ModeCommandHandler(command.ModeElements);
                                break;
                            case AsModeCommandId.InjectionPortWashingCommand:
                                CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 3;
                                // Only the first parameter with this name is used; the same lookup
                                // pattern is used by every case below.
                                var volume = command.Parameters.FirstOrDefault(parameter => parameter.Name == "Mode_WashingVolume").Value;
                                modeInfo.WashingVolume = (UInt16)volume;
                                // A failed step returns only from this level. An enclosing
                                // RepeatCommand keeps going with its next element, and this
                                // level's entry in _cyclesNums is still popped.
                                if (!CommandProcessor.InjectionPortWashing(1, modeInfo)) return;
                                break;
                            case AsModeCommandId.IntakeCommand:
                                CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 8;
                                var sampleVolume = command.Parameters.FirstOrDefault(parameter => parameter.Name == "Mode_SampleVolume").Value;
                                modeInfo.SampleVolume = sampleVolume;
                                // Uses the destination chosen by the most recent
                                // SyringePositioningCommand, which may come from an earlier level
                                // or an earlier run since _destination is a field.
                                if (!CommandProcessor.Intake(_destination, sampleVolume, modeInfo)) return;
                                break;
                            case AsModeCommandId.OuttakeCommand:
                                CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 7;
                                var sampleVol = command.Parameters.FirstOrDefault(parameter => parameter.Name == "Mode_SampleVolume").Value;
                                var air = command.Parameters.FirstOrDefault(parameter => parameter.Name == "Configuration_AirSegment").Value;
                                var emptyvolume = command.Parameters.FirstOrDefault(parameter => parameter.Name == "Configuration_EmptyVolume").Value;
                                var additionalVolume = command.Parameters.FirstOrDefault(parameter => parameter.Name == "Configuration_AdditionalVolume").Value;
                                if (!CommandProcessor.Outtake(_destination, air, sampleVol, emptyvolume, additionalVolume)) return;
                                break;
                            case AsModeCommandId.SolventWashingInVialCommand:
                                CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 4;
                                var solventWashingVolume = command.Parameters.FirstOrDefault(parameter => parameter.Name == "Mode_WashingVolume").Value;
                                var solventvialnumber = command.Parameters.FirstOrDefault(parameter => parameter.Name == "Mode_SolventVialNumber").Value;
                                modeInfo.SolventVialNumber = (byte)solventvialnumber;
                                modeInfo.WashingVolume = (ushort)solventWashingVolume;
                                if (!CommandProcessor.AdditionalSolventWashing(1, modeInfo)) return;
                                break;
                            case AsModeCommandId.SyringePositioningCommand:
                                CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 14;
                                var position = (Int32) command.Parameters.FirstOrDefault(parameter => parameter.Name == "Position").Value;
                                var response = CommandProcessor.CarriagePositioning(position);
                                // A failed positioning stops this level without changing
                                // _destination.
                                if (response.Item1 == false) return;
                                // A null destination from the processor keeps the previous one, so
                                // later intake and outtake still target the last known object.
                                _destination = response.Item2 ?? _destination;

                                break;

                            case AsModeCommandId.WashingInPortCommand:
                                CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 2;
                                var portWashingVolume = command.Parameters.FirstOrDefault(parameter => parameter.Name == "Mode_WashingVolume").Value;
                                modeInfo.WashingVolume = (UInt16)portWashingVolume;
                                if (!CommandProcessor.PortWashing(1, modeInfo)) return;
                                break;
                            case AsModeCommandId.TurnTapCommand:
                                CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 13;
                                var taptype = (byte)command.Parameters.FirstOrDefault(parameter => parameter.Name == "Mode_TapPosition").Value;
                                if (!CommandProcessor.SwitchTap(taptype)) return;
                                break;
                            case AsModeCommandId.DelayCommand:
                                var interval = (byte)command.Parameters.FirstOrDefault(parameter => parameter.Name == "Common_Delay").Value;
                                if (!CommandProcessor.DelayCommand(interval)) return;
                                break;
                            case AsModeCommandId.StartAnalysisCommand:
                                CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 1;
                                // Blocks this thread for two seconds between stage 1 and stage 11;
                                // no device command is sent for this step.
                                System.Threading.Thread.Sleep(2000);
                                CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 11;
                                break;
                            case AsModeCommandId.SinkCommand:
                                CommandProcessor.Processing.AutoSamplerModel.Status.DeviceStage = 15;
                                if (!CommandProcessor.SampleSinkCommand()) return;
                                break;
                            case AsModeCommandId.SyringeInCommand:
                                var syringeInVolume = command.Parameters.FirstOrDefault(parameter => parameter.Name == "Common_Volume").Value;
                                if (!CommandProcessor.SyringeIn(syringeInVolume)) return;
                                break;
                            case AsModeCommandId.SyringeOutCommand:
                                var syringeOutVolume = command.Parameters.FirstOrDefault(parameter => parameter.Name == "Common_Volume").Value;
                                if (!CommandProcessor.SyringeOut((syringeOutVolume))) return;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            }
            finally
            {
                // The Count check keeps the base entry, so the top-level call never pops it, while
                // nested calls remove their own entry even after a failed step or an exception.
                if (_cyclesNums.Count > 1)
                {
                    _cyclesNums.RemoveAt(_cyclesNums.Count - 1);
                    _incloseDeep--;
                }
            }
        }
        
        #endregion
    }
}
