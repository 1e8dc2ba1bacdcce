using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Exports.Tests
{
    public class TextExportTests : Exports
    {
        [Fact]
        public void CsvHoldsPassportAndPeakTableAndIsCopiedToLims()
        {
            var lims = Path.Combine(Folder, "lims");
            var messages = Run(Processed(), "Rennodex.Chromatogram.Export2CSV.Id",
                Set("OutputFolderCsv", Path.Combine(Folder, "out")),
                Set("OutputFileCsv", "%SampleName% %Number%"),
                Set("IsOpenFileCsv", false),
                Set("InstrumentIdCsv", "GC-1"),
                Set("LimsFolderCsv", lims));

            Assert.Empty(Errors(messages));
            // "%SampleName% %Number%" expands to "Air 12".
            var file = Path.Combine(Folder, "out", "Air 12.csv");
            var lines = File.ReadAllLines(file);
            // The header lines are date, sample, instrument id and each extra as "name;value".
            Assert.Equal(new[] { "2024-03-05 14-07-09", "Air", "GC-1", "Оператор;Petrov" }, lines.Take(4).ToArray());
            Assert.StartsWith("Имя;Группа;Детектор;Время удержания;Площадь;Высота;", lines[4]);
            var ch4 = lines.Single(l => l.StartsWith("CH4;")).Split(';');
            // Expected numbers are formatted with the current culture, as the export formats them:
            // three decimals, five for concentration.
            Assert.Equal(new[] { "FID", 1.0.ToString("F3"), 120.5.ToString("F3"), 100.0.ToString("F3"), 2.5.ToString("F5"), "%" }, ch4.Skip(2).Take(6).ToArray());
            // The unknown peak is exported too (filter "All"), ordered by retention time.
            Assert.Equal(new[] { "CH4", "C2H6", "" }, lines.Skip(5).Where(l => l.Length > 0).Select(l => l.Split(';')[0]).ToArray());
            // The LIMS copy must match the written file byte for byte.
            Assert.Equal(File.ReadAllText(file), File.ReadAllText(Path.Combine(lims, "Air 12.csv")));
        }

        [Fact]
        public void CsvOfSeveralRunsAveragesEachPeakOverTheRunsThatHaveIt()
        {
            var package = new ChromatogramPackage { Chromatogram = Processed() };
            var parallel = Processed(3.5);
            parallel.Number = 13;
            // Removing index 1 drops C2H6 from the second run.
            parallel.Channels[0].Peaks.RemoveAt(1);
            package.AddChromatogram(parallel);
            var messages = Run(package, "Rennodex.Chromatogram.Export2CSV.Id",
                Set("OutputFolderCsv", Path.Combine(Folder, "out")),
                Set("OutputFileCsv", "%SampleName% %Number%"),
                Set("IsOpenFileCsv", false));

            Assert.Empty(Errors(messages));
            var rows = File.ReadAllLines(Path.Combine(Folder, "out", "Air 12.csv")).Skip(5).Where(l => l.Length > 0).Select(l => l.Split(';')).ToArray();
            // CH4 is in both runs, C2H6 only in this one, and the unknown peak is read from itself.
            Assert.Equal(new[] { 120.5.ToString("F3"), 3.0.ToString("F5") }, new[] { rows[0][4], rows[0][6] });
            Assert.Equal(80.25.ToString("F3"), rows[1][4]);
            Assert.Equal(5.0.ToString("F3"), rows[2][4]);
        }

        [Fact]
        public void CsvWithoutFileNameLogsAnErrorAndWritesNothing()
        {
            var messages = Run(Processed(), "Rennodex.Chromatogram.Export2CSV.Id",
                Set("OutputFolderCsv", Path.Combine(Folder, "out")),
                Set("OutputFileCsv", ""),
                Set("IsOpenFileCsv", false));

            Assert.Single(Errors(messages));
            // With no file name, even the output folder is not created.
            Assert.False(Directory.Exists(Path.Combine(Folder, "out")));
        }

        [Fact]
        public void CalletoWritesFixedWidthConcentrationsToThePathPattern()
        {
            var messages = Run(Processed(), "Rennodex.Chromatogram.Export2Calleto.Id",
                Set("Path", Path.Combine(Folder, "calleto", "%SAMPLE%.txt")),
                Set("Round", 2),
                Set("Comma", ","));

            Assert.Empty(Errors(messages));
            var lines = File.ReadAllLines(Path.Combine(Folder, "calleto", "Air.txt"));
            // Round 2 with a comma separator turns 2.5 into "2,50". The unnamed peak is not
            // listed.
            Assert.Equal(new[] { "Пики", "CH4   _____________  2,50", "C2H6  _____________  1,25" }, lines);
        }

        [Fact]
        public void CalletoAndAgilentWriteABareFileNameToTheWorkingFolder()
        {
            var chromatogram = Processed();
            // The Agilent export takes the project and file names from this provider path.
            chromatogram.Provider = "file:" + Path.Combine(Folder, "Data", "ProjA", "Seq1", "run.D");
            var current = Environment.CurrentDirectory;
            // The current directory is process-wide, so it is restored in finally.
            Environment.CurrentDirectory = Folder;
            try
            {
                Assert.Empty(Errors(Run(chromatogram, "Rennodex.Chromatogram.Export2Calleto.Id", Set("Path", "%SAMPLE%.txt"))));
                Assert.Empty(Errors(Run(chromatogram, "Rennodex.Chromatogram.Export2TXTAgilent", Set("Path", "%SampleName%_%Number%.txt"), Set("IsOpenFile", false))));
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }
            Assert.True(File.Exists(Path.Combine(Folder, "Air.txt")));
            Assert.True(File.Exists(Path.Combine(Folder, "Air_12.txt")));
        }

        [Fact]
        public void XmlIsWrittenBesideTheChromatogramAndCopiedToLims()
        {
            var chromatogram = Processed();
            // The XML takes the .chrx name and folder, so it becomes "run 12.xml" beside it.
            chromatogram.Provider = "file:" + Path.Combine(Folder, "Project", "run 12.chrx");
            var lims = Path.Combine(Folder, "lims");
            var messages = Run(chromatogram, "Rennodex.Chromatogram.Export2XML.Id",
                Set("isOpenFolder", false),
                Set("InstrumentIdXml", "GC-1"),
                Set("LimsFolderXml", lims));

            Assert.Empty(Errors(messages));
            var file = Path.Combine(Folder, "Project", "run 12.xml");
            var xml = XDocument.Load(file).Root;
            Assert.Equal("Air", xml.Element("SampleName").Value);
            Assert.Equal("GC-1", xml.Element("InstrumentId").Value);
            var peaks = xml.Element("Channels").Element("Channel").Element("Peaks").Elements("Peak").ToArray();
            // The unknown peak has no Name element, so the cast gives null.
            Assert.Equal(new[] { "CH4", "C2H6", null }, peaks.Select(p => (string)p.Element("Name")).ToArray());
            Assert.Equal(120.5, (double)peaks[0].Element("Area"));
            Assert.Equal(2.5, (double)peaks[0].Element("Concentration"));
            Assert.True(File.Exists(Path.Combine(lims, "run 12.xml")));
        }

        [Fact]
        public void AgilentReportListsInternalStandardsThenTargetsWithQuantIons()
        {
            var chromatogram = Processed();
            chromatogram.Provider = "file:" + Path.Combine(Folder, "Data", "ProjA", "Seq1", "run.D");
            var messages = Run(chromatogram, "Rennodex.Chromatogram.Export2TXTAgilent",
                Set("Path", Path.Combine(Folder, "agilent", "%SampleName%_%Number%.txt")),
                Set("IsOpenFile", false));

            Assert.Empty(Errors(messages));
            var lines = File.ReadAllLines(Path.Combine(Folder, "agilent", "Air_12.txt"));
            Assert.Contains("Проект \t: ProjA", lines);
            Assert.Contains("Файл \t: run.D", lines);
            var standards = Array.IndexOf(lines, "Внутренние стандарты");
            var targets = Array.IndexOf(lines, "Целевые компоненты");
            Assert.True(standards > 0 && targets > standards);
            var ch4 = lines[standards + 1].Split('\t').Select(c => c.Trim()).ToArray();
            // CH4 is the standard named by C2H6 and is listed under internal standards; "16" is
            // its MSD ion mass.
            Assert.Equal(new[] { "CH4", 1.0.ToString("F3"), "16", 120.5.ToString("F3"), 2.5.ToString("F3"), "%" }, ch4);
            Assert.StartsWith("C2H6", lines[targets + 1]);
        }
    }
}
