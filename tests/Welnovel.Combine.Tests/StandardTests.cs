/*
 * Integration tests that run single standards' report sections over synthetic gas chromatograms
 * and check the numbers and messages those sections produce. Most tests build a CombineSettings
 * holding one standard's default calculation settings, often write a reference package for it
 * under the shared data root, run DataPreparation.PreparationProcess on a CombineData of the
 * package and the fixture's project, and then ask the standard for its section by id. Three tests
 * go through CombineExtension.PlannerCalc with HandedCombineSettings instead, which runs the whole
 * report. Reference files are written per calculation id, so tests of the same standard replace
 * each other's file before reading it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welnovel.Analytic31.Combine;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Calculations;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Reference;
using Welnovel.ReportHelper;
using Xunit;

namespace Welnovel.Combine.Tests
{
    /// <summary>
    /// xUnit creates one CombineFolder for the class and hands it to every test instance, so its
    /// project folder is shared by all tests here.
    /// </summary>
    public class StandardTests : IClassFixture<CombineFolder>
    {
        private readonly CombineFolder _folder;

        public StandardTests(CombineFolder folder)
        {
            _folder = folder;
        }

        /// <summary>Writes the reference of a standard into the data root and points the section's CommonReference at it.</summary>
        private static void Reference(CalculationSettings calculation, params Tuple<string, string, double>[] components)
        {
            var reference = new ReferencePackage();
            foreach (var c in components)
                reference.Components.Add(new Component { Names = { c.Item1, c.Item1 }, Formula = c.Item2, MolarMass = c.Item3 });
            // The file goes into a folder named after the calculation id and every call names it
            // lpg.ref, so a later call for the same standard replaces the earlier file.
            var dir = Path.Combine(Analytic3DataPath.References, calculation.Id);
            Directory.CreateDirectory(dir);
            reference.Serialize(Path.Combine(dir, "lpg.ref"));
            // The parameter takes only the file name; First throws if the settings have no
            // CommonReference parameter.
            calculation.Parameters.First(p => p.Name == "CommonReference").Value = "lpg.ref";
        }

        [Fact]
        public void En589ComposesTheLiquefiedGasFromTheChromatograms()
        {
            var settings = new CombineSettings();
            var en589 = En589_2008.DefaultSettings();
            settings.Calculations.Add(en589);
            // Both components get reference molar masses, which the section uses to turn the
            // measured molar fractions into mass fractions.
            Reference(en589, Tuple.Create("C3H8", "C3H8", 44.097), Tuple.Create("C4H10", "C4H10", 58.123));
            var lpg = new[] { Tuple.Create("C3H8", 60.0), Tuple.Create("C4H10", 40.0) };
            var package = new ChromatogramPackage { Chromatogram = _folder.Gas(1, lpg) };
            // The section below is computed from the prepared data returned here, with the same
            // settings passed again.
            var data = DataPreparation.PreparationProcess(new CombineData(package, _folder.Project), settings);

            var section = En589_2008.GetReportSection(data, settings, En589_2008.Id);

            // Molar fractions as measured; mass fractions through the reference molar masses (60 * 44.097 : 40 * 58.123).
            var composition = section.SubSections.First(s => s.Id == "IndComp").Table;
            // Column 1 of the first row (propane) is the molar fraction, left at the measured 60.
            Assert.Equal(60.0, (double)composition[0][1].Value, 6);
            // Column 3 is the mass fraction: 60 * 44.097 = 2645.82 and 40 * 58.123 = 2324.92 sum
            // to 4970.74, so propane is 2645.82 / 4970.74 = 53.2279 % and butane the remaining
            // 46.7721 %.
            Assert.Equal(53.2279, (double)composition[0][3].Value, 4);
            Assert.Equal(46.7721, (double)composition[1][3].Value, 4);
            // The third row is the total of the molar column.
            Assert.Equal(100.0, (double)composition[2][1].Value, 6);
        }

        [Fact]
        public void Astm2421ReportsMissingReferenceDataOnlyInTheRunThatLacksIt()
        {
            var settings = new CombineSettings();
            var astm2421 = Astm2421_2021.DefaultSettings();
            settings.Calculations.Add(astm2421);
            // The same package and settings serve both calls of messages below; only the reference
            // file differs between them.
            var package = new ChromatogramPackage { Chromatogram = _folder.Gas(1, Tuple.Create("C3H8", 60.0), Tuple.Create("C4H10", 40.0)) };
            // Writes a reference whose butane Density156 extra is the given text, points
            // CommonReference at it, reruns preparation and returns the texts of the IndComp
            // subsection's messages.
            Func<string, string[]> messages = butaneDensity =>
            {
                var reference = new ReferencePackage();
                reference.Components.Add(new Component { Names = { "C3H8" }, Formula = "C3H8", MolarMass = 44.097, Extras = { ["Density156"] = "0.5077" } });
                reference.Components.Add(new Component { Names = { "C4H10" }, Formula = "C4H10", MolarMass = 58.123, Extras = { ["Density156"] = butaneDensity } });
                var dir = Path.Combine(Analytic3DataPath.References, astm2421.Id);
                Directory.CreateDirectory(dir);
                // The density is part of the file name, so each call writes its own file instead
                // of overwriting the other's.
                reference.Serialize(Path.Combine(dir, "lpg" + butaneDensity + ".ref"));
                astm2421.Parameters.First(p => p.Name == "CommonReference").Value = "lpg" + butaneDensity + ".ref";
                var data = DataPreparation.PreparationProcess(new CombineData(package, _folder.Project), settings);
                return Astm2421_2021.GetReportSection(data, settings, Astm2421_2021.Id).SubSections.First(s => s.Id == "IndComp").Messages.Select(m => m.GetValue()).ToArray();
            };

            // Without the butane density the report says so; the next report, its handbook complete, does not.
            Assert.Contains(messages("-"), m => m.StartsWith("AstmD2421NoRefData"));
            // With 0.5844 both components carry a Density156 value and the missing-data message
            // must be absent.
            Assert.DoesNotContain(messages("0.5844"), m => m.StartsWith("AstmD2421NoRefData"));
        }

        [Fact]
        public void En13132ShowsAnOxygenateMissingFromTheFirstRun()
        {
            var settings = new CombineSettings();
            var en13132 = En13132_2012.DefaultSettings();
            settings.Calculations.Add(en13132);
            var reference = new ReferencePackage();
            reference.Components.Add(new Component { Names = { "MTBE" }, Formula = "C5H12O", MolarMass = 88.15, Extras = { ["Density"] = "0.740" } });
            var dir = Path.Combine(Analytic3DataPath.References, en13132.Id);
            Directory.CreateDirectory(dir);
            reference.Serialize(Path.Combine(dir, "oxygenates.ref"));
            en13132.Parameters.First(p => p.Name == "CommonReference").Value = "oxygenates.ref";
            // Run 1 holds heptane only; run 2 adds MTBE at 2, so MTBE appears in the second
            // chromatogram alone.
            var first = _folder.Gas(1, Tuple.Create("C7H16", 100.0));
            var second = _folder.Gas(2, Tuple.Create("C7H16", 98.0), Tuple.Create("MTBE", 2.0));
            // Peak 1 of the second run is the MTBE peak, the second concentration given; its
            // Standard is set to heptane.
            second.Channels[0].Peaks[1].Standard = "C7H16";
            // The first run becomes the package's main chromatogram and the second is added to it,
            // giving a two-run package.
            var package = new ChromatogramPackage { Chromatogram = first };
            package.AddChromatogram(second);
            var data = DataPreparation.PreparationProcess(new CombineData(package, _folder.Project), settings);

            // MTBE was found in the second run only; its row still shows that run's 2 mass %.
            var mass = En13132_2012.GetReportSection(data, settings, En13132_2012.Id).SubSections.First(s => s.Id == "IndCompMass").Table;
            // Column 2 of the MTBE row in the mass table is the mass percentage, formatted with
            // three decimals.
            Assert.Equal("2.000", mass.Single(r => (string)r[0].Value == "MTBE")[2].GetValue());
        }

        [Fact]
        public void Iso8973FlagsDienesOverHalfAPercentInFractionsOfOneToo()
        {
            var settings = new CombineSettings();
            var iso8973 = Iso8973.DefaultSettings();
            // Concentrations are declared in fractions of one instead of percent, so the section
            // has to scale them to mol %.
            iso8973.Parameters.First(p => p.Name == "CommonConcUnit").Value = ConcUnit.PartOfOne;
            settings.Calculations.Add(iso8973);
            Reference(iso8973, Tuple.Create("C3H8", "C3H8", 44.097), Tuple.Create("1,3-бутадиен", "C4H6", 54.092));
            // Propane 0.99 and butadiene 0.01 add up to 1, the whole sample in fractions of one.
            var package = new ChromatogramPackage { Chromatogram = _folder.Gas(1, Tuple.Create("C3H8", 0.99), Tuple.Create("1,3-бутадиен", 0.01)) };
            var data = DataPreparation.PreparationProcess(new CombineData(package, _folder.Project), settings);

            var section = Iso8973.GetReportSection(data, settings, Iso8973.Id);

            // The run gives fractions of one: butadiene's 0.01 is shown as 1 mol %, over the 0.5 mol % limit.
            var composition = section.SubSections.First(s => s.Id == "InConc");
            // Butadiene's 0.01 is expected as 1.0, that is, scaled by 100.
            Assert.Equal(1.0, (double)composition.Table.First(r => r[0].GetValue() == "1,3-бутадиен")[1].Value, 6);
            // The expected text is the resource string En589ErrorMolDien, compared for exact
            // equality.
            Assert.Contains(composition.Messages, m => m.GetValue() == Welnovel.Analytic31.Combine.Properties.Resources.En589ErrorMolDien);
        }

        [Fact]
        public void En589TakesTheMolarFractionsOfAVolumeCompositionThroughTheCompressFactors()
        {
            var settings = new CombineSettings();
            var en589 = En589_2008.DefaultSettings();
            // The run's concentrations are taken as volume fractions, so molar fractions must be
            // derived through compress factors.
            en589.Parameters.First(p => p.Name == "CommonConcType").Value = ConcType.Volume;
            settings.Calculations.Add(en589);
            Reference(en589, Tuple.Create("C3H8", "C3H8", 44.097), Tuple.Create("C4H10", "C4H10", 58.123));
            // Reads back the file the helper just wrote, to add the compress factors the helper
            // does not set.
            var file = Path.Combine(Analytic3DataPath.References, en589.Id, "lpg.ref");
            var reference = ReferencePackage.Deserialize(file);
            // Each component gets one compress factor at temperature 20: 0.98 for propane, 0.96
            // for butane.
            reference.Components[0].Temperatures2CompressFactors.Add(new Temperature2CompressFactor { Temperature = 20, CompressFactor = 0.98 });
            reference.Components[1].Temperatures2CompressFactors.Add(new Temperature2CompressFactor { Temperature = 20, CompressFactor = 0.96 });
            // Writing to the same path replaces the file that CommonReference points at.
            reference.Serialize(file);
            var package = new ChromatogramPackage { Chromatogram = _folder.Gas(1, Tuple.Create("C3H8", 60.0), Tuple.Create("C4H10", 40.0)) };
            var data = DataPreparation.PreparationProcess(new CombineData(package, _folder.Project), settings);

            var section = En589_2008.GetReportSection(data, settings, En589_2008.Id);

            // Moles are the volumes over their compress factors: 60 / 0.98 : 40 / 0.96.
            var composition = section.SubSections.First(s => s.Id == "IndComp").Table;
            // 60 / 0.98 = 61.2245 and 40 / 0.96 = 41.6667; propane's share of their sum 102.8912
            // is 59.504 mol %.
            Assert.Equal(100 * (60 / 0.98) / (60 / 0.98 + 40 / 0.96), (double)composition[0][1].Value, 4);
            // Column 2 keeps the volume fraction as measured.
            Assert.Equal(60.0, (double)composition[0][2].Value, 6);
        }

        [Fact]
        public void Sto03776PassportSumsTheHydrocarbonsOfTheHelium()
        {
            var settings = new CombineSettings();
            settings.Calculations.Add(Sto03776_2016.DefaultSettings());
            // The three fractions sum to 100; methane plus ethane is 0.00014.
            var helium = new[] { Tuple.Create("He", 99.99986), Tuple.Create("CH4", 0.00008), Tuple.Create("C2H6", 0.00006) };
            var package = new ChromatogramPackage { Chromatogram = _folder.Gas(1, helium) };
            package.AddChromatogram(_folder.Gas(2, helium));
            // Both runs carry the same composition, so the asserted sum equals one run's value.
            var data = DataPreparation.PreparationProcess(new CombineData(package, _folder.Project), settings);

            var section = Sto03776_2016.GetReportSection(data, settings, Sto03776_2016.Id);

            // Methane and ethane add up to 0.00014 %, above the 0.0001 % of grade A.
            var passport = section.SubSections.Single(s => s.Id == "PassportReport").Table;
            // The row is found by the resource text in column 0; Single throws unless exactly one
            // row matches.
            var hydrocarbons = passport.Single(r => (string)r[0].Value == Resources.Sto0377VolumeFractionHydrocarbons);
            // Column 3 begins with the over-limit resource text, then the limit 0.0001 and the
            // measured sum in parentheses.
            Assert.StartsWith(Resources.Sto03776MoreNorm + " 0.0001 (0.00014", (string)hydrocarbons[3].Value);
        }

        [Fact]
        public void EveryBuiltStandardRunsOnAGasChromatogram()
        {
            // Ids of the standards run in one report; the assertion below expects their sections
            // in this same order.
            var ids = new[] { "Gost55598_2013", "Gost34704_2020", "Gost52087_2018", "Gost31369_2008", "Gost31369_2021", "En589_2008", "En13132_2012", "Iso8973", "Iso15403", "Gost10679_2019", "Gost10679_2019_1", "Sto03776_2016", "Mvi263_12", "Astm3588_98", "Mi131_2014_18560", "Gost33012_2014b", "Iso6974_2000", "Gost53367_2009", "Gost34723_2021", "Distillation", "Astm7213_15", "Astm7213_23", "Astm7500_15", "Astm7500_24", "Astm5442_17", "Astm6352_19", "Astm6352_24", "Astm7169_18", "Astm7169_23", "En15199_2_2020", "En15199_3_2021" };
            // The settings are bound to the fixture project; GetCalculationSettings returns each
            // standard's settings by its id.
            var settings = new HandedCombineSettings { Project = _folder.Project };
            foreach (var id in ids)
            {
                settings.Calculations.Add(settings.GetCalculationSettings(id));
            }
            var gas = new[] { Tuple.Create("CH4", 95.0), Tuple.Create("C2H6", 3.0), Tuple.Create("C3H8", 1.0), Tuple.Create("N2", 1.0) };
            // Two runs of a plain natural gas of 95, 3, 1 and 1 form the package.
            settings.Package = new ChromatogramPackage { Chromatogram = _folder.Gas(1, gas) };
            settings.Package.AddChromatogram(_folder.Gas(2, gas));

            // PlannerCalc runs the whole report; its Result is cast to the CombineData that holds
            // the report sections.
            var data = (CombineData)new CombineExtension().PlannerCalc(settings, null).Result;

            // Each standard's section is found by its id, run in turn and written into the report; a
            // section that threw would end the run with the error in red instead.
            Assert.Equal(ids, data.ReportSections.Select(s => s.Name).Where(ids.Contains));
            // The report engine's temporary HTML file is searched for the red style a failed
            // section would leave.
            Assert.DoesNotContain("color:red", File.ReadAllText(ReportEngine.TempFileHtml));
            // Paid sections run without the licence hook, so every digit of the messages is masked
            // (Gost10679's "sum is not 100 %" note among them).
            var messages = data.ReportSections.SelectMany(s => s.SubSections ?? new System.Collections.Generic.List<ReportSubSection>())
                .Where(s => s.Table == null).SelectMany(s => s.Messages).Select(m => m.GetValue()).ToList();
            // Only messages of subsections without a table are gathered; the sum-not-100 note is
            // expected with its digits masked as X.
            Assert.Contains(messages, m => m.StartsWith("GostXXXXXNormNotXXXPerc"));
            // No gathered message may contain any digit.
            Assert.All(messages, m => Assert.DoesNotMatch("[0-9]", m));
            // The self-check of a standard whose signed library is absent refuses its section.
            Assert.Contains(data.ReportSections.First(s => s.Name == "Gost34704_2020").SubSections.SelectMany(s => s.Messages), m => m.GetValue().StartsWith("HashIncorrect"));
        }

        [Fact]
        public void Gost34723SulfurRecalculationPassesOverThePlaceholderOfAnAbsentComponent()
        {
            // Hydrogen sulfide is absent from the runs, so its row is a placeholder without peaks.
            var components = Gost34723_2021ex.NoPeaksCreateCollection(new List<PeakObject>(), new List<string> { "Сероводород" });
            // Run 9 has a hydrogen sulfide peak of zero, a signal with nothing to recalculate.
            var zeroSignal = new List<Welnovel.Chromatogram.Model.Chromatogram> { _folder.Gas(9, Tuple.Create("Сероводород", 0.0)) };

            // With the placeholder and the zero signal the recalculated value is 0.0.
            Assert.Equal(0.0, Gost34723_2021ex.RecalculationMercAndTotalSulfur(components, false, zeroSignal));
            // The placeholder's noise message stays empty instead of being filled in.
            Assert.Equal("", components[0].noNoiseChromMessage);
        }

        [Fact]
        public void Mi665GroupTakesOneMeanOfItsMembersPerChromatogram()
        {
            // Builds a component of group C6+ with molar concentrations for runs 1 and 2 and an
            // empty passport list.
            PeakShape Member(string name, double conc1, double conc2) => new PeakShape
            {
                Name = name, PeaksCalc = new List<PeakWrapper> { new PeakWrapper { Name = name, Group = "C6+" } }, PassportGradConcs = new List<double>(),
                CoeffsAnalysis = new List<CoeffGrad> { new CoeffGrad { ChromNumber = 1, ConcMolarNorm = conc1 }, new CoeffGrad { ChromNumber = 2, ConcMolarNorm = conc2 } }
            };
            // All three members share one group, so ShapesToGroups must yield exactly one group;
            // Single throws otherwise.
            var shapes = new List<PeakShape> { Member("н-Гексан", 1, 2), Member("2-Метилпентан", 2, 4), Member("3-Метилпентан", 6, 3) };

            // Called with a single run, an empty reference package and empty name lists; the group
            // comes from the members' Group value.
            var group = MI_313939_31_665_2023.ShapesToGroups(shapes, new List<Welnovel.Chromatogram.Model.Chromatogram> { _folder.Gas(1) }, new ReferencePackage(), new List<string>(), new List<string>()).Single();

            // One entry per run, the mean of the three members: (1 + 2 + 6) / 3 and (2 + 4 + 3) / 3.
            Assert.Equal(new[] { 3.0, 3.0 }, group.CoeffsAnalysis.Select(c => c.ConcMolarNorm));
        }

        /// <summary>A natural-gas run with its signal: one Gaussian peak a minute apart per component, area 10 per mol %.</summary>
        private Welnovel.Chromatogram.Model.Chromatogram GasRun(int number, params Tuple<string, double>[] concentrations)
        {
            // Starts from the fixture's chromatogram; the loop pairs peak i with concentration i,
            // relying on the peaks keeping the order given.
            var chromatogram = _folder.Gas(number, concentrations);
            var channel = chromatogram.Channels[0];
            // One sample per second: 300 samples cover five minutes, and j / 60 is the time of
            // sample j in minutes.
            channel.Samples.Frequency = 1;
            var data = new double[300];
            for (var i = 0; i < channel.Peaks.Count; i++)
            {
                var peak = channel.Peaks[i];
                // The peak height equals the concentration, so the signal scales with it.
                peak.Calculation.Height = concentrations[i].Item2;
                // Peak i spans i + 0.75 to i + 1.25 minutes around its top at i + 1; with three
                // components the tops fall at 1, 2 and 3 minutes.
                peak.Points = new PeakPoints { Begin = new TimeResponse { Time = i + 0.75 }, Top = new TimeResponse { Time = i + 1, Response = peak.Calculation.Height }, End = new TimeResponse { Time = i + 1.25 } };
                // Adds a Gaussian of that height centred at minute i + 1 with width 0.05 minute;
                // at the peak's edges, 0.25 minute away, it has dropped to e^-25 of its top, so
                // neighbouring peaks do not overlap.
                for (var j = 0; j < data.Length; j++)
                    data[j] += peak.Calculation.Height * Math.Exp(-Math.Pow((j / 60.0 - i - 1) / 0.05, 2));
            }
            // The array is assigned once all peaks have been summed into it.
            channel.Samples.Data = data;
            return chromatogram;
        }

        [Fact]
        public void Gost54484WorkingRangeEndsAtACalibrationMaximumBelowTen()
        {
            var gas = new[] { Tuple.Create("CH4", 95.0), Tuple.Create("C2H6", 4.0), Tuple.Create("N2", 1.0) };
            // The calibration run, numbered 7, carries the same composition as the analysis runs.
            var calibration = GasRun(7, gas);
            calibration.Purpose = ChromatogramPurpose.Calibration;
            // Each declared concentration is the calculated one with an uncertainty of 1 % of it,
            // e.g. 0.04 for ethane's 4.
            foreach (var peak in calibration.Channels[0].Peaks)
                peak.Concentration = new PeakConcentration { Value = peak.Calculation.Concentration.Value, Delta = peak.Calculation.Concentration.Value / 100 };
            // The certified ethane may be used up to 5 mol %.
            calibration.Channels[0].Peaks[1].Concentration.MaxLimit = 5;
            // The calibration is saved into the project's .chromatograms folder as 0007.chrx,
            // matching the number 7 given to the section below.
            calibration.Provider = Path.Combine(_folder.Project, ".chromatograms", "0007.chrx");
            Directory.CreateDirectory(Path.GetDirectoryName(calibration.Provider));
            Welnovel.Chromatogram.Manager.ChromatogramPackageSerializer.Serialize(new ChromatogramPackage { Chromatogram = calibration }, calibration.Provider, DataFormat.Xml);
            var settings = new CombineSettings();
            var gost54484 = Gost54484_2011.DefaultSettings();
            // The section is told to use calibration run 7, given by its number as text.
            gost54484.Parameters.First(p => p.Name == "CommonCalibrationChromatograms").Value = "7";
            settings.Calculations.Add(gost54484);
            var package = new ChromatogramPackage { Chromatogram = GasRun(1, gas) };
            package.AddChromatogram(GasRun(2, gas));
            var data = DataPreparation.PreparationProcess(new CombineData(package, _folder.Project), settings);

            var section = Gost54484_2011.GetReportSection(data, settings, Gost54484_2011.Id);

            // Ethane's band alone would allow up to twice the certified 4 mol %; its limit of 5 ends the range.
            var range = section.SubSections.First(s => s.Id == "AddCalc").Table;
            // Column 2 of ethane's AddCalc row is the upper end of its working range, compared as
            // text.
            Assert.Equal("5", (string)range.First(r => (string)r[0].Value == "C2H6")[2].Value);
        }

        [Fact]
        public void PaidSectionsSkipTheHistoryExportWhileTheLicenceHookIsUnset()
        {
            var settings = new HandedCombineSettings { Project = _folder.Project };
            // The ReportEngine calculation already held by HandedCombineSettings is told to save
            // the history; First throws if it were absent.
            settings.Calculations.First(c => c.Id == ReportEngine.Id).Parameters.First(p => p.Name == ReportEngine.ReportSaveHistoryKey).Value = ReportSaveHistory.Yes;
            var en589 = En589_2008.DefaultSettings();
            settings.Calculations.Add(en589);
            // The reference still goes through the helper so En589 has its molar masses.
            Reference(en589, Tuple.Create("C3H8", "C3H8", 44.097), Tuple.Create("C4H10", "C4H10", 58.123));
            settings.Package = new ChromatogramPackage { Chromatogram = _folder.Gas(1, Tuple.Create("C3H8", 60.0), Tuple.Create("C4H10", 40.0)) };

            // A full planner run, so the history export step would be reached if it were allowed.
            var data = (CombineData)new CombineExtension().PlannerCalc(settings, null).Result;

            // En589 is a paid section: without the licence hook the report is masked and the history,
            // although asked for, is not exported (an export here would fail on the server and add its section).
            Assert.Contains(data.ReportSections, s => s.Id == En589_2008.Id);
            // The En589 section is present while no history export section was added.
            Assert.DoesNotContain(data.ReportSections, s => s.Id == Export2NatGasHistory.Id);
        }
    }
}
