using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Welnovel.Chromatogram.Model;
using Welnovel.MelsaNia.Device;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.MelsaNia;
using Welnovel.Panel.MelsaNia.Model;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.SingleActions.RetentionTimeLock;
using Welnovel.Panel.Scheduler.Tasks.Analysis;
using Welnovel.Panel.Scheduler.Tasks.Blowing;
using Welnovel.Panel.Scheduler.Tasks.Events;
using Welnovel.Panel.Scheduler.Tasks.Events.Model;
using Welnovel.Periphery.TDS2;
using Welnovel.Tds2.Device;
using Welnovel.Periphery.LAS2;
using Welnovel.Periphery.LAS2.Device;
using Welnovel.Periphery.AS2M24.Device;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2;
using Welnovel.ZensaTia.Device;
using Xunit;

namespace Welnovel.Panel.Logic.Tests
{
    [Collection("ProfileManager")]
    public class SchedulerTests
    {
        private readonly ConnectedProfile _connected;

        public SchedulerTests(ConnectedProfile connected)
        {
            _connected = connected;
        }

        [Fact]
        public void SchedulerRunsABlowingTaskWithItsMethodOnTheProfilesInstrument()
        {
            // Commands received before this test are skipped when searching.
            var sent = _connected.Device.Received.Count;
            // A Time of 0.01 keeps the blowing short. The method's oven temperature of 55 makes
            // its command recognisable among those received.
            var task = new BlowingTask { Project = _connected.Project, Method = _connected.SaveMethod("Blowing", 55), Time = 0.01 };
            var scheduler = _connected.Profile.SchedulerManager.Scheduler;
            scheduler.Events[0].Tasks.Add(task);
            try
            {
                scheduler.Engine.Start();

                // The run happens in order: the method's temperature goes to device "T", then
                // "RunMethod" goes to "H", and finally the task finishes with the scheduler idle.
                Pm3.WaitFor(() => _connected.ReceivedSince(sent).Any(c => c.Device.Id == "T" && c.Param.Id == "Temp" && Equals(c.Data.Item, 55.0)), "method sent");
                Pm3.WaitFor(() => _connected.ReceivedSince(sent).Any(c => c.Device.Id == "H" && c.Param.Id == "RunMethod"), "method run");
                Pm3.WaitFor(() => task.Status == SchedulerTaskStatus.Finished && !scheduler.IsBusy, "scheduler finished", 30000);
            }
            finally
            {
                // The task is removed even on failure, so later tests start from the same event.
                scheduler.Events[0].Tasks.Remove(task);
            }
        }

        [Fact]
        public void TaskStartedAgainBeforeItsStoppedWorkerEndsIsNotFinishedByThatWorker()
        {
            // A Time of 1 keeps the blowing going long enough to stop it partway through.
            var task = new BlowingTask { Project = _connected.Project, Method = _connected.SaveMethod("Restarted", 40), Time = 1 };
            _connected.Profile.SchedulerManager.Scheduler.Events[0].Tasks.Add(task);
            try
            {
                task.Engine.Start();
                // A current sync point means the task's worker is under way.
                Pm3.WaitFor(() => task.CurrentSyncPoint != null, "blowing");
                task.Engine.Stop();
                // Start follows Stop at once, so the stopped worker may still be ending while the
                // new run begins.
                task.Engine.Start();

                // Finished must stay unsignalled for two seconds. If the old worker had marked the
                // new run finished when it ended, the signal would come here.
                Assert.False(task.Engine.Finished.WaitOne(2000), "the new run was marked finished");
            }
            finally
            {
                task.Engine.Stop();
                // Stopping and waiting for Finished before removal leaves no worker running into
                // other tests.
                Assert.True(task.Engine.Finished.WaitOne(10000));
                _connected.Profile.SchedulerManager.Scheduler.Events[0].Tasks.Remove(task);
            }
        }

