using System.Linq;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.Autostart;
using Xunit;

namespace Welnovel.Periphery.Tests
{
    /// <summary>
    /// The instrument as a passive device sees it: the stage of each start channel and the starts
    /// asked for.
    /// </summary>
    internal class Master : IPeripheralMaster, IPeripheralCommunication
    {
        /// <summary>
        /// This stage is returned for every channel. Stage 9 ends a StartWaiting stage.
        /// </summary>
        public int Stage;
        public int StartedChannel = -1;
        /// <summary>
        /// This is what StartAnalysis answers. False makes an Autostart stage end as
        /// EquipmentFailure.
        /// </summary>
        public bool StartAnswer = true;

        public bool StartAnalysis(int startChannel, IPeripheralDevice device)
        {
            StartedChannel = startChannel;
            return StartAnswer;
        }

        public int GetStage(int startChannel) => Stage;
        public void StopAnalysis(int startChannel) { }
        public int GetInletsCount() => 1;
        public bool GetIsGcConnected() => true;
        public int GetStartChannelsCount() => 1;
        public double GetStageTime(int startChannel) => 0;
        public double GetAnalysisTime(int startChannel) => 0;
        public IPeripheralStorage Storage => null;
        public IPeripheralSchedulerControl Scheduler => null;
        public void SetSuperReady(int startChannel, int val) { }
        public int GetDeviceNumber(IPeripheralDevice device) => 1;
        public IPeripheralChannel Channel => null;
        IPeripheralMaster IPeripheralCommunication.Master => this;
    }

    public class NewGenerationTests
    {
        [Fact]
        public void AutostartPluginIsFoundAndStartsOrWaitsForTheAnalysis()
        {
            // Single requires exactly one passive plugin to be loaded, and the same one must be
            // found by its id.
            var plugin = PeripheralPluginManager.Instance.Plugins.OfType<IPassivePeripheralPlugin>().Single();
            Assert.Same(plugin, PeripheralPluginManager.Instance["Welnovel.Periphery.Autostart"]);
            // The plugin does not claim the device id bytes { 1 }.
            Assert.False(plugin.CheckSupport(new byte[] { 1 }));

            var master = new Master();
            var device = plugin.GetPeripheralDevice(master, "Passive");
            var settings = plugin.GetPeripheralSettings(device);
            settings.StartChannel = 2;

            // Work mode Autostart (the default): the device starts the analysis itself.
            var result = device.Execute(device.GetStages(settings).Single());
            Assert.Equal(PeripheralExecutionResult.Success, result.Result);
            Assert.Equal(2, master.StartedChannel);

            master.StartAnswer = false;
            // The same stage fails when the instrument refuses the start.
            Assert.Equal(PeripheralExecutionResult.EquipmentFailure, device.Execute(device.GetStages(settings).Single()).Result);

            // Work mode StartWaiting (as the scheduler's column editor sets it): the operator
            // starts the instrument; the stage ends when the channel reaches stage 9, or on Stop.
            var internalSettings = (InternalSettings)settings.GetType().GetProperty("InternalSettings").GetValue(settings);
            internalSettings.WorkMode = WorkMode.StartWaiting;
            Assert.True(((IManualPrelaunchDevice)device).IsManualPrelaunch(settings));
            master.StartedChannel = -1;
            master.Stage = 9;
            Assert.Equal(PeripheralExecutionResult.Success, device.Execute(device.GetStages(settings).Single()).Result);
            // In StartWaiting the device does not ask for a start.
            Assert.Equal(-1, master.StartedChannel);

            master.Stage = 0;
            // A Stop issued before Execute still applies, and a stage that has not reached 9 ends
            // as Stopped.
            device.Stop();
            Assert.Equal(PeripheralExecutionResult.Stopped, device.Execute(device.GetStages(settings).Single()).Result);
        }
    }
}
