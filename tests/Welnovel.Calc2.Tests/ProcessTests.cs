using System.Linq;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Calc.Tests
{
    /// <summary>The calculations of the second half, each run as a process of the chromatogram's queue.</summary>
    public class ProcessTests
    {
        /// <summary>
        /// This builds an integrable channel holding the given peaks, so each test adds only what
        /// its process reads.
        /// </summary>
        private static Channel Named(string name, params Peak[] peaks)
        {
            var channel = new Channel { Name = name, IsIntegrable = true };
            foreach (var peak in peaks)
                channel.Peaks.Add(peak);
            return channel;
        }

        [Fact]
        public void CalcAnhydrousAlcoholSetsTheUnitsAndTheDilutionAndRegistersItsReport()
        {
            var channel = Named("FID", Signals.Peak("Метанол", 1, 10), Signals.Peak("Этанол", 2, 10), Signals.Peak("Пропанол", 3, 10));
            var process = new Process("Rennodex.Chromatogram.CalcAnhydrousAlcohol.Id");
            Signals.Set(process.Extras, "EthanolPersent", 80.0);
            Signals.Set(process.Extras, "UnitEthanolWithAbsAlcohol", "E");
            var data = Signals.Data(Signals.Chromatogram(channel), process);

            Signals.Run(data);

            // With EthanolPersent 80 the dilution is expected at 1.25, that is 100 / 80.
            Assert.Equal(1.25, data.Package.Chromatogram.Sample.Dilution, 12);
            // Метанол gets "% об.", Этанол the unit set as UnitEthanolWithAbsAlcohol, and the
            // other peak "мг/дм3".
            Assert.Equal("% об.", channel.Peaks["Метанол"].Concentration.Unit);
            Assert.Equal("E", channel.Peaks["Этанол"].Concentration.Unit);
            Assert.Equal("мг/дм3", channel.Peaks["Пропанол"].Concentration.Unit);

            ((IPluginInit)PluginFactory.Processes[process]).Init(data, process.Extras);
            Assert.Contains("<Report", System.Text.Encoding.UTF8.GetString(data.ReportTemplates.Single().Template));
        }

        [Fact]
        public void CalcAnhydrousAlcoholStopsBelowOnePercentOfEthanol()
        {
            var process = new Process("Rennodex.Chromatogram.CalcAnhydrousAlcohol.Id");
            // 0.5 is below 1 %, so nothing is written. Dilution keeps the 3 set below and the unit
            // stays null.
            Signals.Set(process.Extras, "EthanolPersent", 0.5);
            var data = Signals.Data(Signals.Chromatogram(Named("FID", Signals.Peak("Этанол", 2, 10))), process);
            data.Package.Chromatogram.Sample.Dilution = 3;

            Signals.Run(data);

            Assert.Equal(3, data.Package.Chromatogram.Sample.Dilution);
            Assert.Null(data.Package.Chromatogram.Channels["FID"].Peaks["Этанол"].Concentration.Unit);
        }

        [Fact]
        public void CalcPyrogasFillsTheFidShareLeftByTheFixedGasesAndGivesTheDensity()
        {
            // Hydrogen on the ДТП channel takes 20 %, leaving 80 % for the ПИД peaks. With K = 1,
            // their areas 300 and 100 split it into 60 and 20.
            var hydrogen = Signals.Peak("Водород", 1, 1);
            hydrogen.Calculation.Concentration.Value = 20;
            hydrogen.Doubles.Value1 = 0.1;
            var tcd = Named("ДТП", hydrogen);
            var ethylene = Signals.Peak("Этилен", 2, 300);
            ethylene.CalibrationFunc = new TabularCalibrationFunction { K = 1 };
            ethylene.Doubles.Value1 = 1.2;
            var propylene = Signals.Peak("Пропилен", 3, 100);
            propylene.CalibrationFunc = new TabularCalibrationFunction { K = 1 };
            propylene.Doubles.Value1 = 1.8;
            var chromatogram = Signals.Chromatogram(tcd, Named("ПИД", ethylene, propylene));
            var data = Signals.Data(chromatogram, new Process("Rennodex.Chromatogram.CalcPyrogas.Id"));

            Signals.Run(data);

            Assert.Equal(60, ethylene.Calculation.Concentration.Value, 9);
            Assert.Equal(20, propylene.Calculation.Concentration.Value, 9);
            // Doubles.Value1 weighs each share: 20 × 0.1 + 60 × 1.2 + 20 × 1.8 = 2 + 72 + 36 =
            // 110. Ethylene's share of that is 7200 / 110 ≈ 65.45, and the density is 1.1.
            var mass = 20 * 0.1 + 60 * 1.2 + 20 * 1.8;
            Assert.Equal(100 * 60 * 1.2 / mass, ethylene.FormulaResult.Value0, 9);
            var extras = (Extras)data.ObjectTables["ExtraParams"];
            Assert.Equal(mass / 100, (double)extras["PyrogasDensity"].Value, 9);
        }

        [Fact]
        public void CalcPyrogasReportsAMissingChannel()
        {
            var data = Signals.Data(Signals.Chromatogram(Named("ПИД")), new Process("Rennodex.Chromatogram.CalcPyrogas.Id"));

            var messages = Signals.RunLogged(data);

            // The process needs a channel named ДТП and must name it in the error.
            Assert.Contains(messages, m => m.Type == MessageType.Error && m.Description.Contains("ДТП"));
        }

        [Fact]
        public void GroupSumComponentAddsAGroupPeakAndResetsTheListedMembers()
        {
            var a = Signals.Peak("A", 1, 10);
            a.Group = "G";
            a.Concentration.Value = 3;
            a.Concentration.Delta = 3;
            var b = Signals.Peak("B", 2, 30);
            b.Group = "G";
            b.Concentration.Value = 5;
            b.Concentration.Delta = 4;
            b.Calculation.Concentration.Value = 7;
            a.Calculation.Concentration.Value = 2;
            var channel = Named("FID", a, b);
            var process = new Process("Rennodex.Chromatogram.GroupSumComponent.Id");
            Signals.Set(process.Extras, "ResetComponents", "B");
            var data = Signals.Data(Signals.Chromatogram(channel), process);

            Signals.Run(data);

            var group = channel.Peaks["G"];
            // Group G sums its members: area 10 + 30 = 40, concentration 3 + 5 = 8, and delta √(3²
            // + 4²) = 5.
            Assert.Equal(40, group.Calculation.Area, 9);
            Assert.Equal(8, group.Concentration.Value, 9);
            Assert.Equal(5, group.Concentration.Delta, 9);
            // Only the listed member's calculated result is reset.
            Assert.Equal(2, a.Calculation.Concentration.Value);
            Assert.Equal(0, b.Calculation.Concentration.Value);
            Assert.Equal(0, b.Calculation.Area);
        }

        [Fact]
        public void GroupSumComponentKeepsAMemberWhoseNameIsOnlyPartOfAListedName()
        {
            var ethane = Signals.Peak("Этан", 1, 10);
            ethane.Group = "G";
            var ethanol = Signals.Peak("Этанол", 2, 30);
            ethanol.Group = "G";
            var process = new Process("Rennodex.Chromatogram.GroupSumComponent.Id");
            // Only the whole name "Этанол" is listed. "Этан" is a part of it and must not be
            // reset.
            Signals.Set(process.Extras, "ResetComponents", "Этанол");

            Signals.Run(Signals.Data(Signals.Chromatogram(Named("FID", ethane, ethanol)), process));

            Assert.Equal(10, ethane.Calculation.Area);
            Assert.Equal(0, ethanol.Calculation.Area);
        }

        [Fact]
        public void ChangeChannelNameRenamesAfterTheRecordAndRefusesWhileRecording()
        {
            var chromatogram = Signals.Chromatogram(Named("ПИД-1"), Named("ДТП"));
            chromatogram.Provider = "/data/1.chrx";
            var process = new Process("Rennodex.Chromatogram.ChangeChannelName.Id");
            Signals.Set(process.Extras, "ChannelNameCurrent", "ПИД-1");
            Signals.Set(process.Extras, "ChannelNameNew", "ПИД-2");
            var data = Signals.Data(chromatogram, process);
            // InRecord is set on the chromatogram's Extras. While it is true the rename gives a
            // warning and changes nothing.
            Signals.Set(chromatogram.Extras, "InRecord", true);

            var messages = Signals.RunLogged(data);

            Assert.Contains(messages, m => m.Type == MessageType.Warn);
            Assert.NotNull(chromatogram.Channels["ПИД-1"]);

            Signals.Set(chromatogram.Extras, "InRecord", false);
            Signals.Run(data);

            Assert.NotNull(chromatogram.Channels["ПИД-2"]);
            // The other channel must survive the rename.
            Assert.NotNull(chromatogram.Channels["ДТП"]);
        }

        [Fact]
        public void CalcTypeExSetsTheCalculationTypeAndNoneClearsIt()
        {
            var process = new Process("Rennodex.Chromatogram.CalcTypeEx.Id");
            Signals.Set(process.Extras, "CalcType", "SimDisCrude");
            var data = Signals.Data(Signals.Chromatogram(Named("FID")), process);

            Signals.Run(data);
            Assert.Equal("SimDisCrude", data.Package.Chromatogram.CalcType.Id);

            // "None" clears the Id rather than storing the text.
            Signals.Set(process.Extras, "CalcType", "None");
            Signals.Run(data);
            Assert.Null(data.Package.Chromatogram.CalcType.Id);
        }

        [Fact]
        public void CalcSumAllPointsSumsTheSignalOfTheWindowIntoTheReportTable()
        {
            var channel = Signals.Channel("FID");
            var process = new Process("Rennodex.Chromatogram.CalcSumAllPoints.Id");
            Signals.Set(process.Extras, "TimeBegin", 1.0);
            Signals.Set(process.Extras, "TimeEnd", 3.0);
            var data = Signals.Data(Signals.Chromatogram(channel), process);

            Signals.Run(data);

            // At 600 samples a minute, 1 to 3 min covers indices 600 to 1800 with both ends
            // included, which is 1201 points.
            var expected = Enumerable.Range(600, 1201).Sum(i => channel.Samples.Data[i]);
            var extras = (Extras)data.ObjectTables["ExtraParams"];
            // Sums go under SumPointsChannel plus the channel's position, and TimeEndCalcSum
            // echoes TimeEnd.
            Assert.Equal(expected, (double)extras["SumPointsChannel0"].Value, 6);
            Assert.Equal(3.0, (double)extras["TimeEndCalcSum"].Value);
        }

        [Fact]
        public void CalcSumAllPointsSumsALongerChannelOverTheWholeWindowAfterAShorterOne()
        {
            var longer = Signals.Channel("TCD");
            var process = new Process("Rennodex.Chromatogram.CalcSumAllPoints.Id");
            Signals.Set(process.Extras, "TimeBegin", 1.0);
            Signals.Set(process.Extras, "TimeEnd", 3.0);
            // FID comes first and is the shorter channel. The longer one, at position 1, must
            // still be summed over the full 1-3 min.
            var data = Signals.Data(Signals.Chromatogram(Signals.Channel("FID", 2), longer), process);

            Signals.Run(data);

            var expected = Enumerable.Range(600, 1201).Sum(i => longer.Samples.Data[i]);
            Assert.Equal(expected, (double)((Extras)data.ObjectTables["ExtraParams"])["SumPointsChannel1"].Value, 6);
        }

        [Fact]
        public void CalcSumAllPointsRefusesAReversedWindow()
        {
            var process = new Process("Rennodex.Chromatogram.CalcSumAllPoints.Id");
            Signals.Set(process.Extras, "TimeBegin", 3.0);
            Signals.Set(process.Extras, "TimeEnd", 1.0);
            var data = Signals.Data(Signals.Chromatogram(Signals.Channel("FID")), process);

            var messages = Signals.RunLogged(data);

            Assert.Contains(messages, m => m.Type == MessageType.Error);
            // A reversed window must leave no ExtraParams table at all.
            Assert.False(data.ObjectTables.ContainsKey("ExtraParams"));
        }
    }
}
