using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Welnovel.VirtualChromatograph.Common;
using Welnovel.VirtualChromatograph.Common.Interfaces;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData;
using Xunit;

namespace Welnovel.OtherPeriphery.Tests
{
    /// <summary>
    /// The liquid autosampler on the other end of the data manager's frames: it takes every frame the
    /// manager queues and answers as the device does (initialization, diagnostics results, a status
    /// that accepts each method step in the state the step sets).
    /// </summary>
    internal class LasLine
    {
        private readonly DataProcessing _processing;
        public readonly List<int> States = new List<int>();
        public LASConfiguration Configuration;

        public LasLine(DataManager manager)
        {
            _processing = manager.CommandProcessor.Processing;
            manager.CommandProcessor.OnCommand += () =>
            {
                // The queue is drained on each notice, so commands queued together are all
                // answered.
                while (manager.CommandProcessor._commandQueue1.TryDequeue(out var command))
                    Answer(command.Command.Skip(3).Take(command.Command.Length - 4).ToArray());
            };
        }

        private void Answer(byte[] payload)
        {
            // The first byte is the frame id, the rest its body; an empty payload throws.
            var data = new MemoryStream(payload, 1, payload.Length - 1);
            switch (payload[0])
            {
                case DataProcessing.InitializationFrameId:
                    var initialization = new LASInitialization { DeviceType = 1, DeviceSoftVersion = 2, DeviceBoardVersion = 3 };
                    var frame = Frame(DataProcessing.InitializationFrameId, initialization);
                    // A stray byte first, and the frame in two pieces, as a TCP read may give them.
                    _processing.ParseDataFromBuffer(new byte[] { 0x33 }.Concat(frame.Take(5)).ToArray());
                    _processing.ParseDataFromBuffer(frame.Skip(5).ToArray());
                    break;
                case DataProcessing.ConfigurationFrameId:
                    var configuration = new LASConfiguration();
                    // Serialize reads here because it is given a ReadWrapper.
                    configuration.Serialize(new ReadWrapper(data));
                    Configuration = configuration;
                    break;
                case DataProcessing.DiagnosticsFrameId:
                    var tests = new LASDiagnostics();
                    tests.Serialize(new ReadWrapper(data));
                    // The results repeat only the tests asked for: with X asked and Y not, X
                    // passes and Y fails.
                    var results = new LASDiagnosticsResult
                    {
                        DeviceCommonTestResult = true,
                        XAxiTestResult = tests.XAxiTest,
                        YAxiTestResult = tests.YAxiTest
                    };
                    _processing.ParseDataFromBuffer(Frame(DataProcessing.DiagnosticsFrameId, results));
                    break;
                case DataProcessing.MethodFrameId:
                    // The step's byte code sets its state first: Mov AX, state (01 00 int32), SetState (D0).
                    var at = Enumerable.Range(1, payload.Length - 7).First(i => payload[i] == 0x01 && payload[i + 1] == 0x00 && payload[i + 6] == 0xD0);
                    // at + 2 skips the 01 00 opcode to the int32 operand.
                    var state = BitConverter.ToInt32(payload, at + 2);
                    lock (States) States.Add(state);
                    // The state is reported back so the manager takes the step as done.
                    _processing.ParseDataFromBuffer(_processing.BuildFrame(new List<byte> { DataProcessing.StatusFrameId, 0x02, (byte)state, 0, 0, 0, 0, 0, 0, 0, 0, 0 }));
                    break;
            }
        }

        /// <summary>
        /// The id byte, then the part's body, wrapped by BuildFrame.
        /// </summary>
        private byte[] Frame(byte id, IBinarySerializable part)
        {
            var stream = new MemoryStream();
            stream.WriteByte(id);
            part.Serialize(new WriteWrapper(stream));
            return _processing.BuildFrame(stream.ToArray().ToList());
        }
    }

    public class VirtualChromatographLasTests
    {
        private static string Command(CommandId id) => CommandHelper.CommandEncoderToString(id);

        [Fact]
        public void LasAnswersInitializationConfigurationAndDiagnostics()
        {
            var manager = new DataManager();
            var processing = manager.CommandProcessor.Processing;
            var model = processing.AutoSamplerModel;
            var line = new LasLine(manager);
            var initialized = false;
            object serviceData = null;
            processing.OnInitialized += () => initialized = true;
            processing.OnServiceData += data => serviceData = data;

            manager.DataFromPanel(Command(CommandId.Init));
            Assert.True(SpinWait.SpinUntil(() => initialized, 20000));
            Assert.True(processing.IsDeviceInitialized());
            Assert.Equal(1, model.Initialization.DeviceType);
            // The version is the soft and board versions, 2 and 3.
            Assert.Equal("2.3", processing.VersionStr());

            model.Configuration.DeviceSyringeVolume = 10;
            model.Configuration.DeviceAirSegment = 1.5f;
            manager.DataFromPanel(Command(CommandId.UpdateConfig));
            Assert.True(SpinWait.SpinUntil(() => line.Configuration != null, 20000));
            Assert.Equal(10, line.Configuration.DeviceSyringeVolume);
            Assert.Equal(1.5f, line.Configuration.DeviceAirSegment);

            model.StartDiagnostics.XAxiTest = true;
            manager.DataFromPanel(Command(CommandId.Diagnostics));
            Assert.True(SpinWait.SpinUntil(() => serviceData != null, 20000));
            // Same: the event hands over the model's own result object.
            Assert.Same(model.DiagnosticResults, serviceData);
            Assert.True(model.DiagnosticResults.DeviceCommonTestResult);
            Assert.True(model.DiagnosticResults.XAxiTestResult);
            Assert.False(model.DiagnosticResults.YAxiTestResult);
        }