        [Fact]
        public void SchedulerStartedToContinueRunsOnlyTheEventsNotYetFinished()
        {
            var method = _connected.SaveMethod("Continued", 45);
            var done = new BlowingTask { Project = _connected.Project, Method = method, Time = 0.01 };
            var next = new BlowingTask { Project = _connected.Project, Method = method, Time = 0.01 };
            var scheduler = _connected.Profile.SchedulerManager.Scheduler;
            var nextEvent = new SchedulerEvent();
            scheduler.Events[0].Tasks.Add(done);
            scheduler.Events.Add(nextEvent);
            nextEvent.Tasks.Add(next);
            // The first event is marked finished before the start, so a continued plan must skip
            // its task.
            scheduler.Events[0].Status = SchedulerEventStatus.Finished;
            try
            {
                // As the emergency restart and the ModBus and Analytic start commands continue a plan.
                scheduler.Engine.Start(false);

                Pm3.WaitFor(() => next.Status == SchedulerTaskStatus.Finished && !scheduler.IsBusy, "scheduler finished", 30000);
                // Runned stays false, which shows the task of the finished event was never
                // started.
                Assert.False(done.Runned);
            }
            finally
            {
                scheduler.Events[0].Tasks.Remove(done);
                // The added event is removed as well, so the shared scheduler keeps its single
                // event.
                scheduler.Events.Remove(nextEvent);
            }
        }

        [Fact]
        public void SchedulerAnalysisTaskStartsTheRunOnThePm3AndEndsWithIt()
        {
            // The cast gives access to the per-start Stage and Stop(1) used below.
            var instrument = (IMultipleStartInstrument)_connected.Profile.Instrument;
            var scheduler = _connected.Profile.SchedulerManager.Scheduler;
            // As the scheduler page adds an analysis: its sampler is the first passive plugin (Autostart), which starts the run.
            var task = (AnalysisTask)new AnalysisTask().CreateInstance();
            task.WaitCalculationFinishTime = 0;
            task.SampleInfos[0].Project = _connected.Project;
            task.SampleInfos[0].Method = _connected.SaveMethod("Analysis", 50);
            // No recording is prepared for a synthetic sample (preparing one reads the account manager, a WPF type).
            task.SampleInfos[0].Purpose = Welnovel.Panel.Analysing.AnalysisChromatogramPurpose.Synthetic;
            scheduler.Events[0].Tasks.Add(task);
            try
            {
                scheduler.Engine.Start();

                Pm3.WaitFor(() => instrument.Stage[0] == InstrumentStage.Analysis, "run started", 30000);
                // Its point before Finish waits for the run's end.
                Pm3.WaitFor(() => task.CurrentSyncPoint == task.SyncPoints[task.SyncPoints.Count - 2], "task waits for the run's end");
                // Two seconds at that point with the status still Processing show the task does
                // not finish on its own while the run goes on.
                Thread.Sleep(2000);
                Assert.Equal(SchedulerTaskStatus.Processing, task.Status);
                // Stopping the run is what lets the task reach Finished.
                instrument.Stop(1);
                Pm3.WaitFor(() => task.Status == SchedulerTaskStatus.Finished && !scheduler.IsBusy, "task ended with the run", 30000);
            }
            finally
            {
                // The run is stopped again in case an assertion failed while it was still going.
                instrument.Stop(1);
                scheduler.Events[0].Tasks.Remove(task);
            }
        }

        [Fact]
        public void DirectPeripheryManagerIdentifiesTheTds2OnItsFirstConnection()
        {
            using (var tds2 = new Tds2Device())
            {
                tds2.Start(IPAddress.Loopback, 0);
                // No PluginId is set. The manager fills it in once a plugin recognises the device,
                // which the test asserts after the device is found.
                var connection = new ConnectionParameters
                {
                    ConnectionType = ConnectionType.Tcp,
                    Address = BitConverter.ToUInt32(IPAddress.Loopback.GetAddressBytes(), 0),
                    Port = tds2.Port
                };
                var profile = _connected.Profile;
                var manager = profile.SchedulerManager.DirectPeripheralManager;
                profile.ExternalConnections.Add(connection);
                try
                {
                    manager.Connect();

                    Pm3.WaitFor(() => manager.Devices.Any(), "TDS2 found", 30000);
                    // Single requires exactly one device to be found on the one connection.
                    var device = Assert.IsType<TdsDevice>(manager.Devices.Single().Key);
                    Assert.Equal(TdsPlugin.ID, connection.PluginId);
                    // The version comes from the parameters loaded after identification, so
                    // waiting for it shows the plugin talks to the device.
                    Pm3.WaitFor(() => device.Version == "TDA 2.0", "TDS2 parameters loaded");
                }
                finally
                {
                    profile.ExternalConnections.Remove(connection);
                    // Clearing the manager after removing the connection leaves no device bound
                    // for the next test.
                    manager.Clear();
                }
            }
        }

