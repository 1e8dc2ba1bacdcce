using System;
using Welnovel.Chromatogram.Energy.Process;
using Welnovel.Chromatogram.GasAccounting.Process;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Chromatogram.Processes.Tests
{
    public class TransformerOilTests
    {
        private static Model.Chromatogram Analysis()
        {
            var channel = new Channel { Name = "TCD", IsIntegrable = true };
            // The hydrogen peak keeps its Russian name, and the export still files it under H2.
            // "Unknown" is a name the gas accounting leaves untouched.
            foreach (var gas in new[] { Tuple.Create("Водород", 0.01, 1500.0), Tuple.Create("N2", 5.0, 90000.0), Tuple.Create("Unknown", 1.0, 10.0) })
            {
                var peak = new Peak { Name = gas.Item1 };
                peak.Calculation.Concentration.Value = gas.Item2;
                peak.Calculation.Area = gas.Item3;
                channel.Peaks.Add(peak);
            }
            var chromatogram = Signals.Chromatogram(channel);
            chromatogram.User = "Иванов";
            return chromatogram;
        }

        [Fact]
        public void GasAccountingCorrectsTheConcentrationsForTheGasBubble()
        {
            using (new Energetic())
            {
                var chromatogram = Analysis();
                var process = new Process(GasAccountingProcess.Id);
                new GasAccountingSettings(process.Extras) { AmountGasBuble = 0.065, AmountOil = 10 };

                Signals.Run(Signals.Data(chromatogram, process));

                var peaks = chromatogram.Channels["TCD"].Peaks;
                // Hydrogen uses factor 0.05: 0.065 / 0.5 = 0.13, so 0.01 · 1.13 = 0.0113. Nitrogen
                // uses factor 0.09: 5 · (1 + 0.0722…) ≈ 5.361.
                Assert.Equal(0.01 * (1 + 0.065 / (10 * 0.05)), peaks["Водород"].Calculation.Concentration.Value, 9);
                Assert.Equal(5 * (1 + 0.065 / (10 * 0.09)), peaks["N2"].Calculation.Concentration.Value, 9);
                Assert.Equal(1.0, peaks["Unknown"].Calculation.Concentration.Value);
            }
        }

        [Fact]
        public void EnergyExportWritesTheAnalysisOfTheTransformerIntoTheDatabaseOnce()
        {
            using (var energetic = new Energetic())
            {
                var process = new Process(EnergyProcess.Id);
                new EnergySettings(process.Extras)
                {
                    Station = "ПС Северная", Place = "Т-1", Transformer = "ТДН-16000",
                    AnalyseDate = new DateTime(2024, 3, 5, 10, 30, 0), SamplingDate = new DateTime(2024, 3, 4),
                    UnitConcentration = ConcentrationUnit.VOLUMEPERCENT,
                };

                Signals.Run(Signals.Data(Analysis(), process));
                // Exporting the same analysis a second time must not add a second passport row.
                Signals.Run(Signals.Data(Analysis(), process));

                Assert.Equal(1L, energetic.Execute("SELECT COUNT(*) FROM AnalysPassportTable WHERE TransformerKey = 7"));
                // Each gas column joins the concentration and the area with '+', using a comma as
                // the decimal separator. A gas with no peak, such as CO, is written as zeros.
                Assert.Equal("0,01+1500+0", energetic.Execute("SELECT H2 FROM AnalysPassportTable"));
                Assert.Equal("5+90000+0", energetic.Execute("SELECT N2 FROM AnalysPassportTable"));
                Assert.Equal("0+0+0", energetic.Execute("SELECT CO FROM AnalysPassportTable"));
                // The operator comes from chromatogram.User and is stored in its own table, linked
                // to the passport by key.
                Assert.Equal("Иванов", energetic.Execute("SELECT OperatorAnalysis FROM OperatorAnalysis JOIN AnalysPassportTable USING (OperatorAnalysisKey)"));
            }
        }
    }
}
