using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;
using Welnovel.Periphery.Compilers;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2
{
    /// <summary>
    /// The inherited builder methods used here append instructions between StartSequence and
    /// Finish. The procedures below rely on CommandPreparing opening each program and Controller
    /// closing it, with only that step's instructions added in between.
    /// </summary>
    public class CommandProcessor : ModernCompiler
    {
        /// <summary>
        /// Only read in this class, inside wait predicates. Pause or Stop sends CommandPreparing
        /// into a WaitWhile on Resume versus Stop, and after each injection delay a WaitWhile runs
        /// on Start versus Stop. Nothing here assigns it.
        /// </summary>
        internal MethodFlowState methodState;
        /// <summary>
        /// Holds the AutoSamplerModel. Its Configuration supplies depths, speeds and volumes, its
        /// Mode supplies vial numbers and volumes for a run, and its Status is polled by
        /// Controller. The same object also builds the configuration and method frames.
        /// </summary>
        public DataProcessing Processing;
        /// <summary>
        /// The state number that SetSamplerStateCommand writes into the current program. Controller
        /// and ResetSamplerCommand wait until Status.DeviceState reports this same value with
        /// OperationFlag set, and that match is how a device answer is tied to the step that was
        /// sent.
        /// </summary>
        internal SamplerStateId SetSamplerState;

        /// <summary>
        /// The frame of the most recent step. The resend lambdas re-enqueue this exact array, and
        /// it is assigned before the WaitFor that can resend it. ResetSamplerCommand overwrites it,
        /// so after a reset inside Controller it holds the reset frame.
        /// </summary>
        internal byte[] LastCommand;
        /// <summary>
        /// The number of resends in the current Controller call. It is zeroed when Controller
        /// starts and raised by one in the resend action.
        /// </summary>
        private byte counter;
        /// <summary>
        /// Controller's break predicate trips when counter exceeds this value. That happens at
        /// counter 7, which is after the seventh resend of the same frame.
        /// </summary>
        private const byte CounterLimit = 6;
        /// <summary>
        /// The software record of the syringe piston target, in the units callers pass to
        /// SyringeMovementCommand before its tenfold scaling. Relative operations add to it or
        /// subtract from it and then send the result as an absolute position. It is never read back
        /// from the device, so it depends on every earlier call having updated it.
        /// </summary>
        private float currentVolume;
        private byte methodFrameId = 3;
        /// <summary>
        /// Outgoing frames, each paired with a text label. ConcurrentQueue allows enqueue and
        /// dequeue from different threads without extra locking. Entries from this class go through
        /// EnqueueCommand, which also raises OnCommand.
        /// </summary>
        public readonly ConcurrentQueue<CommandStructure> _commandQueue1 = new ConcurrentQueue<CommandStructure>();
        /// <summary>
        /// Creates the DataProcessing that owns the model read everywhere below. Nothing else is
        /// set up here, so methodState starts at its enum default and currentVolume starts at zero.
        /// </summary>
        public CommandProcessor()
        {
            Processing = new DataProcessing();
        }
        /// <summary>
        /// The frame is added to the queue before OnCommand is raised, so a handler that dequeues
        /// already finds it. Resends also pass through here, so a single step can put several
        /// identical entries in the queue.
        /// </summary>
        public void EnqueueCommand(CommandStructure structure)
        {
            _commandQueue1.Enqueue(structure);
            if (OnCommand != null)
            {
                OnCommand();
            }
        }

        /// <summary>
        /// Opens a new program by calling the inherited StartSequence with false. CommandPreparing
        /// and ResetSamplerCommand call this before adding any instruction of a step.
        /// </summary>
        private void StartCommand()
        {
            StartSequence(false);
        }
        /// <summary>
        /// Closes the program that StartCommand opened and returns its compiled bytes. Controller
        /// and ResetSamplerCommand put the method frame id in front of these bytes.
        /// </summary>
        private byte[] GetCompiledCommand()
        {
            return Finish();
        }
        /// <summary>
        /// The recovery path used by Controller and CommandPreparing when a step fails. It queues a
        /// configuration frame, then compiles a program that sets state Reset and calls the
        /// inherited Reset, and queues it as "Reset". It then waits for the device to confirm the
        /// Reset state, and afterwards for OperationStatus to drop. Both WaitFor results are
        /// ignored, so the method returns once the waits end whether or not the device answered,
        /// and the caller then reports false.
        /// </summary>
        internal void ResetSamplerCommand()
        {
            Processing.AutoSamplerModel.Status.DeviceStage = 12;
            // The configuration frame is queued ahead of the reset program, so a consumer that
            // works in queue order sends the configuration first.
            var configurationCommand = Processing.ConfigurationFrameBuilder();
            EnqueueCommand(new CommandStructure(configurationCommand, "Configuration"));
            StartCommand();
            SetSamplerStateCommand(SamplerStateId.Reset);
            Reset();
            // Framing is the same as in Controller: one leading byte DataProcessing.MethodFrameId
            // followed by the compiled program, with BuildFrame wrapping the whole list.
            var sequenceForMethodFrame = new List<byte> { DataProcessing.MethodFrameId };
            sequenceForMethodFrame.AddRange(GetCompiledCommand());
            LastCommand = Processing.BuildFrame(sequenceForMethodFrame);
            EnqueueCommand(new CommandStructure(LastCommand, "Reset"));
            // No break predicate is given, so only a match or the end of the wait stops this loop.
            // The resend action re-enqueues the Reset frame without counting attempts.
            CommandProcessorHelper.WaitFor(10000, 100, () => Processing.AutoSamplerModel.Status.DeviceState == (int)SetSamplerState && Processing.AutoSamplerModel.Status.OperationFlag,
                null, 
                () => EnqueueCommand(new CommandStructure(LastCommand, "Reset")));
            //=================================================================================
            // Laukia, kol persijungs sistemos užimtumo bitas.
            //=================================================================================
            CommandProcessorHelper.WaitFor(60000, 100, () => !Processing.AutoSamplerModel.Status.OperationStatus);
        }
        /// <summary>
        /// A thin wrapper that exposes the inherited FinishProgram to other classes.
        /// </summary>
        internal void FinishMethod()
        {
            FinishProgram();
        }
        /// <summary>
        /// Stores the expected state in SetSamplerState and also writes it into the open program.
        /// Both parts are needed, because Controller compares the device reply against the field,
        /// not against the program.
        /// </summary>
        private void SetSamplerStateCommand(SamplerStateId state)
        {
            //=================================================================================
            // Įrašo nurodytą būseną į kompiliavimo būseną.
            //=================================================================================
            SetSamplerState = state;
            SetState((int)state);
        }
        /// <summary>
        /// The position is cast to ushort for MoveCassete. Callers pass enum values, vial numbers
        /// taken from the mode, or solvent positions that have already gone through
        /// SolventVialPositionConverter.
        /// </summary>
        internal void CarriageMovementCommand(int position = (int)CarriagePositionId.Home)
        {
            MoveCassete((ushort)position);
        }
        /// <summary>
        /// The depth is scaled by ten and truncated, so depth 1 becomes 10 and 2.57 becomes 25. The
        /// first MoveNeedle argument is 1 here and 2 in InternalNeedleMovementCommand, and both use
        /// DeviceNeedleSpeed.
        /// </summary>
        private void ExternalNeedleMovementCommand(float depth)
        {
            MoveNeedle(1, (ushort)(depth * 10), Processing.AutoSamplerModel.Configuration.DeviceNeedleSpeed);
        }
        private void InternalNeedleMovementCommand(float depth)
        {
            MoveNeedle(2, (ushort)(depth * 10), Processing.AutoSamplerModel.Configuration.DeviceNeedleSpeed);
        }
        /// <summary>
        /// Moves both needles with one instruction, each position scaled by ten as in the single
        /// moves. A distance of 12.5 and a depth of 30 are sent as 125 and 300.
        /// </summary>
        private void NeedleSyncDownMovementCommand(float externalNeedlePosition, float internalNeedlePosition)
        {
            MoveNeedleSync((ushort)(externalNeedlePosition * 10), Processing.AutoSamplerModel.Configuration.DeviceNeedleSpeed, 
                (ushort)(internalNeedlePosition * 10), Processing.AutoSamplerModel.Configuration.DeviceNeedleSpeed);
        }
        /// <summary>
        /// With a zero wait this sends one synchronized move of both needles to position 0. Any
        /// nonzero wait, negative ones included because Math.Abs is taken, first moves both needles
        /// to the fixed values below, then waits, then moves to 0. All three instructions go into
        /// the one program that the caller's Controller sends. Callers pass 3 on the washing and
        /// transfer paths and pass nothing elsewhere.
        /// </summary>
        internal void NeedleSyncUpMovementCommand(float waitTime = 0f)
        {
            if (Math.Abs(waitTime) > 0)
            {
                ushort internalOffset = 65534;
                ushort externalOffSet = 65514;
                MoveNeedleSync(internalOffset, Processing.AutoSamplerModel.Configuration.DeviceNeedleSpeed, 
                    externalOffSet, Processing.AutoSamplerModel.Configuration.DeviceNeedleSpeed);
                WaitCommand(waitTime);
            }
            // This final move to 0 is compiled in either case, so the program ends with both
            // needles sent to 0.
            MoveNeedleSync(0, Processing.AutoSamplerModel.Configuration.DeviceNeedleSpeed, 0, 
                Processing.AutoSamplerModel.Configuration.DeviceNeedleSpeed);
        }
        /// <summary>
        /// Valve(1) and Valve(0) are the only two values used. PortWashing and InjectionPortWashing
        /// open the valve before drawing the wash volume and close it before pushing the syringe
        /// back.
        /// </summary>
        private void ValveOnCommand()
        {
            Valve(1);
        }
        private void ValveOffCommand()
        {
            Valve(0);
        }
        /// <summary>
        /// The position is scaled by ten and truncated to ushort, as the needle depths are: a
        /// volume of 12.34 is sent as 123. Register AX holds the position and BX the speed before
        /// MovPiston reads them.
        /// </summary>
        private void SyringeMovementCommand(float position, byte speed)
        {
            CommandBuilder.Mov(Reg.Ax, (int)(ushort)((position)*10));
            CommandBuilder.Mov(Reg.Bx, speed);
            CommandBuilder.MovPiston();
        }
        /// <summary>
        /// Moves the carriage to the evaporator with the single argument 1. The injection paths and
        /// CarriagePositioning use this for the Tap destination instead of CarriageMovementCommand.
        /// </summary>
        private void MovementToEvaporatorCommand()
        {
            MoveToEvaporator(1);
        }
        /// <summary>
        /// FullLoopInjection, PartialLoopInjection and the Tap path of Intake use StartGC and
        /// StopGC as a pair. StartGC follows the needles going down into the port, and StopGC
        /// follows the injection delay and the Start wait.
        /// </summary>
        private void SamplingStateEvaporatorCommand()
        {
            StartGC(0x01);
        }
        private void AnalysisStateEvaporatorCommand()
        {
            StopGC();
        }
        /// <summary>
        /// The time is passed to WaitTime unchanged, without the tenfold scaling that positions
        /// get.
        /// </summary>
        private void WaitCommand(double time)
        {
            WaitTime(time);
        }
        /// <summary>
        /// Sends the program built since CommandPreparing and blocks until the device has taken it
        /// and finished. The first WaitFor wants DeviceState equal to SetSamplerState with
        /// OperationFlag set; it breaks on a nonzero DeviceError or after more than CounterLimit
        /// resends, and resends LastCommand through its third argument. The second WaitFor wants
        /// OperationStatus to fall and breaks on an error. Either failure sleeps ten seconds, runs
        /// ResetSamplerCommand and returns false. The name only labels the queue entries.
        /// </summary>
        internal bool Controller(string name)
        {
            // The resend count starts fresh for each step, so retries of an earlier step do not
            // shorten the retries left for this one.
            counter = 0;
            var sequenceForMethodFrame = new List<byte> { DataProcessing.MethodFrameId };
            sequenceForMethodFrame.AddRange(GetCompiledCommand());
            LastCommand = Processing.BuildFrame(sequenceForMethodFrame);
            EnqueueCommand(new CommandStructure(LastCommand,name));
            // Resends happen only through the third argument. Each one re-enqueues the same
            // LastCommand under the same name and raises counter by one, so a queue consumer can
            // see the same step several times.
            if (!CommandProcessorHelper.WaitFor(10000, 100, () => Processing.AutoSamplerModel.Status.DeviceState == (int)SetSamplerState && Processing.AutoSamplerModel.Status.OperationFlag,
                () => Processing.AutoSamplerModel.Status.DeviceError != 0 || counter > CounterLimit,
                () => { EnqueueCommand(new CommandStructure(LastCommand, name)); counter++; }))
            {
                // Thread.Sleep blocks the calling thread for 10000 ms before ResetSamplerCommand
                // queues its frames.
                Thread.Sleep(10000);
                ResetSamplerCommand();
                return false;
            }
            // The second phase starts after the device has accepted the step. It waits for the
            // busy bit OperationStatus to clear, and only a device error ends it early.
            if(!CommandProcessorHelper.WaitFor(60000, 100, () => !Processing.AutoSamplerModel.Status.OperationStatus, 
                () => Processing.AutoSamplerModel.Status.DeviceError != 0))
            {
                Thread.Sleep(10000);
                ResetSamplerCommand();
                // OperationFlag is cleared on this path as well as on success below, so the next
                // Controller waits for a new acknowledgement instead of seeing this one.
                Processing.AutoSamplerModel.Status.OperationFlag = false;
                return false;
            }
            Processing.AutoSamplerModel.Status.OperationFlag = false;
            return true;
        }
        /// <summary>
        /// Checks method state and opens the program for each step of the procedures below. If
        /// methodState is Pause or Stop, it waits through WaitWhile with Resume as the first
        /// predicate and Stop as the second. A false result resets the sampler and returns false,
        /// so the caller sends nothing. Otherwise, or after resuming, it opens a new program and
        /// writes the state number, and the caller then adds instructions and calls Controller.
        /// </summary>
        internal bool CommandPreparing(SamplerStateId state)
        {
            // Only Pause and Stop start the wait. Start, Resume and any other value let the step
            // go ahead at once.
            if (methodState == MethodFlowState.Pause || methodState == MethodFlowState.Stop)
            {
                if (
                    !CommandProcessorHelper.WaitWhile(() => methodState == MethodFlowState.Resume,
                                                      () => methodState == MethodFlowState.Stop))
                {
                    // The reset is done here rather than in the caller, so the procedures only
                    // need to return false.
                    ResetSamplerCommand();
                    return false;
                }
            }
            // The state instruction goes into the program that StartCommand has just opened, so it
            // comes before all the step's other instructions.
            StartCommand();
            SetSamplerStateCommand(state);
            return true;
        }
        /// <summary>
        /// Kanceliavimo funkcija, leidžianti nuvalyti adatą ir švirkštą.
        /// </summary>
        private bool Sink()
        {
            // Runs five steps, each prepared and confirmed separately: carriage to the washing
            // port, outer needle to depth 1, inner needle to the washing port depth, syringe to 0
            // at the analysis speed, then both needles up. A failed step returns false and leaves
            // the needles and syringe wherever that step stopped.
            if (!CommandPreparing(SamplerStateId.CarriageMovementToWashingPort))
                return false;
            CarriageMovementCommand((int) SyringeDestinationType.WashingPort);
            if (!Controller("CarriageMovementCommand -> Sink"))
                return false;

            if (!CommandPreparing(SamplerStateId.ExternalNeedleMovement))
                return false;
            ExternalNeedleMovementCommand(1);
            if (!Controller("ExternalNeedleMovementCommand"))
                return false;

            if (!CommandPreparing(SamplerStateId.InternalNeedleMovement))
                return false;
            InternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleWashingPortInletDepth);
            if (!Controller("InternalNeedleMovementCommand"))
                return false;

            if (!CommandPreparing(SamplerStateId.SyringeMovement))
                return false;
            // currentVolume is zeroed before the syringe step is sent, so it reads 0 even when
            // that step's Controller fails.
            currentVolume = 0;
            SyringeMovementCommand(currentVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
            if (!Controller("SyringeMovementCommand: currentVolume = "+currentVolume))
                return false;

            // A failed preparation ends the sink; otherwise the Controller call that follows
            // decides the return value.
            if (!CommandPreparing(SamplerStateId.NeedleSyncUpMovement))
                return false;
            NeedleSyncUpMovementCommand();
            if (!Controller("NeedleSyncUpMovementCommand"))
                return false;
            return true;
        }
        /// <summary>
        /// Judesys į pradinę padėtį, pašalina likučius nuo metodų sustabdymo.
        /// </summary>
        internal bool RestSink()
        {
            // The comparison with 0 is exact. A syringe last sent to 0 skips the sink entirely,
            // while any other value, even a small remainder such as 0.1, runs the full Sink. A
            // successful Sink leaves currentVolume at 0, so a second call returns at once.
            if (currentVolume.Equals(0))
                return true;
            if (!Sink())
                return false;
            return true;
        }
        /// <summary>
        /// Empties any remainder, lowers both needles into the washing port, then repeats valve on,
        /// draw, valve off and push to 0 washingNumber times, and finally lifts the needles. With
        /// washingNumber 0 the loop is skipped, but the needles still go down and come back up. The
        /// loop leaves currentVolume unchanged, since each pass ends with the syringe sent back to
        /// 0.
        /// </summary>
        internal bool PortWashing(byte washingNumber, ILasMode mode = null)
        {
            if (!RestSink())
                return false;
            // A null mode falls back to the model's Mode. Only the washing volume is read from it.
            var lasMode = mode ?? Processing.AutoSamplerModel.Mode;
            if (!CommandPreparing(SamplerStateId.CarriageMovementToWashingPort))
                return false;
            CarriageMovementCommand((int) SyringeDestinationType.WashingPort);
            if (!Controller("PortWashing : CarriageMovementCommand -> Sink"))
                return false;

            if (!CommandPreparing(SamplerStateId.ExternalNeedleMovement))
                return false;
            ExternalNeedleMovementCommand(1);
            if (!Controller("ExternalNeedleMovementCommand -> Down"))
                return false;

            if (!CommandPreparing(SamplerStateId.InternalNeedleMovement))
                return false;
            InternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleWashingPortInletDepth);
            if (!Controller("InternalNeedleMovementCommand"))
                return false;

            // washingNumber is a byte, so there are at most 255 passes. Each pass needs four
            // confirmed steps: valve on, draw, valve off and push to 0.
            for (int i = 0; i < washingNumber; i++)
            {
                if (!CommandPreparing(SamplerStateId.ValveOn))
                    return false;
                ValveOnCommand();
                if (!Controller("ValveOnCommand"))
                    return false;
                // This is computed inside the loop, so each pass reads the mode's WashingVolume
                // and the configured syringe volume again.
                ushort washVolume = SetupWashingVolume(lasMode);
                if (!CommandPreparing(SamplerStateId.SyringeMovement))
                    return false;
                SyringeMovementCommand(washVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeWashingSpeed);
                if (!Controller("SyringeMovementCommand: washVolume = " + washVolume))
                    return false;
                if (!CommandPreparing(SamplerStateId.ValveOff))
                    return false;
                ValveOffCommand();
                if (!Controller("ValveOffCommand"))
                    return false;

                if (!CommandPreparing(SamplerStateId.SyringeMovement))
                    return false;
                SyringeMovementCommand(0, Processing.AutoSamplerModel.Configuration.DeviceSyringeWashingSpeed);
                if (!Controller("SyringeMovementCommand: currentVolume = 0"))
                    return false;
            }
            if (!CommandPreparing(SamplerStateId.NeedleSyncUpMovement))
                return false;
            NeedleSyncUpMovementCommand();
            if (!Controller("NeedleSyncUpMovementCommand"))
                return false;
            return true;
        }
        /// <summary>
        /// Evaporatoriaus injekcinio porto plovimas.
        /// </summary>
        internal bool InjectionPortWashing(byte washingNumber, ILasMode mode = null)
        {
            //=================================================================================
            // Išvalo likutį.
            //=================================================================================
            if (!RestSink())
                return false;
            //=================================================================================
            // Jei režimas NULL, naudojamas modelio režimas.
            //=================================================================================
            var lasMode = mode ?? Processing.AutoSamplerModel.Mode;
            //=================================================================================
            // Perkelia karietėlę į evaporatoriaus injekcinį portą.
            //=================================================================================
            if (!CommandPreparing(SamplerStateId.CarriageMovementToInjectionPort))
                return false;
            // Follows the same outline as PortWashing, but at the evaporator. The carriage goes
            // there with MovementToEvaporatorCommand, the needles use the tap distance and depth,
            // and each pass sends StopGC after closing the valve and before pushing the syringe
            // back to 0.
            MovementToEvaporatorCommand();
            if (!Controller("InjectionPortWashing : MovementToEvaporatorCommand"))
                return false;

            if (!CommandPreparing(SamplerStateId.ExternalNeedleMovement))
                return false;
            // The outer needle goes to the configured tap inlet distance here, instead of the
            // depth 1 used at the washing port.
            ExternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleTapInletDistance);
            if (!Controller("ExternalNeedleMovementCommand"))
                return false;

            if (!CommandPreparing(SamplerStateId.InternalNeedleMovement))
                return false;
            InternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleTapInletDepth);
            if (!Controller("InternalNeedleMovementCommand"))
                return false;

            // Each pass has five confirmed steps; the extra one, compared with PortWashing, is
            // StopGC after the valve closes.
            for (int i = 0; i < washingNumber; i++)
			{
                if (!CommandPreparing(SamplerStateId.ValveOn))
                    return false;
                ValveOnCommand();
                if (!Controller("ValveOnCommand"))
                    return false;
                ushort washVolume = SetupWashingVolume(lasMode);
                if (!CommandPreparing(SamplerStateId.SyringeMovement))
                    return false;
                SyringeMovementCommand(washVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeWashingSpeed);
                if (!Controller("SyringeMovementCommand: washVolume = " + washVolume))
                    return false;
                if (!CommandPreparing(SamplerStateId.ValveOff))
                    return false;
                ValveOffCommand();
                if (!Controller("ValveOffCommand"))
                    return false;
                if (!CommandPreparing(SamplerStateId.AnalysisStateEvaporator))
                    return false;
                AnalysisStateEvaporatorCommand();
                if (!Controller("AnalysisStateEvaporatorCommand"))
                    return false;
                if (!CommandPreparing(SamplerStateId.SyringeMovement))
                    return false;
                SyringeMovementCommand(0, Processing.AutoSamplerModel.Configuration.DeviceSyringeWashingSpeed);
                if (!Controller("SyringeMovementCommand: currentVolume = 0"))
                    return false;
			}
            if (!CommandPreparing(SamplerStateId.NeedleSyncUpMovement))
                return false;
            NeedleSyncUpMovementCommand();
            if (!Controller("NeedleSyncUpMovementCommand"))
                return false;
            return true;
        }
        /// <summary>
        /// Adatos išorės ir vidaus padavimo į papildomo plovimo skysčio talpą plovimo procesas. Adatos turi būti nuvalytos.
        /// </summary>
        internal bool AdditionalSolventWashing(byte washingNumber, ILasMode mode = null)
        {
            //=================================================================================
            // Išvalo likutį.
            //=================================================================================
            if (!RestSink())
                return false;
            //=================================================================================
            // Jei režimas NULL, naudojamas modelio režimas.
            //=================================================================================
            var lasMode = mode ?? Processing.AutoSamplerModel.Mode;
            //=================================================================================
            // Kanceliavimo skysčio plovimas.
            //=================================================================================
            for (int i = 0; i < washingNumber; i++)
            {
                // Each pass is a full round trip: draw the wash volume from the solvent vial with
                // the valve closed, lift with the timed two-stage move, go to the washing port,
                // lower the needles, push the syringe to 0, then lift again. The carriage returns
                // to the solvent vial at the start of every pass, so washingNumber 3 visits the
                // vial three times and the port three times.
                if (!CommandPreparing(SamplerStateId.CarriageMovementToSolventVial))
                    return false;
                // The converted value, not the raw SolventVialNumber, is what the carriage
                // receives and what the log label shows.
                var solventVialNumber = CommandProcessorHelper.SolventVialPositionConverter(lasMode.SolventVialNumber);
                CarriageMovementCommand(solventVialNumber);
                if (!Controller("AdditionalSolventWashing : CarriageMovementCommand = " + solventVialNumber))
                    return false;

                if (!CommandPreparing(SamplerStateId.ExternalNeedleMovement))
                    return false;
                ExternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThickNeedleSolventVialInletDepth);
                if (!Controller("ExternalNeedleMovementCommand"))
                    return false;

                if (!CommandPreparing(SamplerStateId.InternalNeedleMovement))
                    return false;
                InternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleSolventVialInletDepth);
                if (!Controller("InternalNeedleMovementCommand"))
                    return false;

                if (!CommandPreparing(SamplerStateId.ValveOff))
                    return false;
                ValveOffCommand();
                if (!Controller("ValveOffCommand"))
                    return false;
                ushort washVolume = SetupWashingVolume(lasMode);
                if (!CommandPreparing(SamplerStateId.SyringeMovement))
                    return false;
                SyringeMovementCommand(washVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeWashingSpeed);
                if (!Controller("SyringeMovementCommand: washVolume = " + washVolume))
                    return false;

                if (!CommandPreparing(SamplerStateId.NeedleSyncUpMovement))
                    return false;
                // A wait of 3 selects the two-stage lift: first the fixed offsets, then a pause of
                // 3, then position 0.
                NeedleSyncUpMovementCommand(3);
                if (!Controller("NeedleSyncUpMovementCommand(3)"))
                    return false;

                // Back at the washing port the needles go to the same depths as in Sink, and the
                // syringe is sent to 0 without changing currentVolume.
                if (!CommandPreparing(SamplerStateId.CarriageMovementToWashingPort))
                    return false;
                CarriageMovementCommand((int) SyringeDestinationType.WashingPort);
                if (!Controller("CarriageMovementCommand -> Sink"))
                    return false;

                if (!CommandPreparing(SamplerStateId.ExternalNeedleMovement))
                    return false;
                ExternalNeedleMovementCommand(1);
                if (!Controller("ExternalNeedleMovementCommand"))
                    return false;

                if (!CommandPreparing(SamplerStateId.InternalNeedleMovement))
                    return false;
                InternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleWashingPortInletDepth);
                if (!Controller("InternalNeedleMovementCommand"))
                    return false;

                if (!CommandPreparing(SamplerStateId.SyringeMovement))
                    return false;
                SyringeMovementCommand(0, Processing.AutoSamplerModel.Configuration.DeviceSyringeWashingSpeed);
                if (!Controller("SyringeMovementCommand: currentVolume = 0"))
                    return false;

                if (!CommandPreparing(SamplerStateId.NeedleSyncUpMovement))
                    return false;
                NeedleSyncUpMovementCommand();
                if (!Controller("NeedleSyncUpMovementCommand"))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Prepares a draw from the solvent vial with an air gap. The outer needle goes in first,
        /// the syringe pulls the configured air segment while only the outer needle is in, and then
        /// the inner needle goes down. currentVolume is set to the air segment, replacing what it
        /// held before. No carriage move is sent, so the needles enter whatever the carriage is
        /// over.
        /// </summary>
        private bool SolventVialSyringeInlet()
        {
            //=================================================================================
            // Nustato adatos poziciją į papildomo kanceliavimo skysčio butelį.
            //=================================================================================
            if (!CommandPreparing(SamplerStateId.ExternalNeedleMovement))
                return false;
            ExternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThickNeedleSolventVialInletDepth);
            if (!Controller("ExternalNeedleMovementCommand"))
                return false;

            currentVolume = Processing.AutoSamplerModel.Configuration.DeviceAirSegment;
            if (!CommandPreparing(SamplerStateId.SyringeMovement))
                return false;
            SyringeMovementCommand(currentVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
            if (!Controller("SyringeMovementCommand: currentVolume = " + currentVolume))
                return false;
            if (!CommandPreparing(SamplerStateId.InternalNeedleMovement))
                return false;
            InternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleSolventVialInletDepth);
            if (!Controller("InternalNeedleMovementCommand"))
                return false;
            return true;
        }

        /// <summary>
        /// Reads DeviceSyringeVolume on each access, so a configuration change is seen by the next
        /// call.
        /// </summary>
        private float LimitSyringeVolume { get { return Processing.AutoSamplerModel.Configuration.DeviceSyringeVolume; } }

        /// <summary>
        /// Adds volume to currentVolume and caps the sum at the syringe volume. With a limit of 500
        /// and current 300, volume 250 gives 500 and volume 100 gives 400. currentVolume itself is
        /// not changed.
        /// </summary>
        private float CorrectVolume(float volume)
        {
            var limit = LimitSyringeVolume;
            var current = volume + currentVolume;
            return current > limit ? limit : current;
        }

        /// <summary>
        /// Wraps NeedleSyncUpMovementCommand as a full prepared step. The default of 3 gives the
        /// two-stage lift, while 0 would give a single move to 0.
        /// </summary>
        private bool SyringeNeedlesMoveUpSync(float waitTime = 3f)
        {
            if (!CommandPreparing(SamplerStateId.NeedleSyncUpMovement))
                return false;
            NeedleSyncUpMovementCommand(waitTime);
            if (!Controller("NeedleSyncUpMovementCommand(3)"))
                return false;
            return true;
        }

        /// <summary>
        /// Chains SolventVialSyringeInlet, one syringe step to the absolute position volume, and a
        /// timed lift. No carriage move is included.
        /// </summary>
        private bool SimpleSolventVialSampling(float volume)
        {
            //=================================================================================
            // Nustato adatos poziciją į kanceliavimo skysčio butelį.
            //=================================================================================
            if (!SolventVialSyringeInlet())
                return false;
            //=================================================================================
            // Nusiurbia kanceliavimo skystį.
            //=================================================================================
            if (!CommandPreparing(SamplerStateId.SyringeMovement))
                return false;
            SyringeMovementCommand(volume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
            if (!Controller("SyringeMovementCommand: currentVolume = " + volume))
                return false;

            if (!SyringeNeedlesMoveUpSync())
                return false;
            return true;
        }
        /// <summary>
        /// Pushes volume back out into the solvent vial. Both needles go in, currentVolume drops by
        /// volume and the syringe is sent to the new absolute value, then the needles lift with the
        /// timed move. For example, currentVolume 120 and volume 50 send the piston to 70.
        /// </summary>
        private bool SimpleSolventVialInjecting(float volume)
        {
            //=================================================================================
            // Nustato adatos poziciją į kanceliavimo skysčio butelį.
            //=================================================================================
            if (!CommandPreparing(SamplerStateId.ExternalNeedleMovement))
                return false;
            ExternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThickNeedleSolventVialInletDepth);
            if (!Controller("ExternalNeedleMovementCommand"))
                return false;

            if (!CommandPreparing(SamplerStateId.InternalNeedleMovement))
                return false;
            InternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleSolventVialInletDepth);
            if (!Controller("InternalNeedleMovementCommand"))
                return false;
            //=================================================================================
            // Išstumia skystį į butelį.
            //=================================================================================
            if (!CommandPreparing(SamplerStateId.SyringeMovement))
                return false;
            currentVolume -= volume;
            // Speed 100 is fixed here, unlike the configured analysis speed used when drawing.
            SyringeMovementCommand(currentVolume, 100);
            if (!Controller("SyringeMovementCommand: currentVolume = " + currentVolume))
                return false;

            if (!SyringeNeedlesMoveUpSync())
                return false;
            return true;
        }
        /// <summary>
        /// Draws from the sample vial under the carriage: outer needle in, air segment drawn, inner
        /// needle in, sample drawn, selection delay, then the timed lift. It sends no carriage
        /// move; FullLoopSampling and PartialLoopSampling position the carriage before calling it.
        /// </summary>
        private bool SimpleVialSampling(float volume)
        {
            //=================================================================================
            // Nustato adatos išorinę poziciją (įleidimo) į mėginių butelį.
            //=================================================================================
            if (!CommandPreparing(SamplerStateId.ExternalNeedleMovement))
                return false;
            ExternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThickNeedleSampleVialInletDepth);
            if (!Controller("ExternalNeedleMovementCommand"))
                return false;
            //=================================================================================
            // Suleidžia oro atkarpą.
            //=================================================================================
            currentVolume = Processing.AutoSamplerModel.Configuration.DeviceAirSegment;
            if (!CommandPreparing(SamplerStateId.SyringeMovement))
                return false;
            SyringeMovementCommand(currentVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
            if (!Controller("SyringeMovementCommand: currentVolume -> "+ currentVolume))
                return false;
            //=================================================================================
            // Nustato adatos vidinę poziciją į mėginių butelį.
            //=================================================================================
            if (!CommandPreparing(SamplerStateId.InternalNeedleMovement))
                return false;
            InternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleSampleVialInletDepth);
            if (!Controller("InternalNeedleMovementCommand"))
                return false;
            //=================================================================================
            // Įsiurbia mėginį.
            //=================================================================================
            if (!CommandPreparing(SamplerStateId.SyringeMovement))
                return false;
            currentVolume += volume;
            SyringeMovementCommand(volume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
            if (!Controller("SyringeMovementCommand: currentVolume -> " + volume))
                return false;
            //=================================================================================
            // Pavėlinimo laikas po mėginių įsiurbimo.
            //=================================================================================
            if (!CommandPreparing(SamplerStateId.Wait))
                return false;
            // The selection delay is a compiled step of its own and is confirmed through
            // Controller like any move.
            WaitCommand(Processing.AutoSamplerModel.Configuration.DeviceSelectionDelay);
            if (!Controller("WaitCommand"))
                return false;
            //=================================================================================
            // Ištraukia adatą iš mėginių butelio.
            //=================================================================================
            if (!SyringeNeedlesMoveUpSync())
                return false;
            return true;
        }
        /// <summary>
        /// The reverse of SimpleVialSampling for the vial under the carriage. The needles go in,
        /// currentVolume is reduced by volume and sent as the new absolute target at speed 100,
        /// then the needles lift with the timed move. For example, currentVolume 95 and volume 40
        /// give a target of 55, which is sent as 550 after scaling.
        /// </summary>
        internal bool SimpleVialInjecting(float volume)
        {
            //=================================================================================
            // Nustato adatos išorinę poziciją (įleidimo) į mėginių butelį.
            //=================================================================================
            if (!CommandPreparing(SamplerStateId.ExternalNeedleMovement))
                return false;
            ExternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThickNeedleSampleVialInletDepth);
            if (!Controller("ExternalNeedleMovementCommand"))
                return false;
            //=================================================================================
            // Nustato adatos vidinę poziciją į mėginių butelį.
            //=================================================================================
            if (!CommandPreparing(SamplerStateId.InternalNeedleMovement))
                return false;
            InternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleSampleVialInletDepth);
            if (!Controller("InternalNeedleMovementCommand"))
                return false;
            //=================================================================================
            // Išstumia mėginį.
            //=================================================================================
            if (!CommandPreparing(SamplerStateId.SyringeMovement))
                return false;
            currentVolume -= volume;
            SyringeMovementCommand(currentVolume, 100);
            if (!Controller("SyringeMovementCommand: currentVolume -> " + currentVolume))
                return false;

            if (!SyringeNeedlesMoveUpSync())
                return false;
            return true;
        }

        /// <summary>
        /// Zeroes the software syringe record without sending anything, so the next RestSink treats
        /// the syringe as empty and skips its Sink.
        /// </summary>
        internal void ResetSwCurrentVolume()
        {
            currentVolume = 0;
        }

        /// <summary>
        /// Moves the carriage to Mode.VialNumber as its own confirmed step, then draws the
        /// full-loop volume through SimpleFullLoopSampling.
        /// </summary>
        internal bool FullLoopSampling()
        {
            //=================================================================================
            // Nustato karietėlę į mėginio padėtį.
            //=================================================================================
            if (!CommandPreparing(SamplerStateId.CarriageMovementToVial))
                return false;
            // Mode.VialNumber is used as the raw carriage position, without
            // SolventVialPositionConverter.
            CarriageMovementCommand(Processing.AutoSamplerModel.Mode.VialNumber);
            if (!Controller("FullLoopSampling : CarriageMovementCommand -> Vial = "+Processing.AutoSamplerModel.Mode.VialNumber))
                return false;
            if (!SimpleFullLoopSampling())
                return false;
            return true;
        }
        /// <summary>
        /// Example: loop 100, overflow coefficient 0.5, empty 10, additional 20 and air 15 give 100
        /// + 50 + 10 + 20 + 15 = 195. With a syringe volume of 150, the overflow share of 50 is
        /// removed once, leaving 145; with a syringe of 250, the 195 stays. The result is stored in
        /// currentVolume and passed on as the draw volume.
        /// </summary>
        internal bool SimpleFullLoopSampling()
        {
            //=================================================================================
            // Įmontuotos linijelės talpa + perpildymo koeficientas + tuščios erdvės kilimo talpa + papildomos talpos tūris + tūris atskiriantis mėginius
            //=================================================================================
            var sampleVolume = Processing.AutoSamplerModel.Configuration.DeviceLoopVolume 
                + Processing.AutoSamplerModel.Configuration.DeviceOverflowCoefficient 
                  * Processing.AutoSamplerModel.Configuration.DeviceLoopVolume 
                + Processing.AutoSamplerModel.Configuration.DeviceEmptyVolume 
                + Processing.AutoSamplerModel.Configuration.DeviceAdditionalVolume 
                + Processing.AutoSamplerModel.Configuration.DeviceAirSegment;
            //=================================================================================
            // Tūrio korekcija.
            //=================================================================================
            if (sampleVolume>Processing.AutoSamplerModel.Configuration.DeviceSyringeVolume)
                sampleVolume -= Processing.AutoSamplerModel.Configuration.DeviceOverflowCoefficient 
                    * Processing.AutoSamplerModel.Configuration.DeviceLoopVolume;
            //=================================================================================
            // Nustato dabartinį tūrį.
            //=================================================================================
            currentVolume = sampleVolume;
            //=================================================================================
            // Pradeda mėginio įsiurbimą.
            //=================================================================================
            if (!SimpleVialSampling(sampleVolume))
                return false;
            return true;
        }
        /// <summary>
        /// Injects what the syringe holds into the evaporator, then cleans up. It moves the
        /// carriage to the evaporator, lowers both needles, sends StartGC, sends the syringe to the
        /// additional volume plus the air segment, waits the injection delay, then sets DeviceStage
        /// 1 and runs a WaitWhile on Start versus Stop. After that come StopGC, DeviceStage 11,
        /// needles up, and a washing-port flush that ends with the syringe at 0 and the needles up.
        /// </summary>
        internal bool FullLoopInjection()
        {
            //=================================================================================
            // 1-ojo įsiškverbimo į evaporatorių į nurodytą gylį. Adatos padėtis sinchronizuojama.
            //=================================================================================
            if (!CommandPreparing(SamplerStateId.MovementToEvaporator))
                return false;
            MovementToEvaporatorCommand();
            if (!Controller("FullLoopInjection : MovementToEvaporatorCommand"))
                return false;

            if (!CommandPreparing(SamplerStateId.NeedleSyncDownMovement))
                return false;
            // The distance goes to the outer needle and the depth to the inner one, each scaled by
            // ten inside NeedleSyncDownMovementCommand.
            NeedleSyncDownMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleTapInletDistance,
                    Processing.AutoSamplerModel.Configuration.DeviceThinNeedleTapInletDepth);
            if (!Controller("NeedleSyncDownMovementCommand"))
                return false;
            //=================================================================================
            // Sistemos būsenos perjungimas į Sampling režimą.
            //=================================================================================
            if (!CommandPreparing(SamplerStateId.SamplingStateEvaporator))
                return false;
            SamplingStateEvaporatorCommand();
            if (!Controller("SamplingStateEvaporatorCommand"))
                return false;

            // The piston goes to the absolute position additional + air, for example 20 + 15 = 35.
            // From a drawn position of 195, that is a move of 160 units toward 0.
            currentVolume = Processing.AutoSamplerModel.Configuration.DeviceAdditionalVolume +
                                   Processing.AutoSamplerModel.Configuration.DeviceAirSegment;
            if (!CommandPreparing(SamplerStateId.SyringeMovement))
                return false;
            SyringeMovementCommand(currentVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
            if (!Controller("SyringeMovementCommand: currentVolume = " + currentVolume))
                return false;

            if (!CommandPreparing(SamplerStateId.Wait))
                return false;
            WaitCommand(Processing.AutoSamplerModel.Configuration.DeviceInjectionDelay);
            if (!Controller("WaitCommand"))
                return false;
            Processing.AutoSamplerModel.Status.DeviceStage = 1;
            // Start is the first predicate and Stop the second. Unlike CommandPreparing, a false
            // result here returns without resetting the sampler.
            if (!CommandProcessorHelper.WaitWhile(() => methodState == MethodFlowState.Start, () => methodState == MethodFlowState.Stop))
            {
                return false;
            }
            //=================================================================================
            // Perjungia evaporatorių į analizės režimą.
            //=================================================================================
            if (!CommandPreparing(SamplerStateId.AnalysisStateEvaporator))
                return false;
            AnalysisStateEvaporatorCommand();
            if (!Controller("AnalysisStateEvaporatorCommand"))
                return false;
            Processing.AutoSamplerModel.Status.DeviceStage = 11;
            if (!CommandPreparing(SamplerStateId.NeedleSyncUpMovement))
                return false;
            NeedleSyncUpMovementCommand();
            if (!Controller("NeedleSyncUpMovementCommand"))
                return false;

            if (!CommandPreparing(SamplerStateId.CarriageMovementToWashingPort))
                return false;
            CarriageMovementCommand((int) SyringeDestinationType.WashingPort);
            if (!Controller("CarriageMovementCommand -> Sink"))
                return false;

            if (!CommandPreparing(SamplerStateId.ExternalNeedleMovement))
                return false;
            ExternalNeedleMovementCommand(1);
            if (!Controller("ExternalNeedleMovementCommand"))
                return false;

            if (!CommandPreparing(SamplerStateId.InternalNeedleMovement))
                return false;
            InternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleWashingPortInletDepth);
            if (!Controller("InternalNeedleMovementCommand"))
                return false;

            if (!CommandPreparing(SamplerStateId.SyringeMovement))
                return false;
            SyringeMovementCommand(0, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
            if (!Controller("SyringeMovementCommand: currentVolume = 0"))
                return false;
            if (!CommandPreparing(SamplerStateId.NeedleSyncUpMovement))
                return false;
            NeedleSyncUpMovementCommand();
            if (!Controller("NeedleSyncUpMovementCommand"))
                return false;
            return true;
        }
        /// <summary>
        /// Runs the same injection and cleanup as FullLoopInjection, but without the carriage move
        /// to the evaporator and without the StartGC step. The needles go down wherever the
        /// carriage stands.
        /// </summary>
        private bool SimpleFullLoopInjection()
        {
            if (!CommandPreparing(SamplerStateId.NeedleSyncDownMovement))
                return false;
            NeedleSyncDownMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleTapInletDistance,
                    Processing.AutoSamplerModel.Configuration.DeviceThinNeedleTapInletDepth);
            if (!Controller("NeedleSyncDownMovementCommand"))
                return false;

            currentVolume = Processing.AutoSamplerModel.Configuration.DeviceAdditionalVolume +
                                   Processing.AutoSamplerModel.Configuration.DeviceAirSegment;
            if (!CommandPreparing(SamplerStateId.SyringeMovement))
                return false;
            SyringeMovementCommand(currentVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
            if (!Controller("SyringeMovementCommand: currentVolume = " + currentVolume))
                return false;

            if (!CommandPreparing(SamplerStateId.Wait))
                return false;
            WaitCommand(Processing.AutoSamplerModel.Configuration.DeviceInjectionDelay);
            if (!Controller("WaitCommand"))
                return false;
            Processing.AutoSamplerModel.Status.DeviceStage = 1;
            if (!CommandProcessorHelper.WaitWhile(() => methodState == MethodFlowState.Start, () => methodState == MethodFlowState.Stop))
            {
                return false;
            }
            //=================================================================================
            // Perjungia evaporatorių į analizės režimą.
            //=================================================================================
            if (!CommandPreparing(SamplerStateId.AnalysisStateEvaporator))
                return false;
            AnalysisStateEvaporatorCommand();
            if (!Controller("AnalysisStateEvaporatorCommand"))
                return false;
            Processing.AutoSamplerModel.Status.DeviceStage = 11;
            if (!CommandPreparing(SamplerStateId.NeedleSyncUpMovement))
                return false;
            NeedleSyncUpMovementCommand();
            if (!Controller("NeedleSyncUpMovementCommand"))
                return false;

            if (!CommandPreparing(SamplerStateId.CarriageMovementToWashingPort))
                return false;
            CarriageMovementCommand((int) SyringeDestinationType.WashingPort);
            if (!Controller("CarriageMovementCommand -> Sink"))
                return false;

            if (!CommandPreparing(SamplerStateId.ExternalNeedleMovement))
                return false;
            ExternalNeedleMovementCommand(1);
            if (!Controller("ExternalNeedleMovementCommand"))
                return false;

            if (!CommandPreparing(SamplerStateId.InternalNeedleMovement))
                return false;
            InternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleWashingPortInletDepth);
            if (!Controller("InternalNeedleMovementCommand"))
                return false;

            if (!CommandPreparing(SamplerStateId.SyringeMovement))
                return false;
            SyringeMovementCommand(0, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
            if (!Controller("SyringeMovementCommand: currentVolume = 0"))
                return false;
            if (!CommandPreparing(SamplerStateId.NeedleSyncUpMovement))
                return false;
            NeedleSyncUpMovementCommand();
            if (!Controller("NeedleSyncUpMovementCommand"))
                return false;
            return true;
        }
        /// <summary>
        /// Mirrors FullLoopSampling for partial-loop filling; only the drawn volume is different.
        /// </summary>
        internal bool PartialLoopSampling()
        {
            //=================================================================================
            // Nustato karietėlę į mėginio padėtį.
            //=================================================================================
            if (!CommandPreparing(SamplerStateId.CarriageMovementToVial))
                return false;
            CarriageMovementCommand(Processing.AutoSamplerModel.Mode.VialNumber);
            if (!Controller("PartialLoopSampling : CarriageMovementCommand -> Vial = " + Processing.AutoSamplerModel.Mode.VialNumber))
                return false;
            if (!SimplePartialLoopSampling())
                return false;
            return true;
        }
        /// <summary>
        /// Example: SampleVolume 50, empty 10, additional 20 and air 15 give 95. Unlike the
        /// full-loop sum, there is no overflow term and no reduction when the total exceeds the
        /// syringe volume.
        /// </summary>
        private bool SimplePartialLoopSampling()
        {
            //=================================================================================
            // Mėginio tūris + tuščios erdvės kilimo talpa + papildomos talpos tūris + tūris atskiriantis mėginius
            //=================================================================================
            var sampleVolume = Processing.AutoSamplerModel.Mode.SampleVolume
                + Processing.AutoSamplerModel.Configuration.DeviceEmptyVolume
                + Processing.AutoSamplerModel.Configuration.DeviceAdditionalVolume
                + Processing.AutoSamplerModel.Configuration.DeviceAirSegment;
            //=================================================================================
            // Nustato dabartinį tūrį.
            //=================================================================================
            currentVolume = sampleVolume;
            //=================================================================================
            // Įsiurbiami mėginiai.
            //=================================================================================
            if (!SimpleVialSampling(sampleVolume))
                return false;
            return true;
        }
        /// <summary>
        /// Runs the same sequence as FullLoopInjection. Here currentVolume is set to 0 before the
        /// final syringe step, so once that step succeeds a later RestSink finds the syringe empty
        /// and skips the Sink.
        /// </summary>
        internal bool PartialLoopInjection()
        {
            //=================================================================================
            // 1-ojo įsiškverbimo į evaporatorių į nurodytą gylį. Adatos padėtis sinchronizuojama.
            //=================================================================================
            if (!CommandPreparing(SamplerStateId.MovementToEvaporator))
                return false;
            MovementToEvaporatorCommand();
            if (!Controller("PartialLoopInjection : MovementToEvaporatorCommand"))
                return false;

            if (!CommandPreparing(SamplerStateId.NeedleSyncDownMovement))
                return false;
            NeedleSyncDownMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleTapInletDistance,
                    Processing.AutoSamplerModel.Configuration.DeviceThinNeedleTapInletDepth);
            if (!Controller("NeedleSyncDownMovementCommand"))
                return false;
            //=================================================================================
            // Sistemos būsenos perjungimas į Sampling režimą.
            //=================================================================================
            if (!CommandPreparing(SamplerStateId.SamplingStateEvaporator))
                return false;
            SamplingStateEvaporatorCommand();
            if (!Controller("SamplingStateEvaporatorCommand"))
                return false;

            var sampleVolume = Processing.AutoSamplerModel.Configuration.DeviceAdditionalVolume +
                                   Processing.AutoSamplerModel.Configuration.DeviceAirSegment;
            currentVolume = sampleVolume;
            if (!CommandPreparing(SamplerStateId.SyringeMovement))
                return false;
            SyringeMovementCommand(sampleVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
            if (!Controller("SyringeMovementCommand: sampleVolume = " + sampleVolume))
                return false;

            if (!CommandPreparing(SamplerStateId.Wait))
                return false;
            WaitCommand(Processing.AutoSamplerModel.Configuration.DeviceInjectionDelay);
            if (!Controller("WaitCommand"))
                return false;
            Processing.AutoSamplerModel.Status.DeviceStage = 1;
            if (!CommandProcessorHelper.WaitWhile(() => methodState == MethodFlowState.Start, () => methodState == MethodFlowState.Stop))
            {
                return false;
            }
            //=================================================================================
            // Perjungia evaporatorių į analizės režimą.
            //=================================================================================
            if (!CommandPreparing(SamplerStateId.AnalysisStateEvaporator))
                return false;
            AnalysisStateEvaporatorCommand();
            if (!Controller("AnalysisStateEvaporatorCommand"))
                return false;
            Processing.AutoSamplerModel.Status.DeviceStage = 11;
            if (!CommandPreparing(SamplerStateId.NeedleSyncUpMovement))
                return false;
            NeedleSyncUpMovementCommand();
            if (!Controller("NeedleSyncUpMovementCommand"))
                return false;

            if (!CommandPreparing(SamplerStateId.CarriageMovementToWashingPort))
                return false;
            CarriageMovementCommand((int) SyringeDestinationType.WashingPort);
            if (!Controller("CarriageMovementCommand -> Sink"))
                return false;

            if (!CommandPreparing(SamplerStateId.ExternalNeedleMovement))
                return false;
            ExternalNeedleMovementCommand(1);
            if (!Controller("ExternalNeedleMovementCommand"))
                return false;

            if (!CommandPreparing(SamplerStateId.InternalNeedleMovement))
                return false;
            InternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleWashingPortInletDepth);
            if (!Controller("InternalNeedleMovementCommand"))
                return false;

            if (!CommandPreparing(SamplerStateId.SyringeMovement))
                return false;
            currentVolume = 0;
            SyringeMovementCommand(currentVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
            if (!Controller("SyringeMovementCommand: currentVolume = "+currentVolume))
                return false;
            if (!CommandPreparing(SamplerStateId.NeedleSyncUpMovement))
                return false;
            NeedleSyncUpMovementCommand();
            if (!Controller("NeedleSyncUpMovementCommand"))
                return false;
            return true;
        }
        /// <summary>
        /// EndVolume is multiplied by 1000 before it is used as a volume, so 0.75 becomes 750.
        /// </summary>
        private float SetupEndVolume(ILasMode mode)
        {
            return mode.EndVolume*1000;
        }
        /// <summary>
        /// Treats WashingVolume as a share out of 100 of the syringe volume and truncates the
        /// result to ushort. For example, 40 with a 250 syringe gives 100, and 15 with a 250
        /// syringe gives 37.5, truncated to 37. After the tenfold scaling in
        /// SyringeMovementCommand, 100 is sent as 1000.
        /// </summary>
        private ushort SetupWashingVolume(ILasMode mode)
        {
            return (ushort) (mode.WashingVolume*Processing.AutoSamplerModel.Configuration.DeviceSyringeVolume/100);
        }
        /// <summary>
        /// One confirmed step that holds only a wait; the time is passed to WaitTime unscaled.
        /// </summary>
        internal bool DelayCommand(double timeInSeconds)
        {
            if (!CommandPreparing(SamplerStateId.Wait))
                return false;
            WaitCommand(timeInSeconds);
            if (!Controller("WaitCommand"))
                return false;
            return true;
        }
        /// <summary>
        /// Empties the syringe at the washing port, then parks the carriage at Home. A failed Home
        /// preparation returns false; otherwise its Controller result counts.
        /// </summary>
        internal bool SampleSinkCommand()
        {
            // On success Sink leaves the carriage at the washing port with currentVolume 0, so the
            // Home move starts from there.
            if (!Sink())
                return false;
            if (!CommandPreparing(SamplerStateId.CarriageMovementToHome))
                return false;
            CarriageMovementCommand((int) SyringeDestinationType.Home);
            if (!Controller("CarriageMovementCommand -> Home"))
                return false;
            return true;
        }
        /// <summary>
        /// Builds a diluted sample in Mode.VialNumber by carrying liquid from vial A and then from
        /// solvent vial B, in as many syringe loads as needed. totalVolume is EndVolume times 1000;
        /// vial A supplies the total divided by DilutionCoefficient and vial B supplies the rest.
        /// Each load draws an air segment, fills up to the remaining amount or to the limit, lifts,
        /// moves to the target vial and empties to 0 at speed 100.
        /// </summary>
        internal bool Dilution(ILasMode mode = null)
        {
            var lasMode = mode ?? Processing.AutoSamplerModel.Mode;
            var totalVolume = SetupEndVolume(lasMode);
            var vialAVolume = totalVolume / lasMode.DilutionCoefficient;
            var vialBVolume = totalVolume - vialAVolume;
            // Loads stop 25 short of the syringe volume; IsPartialLoopFilling uses the same
            // margin.
            var volumeLimit = Processing.AutoSamplerModel.Configuration.DeviceSyringeVolume - 25;
            // Example: EndVolume 1 and coefficient 4 give A 250 and B 750. With a 500 syringe the
            // limit is 475, and with air 20 a load can add 455. A fits in one load, filling to
            // 270. B takes 455 in the first load, leaving 295, and then 20 + 295 = 315 in the
            // second.
            while (vialAVolume > 0)
            {
                if (!CommandPreparing(SamplerStateId.CarriageMovementToVial))
                    return false;
                // The vial A number goes straight to the carriage, while the vial B number below
                // goes through SolventVialPositionConverter first.
                CarriageMovementCommand(lasMode.VialANumber);
                if (!Controller("Dilution : CarriageMovementCommand -> Vial = " + lasMode.VialANumber))
                    return false;
                if (!CommandPreparing(SamplerStateId.ExternalNeedleMovement))
                    return false;
                ExternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThickNeedleSampleVialInletDepth);
                if (!Controller("ExternalNeedleMovementCommand"))
                    return false;
                currentVolume = Processing.AutoSamplerModel.Configuration.DeviceAirSegment;
                if (!CommandPreparing(SamplerStateId.SyringeMovement))
                    return false;
                SyringeMovementCommand(currentVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
                if (!Controller("SyringeMovementCommand: currentVolume = " + currentVolume))
                    return false;

                if (!CommandPreparing(SamplerStateId.InternalNeedleMovement))
                    return false;
                InternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleSampleVialInletDepth);
                if (!Controller("InternalNeedleMovementCommand"))
                    return false;

                // The test asks whether the rest of A exceeds the room left above the air segment.
                // If it does, the syringe fills to the limit and what went in besides air is
                // subtracted; otherwise the rest is added and the loop ends after this load.
                if (vialAVolume > (volumeLimit - currentVolume))
                {
                    currentVolume = volumeLimit;
                    if (!CommandPreparing(SamplerStateId.SyringeMovement))
                        return false;
                    SyringeMovementCommand(currentVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
                    if (!Controller("SyringeMovementCommand: currentVolume = " + currentVolume))
                        return false;
                    // The air segment is not counted as delivered: filling from 20 to 475 delivers
                    // 455.
                    vialAVolume -= currentVolume - Processing.AutoSamplerModel.Configuration.DeviceAirSegment;
                }
                else
                {
                    currentVolume += vialAVolume;
                    if (!CommandPreparing(SamplerStateId.SyringeMovement))
                        return false;
                    SyringeMovementCommand(currentVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
                    if (!Controller("SyringeMovementCommand: currentVolume = " + currentVolume))
                        return false;
                    vialAVolume = 0;
                }

                if (!CommandPreparing(SamplerStateId.NeedleSyncUpMovement))
                    return false;
                NeedleSyncUpMovementCommand(3);
                if (!Controller("NeedleSyncUpMovementCommand(3)"))
                    return false;

                // The target vial comes from the lasMode chosen at the top, so a mode passed in
                // overrides the model's for vial A, vial B and the target alike.
                if (!CommandPreparing(SamplerStateId.CarriageMovementToVial))
                    return false;
                CarriageMovementCommand(lasMode.VialNumber);
                if (!Controller("CarriageMovementCommand -> Vial = " + lasMode.VialNumber))
                    return false;

                if (!CommandPreparing(SamplerStateId.ExternalNeedleMovement))
                    return false;
                ExternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThickNeedleSampleVialInletDepth);
                if (!Controller("ExternalNeedleMovementCommand"))
                    return false;

                if (!CommandPreparing(SamplerStateId.InternalNeedleMovement))
                    return false;
                InternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleSampleVialInletDepth);
                if (!Controller("InternalNeedleMovementCommand"))
                    return false;

                if (!CommandPreparing(SamplerStateId.SyringeMovement))
                    return false;
                // currentVolume is set to 0 before the emptying step, matching the absolute target
                // that is sent.
                currentVolume = 0;
                SyringeMovementCommand(currentVolume, 100);
                if (!Controller("SyringeMovementCommand: currentVolume = " + currentVolume))
                    return false;

                if (!CommandPreparing(SamplerStateId.NeedleSyncUpMovement))
                    return false;
                NeedleSyncUpMovementCommand(3);
                if (!Controller("NeedleSyncUpMovementCommand(3)"))
                    return false;
            }
            // The B loop runs only after A is finished. It has the same shape as the A loop, using
            // the solvent-vial depths and the converted vial B position.
            while (vialBVolume > 0)
            {
                if (!CommandPreparing(SamplerStateId.CarriageMovementToVial))
                    return false;
                var normalizedPosition = CommandProcessorHelper.SolventVialPositionConverter(lasMode.VialBNumber);
                CarriageMovementCommand(normalizedPosition);
                if (!Controller("CarriageMovementCommand -> " + normalizedPosition))
                    return false;
                if (!CommandPreparing(SamplerStateId.ExternalNeedleMovement))
                    return false;
                ExternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThickNeedleSolventVialInletDepth);
                if (!Controller("ExternalNeedleMovementCommand"))
                    return false;
                currentVolume = Processing.AutoSamplerModel.Configuration.DeviceAirSegment;
                if (!CommandPreparing(SamplerStateId.SyringeMovement))
                    return false;
                SyringeMovementCommand(currentVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
                if (!Controller("SyringeMovementCommand: currentVolume = " + currentVolume))
                    return false;

                if (!CommandPreparing(SamplerStateId.InternalNeedleMovement))
                    return false;
                InternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleSolventVialInletDepth);
                if (!Controller("InternalNeedleMovementCommand"))
                    return false;

                if (vialBVolume > (volumeLimit - currentVolume))
                {
                    currentVolume = volumeLimit;
                    if (!CommandPreparing(SamplerStateId.SyringeMovement))
                        return false;
                    SyringeMovementCommand(currentVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
                    if (!Controller("SyringeMovementCommand: currentVolume = " + currentVolume))
                        return false;
                    vialBVolume -= currentVolume - Processing.AutoSamplerModel.Configuration.DeviceAirSegment;
                }
                else
                {
                    currentVolume += vialBVolume;
                    if(!CommandPreparing(SamplerStateId.SyringeMovement))
                        return false;
                    SyringeMovementCommand(currentVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
                    if (!Controller("SyringeMovementCommand: currentVolume = " + currentVolume))
                        return false;
                    vialBVolume = 0;
                }

                if(!CommandPreparing(SamplerStateId.NeedleSyncUpMovement))
                    return false;
                NeedleSyncUpMovementCommand(3);
                if (!Controller("NeedleSyncUpMovementCommand(3)"))
                    return false;

                if (!CommandPreparing(SamplerStateId.CarriageMovementToVial))
                    return false;
                CarriageMovementCommand(lasMode.VialNumber);
                if (!Controller("CarriageMovementCommand -> Vial = " + lasMode.VialNumber))
                    return false;

                if (!CommandPreparing(SamplerStateId.ExternalNeedleMovement))
                    return false;
                ExternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThickNeedleSampleVialInletDepth);
                if (!Controller("ExternalNeedleMovementCommand"))
                    return false;

                if (!CommandPreparing(SamplerStateId.InternalNeedleMovement))
                    return false;
                InternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleSampleVialInletDepth);
                if (!Controller("InternalNeedleMovementCommand"))
                    return false;

                if (!CommandPreparing(SamplerStateId.SyringeMovement))
                    return false;
                currentVolume = 0;
                SyringeMovementCommand(currentVolume, 100);
                if (!Controller("SyringeMovementCommand: currentVolume = " + currentVolume))
                    return false;

                if (!CommandPreparing(SamplerStateId.NeedleSyncUpMovement))
                    return false;
                NeedleSyncUpMovementCommand(3);
                if (!Controller("NeedleSyncUpMovementCommand(3)"))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Adds reagent to the sample vial in a single load. It moves the carriage to the converted
        /// reagent vial, draws the air segment, lowers the inner needle, draws to air +
        /// DerivatizationVolume capped at the syringe volume, and lifts with the timed move. It
        /// then moves to Mode.VialNumber, lowers the needles, empties to 0 at speed 100 and lifts
        /// with the timed move. No loop splits a larger volume; the cap only limits the one load.
        /// </summary>
        internal bool Derivatization(ILasMode mode = null)
        {
            var lasMode = mode ?? Processing.AutoSamplerModel.Mode;
            if (!CommandPreparing(SamplerStateId.CarriageMovementToSolventVial))
                return false;
            // The reagent vial number is converted the same way as solvent vial numbers before the
            // move.
            var reagentVialPosition = CommandProcessorHelper.SolventVialPositionConverter(lasMode.ReagentVialNumber);
            CarriageMovementCommand(reagentVialPosition);
            if (!Controller("Derivatization : CarriageMovementCommand -> "+ reagentVialPosition))
                return false;

            if (!CommandPreparing(SamplerStateId.ExternalNeedleMovement))
                return false;
            ExternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThickNeedleSolventVialInletDepth);
            if (!Controller("ExternalNeedleMovementCommand"))
                return false;

            currentVolume = Processing.AutoSamplerModel.Configuration.DeviceAirSegment;
            if (!CommandPreparing(SamplerStateId.SyringeMovement))
                return false;
            SyringeMovementCommand(currentVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
            if (!Controller("SyringeMovementCommand: currentVolume = " + currentVolume))
                return false;

            if (!CommandPreparing(SamplerStateId.InternalNeedleMovement))
                return false;
            InternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleSolventVialInletDepth);
            if (!Controller("InternalNeedleMovementCommand"))
                return false;

            // Example: air 20 and DerivatizationVolume 100 give 120. With a DerivatizationVolume
            // of 500 and a syringe of 500, the sum 520 is capped to 500.
            currentVolume += lasMode.DerivatizationVolume;
            if (currentVolume> Processing.AutoSamplerModel.Configuration.DeviceSyringeVolume)
            {
                currentVolume = Processing.AutoSamplerModel.Configuration.DeviceSyringeVolume;
            }
            if (!CommandPreparing(SamplerStateId.SyringeMovement))
                return false;
            SyringeMovementCommand(currentVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
            if (!Controller("SyringeMovementCommand: currentVolume = " + currentVolume))
                return false;

            if (!CommandPreparing(SamplerStateId.NeedleSyncUpMovement))
                return false;
            NeedleSyncUpMovementCommand(3);
            if (!Controller("NeedleSyncUpMovementCommand(3)"))
                return false;

            if (!CommandPreparing(SamplerStateId.CarriageMovementToVial))
                return false;
            CarriageMovementCommand(lasMode.VialNumber);
            if (!Controller("CarriageMovementCommand -> Vial = " + lasMode.VialNumber))
                return false;

            if (!CommandPreparing(SamplerStateId.ExternalNeedleMovement))
                return false;
            ExternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThickNeedleSampleVialInletDepth);
            if (!Controller("ExternalNeedleMovementCommand"))
                return false;

            if (!CommandPreparing(SamplerStateId.InternalNeedleMovement))
                return false;
            InternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleSampleVialInletDepth);
            if (!Controller("InternalNeedleMovementCommand"))
                return false;

            if (!CommandPreparing(SamplerStateId.SyringeMovement))
                return false;
            SyringeMovementCommand(0, 100);
            if (!Controller("SyringeMovementCommand: currentVolume = 0"))
                return false;

            if (!CommandPreparing(SamplerStateId.NeedleSyncUpMovement))
                return false;
            NeedleSyncUpMovementCommand(3);
            if (!Controller("NeedleSyncUpMovementCommand(3)"))
                return false;
            return true;
        }

        /// <summary>
        /// Maps a raw position to a destination and a matching sampler state, moves there as one
        /// step, and returns success together with the destination so the caller can pass it to
        /// Intake or Outtake. Tap is tested first and returns early through
        /// MovementToEvaporatorCommand.
        /// </summary>
        internal Tuple<bool,SyringeDestinationType?> CarriagePositioning(int position = 0)
        {
            SyringeDestinationType? destination = null;
            SamplerStateId? state = null;
            if (position == (int)SyringeDestinationType.Tap)
            {
                destination = SyringeDestinationType.Tap;
                state = SamplerStateId.CarriageMovementToInjectionPort;
                if (!CommandPreparing(SamplerStateId.CarriageMovementToInjectionPort))
                    return new Tuple<bool,SyringeDestinationType?>(false,destination);
                MovementToEvaporatorCommand();
                if (!Controller("CarriagePositioning : MovementToEvaporatorCommand"))
                    return new Tuple<bool, SyringeDestinationType?>(false, destination);
                return new Tuple<bool,SyringeDestinationType?>(true,destination);
            }
            // WashingPort is tested before the numeric ranges, so an enum value that falls inside
            // a range still counts as its enum destination. After that, 1 to 120 is a sample vial,
            // 0 is Home, and 250 to 253 is a solvent vial, so the default argument 0 moves the
            // carriage Home.
            if (position == (int)SyringeDestinationType.WashingPort)
            {
                destination = SyringeDestinationType.WashingPort;
                state = SamplerStateId.CarriageMovementToWashingPort;
            }
            else if (position > 0 && position <= 120)
            {
                destination = SyringeDestinationType.Vial;
                state = SamplerStateId.CarriageMovementToVial;
            }
            else if (position == 0)
            {
                state = SamplerStateId.CarriageMovementToHome;
                destination = SyringeDestinationType.Home;
            }
            else if (position >= 250 && position <= 253)
            {
                destination = SyringeDestinationType.SolventVial;
                state = SamplerStateId.CarriageMovementToSolventVial;
            }
            // The raw position is passed to CarriageMovementCommand without
            // SolventVialPositionConverter, so solvent positions have to arrive already in the 250
            // to 253 form.
            if (state != null)
            {
                if(!CommandPreparing((SamplerStateId)state))
                    return new Tuple<bool, SyringeDestinationType?>(false, destination);
                CarriageMovementCommand(position);
                if (!Controller("CarriagePositioning : CarriageMovementCommand = "+position))
                    return new Tuple<bool, SyringeDestinationType?>(false, destination);
                return new Tuple<bool, SyringeDestinationType?>(true,destination);
            }
            // When no branch matches, for example for 130 or -1, nothing is sent and the result is
            // false with a null destination.
            return new Tuple<bool, SyringeDestinationType?>(false,destination);
        }
        /// <summary>
        /// Position 1 sends StartGC, position 2 sends StopGC, and any other value sends nothing and
        /// still returns true.
        /// </summary>
        internal bool SwitchTap(byte position)
        {
            if (position == 1)
            {
                //=================================================================================
                // Sistemos būsenos perjungimas į Sampling režimą.
                //=================================================================================
                if (!CommandPreparing(SamplerStateId.SamplingStateEvaporator))
                    return false;
                SamplingStateEvaporatorCommand();
                if (!Controller("SamplingStateEvaporatorCommand"))
                    return false;
            }
            else if (position == 2)
            {
                //=================================================================================
                // Perjungia evaporatorių į analizės režimą.
                //=================================================================================
                if (!CommandPreparing(SamplerStateId.AnalysisStateEvaporator))
                    return false;
                AnalysisStateEvaporatorCommand();
                if (!Controller("AnalysisStateEvaporatorCommand"))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when the loop volume is more than the syringe volume minus 25. With a 500
        /// syringe, a loop of 480 gives true and a loop of 475 gives false.
        /// </summary>
        internal bool IsPartialLoopFilling()
        {
            if (Processing.AutoSamplerModel.Configuration.DeviceLoopVolume
                > Processing.AutoSamplerModel.Configuration.DeviceSyringeVolume - 25)
                return true;
            return false;
        }
        /// <summary>
        /// Returns true when the loop is no larger than the requested SampleVolume. A loop of 100
        /// gives true with a sample of 100 or 150 and false with a sample of 80.
        /// </summary>
        internal bool IsLoopLessSampleVolume()
        {
            if (Processing.AutoSamplerModel.Configuration.DeviceLoopVolume <= Processing.AutoSamplerModel.Mode.SampleVolume)
                return true;
            return false;
        }

        /// <summary>
        /// Dispenses volume at the destination the carriage already faces; no carriage move is
        /// sent, so CarriagePositioning or a similar step is expected to have put it there. Tap
        /// runs the injection sequence with GC switching and the Start wait but no wash.
        /// WashingPort lowers both needles, closes the valve, pushes out volume and lifts.
        /// SolventVial and Vial hand over to their injecting helpers. Home or any other destination
        /// returns false with nothing sent.
        /// </summary>
        internal bool Intake(SyringeDestinationType destination,
            float volume,
            ILasMode mode = null)
        {
            var lasMode = mode ?? Processing.AutoSamplerModel.Mode;
            //=================================================================================
            // Įleidimas į evaporatorių.
            //=================================================================================
            if (destination == SyringeDestinationType.Tap)
            {
                if (!CommandPreparing(SamplerStateId.NeedleSyncDownMovement))
                    return false;
                NeedleSyncDownMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleTapInletDistance,
                        Processing.AutoSamplerModel.Configuration.DeviceThinNeedleTapInletDepth);
                if (!Controller("NeedleSyncDownMovementCommand"))
                    return false;
                //=================================================================================
                // Sistemos būsenos perjungimas į Sampling režimą.
                //=================================================================================
                if (!CommandPreparing(SamplerStateId.SamplingStateEvaporator))
                    return false;
                SamplingStateEvaporatorCommand();
                if (!Controller("SamplingStateEvaporatorCommand"))
                    return false;

                // The target is relative to the stored piston value: currentVolume 195 and volume
                // 100 send the piston to 95.
                currentVolume -= volume;
                if (!CommandPreparing(SamplerStateId.SyringeMovement))
                    return false;
                SyringeMovementCommand(currentVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
                if (!Controller("SyringeMovementCommand: currentVolume = " + currentVolume))
                    return false;

                if (!CommandPreparing(SamplerStateId.Wait))
                    return false;
                WaitCommand(Processing.AutoSamplerModel.Configuration.DeviceInjectionDelay);
                if (!Controller("WaitCommand"))
                    return false;
                Processing.AutoSamplerModel.Status.DeviceStage = 1;
                // This is the same Start/Stop wait as in the loop injections. A false result
                // returns with the needles still down and without a reset.
                if (!CommandProcessorHelper.WaitWhile(() => methodState == MethodFlowState.Start, () => methodState == MethodFlowState.Stop))
                {
                    return false;
                }
                //=================================================================================
                // Perjungia evaporatorių į analizės režimą.
                //=================================================================================
                if (!CommandPreparing(SamplerStateId.AnalysisStateEvaporator))
                    return false;
                AnalysisStateEvaporatorCommand();
                if (!Controller("AnalysisStateEvaporatorCommand"))
                    return false;
                Processing.AutoSamplerModel.Status.DeviceStage = 11;
                if (!CommandPreparing(SamplerStateId.NeedleSyncUpMovement))
                    return false;
                NeedleSyncUpMovementCommand();
                if (!Controller("NeedleSyncUpMovementCommand"))
                    return false;
                return true;
            }
            // The SolventVial and Vial helpers lower the needles and lift them with the timed
            // move, whereas the WashingPort path below lifts without the wait.
            if (destination == SyringeDestinationType.SolventVial)
            {
                if (!SimpleSolventVialInjecting(volume))
                    return false;
                return true;
            }
            if (destination == SyringeDestinationType.WashingPort)
            {
                if (!CommandPreparing(SamplerStateId.ExternalNeedleMovement))
                    return false;
                ExternalNeedleMovementCommand(1);
                if (!Controller("ExternalNeedleMovementCommand -> Down"))
                    return false;

                if (!CommandPreparing(SamplerStateId.InternalNeedleMovement))
                    return false;
                InternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleWashingPortInletDepth);
                if (!Controller("InternalNeedleMovementCommand"))
                    return false;

                if (!CommandPreparing(SamplerStateId.ValveOff))
                    return false;
                ValveOffCommand();
                if (!Controller("ValveOffCommand"))
                    return false;

                currentVolume -= volume;
                if (!CommandPreparing(SamplerStateId.SyringeMovement))
                    return false;
                SyringeMovementCommand(currentVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
                if (!Controller("SyringeMovementCommand: currentVolume = " + currentVolume))
                    return false;

                if (!CommandPreparing(SamplerStateId.NeedleSyncUpMovement))
                    return false;
                NeedleSyncUpMovementCommand();
                if (!Controller("NeedleSyncUpMovementCommand"))
                    return false;
                return true;
            }
            if (destination == SyringeDestinationType.Vial)
            {
                if (!SimpleVialInjecting(volume))
                    return false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Caps currentVolume in place: with a 500 syringe, 560 becomes 500 and 480 stays as it is.
        /// Outtake calls this after adding the destination volume, so the draw stops at the
        /// syringe's capacity.
        /// </summary>
        private void CheckCurrentVolume()
        {
            if (currentVolume > Processing.AutoSamplerModel.Configuration.DeviceSyringeVolume)
            {
                currentVolume = Processing.AutoSamplerModel.Configuration.DeviceSyringeVolume;
            }
        }

        /// <summary>
        /// Draws into the syringe at the carriage's current vial, on top of what the syringe
        /// already holds. In a sample vial it lowers the outer needle, adds airVol, lowers the
        /// inner needle, adds volume + emptyVol + addVol capped at the syringe size, waits the
        /// selection delay and lifts with the timed move. A solvent vial follows the same steps
        /// without the delay. Other positions return false with nothing sent.
        /// </summary>
        internal bool Outtake(SyringeDestinationType currentPosition,
            float airVol,
            float volume,
            float emptyVol,
            float addVol)
        {
            // Example: volume 50, emptyVol 10 and addVol 20 give 80. Starting from 0 with airVol
            // 15, the piston goes to 15 and then to 95, or to 90 if the syringe volume is 90.
            float currentDestinVolume = volume + emptyVol + addVol;
            if (currentPosition == SyringeDestinationType.Vial)
            {
                if (!CommandPreparing(SamplerStateId.ExternalNeedleMovement))
                    return false;
                ExternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThickNeedleSampleVialInletDepth);
                if (!Controller("ExternalNeedleMovementCommand"))
                    return false;

                // airVol is added to whatever currentVolume holds rather than assigned, so a
                // second Outtake puts a new air gap above the first load.
                currentVolume += airVol;
                if (!CommandPreparing(SamplerStateId.SyringeMovement))
                    return false;
                SyringeMovementCommand(currentVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
                if (!Controller("SyringeMovementCommand: currentVolume = " + currentVolume))
                    return false;

                if (!CommandPreparing(SamplerStateId.InternalNeedleMovement))
                    return false;
                InternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleSampleVialInletDepth);
                if (!Controller("InternalNeedleMovementCommand"))
                    return false;

                currentVolume += currentDestinVolume;
                CheckCurrentVolume();
                if (!CommandPreparing(SamplerStateId.SyringeMovement))
                    return false;
                SyringeMovementCommand(currentVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
                if (!Controller("SyringeMovementCommand: currentVolume = " + currentVolume))
                    return false;

                if (!CommandPreparing(SamplerStateId.Wait))
                    return false;
                WaitCommand(Processing.AutoSamplerModel.Configuration.DeviceSelectionDelay);
                if (!Controller("WaitCommand"))
                    return false;

                if (!SyringeNeedlesMoveUpSync())
                    return false;
                return true;
            }
            if (currentPosition == SyringeDestinationType.SolventVial)
            {
                if (!CommandPreparing(SamplerStateId.ExternalNeedleMovement))
                    return false;
                ExternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThickNeedleSolventVialInletDepth);
                if (!Controller("ExternalNeedleMovementCommand"))
                    return false;

                currentVolume += airVol;
                if (!CommandPreparing(SamplerStateId.SyringeMovement))
                    return false;
                SyringeMovementCommand(currentVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
                if (!Controller("SyringeMovementCommand: currentVolume = " + currentVolume))
                    return false;

                if (!CommandPreparing(SamplerStateId.InternalNeedleMovement))
                    return false;
                InternalNeedleMovementCommand(Processing.AutoSamplerModel.Configuration.DeviceThinNeedleSolventVialInletDepth);
                if (!Controller("InternalNeedleMovementCommand"))
                    return false;

                currentVolume += currentDestinVolume;
                CheckCurrentVolume();
                if (!CommandPreparing(SamplerStateId.SyringeMovement))
                    return false;
                SyringeMovementCommand(currentVolume, Processing.AutoSamplerModel.Configuration.DeviceSyringeAnalysisSpeed);
                if (!Controller("SyringeMovementCommand: currentVolume = " + currentVolume))
                    return false;

                if(!SyringeNeedlesMoveUpSync())
                    return false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A relative draw at the current needle position. It adds volume to currentVolume and
        /// sends the sum at speed 100; for example, 40 followed by SyringeIn(25) sends 65.
        /// </summary>
        internal bool SyringeIn(float volume)
        {
            if (!CommandPreparing(SamplerStateId.SyringeMovement))
                return false;
            currentVolume += volume;
            SyringeMovementCommand(currentVolume, 100);
            if (!Controller("SyringeMovementCommand: currentVolume = " + currentVolume))
                return false;
            return true;
        }
        /// <summary>
        /// A relative push: currentVolume 65 and SyringeOut(25) send 40. The subtraction happens
        /// before Controller runs, so a failed step still leaves currentVolume changed.
        /// </summary>
        internal bool SyringeOut(float volume)
        {
            if (!CommandPreparing(SamplerStateId.SyringeMovement))
                return false;
            currentVolume -= volume;
            SyringeMovementCommand(currentVolume, 100);
            if (!Controller("SyringeMovementCommand: currentVolume = " + currentVolume))
                return false;
            return true;
        }

        /// <summary>
        /// The handler takes no parameters and the frame is not passed, so a subscriber reads
        /// _commandQueue1 to get it.
        /// </summary>
        public delegate void OnCommandHandler();
        /// <summary>
        /// Raised by EnqueueCommand once for each frame it enqueues, resends included. With no
        /// subscriber, the frame stays in the queue.
        /// </summary>
        public event OnCommandHandler OnCommand;
    }
}