        [Fact]
        public void DirectPeripheryManagerFindsZensaTiaByItsConfigurationAnswerAndTheSamplerPlaysWhatItIsSent()
        {
            using (var sampler = new ZensaTiaDevice { StepTime = 1000 })
            {
                sampler.Start(IPAddress.Loopback, 0);
                // This connection is of the Moxa type.
                var connection = new ConnectionParameters { ConnectionType = ConnectionType.Moxa, Address = BitConverter.ToUInt32(IPAddress.Loopback.GetAddressBytes(), 0), Port = sampler.Port };
                var profile = _connected.Profile;
                var manager = profile.SchedulerManager.DirectPeripheralManager;
                profile.ExternalConnections.Add(connection);
                try
                {
                    manager.Connect();

                    Pm3.WaitFor(() => manager.Devices.Any(), "ZensaTia found");
                    var device = Assert.IsType<global::ZensaTia.Peripheral.Device>(manager.Devices.Single().Key);
                    Assert.Equal(global::ZensaTia.Peripheral.Plugin.ID, connection.PluginId);
                    // First and last sample are both 4 with one sample, so the plan covers vial 4
                    // alone.
                    device.Autosampler.FirstSample = device.Autosampler.LastSample = 4;
                    device.Autosampler.NumberOfSample = 1;
                    device.TransferMode();
                    device.SendPacket(new AsActionNotificationPacket { AutoSampler = AutoSamplerNumber.Front, ControlValue = 3 });
                    Pm3.WaitFor(() => device.Autosampler.RunningStatus == AsRunningStatus.Analyzing, "sample injected");
                    Assert.Equal(4, sampler.Samplers[0].Current);
                }
                finally
                {
                    profile.ExternalConnections.Remove(connection);
                    manager.Clear();
                }
            }
        }