        [Fact]
        public void LasRunsAModeStepByStep()
        {
            var manager = new DataManager();
            var model = manager.CommandProcessor.Processing.AutoSamplerModel;
            var line = new LasLine(manager);
            var stages = new List<int>();
            model.Status.PropertyChanged += (sender, e) => { if (e.PropertyName == LASStatus.DeviceStageStr) stages.Add(model.Status.DeviceStage); };
            model.Configuration.Preparation = true;
            model.Mode.CheckWashingPortAfterDose = true;
            model.Mode.WashingPortAfterDoseNumber = 1;

            manager.DataFromPanel(Command(CommandId.RunMethod));

            // More than one state is required, so an early Standby does not end the wait before
            // the method runs.
            Assert.True(SpinWait.SpinUntil(() => { lock (line.States) return line.States.LastOrDefault() == (int)SamplerStateId.Standby && line.States.Count > 1; }, 20000));
            Assert.True(SpinWait.SpinUntil(() => stages.LastOrDefault() == 0 && stages.Count == 2, 20000));
            Assert.NotNull(line.Configuration);
            Assert.Equal(new[]
            {
                SamplerStateId.CarriageMovementToWashingPort, SamplerStateId.ExternalNeedleMovement, SamplerStateId.InternalNeedleMovement,
                SamplerStateId.ValveOn, SamplerStateId.SyringeMovement, SamplerStateId.ValveOff, SamplerStateId.SyringeMovement,
                SamplerStateId.NeedleSyncUpMovement, SamplerStateId.NeedleSyncUpMovement, SamplerStateId.CarriageMovementToHome, SamplerStateId.Standby
            }.Select(s => (int)s), line.States);
            Assert.Equal(new[] { (int)MethodStage.WashingInPort, (int)MethodStage.Waiting }, stages);
        }

        [Fact]
        public void AStepFailingInsideARepeatDoesNotRepeatTheRestOfTheProgram()
        {
            var manager = new DataManager();
            var line = new LasLine(manager);
            var repeat = new RepeatCommand("repeat", "1") { Cycles = 3 };
            var position = new SyringePositioningCommand("position", "2");
            // No vial, port or home is at 200, so the step fails at once.
            position.Parameters[0].Value = 200;
            repeat.ModeElements.Add(position);
            manager.CommandProcessor.Processing.AutoSamplerModel.ProgMode.Commands.Add(repeat);
            manager.CommandProcessor.Processing.AutoSamplerModel.ProgMode.Commands.Add(new DelayCommand("delay", "3"));

            manager.DataFromPanel(Command(CommandId.RunProgMethod));

            Assert.True(SpinWait.SpinUntil(() => { lock (line.States) return line.States.LastOrDefault() == (int)SamplerStateId.Standby && line.States.Count > 1; }, 20000));
            // One Wait only: a repeat that went on after the failure would run the later delay
            // again.
            Assert.Equal(1, line.States.Count(s => s == (int)SamplerStateId.Wait));
        }

        [Fact]
        public void AnIntakeInARepeatIsCheckedAgainstAnEmptySyringeInEachValidation()
        {
            var outtake = new OuttakeCommand("out", "1");
            outtake.Parameters[1].Value = 10;
            // A null result means the mode is valid.
            Assert.Null(ModeValidator.Validate(new LasProgMode { Commands = { outtake } }));

            var repeat = new RepeatCommand("repeat", "2");
            var intake = new IntakeCommand("in", "3");
            intake.Parameters[0].Value = 10;
            repeat.ModeElements.Add(intake);
            // The result is a resource key, not a message; the intake is checked against an empty
            // syringe.
            Assert.Equal("ModeValidation_InMoreOut", ModeValidator.Validate(new LasProgMode { Commands = { repeat } }));
        }

        [Fact]
        public void PanelSettingsReachTheModelButNotWhatTheDeviceReports()
        {
            var manager = new DataManager();
            var model = manager.CommandProcessor.Processing.AutoSamplerModel;
            model.Initialization.DeviceType = 1;
            var panel = new AutoSamplerModel();
            panel.Mode.VialNumber = 7;
            panel.Configuration.DeviceLoopVolume = 20;
            panel.Initialization.DeviceType = 5;

            // Gives false here, yet the panel values below are still taken.
            Assert.False(manager.DataFromPanel(panel.Serialize()));

            Assert.Equal(7, model.Mode.VialNumber);
            Assert.Equal(20, model.Configuration.DeviceLoopVolume);
            // The device-reported initialization keeps the device's value, not the panel's 5.
            Assert.Equal(1, model.Initialization.DeviceType);
        }

        [Fact]
        public void VirtualChromatographFindsItsDevicePlugin()
        {
            var plugin = LcDevicePluginManager.Instance[VirtualChromatograph.Welratra.Autosampler.Autosampler.ID];

            Assert.IsType<VirtualChromatograph.Welratra.Autosampler.DevicePlugin>(plugin);
            Assert.Equal(LcDeviceClass.Autosampler, plugin.DeviceClass);
        }
    }
}
