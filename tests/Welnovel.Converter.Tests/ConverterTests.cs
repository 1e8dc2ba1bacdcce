using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.CommonPlugins;
using Welnovel.Converter.NetCDFPlugin.DataClasses;
using Xunit;

namespace Welnovel.Converter.Tests
{
    public class ConverterTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ConverterTests" + Guid.NewGuid().ToString("N"));

        public ConverterTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private string Folder(string name)
        {
            return Directory.CreateDirectory(Path.Combine(_dir, name)).FullName;
        }

        /// <summary>
        /// A chromatogram of one FID channel with one named peak, written as .cdf by the NetCDF
        /// plugin.
        /// </summary>
        private string WriteCdf(string folder)
        {
            var chromatogram = new NetCDFChromatogram();
            chromatogram.Passport.Date = new DateTime(2020, 3, 2, 14, 5, 9);
            chromatogram.Passport.Analyst = "Иванов";
            chromatogram.Passport.Sample = "Газ";
            chromatogram.Passport.Comment.Text = "";
            chromatogram.Instrument.TextualMode.Text = "";
            var channel = (NetCDFChannel)chromatogram.Channels.AddItem();
            channel.Name = "FID";
            channel.Unit = "mV";
            channel.Frequency = 10;
            channel.Samples = new[] { 1.0, 2.0, 5.0, 2.0, 1.0 };
            channel.SamplesCount = 5;
            var component = (NetCDFComponent)chromatogram.Components.AddItem();
            component.Id = "{C}";
            component.Name = "Метан";
            var peak = (NetCDFPeak)channel.Peaks.AddItem();
            peak.ComponentIdRef = "{C}";
            peak.BeginTime = 0.1 / 86400;
            peak.TopTime = 0.2 / 86400;
            peak.EndTime = 0.3 / 86400;
            peak.Area = 12.5;
            peak.Height = 4;
            chromatogram.ToNative(new ProjectDataPack { ProjectPath = folder }, null);
            return Directory.GetFiles(folder, "*.cdf").Single();
        }

        private static ChromatogramBase Single(ProjectBase project)
        {
            var chromatograms = project.ChromatogramsExt.ToList();
            Assert.Single(chromatograms);
            return chromatograms[0];
        }

        [Fact]
        public void CatalogFindsTheExportedConverterPlugins()
        {
            var ids = PluginsManager.Instance.Plugins.Select(plugin => plugin.Id).ToList();

            Assert.Contains("Anx", ids);
            Assert.Contains("Anz", ids);
            Assert.Contains("NetCDF", ids);
            Assert.Equal("Anz", PluginsManager.Instance.GetPluginByExtension(".anz").Id);
            Assert.Equal("NetCDF", PluginsManager.Instance.GetPluginByExtension("*.CDF").Id);
            Assert.Null(PluginsManager.Instance.GetPluginByExtension(".txt"));
        }

        [Fact]
        public void CdfWrittenPerChannelReadsBack()
        {
            var folder = Folder("cdf");
            var file = WriteCdf(folder);

            Assert.Equal("2020-03-02 14-05-09 - [FID].cdf", Path.GetFileName(file));
            var project = PluginsManager.Instance.GetProjectByPath(folder);
            var chromatogram = Single(project);
            Assert.Equal("Иванов", chromatogram.Analyst);
            var channel = (ChannelBase)chromatogram.Channels.Single();
            Assert.Equal("FID", channel.Name);
            Assert.Equal(new[] { 1.0, 2.0, 5.0, 2.0, 1.0 }, channel.Samples);
            Assert.Equal(10, channel.Frequency.Value, 3);
            var peak = (PeakBase)channel.Peaks.Single();
            Assert.Equal(12.5, peak.Area.Value, 3);
            Assert.Equal("Метан", ((ComponentBase)chromatogram.Components.Single()).Name);
            project.Close();
        }

        [Fact]
        public void CdfReaderReportsTheLibraryError()
        {
            var file = Path.Combine(_dir, "broken.cdf");
            File.WriteAllText(file, "not a netCDF file");

            var error = Assert.Throws<Exception>(() => new Welnovel.Converter.NetCDFPlugin.Helpers.NetCdfReader(file));
            Assert.NotEqual(0, ((Welnovel.Converter.NetCDFPlugin.Helpers.NetCdfException)error.InnerException).ErrorCode);
        }

        [Theory]
        [InlineData("anx")]
        [InlineData("anz")]
        public void ChromatogramsMovedIntoAnXmlProjectReadBack(string extension)
        {
            var source = PluginsManager.Instance.GetProjectByPath(Folder("source"));
            WriteCdf(source.Path);
            var target = PluginsManager.Instance.GetPluginByExtension("." + extension).GetProjectByPath(Folder(extension));
            var chromatograms = source.ChromatogramsExt.ToList();

            target.ReceiveChromatograms(chromatograms, null);

            Assert.All(chromatograms, Assert.Null);
            var file = Directory.GetFiles(target.Path).Single();
            Assert.Equal("." + extension, Path.GetExtension(file));
            var project = PluginsManager.Instance.GetProjectByPath(target.Path);
            var chromatogram = Single(project);
            Assert.Equal("Иванов", chromatogram.Analyst);
            Assert.Equal(new DateTime(2020, 3, 2, 14, 5, 9), chromatogram.Date);
            var channel = (ChannelBase)chromatogram.Channels.Single();
            Assert.Equal(new[] { 1.0, 2.0, 5.0, 2.0, 1.0 }, channel.Samples);
            Assert.Equal(12.5, ((PeakBase)channel.Peaks.Single()).Area.Value, 3);
            project.Close();
            source.Close();
            target.Close();
        }
    }
}