        [Fact]
        public void MelsaNiaProfileBindsTheZensaTiaAndItsScheduledAnalysisRunsToItsEnd()
        {
            Welnovel.Panel.MelsaNia.Plugin.Address = "127.0.0.1";
            using (var gc = new MelsaNiaDevice())
            using (var sampler = new ZensaTiaDevice())
            {
                gc.Start(IPAddress.Loopback, 0);
                sampler.Start(IPAddress.Loopback, 0);
                // This profile is separate from the shared one and is never added to
                // ProfileManager. Its finally block disconnects it by itself.
                var profile = new Welnovel.Panel.Profile.Profile { Name = "MelsaNia" + Guid.NewGuid().ToString("N"), Id = "MelsaNia" };
                profile.Sessions.Items.Add(new Session.Session());
                // Only the port is set, and the address comes from the plugin's static Address.
                profile.Connection.Port = gc.Port;
                var instrument = profile.Instrument;
                var connection = new ConnectionParameters { ConnectionType = ConnectionType.Moxa, Address = BitConverter.ToUInt32(IPAddress.Loopback.GetAddressBytes(), 0), Port = sampler.Port };
                profile.ExternalConnections.Add(connection);
                try
                {
                    instrument.Connect(profile.Connection.Serialize());
                    Pm3.WaitFor(() => instrument.IsConnected && instrument.IsAllParamsLoaded, "MelsaNia connected");
                    var manager = profile.SchedulerManager;
                    // A MelsaNia profile must have an instrument periphery manager besides the
                    // direct one.
                    Assert.NotNull(manager.InstrumentPeripheralManager);
                    manager.DirectPeripheralManager.Connect();
                    Pm3.WaitFor(() => manager.DirectPeripheralManager.Devices.Any(), "ZensaTia found");
                    var device = Assert.IsType<global::ZensaTia.Peripheral.Device>(manager.DirectPeripheralManager.Devices.Single().Key);
                    var mode = new global::ZensaTia.Peripheral.SamplerMode();
                    // The mode is added so the task's peripheral settings can refer to it by Id.
                    device.Modes.Add(mode);

                    var method = Path.Combine(_connected.Folder, "MelsaNia.mthx");
                    var package = new ChromatogramPackage();
                    package.Chromatogram.InstrumentXml = instrument.GetModeXml(ModeType.Method);
                    MethodHelper.SavePackage(package, method);
                    var task = (AnalysisTask)new AnalysisTask().CreateInstance();
                    task.WaitCalculationFinishTime = 0;
                    task.SampleInfos[0].Project = _connected.Project;
                    task.SampleInfos[0].Method = method;
                    task.SampleInfos[0].Purpose = Welnovel.Panel.Analysing.AnalysisChromatogramPurpose.Synthetic;
                    manager.Scheduler.Events[0].Tasks.Add(task);
                    // The task is bound to the sampler's connection, plugin and mode, so the
                    // scheduler drives this device for the sample.
                    task.PeripheralConnection = connection;
                    task.PeripheralPluginId = global::ZensaTia.Peripheral.Plugin.ID;
                    ((global::ZensaTia.Peripheral.Settings)task.PeripheralSettings).Internal.ModeId = mode.Id;
                    manager.Scheduler.Engine.Start();

                    // The sampler's start contact (played here: the stand-ins are not wired) starts the run once it has injected.
                    Pm3.WaitFor(() => sampler.Samplers[0].Finished == 1, "sample injected", 60000);
                    // The run is started by hand only after the sampler has finished one
                    // injection, which keeps the order of a wired start contact.
                    instrument.Start(1);
                    Pm3.WaitFor(() => task.CurrentSyncPoint == task.SyncPoints[task.SyncPoints.Count - 2], "task waits for the run's end", 30000);
                    // As in the PM3 analysis test, stopping the run is what lets the task finish.
                    instrument.Stop(1);
                    Pm3.WaitFor(() => task.Status == SchedulerTaskStatus.Finished && !manager.Scheduler.IsBusy, "task ended with the run", 30000);
                }
                finally
                {
                    // Cleanup goes in this order: the direct devices, then the analysis hosts,
                    // then the instrument connection.
                    profile.SchedulerManager.DirectPeripheralManager?.Clear();
                    profile.AnalysisProcessorManager?.Dispose();
                    instrument.Disconnect();
                }
            }
        }

        [Fact]
        public void OnceALas2IsBoundTheAs2m24OnAnotherConnectionIsBoundToItsOwnPlugin()
        {
            using (var las = new Las2Device())
            using (var as24 = new As24Sampler())
            using (var probe = new TcpClient())
            {
                las.Listen(IPAddress.Loopback, 0);
                as24.Start(IPAddress.Loopback, 0);
                var connection = new ConnectionParameters { ConnectionType = ConnectionType.Moxa, Address = BitConverter.ToUInt32(IPAddress.Loopback.GetAddressBytes(), 0), Port = las.Port };
                var profile = _connected.Profile;
                var manager = profile.SchedulerManager.DirectPeripheralManager;
                profile.ExternalConnections.Add(connection);
                try
                {
                    manager.Connect();
                    Pm3.WaitFor(() => manager.Devices.Any(), "LAS2 found");
                    // The LAS2 must be bound first, since the probe below is judged with that
                    // binding in place.
                    Assert.Equal(Welnovel.Periphery.LAS2.Plugin.ID, connection.PluginId);

                    // The AS2M24's answer to the manager's probe on a second connection. Under Mono the manager's Moxa
                    // lookup (NECI.dll) ends its connect after the first connection, so the probe is sent here and its
                    // answer taken to the plugins as the manager takes it, in their order (one that throws does not match).
                    probe.Connect(IPAddress.Loopback, as24.Port);
                    probe.GetStream().Write(new byte[] { 0xC0, 0x01, 0xF1, 0xE1, 0xC1 }, 0, 5);
                    var answer = new List<byte>();
                    IPeripheralPlugin plugin = null;
                    Pm3.WaitFor(() =>
                    {
                        var buffer = new byte[256];
                        // Reading only when bytes are Available keeps the poll from blocking. The
                        // answer builds up across polls, since it may arrive in pieces.
                        if (probe.Available > 0) answer.AddRange(buffer.Take(probe.GetStream().Read(buffer, 0, buffer.Length)));
                        // Each poll offers the whole answer so far to the direct-connected plugins
                        // in their order. A plugin that throws on a partial answer counts as no
                        // match.
                        plugin = (IPeripheralPlugin)PeripheralPluginManager.Instance.Plugins.OfType<IDirectConnectedPlugin>().FirstOrDefault(p => { try { return ((IPeripheralPlugin)p).CheckSupport(answer.ToArray()); } catch { return false; } });
                        return plugin != null;
                    }, "AS2M24 recognised");
                    // The first plugin that accepts the answer must be the AS2M24's, not the
                    // already bound LAS2's.
                    Assert.Equal(Welnovel.Periphery.AS2M24.Plugin.ID, plugin.Id);
                }
                finally
                {
                    profile.ExternalConnections.Remove(connection);
                    manager.Clear();
                }
            }
        }

