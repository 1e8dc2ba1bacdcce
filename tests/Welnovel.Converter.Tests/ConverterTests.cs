/*
 * Tests of the chromatogram converter: writing and reading NetCDF files, listing runs in XML-based
 * projects, moving chromatograms between project formats, opening foreign .cdf files as .chrx and
 * exporting them back, and round trips of single data classes. Each test instance gets its own
 * temporary folder, made in the constructor and deleted with its content in Dispose. Most tests
 * start from the one chromatogram WriteCdf produces and check that its passport, FID samples, peak
 * and component survive the path under test. Plugin projects with internal types are built through
 * reflection in PluginProject.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FirebirdSql.Data.FirebirdClient;
using Welnovel.Chromatogram.CdfConverter.Process.Chromatogram;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Project;
using Welnovel.Chromatogram.Project.Helpers;
using Welnovel.Converter.Analytic2Plugin;
using Welnovel.Converter.Analytic2Plugin.DataClasses;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.CommonPlugins;
using Opener = Welnovel.Converter.ChromatogramOpener.ChromatogramOpener;
using Welnovel.Converter.CommonTypes.Utils;
using Welnovel.Converter.NetCDFPlugin;
using Welnovel.Converter.NetCDFPlugin.Helpers;
using Welnovel.Converter.NetCDFPlugin.DataClasses;
using Xunit;

namespace Welnovel.Converter.Tests
{
    public class ConverterTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps tests from sharing a folder; xUnit creates a new instance
        /// for every test.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ConverterTests" + Guid.NewGuid().ToString("N"));

        public ConverterTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // The recursive delete removes everything the test wrote below the folder.
            Directory.Delete(_dir, true);
        }

        private string Folder(string name)
        {
            // CreateDirectory also succeeds if the folder already exists; its full path is
            // returned.
            return Directory.CreateDirectory(Path.Combine(_dir, name)).FullName;
        }

        /// <summary>
        /// A chromatogram of one FID channel with one named peak, written as .cdf by the NetCDF
        /// plugin.
        /// </summary>
        private string WriteCdf(string folder, double? deadTime = 0, string comment = "")
        {
            // The chromatogram is built in memory; nothing reaches disk until ToNative at the end.
            var chromatogram = new NetCDFChromatogram();
            chromatogram.Passport.Date = new DateTime(2020, 3, 2, 14, 5, 9);
            chromatogram.Passport.Analyst = "Иванов";
            chromatogram.Passport.Sample = "Газ";
            chromatogram.Passport.Comment.Text = comment;
            // A null dead time is allowed; one test passes null to check that the samples still
            // read back.
            chromatogram.Passport.DeadTime = deadTime;
            chromatogram.Instrument.TextualMode.Text = "";
            var channel = (NetCDFChannel)chromatogram.Channels.AddItem();
            channel.Name = "FID";
            channel.Unit = "mV";
            // Ten samples a second, so the five samples cover half a second.
            channel.Frequency = 10;
            channel.Samples = new[] { 1.0, 2.0, 5.0, 2.0, 1.0 };
            channel.SamplesCount = 5;
            // The component's id links the peak to it through ComponentIdRef.
            var component = (NetCDFComponent)chromatogram.Components.AddItem();
            component.Id = "{C}";
            component.Name = "Метан";
            var peak = (NetCDFPeak)channel.Peaks.AddItem();
            peak.ComponentIdRef = "{C}";
            // Peak times are given in days: 0.1 / 86400 is 0.1 second, so the peak spans 0.1 to
            // 0.3 s with its top at 0.2 s, inside the 0.5 s of samples.
            peak.BeginTime = 0.1 / 86400;
            peak.TopTime = 0.2 / 86400;
            peak.EndTime = 0.3 / 86400;
            peak.Area = 12.5;
            peak.Height = 4;
            // ToNative writes the .cdf into the folder given as ProjectPath.
            chromatogram.ToNative(new ProjectDataPack { ProjectPath = folder }, null);
            // Single throws unless the folder holds exactly one .cdf, so each call needs a folder
            // of its own.
            return Directory.GetFiles(folder, "*.cdf").Single();
        }

        private static ChromatogramBase Single(ProjectBase project)
        {
            // The sequence is read into a list once, for both the count assertion and the index.
            var chromatograms = project.ChromatogramsExt.ToList();
            Assert.Single(chromatograms);
            return chromatograms[0];
        }

        /// <summary>
        /// The formats. projects are internal to their plugins; they are made here as their
        /// plugins make them.
        /// </summary>
        private static ProjectBase PluginProject(string plugin, string type, string path)
        {
            var assembly = Assembly.Load("Welnovel.Converter." + plugin);
            // The type name must be full; GetType with true throws if it is missing, and the path
            // is passed to the project's constructor.
            return (ProjectBase)Activator.CreateInstance(assembly.GetType(type, true), path);
        }

        [Fact]
        public void CdfWrittenPerChannelReadsBack()
        {
            var folder = Folder("cdf");
            var file = WriteCdf(folder);

            // The file name is the passport date and time with dashes, then the channel name in
            // brackets.
            Assert.Equal("2020-03-02 14-05-09 - [FID].cdf", Path.GetFileName(file));
            var project = new NetCDFProject(folder);
            var chromatogram = Single(project);
            Assert.Equal("Иванов", chromatogram.Analyst);
            Assert.Equal(new DateTime(2020, 3, 2, 14, 5, 9), chromatogram.Date);
            var channel = (ChannelBase)chromatogram.Channels.Single();
            Assert.Equal("FID", channel.Name);
            Assert.Equal(new[] { 1.0, 2.0, 5.0, 2.0, 1.0 }, channel.Samples);
            // Frequency and area are compared to three decimals.
            Assert.Equal(10, channel.Frequency.Value, 3);
            var peak = (PeakBase)channel.Peaks.Single();
            Assert.Equal(12.5, peak.Area.Value, 3);
            Assert.Equal("Метан", ((ComponentBase)chromatogram.Components.Single()).Name);
            // Each project is closed before the test ends and Dispose deletes its folder.
            project.Close();
        }

        [Fact]
        public void CdfOfAChromatogramWithoutDeadTimeKeepsItsSamples()
        {
            var folder = Folder("nodead");
            WriteCdf(folder, null);

            var project = new NetCDFProject(folder);
            // The samples must read back as written although no dead time was stored.
            Assert.Equal(new[] { 1.0, 2.0, 5.0, 2.0, 1.0 }, ((ChannelBase)Single(project).Channels.Single()).Samples);
            project.Close();
        }

        [Fact]
        public void CdfReaderReportsTheLibraryError()
        {
            var file = Path.Combine(_dir, "broken.cdf");
            // Plain text, not a netCDF file, so opening it in the reader fails.
            File.WriteAllText(file, "not a netCDF file");

            // The reader wraps the library failure in a plain Exception; Throws demands exactly
            // that type.
            var error = Assert.Throws<Exception>(() => new NetCdfReader(file));
            // The inner NetCdfException carries the library's error code, which must be nonzero.
            Assert.NotEqual(0, ((NetCdfException)error.InnerException).ErrorCode);
        }

        [Fact]
        public void ChromatogramsMovedToAProjectOfTheSameFormatAreCopied()
        {
            var source = new NetCDFProject(Folder("source"));
            WriteCdf(source.Path);
            var target = new NetCDFProject(Folder("target"));
            // The list is kept to check afterwards what ReceiveChromatograms did to its entries.
            var chromatograms = source.ChromatogramsExt.ToList();

            // Both projects are NetCDF, so the file arrives in the target under the same name.
            target.ReceiveChromatograms(chromatograms, null);

            // After receiving, every entry of the passed list has been set to null.
            Assert.All(chromatograms, Assert.Null);
            Assert.Equal("2020-03-02 14-05-09 - [FID].cdf", Path.GetFileName(Directory.GetFiles(target.Path).Single()));
            Assert.Equal("Иванов", Single(target).Analyst);
            source.Close();
            target.Close();
        }

        [Theory]
        [InlineData("AnxPlugin", "Welnovel.Converter.AnxPlugin.AnxProject", ".anx", false)]
        [InlineData("AnzPlugin", "Welnovel.Converter.AnzPlugin.AnzProject", ".anz", true)]
        public void XmlProjectListsItsChromatogramsFromTheirPassports(string plugin, string type, string extension, bool gzip)
        {
            var cdf = new NetCDFProject(Folder("cdf"));
            WriteCdf(cdf.Path);
            // The XML passport of the NetCDF run is what both XML plugins store; its format_id
            // attribute names NetCDF.
            var xml = Single(cdf).ToXml();
            var folder = Folder(plugin);
            using (var file = File.Create(Path.Combine(folder, "20200302-140509[0]" + extension)))
            {
                // Save leaves the stream at its end, so Position is reset before copying.
                var data = new MemoryStream();
                xml.Save(data);
                data.Position = 0;
                // For .anz the XML is gzip-compressed first; .anx holds it uncompressed.
                Zipper.CopyStream(gzip ? Zipper.GzipCompressStream(data) : data, file);
            }

            // The XML project lists the run from the passport stored in the file.
            var project = PluginProject(plugin, type, folder);
            var chromatogram = Single(project);

            Assert.Equal("NetCDF", xml.Attribute("format_id").Value);
            Assert.Equal("Иванов", chromatogram.Analyst);
            Assert.Equal("Газ", chromatogram.Sample);
            Assert.Equal(new DateTime(2020, 3, 2, 14, 5, 9), chromatogram.Date);
            Assert.Equal("0", chromatogram.Number.Value);
            Assert.Equal("Анализ", chromatogram.Purpose);
            project.Close();
            cdf.Close();
        }

        /// <summary>
        /// Needs the Firebird server on this machine with the code's login (SYSDBA/masterkey). The
        /// database lies in the temporary folder, where the server may create it.
        /// </summary>
        [Fact]
        public void ChromatogramsMovedIntoAnAnalytic2DatabaseReadBack()
        {
            var cdf = new NetCDFProject(Folder("cdf"));
            WriteCdf(cdf.Path);
            // The database file name is unique per run and lies in the system temporary folder.
            var database = Path.Combine(Path.GetTempPath(), "ConverterTests" + Guid.NewGuid().ToString("N") + ".ANP");
            // Creates an empty database file for the target project.
            IbProvider.CreateDataBase(database);
            try
            {
                // The target project type is internal, so it is built by reflection on the new
                // database.
                var target = PluginProject("Analytic2Plugin", "Welnovel.Converter.Analytic2Plugin.Analytic2Project", database);
                var chromatograms = cdf.ChromatogramsExt.ToList();

                target.ReceiveChromatograms(chromatograms, null);
                target.Close();

                // As in the NetCDF move, the entries of the passed list are nulled.
                Assert.All(chromatograms, Assert.Null);
                var project = PluginProject("Analytic2Plugin", "Welnovel.Converter.Analytic2Plugin.Analytic2Project", database);
                var listed = Single(project);
                Assert.Equal("Иванов", listed.Analyst);
                Assert.Equal("Газ", listed.Sample);
                Assert.Equal(new DateTime(2020, 3, 2, 14, 5, 9), listed.Date);
                // The project's polling thread queries once after loading and then sleeps 5 s;
                // closing waits for that pause, as Close does not stop a query in flight.
                System.Threading.Thread.Sleep(1000);
                project.Close();

                // Opened on its own connection, as the plugin opens one chromatogram: the project's
                // connection is also used by its polling thread.
                var chromatogram = (ChromatogramBase)Activator.CreateInstance(typeof(IbProvider).Assembly.GetType("Welnovel.Converter.Analytic2Plugin.DataClasses.Analytic2Chromatogram", true), true);
                // listed.Path identifies the chromatogram inside the database; a new IbProvider
                // gives it a connection of its own.
                chromatogram.FromNative(new Analytic2ProjectDataPack(listed.Path, new IbProvider(database)));
                var channel = (ChannelBase)chromatogram.Channels.Single();
                Assert.Equal("FID", channel.Name);
                Assert.Equal(new[] { 1.0, 2.0, 5.0, 2.0, 1.0 }, channel.Samples);
                Assert.Equal(12.5, ((PeakBase)channel.Peaks.Single()).Area.Value, 3);
                Assert.Equal("Метан", ((ComponentBase)chromatogram.Components.Single()).Name);
                // The chromatogram is closed before the connection pools are cleared below.
                chromatogram.Close();
            }
            finally
            {
                // Pooled Firebird connections keep the database file open; clearing every pool
                // lets the delete go through.
                FbConnection.ClearAllPools();
                File.Delete(database);
                cdf.Close();
            }
        }

        /// <summary>Needs the Firebird server, as the test above.</summary>
        [Fact]
        public void AnAnalytic2ChromatogramKeepsItsInstrumentTextFourthCoefficientConcentrationRangeAndChannelNoise()
        {
            // The chromatogram class is internal, so it is looked up by name in the IbProvider
            // assembly and built through its non-public constructor.
            var type = typeof(IbProvider).Assembly.GetType("Welnovel.Converter.Analytic2Plugin.DataClasses.Analytic2Chromatogram", true);
            var saved = (ChromatogramBase)Activator.CreateInstance(type, true);
            var cdf = new NetCDFProject(Folder("cdf"));
            WriteCdf(cdf.Path);
            // Starts from the XML of a NetCDF run, so passport, channel, peak and component are
            // already filled in.
            saved.FromXml(Single(cdf).ToXml());
            cdf.Close();
            saved.Instrument.TextualMode.Text = "ГХ-1";
            var component = (ComponentBase)saved.Components.Single();
            // Four K coefficients are set so that the fourth one must survive the save.
            component.CalcFuncType = 6;
            component.K = new[] { 1.0, 2.0, 3.0, 4.0 };
            ((ComponentSpecificBase)component.Specific).MaxConcentration = 80;
            var specific = ((ChannelBase)saved.Channels.Single()).Specific;
            // Noise is a property of the channel's Specific runtime type, reached by reflection;
            // it takes a nullable double.
            specific.GetType().GetProperty("Noise").SetValue(specific, (double?)0.5);
            var database = Path.Combine(Path.GetTempPath(), "ConverterTests" + Guid.NewGuid().ToString("N") + ".ANP");
            IbProvider.CreateDataBase(database);
            try
            {
                // ToNative writes the chromatogram into the database named by ProjectPath.
                saved.ToNative(new ProjectDataPack { ProjectPath = database });

                var read = (ChromatogramBase)Activator.CreateInstance(type, true);
                // The passport id, packed by GuidPacker, is the key the chromatogram is read back
                // by.
                read.FromNative(new Analytic2ProjectDataPack(GuidPacker.Pack(saved.Passport.Id), new IbProvider(database)));
                Assert.Equal("ГХ-1", read.Instrument.TextualMode.Text);
                component = (ComponentBase)read.Components.Single();
                Assert.Equal(new[] { 1.0, 2.0, 3.0, 4.0 }, component.K);
                Assert.Equal(80, ((ComponentSpecificBase)component.Specific).MaxConcentration);
                specific = ((ChannelBase)read.Channels.Single()).Specific;
                // The value read by reflection must equal 0.5.
                Assert.Equal(0.5, specific.GetType().GetProperty("Noise").GetValue(specific));
                read.Close();
            }
            finally
            {
                FbConnection.ClearAllPools();
                File.Delete(database);
            }
        }

        [Fact]
        public void ForeignCdfOpensAsAnalyticChromatogramAndExportsBack()
        {
            var cdf = WriteCdf(Folder("cdf"));
            var analytic = Folder("analytic");

            // Convert turns the .cdf into a .chrx in the given folder and returns the new file's
            // path.
            var chrx = Opener.Convert(cdf, analytic, Opener.ConvertionType.Chrx);

            Assert.Equal(".chrx", Path.GetExtension(chrx));
            var chromatogram = ChromatogramPackageSerializer.Deserialize(chrx).Chromatogram;
            // The NetCDF analyst becomes the model's User, and the sample name its Sample.Name.
            Assert.Equal("Иванов", chromatogram.User);
            Assert.Equal("Газ", chromatogram.Sample.Name);
            var channel = chromatogram.Channels.Single();
            Assert.Equal("FID", channel.Name);

            var export = Path.Combine(Folder("export"), "run.cdf");
            // Exports the model back to a .cdf at the given path, in a folder of its own.
            ChromatorgamToCdfConverter.Convert(chromatogram, export);

            // Reading the export as a NetCDF project checks it with the same reader as the
            // originally written file.
            var project = new NetCDFProject(Path.GetDirectoryName(export));
            var exported = Single(project);
            Assert.Equal("Иванов", exported.Analyst);
            Assert.Equal(new[] { 1.0, 2.0, 5.0, 2.0, 1.0 }, ((ChannelBase)exported.Channels.Single()).Samples);
            project.Close();
        }

        [Fact]
        public void ForeignCdfOpensWithItsOwnComment()
        {
            // The comment is set on the passport before the file is written.
            var cdf = WriteCdf(Folder("cdf"), comment: "Проба с линии 2");

            var chrx = Opener.Convert(cdf, Folder("analytic"), Opener.ConvertionType.Chrx);

            Assert.Equal("Проба с линии 2", ChromatogramPackageSerializer.Deserialize(chrx).Chromatogram.Comment);
        }

        [Fact]
        public void AFileOfAnotherTypeIsLeftToThePluginsAndNotConverted()
        {
            var file = Path.Combine(Folder("other"), "notes.txt");
            File.WriteAllText(file, "not a chromatogram");

            // For a file not recognized as a chromatogram Convert returns null instead of a path.
            Assert.Null(Opener.Convert(file, Folder("analytic"), Opener.ConvertionType.Chrx));
        }

        [Fact]
        public void ForeignCdfOpensIntoAFolderNamedRelativeToTheCurrentOne()
        {
            var cdf = WriteCdf(Folder("cdf"));
            // A folder name without a root, resolved against the process's current directory.
            var relative = "ConverterTests" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(relative);
            try
            {
                var chrx = Opener.Convert(cdf, relative, Opener.ConvertionType.Chrx);

                // The .chrx must land in that folder once both are resolved to full paths.
                Assert.Equal(Path.GetFullPath(relative), Path.GetDirectoryName(Path.GetFullPath(chrx)));
                Assert.Equal("Иванов", ChromatogramPackageSerializer.Deserialize(chrx).Chromatogram.User);
            }
            finally
            {
                // The relative folder lies outside the test folder, so it is removed here.
                Directory.Delete(relative, true);
            }
        }

        [Fact]
        public void ChromatogramsMovedIntoAnAnalytic3ProjectReadBack()
        {
            var cdf = new NetCDFProject(Folder("cdf"));
            WriteCdf(cdf.Path);
            // TmpRoot is static; it points the data root into the test folder while the project is
            // created and is reset at the end of the test.
            Analytic3DataPath.TmpRoot = Folder("Analytic 3");
            string folder;
            // The created project is disposed at once; only its path is kept for the plugin
            // project.
            using (var created = ProjectManager.CreateProject("Test"))
                folder = created.Path;
            var target = PluginProject("Analytic3Plugin", "Welnovel.Converter.Analytic3Plugin.Analytic3Project", folder);
            var chromatograms = cdf.ChromatogramsExt.ToList();

            // The chromatogram is stored as a .chrx somewhere below the project folder, found
            // below by a recursive search.
            target.ReceiveChromatograms(chromatograms, null);
            target.Close();

            Assert.All(chromatograms, Assert.Null);
            // The .cdf component has no concentration limits, so none may be set on the peak.
            var chrx = Directory.GetFiles(folder, "*.chrx", SearchOption.AllDirectories).Single();
            var peak = ChromatogramPackageSerializer.Deserialize(chrx).Chromatogram.Channels.Single().Peaks.Single();
            // Without limits the peak keeps the open range from negative to positive infinity.
            Assert.Equal(double.PositiveInfinity, peak.Concentration.MaxLimit);
            Assert.Equal(double.NegativeInfinity, peak.Concentration.MinLimit);
            var project = PluginProject("Analytic3Plugin", "Welnovel.Converter.Analytic3Plugin.Analytic3Project", folder);
            var chromatogram = Single(project);
            Assert.Equal("Иванов", chromatogram.Analyst);
            Assert.Equal("Газ", chromatogram.Sample);
            var channel = (ChannelBase)chromatogram.Channels.Single();
            Assert.Equal("FID", channel.Name);
            Assert.Equal(new[] { 1.0, 2.0, 5.0, 2.0, 1.0 }, channel.Samples);
            project.Close();
            cdf.Close();
            // Resetting TmpRoot returns the data root to its default for other tests.
            Analytic3DataPath.TmpRoot = null;
        }

        [Fact]
        public void AStoredHeightNormalizationCountsUnknownPeaksByHeight()
        {
            // A processing record whose Processes and Calc texts are set by hand.
            var processing = new Welnovel.Converter.Analytic3Plugin.DataClasses.Analytic3Processing();
            processing.Processes.Text = "1";
            // The Calc XML lists three processes by id; the first carries Method and All values.
            processing.Calc.Text = "<q><Processes><p ID='{7F2F198E-5875-4254-82D7-D65813A8B859}'><v ID='Method'>5</v><v ID='All'>1</v></p>"
                + "<p ID='{D9768510-C8A7-48A5-9FA3-86F5A097C76F}'/><p ID='{0FF03B00-34BE-4EF4-BFA2-57326BD71776}'/></Processes></q>";

            // ToNative fills the given model chromatogram from the stored texts and returns it.
            var chromatogram = (Welnovel.Chromatogram.Model.Chromatogram)processing.ToNative(null, new Welnovel.Chromatogram.Model.Chromatogram());

            // Unknown peaks must be quantified by height.
            Assert.Equal(Welnovel.Chromatogram.Model.DefaultResponse.Height, chromatogram.ProcessQuantitation.Unknowns);
        }

        [Fact]
        public void AQuantitationNormSetOnItsProcessReadsBackOnARussianMachine()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // ru-RU writes decimals with a comma; the test checks that Norm still reads back as
            // 1.5 under it.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("ru-RU");
            try
            {
                // Wraps a process list holding one process with the quantitation id and sets Norm
                // through the wrapper.
                var quantitation = new QuantitationProcessWrapper(new Processes { new Process { ID = "{7F2F198E-5875-4254-82D7-D65813A8B859}" } }) { Norm = 1.5 };

                Assert.Equal(1.5, quantitation.Norm);
            }
            finally
            {
                // The culture is restored in finally, since it belongs to the thread that runs
                // other tests too.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Analytic3ExtrasReadBackFromTheirXml()
        {
            var model = new Welnovel.Chromatogram.Model.Chromatogram();
            // One extra in group View with an integer value.
            model.Extras.Add(new Welnovel.Chromatogram.Model.Extra { Key = "Color", Group = "View", Value = 255 });
            var extras = new Welnovel.Converter.Analytic3Plugin.DataClasses.Analytic3Extras();
            // FromNative copies the model's extras into the plugin class.
            extras.FromNative(null, model);
            var xml = new System.Xml.Linq.XElement("chromatogram");
            // ToXml adds an extras element under the given chromatogram element, which is then
            // loaded on its own.
            extras.ToXml(xml);

            var loaded = new Welnovel.Converter.Analytic3Plugin.DataClasses.Analytic3Extras();
            loaded.FromXml(xml.Element("extras"));

            Assert.Equal(255, loaded.Extras["Color"].Value);
        }

        [Fact]
        public void AWorkerWaitedOnRightAfterStartHasRunItsWork()
        {
            var worked = false;
            var worker = new Worker();
            // The handler sleeps 100 ms, so the work is still running when WaitOne is called.
            worker.Work += (object sender, ref bool isCancelled) => { System.Threading.Thread.Sleep(100); worked = true; };

            worker.Start();
            // WaitOne on Finished must not return before the handler has completed.
            worker.Finished.WaitOne();

            Assert.True(worked);
        }

        /// <summary>
        /// Minimal element subclass for the array round trip; its XML element is named curve.
        /// </summary>
        class Curve : ElementBase
        {
            protected override string ClassName => "curve";

            /// <summary>
            /// Each value of K is written as its own entry named from the prefix k and typed r8.
            /// </summary>
            [WritableDoubleArray("k", "r8")]
            public double[] K { get; set; }
        }

        [Fact]
        public void DoubleArrayWrittenWithoutAParentLoadsBackWhole()
        {
            // 150 values: k0 to k149, each with its dt:dt type attribute.
            var values = Enumerable.Range(0, 150).Select(i => i * 0.5).ToArray();
            // ToXml is called on an element that has no parent.
            var xml = new Curve { K = values }.ToXml();

            var loaded = new Curve();
            // FromXml must gather all 150 entries back into K in their order.
            loaded.FromXml(xml);

            Assert.Equal(values, loaded.K);
        }
    }
}
