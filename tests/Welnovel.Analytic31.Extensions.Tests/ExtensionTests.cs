using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.ExportMiddleToEnergy;
using Welnovel.Analytic31.FileDataAcces;
using Welnovel.Analytic31.SequenceReview;
using Welnovel.Analytic31.SequenceReview.SettingsEdit;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Analytic31.Extensions.Tests
{
    public class ExtensionTests
    {
        public ExtensionTests()
        {
            Program.Init();
        }

        [Fact]
        public void SequenceReviewJoinsTheNamedPeaksOfTheRunsIntoComponentsInRetentionOrder()
        {
            var first = Program.Chromatogram(1, "Этан", 1);
            // Метан is added second but has the earlier top (1 against 2), so retention order puts
            // it first.
            first.Chromatogram.Channels[0].Peaks.Add(new Peak { Name = "Метан", Points = new PeakPoints() });
            first.Chromatogram.Channels[0].Peaks[0].Points.Top = new TimeResponse { Time = 2 };
            first.Chromatogram.Channels[0].Peaks[1].Points.Top = new TimeResponse { Time = 1 };
            var second = Program.Chromatogram(2, "Этан", 2);
            // Ethane at 2.1 in the second run joins ethane at 2 in the first.
            second.Chromatogram.Channels[0].Peaks[0].Points.Top = new TimeResponse { Time = 2.1 };
            var chromatograms = Program.Save("review", first, second);
            var extension = new SequenceReviewExtension();
            var settings = extension.GetSettings();
            settings.GroupsInfo[0].Project = Program.Project("review");
            settings.GroupsInfo[0].Chromatograms = chromatograms.ToList();

            extension.Calculate();

            var components = Assert.IsType<SequenceReviewResult>(extension.Result).Components;
            Assert.Equal(new[] { "Метан", "Этан" }, components.Select(c => c.Name));
            // components[1] is ethane, the only peak found in both runs.
            Assert.Equal(new[] { 1, 2 }, components[1].ComponentDetails.Select(d => d.Number));
        }

        [Fact]
        public void SequenceReviewWithThePlanReviewsTheRunsListedByTheEventsOfTheSavedPlan()
        {
            var chromatograms = Program.Save("plan", Program.Chromatogram(1, "Метан", 1), Program.Chromatogram(2, "Метан", 2), Program.Chromatogram(3, "Этан", 3));
            // As a recorded run's file does, each file names the provider string of its run.
            foreach (var providerString in chromatograms)
            {
                var fileName = FileDataUtils.GetFileNameFromProviderInfo(providerString);
                var package = ChromatogramPackageSerializer.Deserialize(fileName);
                package.Chromatogram.Provider = providerString;
                ChromatogramPackageSerializer.Serialize(package, fileName);
            }
            var plan = new Plan();
            var sequence = new Sequence();
            // The plan lists the first two runs while the group holds only the third. The result,
            // Метан from runs 1 and 2, shows that the plan takes the place of the group's choice.
            sequence.Events.Add(new Event { Chromatograms = new ObservableCollection<string>(chromatograms.Take(2).Select(FileDataUtils.GetFileNameFromProviderInfo)) });
            plan.Sequences.Add(sequence);
            // Unique temp name, deleted in the finally block even when an assertion fails.
            var file = Path.Combine(Path.GetTempPath(), "a31ext-" + Guid.NewGuid().ToString("N") + ".plan");
            plan.Save(file);
            try
            {
                var extension = new SequenceReviewExtension();
                extension.Settings.LastReviewedSequence = file;
                extension.Settings.IsShowSequenceDetail = true;
                extension.Settings.GroupsInfo[0].Project = Program.Project("plan");
                extension.Settings.GroupsInfo[0].Chromatograms = chromatograms.Skip(2).ToList();

                extension.Calculate();

                var components = Assert.IsType<SequenceReviewResult>(extension.Result).Components;
                var component = Assert.Single(components);
                Assert.Equal("Метан", component.Name);
                Assert.Equal(new[] { 1, 2 }, component.ComponentDetails.Select(d => d.Number));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void SequenceReviewWithThePlanGoesOnPastARunThatFailsToLoad()
        {
            var chromatograms = Program.Save("planfail", Program.Chromatogram(1, "Метан", 1), Program.Chromatogram(2, "Метан", 2));
            foreach (var providerString in chromatograms)
            {
                var fileName = FileDataUtils.GetFileNameFromProviderInfo(providerString);
                var package = ChromatogramPackageSerializer.Deserialize(fileName);
                package.Chromatogram.Provider = providerString;
                ChromatogramPackageSerializer.Serialize(package, fileName);
            }
            // the first run listed by the plan was deleted since
            var missing = Path.Combine(Path.GetTempPath(), "a31ext-" + Guid.NewGuid().ToString("N") + ".chr");
            var plan = new Plan();
            var sequence = new Sequence();
            sequence.Events.Add(new Event { Chromatograms = new ObservableCollection<string>(new[] { missing }.Concat(chromatograms.Select(FileDataUtils.GetFileNameFromProviderInfo))) });
            plan.Sequences.Add(sequence);
            var file = Path.Combine(Path.GetTempPath(), "a31ext-" + Guid.NewGuid().ToString("N") + ".plan");
            plan.Save(file);
            try
            {
                var extension = new SequenceReviewExtension();
                extension.Settings.LastReviewedSequence = file;
                extension.Settings.IsShowSequenceDetail = true;
                extension.Settings.GroupsInfo[0].Project = Program.Project("planfail");
                extension.Settings.GroupsInfo[0].Chromatograms = chromatograms.ToList();

                extension.Calculate();

                var component = Assert.Single(Assert.IsType<SequenceReviewResult>(extension.Result).Components);
                // The missing file is skipped; the two saved runs are still reviewed.
                Assert.Equal(new[] { 1, 2 }, component.ComponentDetails.Select(d => d.Number));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ExportWritesTheAveragesOfTheRunsIntoTheEnergyDatabaseAndStartsTheProgramOnTheTransformer()
        {
            using (var energetic = new Energetic())
            {
                var runs = new[] { Program.Chromatogram(1, "Водород", 10), Program.Chromatogram(2, "Водород", 30) };
                runs[0].Chromatogram.Channels[0].Peaks[0].Calculation.Area = 100;
                // The areas 100 and 300 average to the 200 written into the H2 column.
                runs[1].Chromatogram.Channels[0].Peaks[0].Calculation.Area = 300;
                var chromatograms = Program.Save("energy", runs);
                var extension = new ExportMiddleToEnergyExtension();
                var settings = (ExportMiddleToEnergySettings)extension.GetSettings();
                settings.Station = "ПС Северная";
                settings.Place = "Т-1";
                settings.Transformer = "ТДН-16000";
                settings.GroupsInfo[0].Project = Program.Project("energy");
                settings.GroupsInfo[0].Chromatograms = chromatograms.ToList();

                extension.Calculate();

                Assert.Equal(1L, energetic.Execute("SELECT COUNT(*) FROM AnalysPassportTable WHERE TransformerKey = 7"));
                Assert.Equal("0+200+0", energetic.Execute("SELECT H2 FROM AnalysPassportTable"));
                Assert.Equal("Energy3Plugin: transformer 7", energetic.WaitForProgram());
                // The database is let go before the program starts.
                Assert.Throws<NullReferenceException>(() => ExportToEnergy.Connection.GetState());
            }
        }

        [Fact]
        public void ExportAgainUpdatesItsTransformersAnalysisNotAnotherOfTheSameDate()
        {
            using (var energetic = new Energetic())
            {
                var extension = new ExportMiddleToEnergyExtension();
                var settings = (ExportMiddleToEnergySettings)extension.GetSettings();
                settings.Station = "ПС Северная";
                settings.Place = "Т-1";
                settings.Transformer = "ТДН-16000";
                settings.GroupsInfo[0].Project = Program.Project("energy2");
                settings.GroupsInfo[0].Chromatograms = Program.Save("energy2", Program.Chromatogram(1, "Водород", 10)).ToList();
                extension.Calculate();
                // Waits for the first start to finish before the database is changed under it.
                energetic.WaitForProgram();
                // The first start's log is removed so the next wait can only see the second start.
                File.Delete(Path.Combine(energetic.Folder, "Energy3Plugin.log"));
                // Another transformer's analysis of the same date, stored before this one's.
                energetic.Execute("INSERT INTO TransformerPassportTable VALUES(8, 1, 1, 'ТМ-6300');" +
                                  "INSERT INTO AnalysPassportTable(AnalysPassportTableKey, TransformerKey, AnalysDate) SELECT 2, 7, AnalysDate FROM AnalysPassportTable;" +
                                  "UPDATE AnalysPassportTable SET TransformerKey = 8 WHERE AnalysPassportTableKey = 1;");

                extension.Calculate();

                // The other transformer's row (key 1) is left as it was.
                Assert.Equal(1L, energetic.Execute("SELECT COUNT(*) FROM AnalysPassportTable WHERE TransformerKey = 8"));
                // The second export filled the row of its own transformer (key 2), not key 1,
                // which has the same date and was stored first.
                Assert.Equal(2L, energetic.Execute("SELECT AnalysPassportTableKey FROM AnalysPassportTable WHERE TransformerKey = 7 AND H2 IS NOT NULL"));
                Assert.Equal("Energy3Plugin: transformer 7", energetic.WaitForProgram());
            }
        }
    }
}