        [Fact]
        public void Las2FoundByTheDirectManagerInjectsIntoThePm3sAnalysisAndWaitsForItsEnd()
        {
            using (var las = new Las2Device())
            {
                las.Listen(IPAddress.Loopback, 0);
                var connection = new ConnectionParameters { ConnectionType = ConnectionType.Moxa, Address = BitConverter.ToUInt32(IPAddress.Loopback.GetAddressBytes(), 0), Port = las.Port };
                var profile = _connected.Profile;
                var instrument = (IInstrument2)profile.Instrument;
                var manager = profile.SchedulerManager.DirectPeripheralManager;
                profile.ExternalConnections.Add(connection);
                try
                {
                    manager.Connect();

                    Pm3.WaitFor(() => manager.Devices.Any(), "LAS2 found");
                    var device = Assert.IsType<LASDevice>(manager.Devices.Single().Key);
                    // Up to 20 seconds are allowed for the sampler to reach its reset state at
                    // stage 0 before it is programmed.
                    Pm3.WaitFor(() => device.LasModel.Status.DeviceState == (int)SamplerStateId.Reset && device.LasModel.Status.DeviceStage == 0, "configured", 20000);
                    var mode = device.Modes.Single();
                    mode.CheckSampling = true;
                    mode.SampleVolume = 1;
                    // The settings ask for vial 3 on start channel 1 with an analysis time of 1,
                    // using the device's single mode.
                    var settings = new LASSettings(device) { VialNumber = 3, StartChannel = 1, AnalysisTime = 1 };
                    settings.LasModeState.Mode = mode.MethodId;
                    var stages = device.GetStages(settings).ToArray();
                    device.Start();

                    // Execute runs on a pool task because it returns only when its stage has
                    // ended.
                    var injection = Task.Run(() => device.Execute(stages.First()));
                    Assert.True(injection.Wait(30000), "injected into the analysis");
                    Assert.Equal(PeripheralExecutionResult.Success, injection.Result.Result);
                    // After the first stage the PM3 is in analysis on start 1, so the injection
                    // started the run.
                    Assert.True(instrument.IsOnAnalysis(1));
                    var end = Task.Run(() => device.Execute(stages.Last()));
                    // The last stage is still waiting after one second while the run goes on.
                    Assert.False(end.Wait(1000));
                    instrument.Stop(1);
                    // Stopping the run lets the last stage end, with success.
                    Assert.True(end.Wait(15000), "post-injection ended with the run");
                    Assert.Equal(PeripheralExecutionResult.Success, end.Result.Result);
                }
                finally
                {
                    // LAS devices are stopped before the run is stopped and the manager is
                    // cleared.
                    manager.Devices.Select(d => d.Key).OfType<LASDevice>().ToList().ForEach(d => d.Stop());
                    instrument.Stop(1);
                    profile.ExternalConnections.Remove(connection);
                    manager.Clear();
                }
            }
        }

