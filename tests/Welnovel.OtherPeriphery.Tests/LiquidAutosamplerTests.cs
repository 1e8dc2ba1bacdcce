using System;
using System.Reflection;
using System.Runtime.Serialization;
using LiquidAutosampler;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData;
using Xunit;

namespace Welnovel.OtherPeriphery.Tests
{
    /// <summary>
    /// The liquid autosampler plugin behind its WPF tabs: SamplerPlugin's constructor makes the tabs, which
    /// Mono cannot load, so the plugin is taken as the Panel holds it after SetState (its settings and the
    /// operative model in place).
    /// </summary>
    public class LiquidAutosamplerTests
    {
        private static SamplerPlugin Plugin(Settings settings)
        {
            var plugin = (SamplerPlugin)FormatterServices.GetUninitializedObject(typeof(SamplerPlugin));
            typeof(SamplerPlugin).GetField("_operativeAutosampler", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(plugin, new AutoSamplerModel());
            typeof(SamplerPlugin).GetField("_settings", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(plugin, settings);
            return plugin;
        }

        /// <summary>
        /// What the sampler reports through the chromatograph (the whole model) reaches the Initialization
        /// tab of the settings.
        /// </summary>
        [Fact]
        public void TheSamplersReportReachesTheInitializationTab()
        {
            var settings = new Settings();
            var device = new AutoSamplerModel();
            device.Initialization.DeviceType = 1;
            device.Initialization.DeviceSoftVersion = 2;
            device.Status.DeviceStage = 7;
            device.Status.DeviceError = 10;

            Plugin(settings).DataFromPerihery(Convert.FromBase64String(device.Serialize()));

            Assert.Equal(1, settings.Initialization.DeviceType);
            Assert.Equal(2, settings.Initialization.DeviceSoftVersion);
            Assert.Equal(7, settings.Initialization.DeviceStage);
            Assert.Equal(10, settings.Initialization.DeviceError);
        }

        /// <summary>
        /// A mode or configuration value outside its limits, found as the editor checks it, keeps the
        /// sequence from starting until it is corrected.
        /// </summary>
        [Fact]
        public void ValuesOutsideTheirLimitsKeepTheSequenceFromStarting()
        {
            var settings = new Settings();
            var plugin = Plugin(settings);
            Assert.True(plugin.CanStartSequence(null));

            settings.Mode.WashingVolume = 200;
            Assert.NotEqual(string.Empty, settings.Mode["WashingVolume"]);
            Assert.False(plugin.CanStartSequence(null));
            settings.Mode.WashingVolume = 50;
            Assert.Equal(string.Empty, settings.Mode["WashingVolume"]);
            Assert.True(plugin.CanStartSequence(null));

            settings.Configuration.DeviceInjectionDelay = 9;
            Assert.NotEqual(string.Empty, settings.Configuration["DeviceInjectionDelay"]);
            Assert.False(plugin.CanStartSequence(null));
            settings.Configuration.DeviceInjectionDelay = 3;
            Assert.Equal(string.Empty, settings.Configuration["DeviceInjectionDelay"]);
            Assert.True(plugin.CanStartSequence(null));
        }

        /// <summary>
        /// A sample volume within the table's limits but above what the syringe and loop allow (syringe 100,
        /// loop 100: at most 75) keeps the sequence from starting until it is corrected.
        /// </summary>
        [Fact]
        public void SampleVolumeAboveTheSyringeLimitKeepsTheSequenceFromStarting()
        {
            var settings = new Settings();
            settings.Configuration.DeviceSyringeVolume = 100;
            settings.Configuration.DeviceLoopVolume = 100;
            var plugin = Plugin(settings);

            settings.Mode.SampleVolume = 80;
            Assert.NotEqual(string.Empty, settings.Mode["SampleVolume"]);
            Assert.False(plugin.CanStartSequence(null));
            settings.Mode.SampleVolume = 50;
            Assert.Equal(string.Empty, settings.Mode["SampleVolume"]);
            Assert.True(plugin.CanStartSequence(null));
        }
    }
}
