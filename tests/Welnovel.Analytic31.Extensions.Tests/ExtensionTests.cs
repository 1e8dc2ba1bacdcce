using System;
using System.IO;
using System.Linq;
using System.Threading;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.ExportMiddleToEnergy;
using Welnovel.Analytic31.SequenceReview;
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
            first.Chromatogram.Channels[0].Peaks.Add(new Peak { Name = "Метан", Points = new PeakPoints() });
            first.Chromatogram.Channels[0].Peaks[0].Points.Top = new TimeResponse { Time = 2 };
            first.Chromatogram.Channels[0].Peaks[1].Points.Top = new TimeResponse { Time = 1 };
            var second = Program.Chromatogram(2, "Этан", 2);
            second.Chromatogram.Channels[0].Peaks[0].Points.Top = new TimeResponse { Time = 2.1 };
            var chromatograms = Program.Save("review", first, second);
            var extension = new SequenceReviewExtension();
            var settings = extension.GetSettings();
            settings.GroupsInfo[0].Project = Program.Project("review");
            settings.GroupsInfo[0].Chromatograms = chromatograms.ToList();

            extension.Calculate();

            var components = Assert.IsType<SequenceReviewResult>(extension.Result).Components;
            Assert.Equal(new[] { "Метан", "Этан" }, components.Select(c => c.Name));
            Assert.Equal(new[] { 1, 2 }, components[1].ComponentDetails.Select(d => d.Number));
        }

        [Fact]
        public void RunEnergyStartsTheEnergyProgramWithTheKeyOfTheTransformerAndFreesTheDatabase()
        {
            using (var energetic = new Energetic())
            {
                var settings = new ExportMiddleToEnergySettings { Station = "ПС Северная", Place = "Т-1", Transformer = "ТДН-16000" };
                Assert.True(ExportToEnergy.Connection.Open(energetic.DataBase));

                ExportToEnergy.RunEnergy(settings);

                var log = Path.Combine(energetic.Folder, "Energy3Plugin.log");
                for (var i = 0; i < 100 && !File.Exists(log); i++)
                {
                    Thread.Sleep(100);
                }
                Thread.Sleep(200);
                Assert.Equal("Energy3Plugin: transformer 7", File.ReadAllText(log).Trim());
                Assert.Throws<NullReferenceException>(() => ExportToEnergy.Connection.GetState());
            }
        }
    }
}