        [Fact]
        public void CopiedTasksAreNewIndependentTasksOfTheirOwnKind()
        {
            var schedulerEvent = new SchedulerEvent();
            var task = new BlowingTask { Time = 2.5 };
            schedulerEvent.Tasks.Add(task);

            // Cloning the task into the event that holds it appends the copy after it.
            schedulerEvent.AddCloned(new SchedulerTask[] { task });

            Assert.Equal(2, schedulerEvent.Tasks.Count);
            var copy = Assert.IsType<BlowingTask>(schedulerEvent.Tasks.Last());
            Assert.NotSame(task, copy);
            // The copy is marked new, unlike an existing task.
            Assert.True(copy.IsNew);
            Assert.Equal(2.5, copy.Time);
            copy.Time = 1;
            // Changing the copy's Time leaves the original at 2.5, so the two share no state.
            Assert.Equal(2.5, task.Time);
        }

        [Fact]
        public void RetentionTimeLockOutsideASchedulerReportsThePressureUnreadAndLeavesTheSamplesMethods()
        {
            // This task belongs to no scheduler event.
            var task = (AnalysisTask)new AnalysisTask().CreateInstance();
            var sample = task.SampleInfos[0];
            var instrumentMethod = _connected.SaveMethod("RtlInstrument", 50);
            sample.Project = _connected.Project;
            // The plain value "Sample" lets the test show the action leaves the method unchanged.
            sample.Method = "Sample";
            sample.InstrumentMethod = instrumentMethod;
            var action = new RetentionTimeLockAction();

            // The preview must return an error, because no pressure is read outside a scheduler.
            var error = action.CycleStepPreview(0, task);
            action.CycleStepFinished(0, task);

            Assert.NotNull(error);
            Assert.Equal("Sample", sample.Method);
            // Both methods of the sample stay as set, even after the step's finish handler has
            // run.
            Assert.Equal(instrumentMethod, sample.InstrumentMethod);
        }

        [Fact]
        public void VacuumTestSummarisedByHandLetsThePlanGoOnWhenEveryCheckPassed()
        {
            // One vacuum check that passed, in a section of its own.
            var passed = new ProcessingResult(new TestVacuumProcessingItem(), ProcessingStatus.Succided, "") { Section = new ProcessingSection { Name = "Vacuum" } };
            var results = new ProcessingResults { passed };
            var summary = new TestVacuumSummarizingProcessingItem { WorkMode = TestVacuumSummarizingWorkMode.Manual };

            // Running the summary on a pool task with a 5-second wait turns a prompt to the
            // operator into a failed assertion rather than a hung test.
            var summarized = Task.Run(() => summary.Summarize(results, _connected.Profile.SchedulerManager, new TestVacuumTask()));

            Assert.True(summarized.Wait(5000), "summarized without asking the operator");
            Assert.True(summarized.Result);
        }

        [Fact]
        public void MovedTasksAndSamplesStayAttachedAndClearedTasksAreDetached()
        {
            var schedulerEvent = new SchedulerEvent();
            var analysis = (AnalysisTask)new AnalysisTask().CreateInstance();
            var blowing = new BlowingTask();
            schedulerEvent.Tasks.Add(analysis);
            schedulerEvent.Tasks.Add(blowing);
            analysis.SampleInfos.Add(new AnalysisSampleInfo());

            // With two tasks, moving index 0 to 1 puts the analysis second, so its Number becomes
            // 2.
            schedulerEvent.Tasks.Move(0, 1);
            analysis.SampleInfos.Move(0, 1);

            // A task moved within the event keeps its Parent.
            Assert.Same(schedulerEvent, analysis.Parent);
            Assert.Equal(2, analysis.Number);
            // Each sample keeps the analysis task as its Owner after its own move.
            Assert.All(analysis.SampleInfos, si => Assert.Same(analysis, si.Owner));

            // Clearing the tasks must detach every one of them.
            schedulerEvent.Tasks.Clear();

            Assert.Null(analysis.Parent);
            Assert.Null(blowing.Parent);
        }

        [Fact]
        public void SchedulerOfAProfileWithNoInstrumentIsDisposed()
        {
            // The manager gets no instrument and nulls for most of its other arguments.
            var manager = new SchedulerManager(null, null, null, "", null, "NoInstrument", new PeripheralStorage(), null);

            // Record.Exception returns null when Dispose throws nothing.
            Assert.Null(Record.Exception(manager.Dispose));
        }
    }
}
