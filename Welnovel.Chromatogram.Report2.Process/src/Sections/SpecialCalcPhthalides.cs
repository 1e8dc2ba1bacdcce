/*
 * Builds a chromatogram report section for phthalide calculations. Default supplies the section's
 * settings: two common flags, four numeric inputs and the column parameters. GetReportSection
 * gathers every peak across the chromatogram's channels in apex-time order and expands each into
 * its parallel peaks. For each of those it computes per-component values from the channel's named
 * peaks, stores them in the peaks' Doubles slots, and reads them back into a table row. It then
 * calls GetCalcPhthalides, which derives the carbon-oxide and ortho-xylene figures, writes them
 * into the chromatogram's Doubles and returns them for GetSlaveTable to render as a second
 * parameter/value table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Report2.Process;
using Welnovel.ReportHelper;
using System.Collections.ObjectModel;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.BaseProcessSettings;
using Welnovel.Chromatogram.Report2.Properties;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.ViewModel;

namespace Welnovel.Chromatogram.Report2.Sections
{
    public class SpecialCalcPhthalides
    {
        /// <summary>
        /// Parameter names for the four numeric inputs; Default uses each as both Name and Id, and
        /// GetValue looks them up by that string, falling back to 1.0.
        /// </summary>
        private const string IstdVolume = "CalcPhthalidesIstdVolume";
        private const string IstdMassConc = "CalcPhthalidesIstdMassConc";
        private const string SumCarbonOxides = "CalcPhthalidesSumCarbonOxides";
        private const string AmbientPressure = "CalcPhthalidesAmbientPressure";
        /// <summary>
        /// Column parameter names; the Doubles.Value0 to Value2 entries name the slots in which
        /// GetReportSection stores each peak's mass, mole amount and mole fraction.
        /// </summary>
        private const string PeakName = "CalcPhthalides.Name";
        private const string PeakTime = "CalcPhthalides.Time";
        private const string PeakArea = "CalcPhthalides.Calculation.Area";
        private const string PeakHeight = "CalcPhthalides.Calculation.Height";
        private const string PeakMassg = "CalcPhthalides.Doubles.Value0";
        private const string PeakMoleAmount = "CalcPhthalides.Doubles.Value1";
        private const string PeakMoleFraction = "CalcPhthalides.Doubles.Value2";
        private const string PeakDetector = "CalcPhthalides.Detector";
        /// <summary>
        /// Version stamped into the SettingsSection that Default builds.
        /// </summary>
        public static int Version = 2;
        public const string Id = "SpecialCalcPhthalides";
        /// <summary>
        /// Reference components, matched by exact Name against the peak names in a channel.
        /// MolarMass is the divisor that turns a peak's concentration into a mole amount. Only the
        /// first peak with a given name in a channel is used.
        /// </summary>
        public static List<Component> components = new List<Component>() {
            new Component()
            {
                Name = Resources.CalcPhthalides__components_Малеиновый_ангидрид,
                MolarMass = 98.06,
            },
            new Component()
            {
                Name = Resources.CalcPhthalides__components_Орто_ксилол,
                MolarMass = 106.17
            },
            new Component()
            {
                Name = Resources.CalcPhthalides__components_Цитраконовый_ангидрид,
                MolarMass = 112.08
            },
            new Component()
            {
                Name = Resources.CalcPhthalides__components_Ортотолуиловый_альдегид,
                MolarMass = 120.08
            },
            new Component()
            {
                Name = Resources.CalcPhthalides__components_Бензойная_кислота,
                MolarMass = 122.12
            },
            new Component()
            {
                Name = Resources.CalcPhthalides__components_Фталевый_ангидрид,
                MolarMass = 148.12
            },
            new Component()
            {
                Name = Resources.CalcPhthalides__components_Фталид,
                MolarMass = 134.13
            }
        };

        /// <summary>
        /// Builds the default settings: two common flags, the four numeric inputs at 1.0, and eight
        /// locked, active column parameters with their format strings.
        /// </summary>
        public static SettingsSection Default()
        {
            var parameters = new ObservableCollection<Parameter>() {
                new Parameter(){ Name = "CommonNewPdfPage", IsMovable=false,  Value = false},
                new Parameter(){ Name = "CommonHideHeader", IsMovable=false,  Value = false},
                new Parameter(){ Name = IstdVolume, IsMovable=false, Value = 1.0},
                new Parameter(){ Name = IstdMassConc, IsMovable=false, Value = 1.0},
                new Parameter(){ Name = SumCarbonOxides, IsMovable=false, Value = 1.0},
                new Parameter(){ Name = AmbientPressure, IsMovable=false, Value = 1.0},
                new Parameter(){ Name = PeakName,        IsMovable=false, IsLock = true, IsActive = true, DisplayTotals = -1, Value = "" },
                new Parameter(){ Name = PeakTime,        IsMovable=false, IsLock = true, IsActive = true, DisplayTotals = -1, Value = "F3" },
                new Parameter(){ Name = PeakArea,        IsMovable=false, IsLock = true, IsActive = true, DisplayTotals =  0, Value = "F3" },
                new Parameter(){ Name = PeakHeight,      IsMovable=false, IsLock = true, IsActive = true, DisplayTotals =  0, Value = "F3" },
            };
            parameters.Add(new Parameter() { Name = PeakMassg, IsMovable = false, IsLock = true, IsActive = true, DisplayTotals = -1, Value = "F3" });
            parameters.Add(new Parameter() { Name = PeakMoleAmount, IsMovable = false, IsLock = true, IsActive = true, DisplayTotals = -1, Value = "F3" });
            parameters.Add(new Parameter() { Name = PeakMoleFraction, IsMovable = false, IsLock = true, IsActive = true, DisplayTotals = -1, Value = "F3" });
            parameters.Add(new Parameter() { Name = PeakDetector, IsMovable = false, IsLock = true, IsActive = true, DisplayTotals = -1, Value = "" });

            // Each Id is set equal to its Name, so the constant strings identify a parameter by
            // either property.
            foreach (var param in parameters)
                param.Id = param.Name;
            var a = new SettingsSection() {
                Version = Version,
                Id = Id,
                Name = Id,
                IsActive = true,
                Parameters = parameters,
            };

            return a;
        }

        /// <summary>
        /// Builds the section as a per-peak table followed by the summary table from
        /// GetCalcPhthalides. Building it writes into the Doubles slots of peaks and of the
        /// chromatogram, so those values change as a side effect of rendering.
        /// </summary>
        public static ReportSection GetReportSection(PluginData data, SettingsSection section)
        {
            // раздел отчёта
            var reportSec = new ReportSection()
            {
                Name             = section.GetName(),
                IsNewPdfPage     = Process.ReportHelper.IsNewPage(section),
                SubSections      = new List<ReportSubSection>(),
            };

            // Flattens the peaks of every channel and wraps each with its channel and the
            // chromatogram. Sorting by apex time makes the rows follow peak order across all
            // channels rather than channel by channel.
            var peaks = from channel in data.Package.Chromatogram.Channels
                        from peak in channel.Peaks
                        select new CalcPhthalidesPeak(peak, channel, data.Package.Chromatogram)
                        into p
                        orderby p.Peak.Points.Top.Time
                        select p
                        ;

            var ts = new ReportSubSection()
            {
                Style = TableStyle.Gradient,
                Table = new ReportTable(),
            };
            // Column keys, in the order the cells are added to each row below; the row's eight
            // cells must stay in this order.
            ts.AddKeyAndSimpleHeader("Name",         Resources.CalcPhthalides_Name);
            ts.AddKeyAndSimpleHeader("Time",         Resources.CalcPhthalides_Time);
            ts.AddKeyAndSimpleHeader("Area",         Resources.CalcPhthalides_Calculation_Area);
            ts.AddKeyAndSimpleHeader("Height",       Resources.CalcPhthalides_Calculation_Height);
            ts.AddKeyAndSimpleHeader("MassG", Resources.CalcPhthalides_Doubles_Value0);
            ts.AddKeyAndSimpleHeader("MoleAmount", Resources.CalcPhthalides_Doubles_Value1);
            ts.AddKeyAndSimpleHeader("MoleFraction", Resources.CalcPhthalides_Doubles_Value2);
            ts.AddKeyAndSimpleHeader("Detector",     Resources.CalcPhthalides_Detector);

            var arr = peaks.ToArray();
            foreach (var peak in arr)
            {
                // Each listed peak expands to its parallel peaks. Sorting by chromatogram Number
                // reorders them, and because OrderBy is stable, ties keep the order
                // GetParallelPeaks gave.
                var parallels = GetParallelPeaks(peak.Peak, ChromatogramPurpose.Baseline);
                foreach (var parallel in parallels.OrderBy(p => p.Chromatogram.Number))
                {
                    // Tuples without a peak produce no row.
                    if (parallel.Peak != null)
                    {
                        // The components are looked up in the channel of the peak being listed.
                        var channel = parallel.Channel;
                        var sumCarbonOxides = Process.ReportHelper.GetValue<double>(section, SumCarbonOxides, 1.0);
                        // Scales the sample volume by 273 times the manual ambient pressure over
                        // (273 + manual temperature) times 101.3, then by sumCarbonOxides / 2240.
                        // Example: volume 1000, pressure 101.3, temperature 0 and sumCarbonOxides
                        // 1.0 give 1000 / 2240 ≈ 0.4464.
                        var gasVolume = data.Package.Chromatogram.Sample.Volume.Value * 273 * data.Package.Chromatogram.UserInfo.ManualAmbientPressure / ((273 + data.Package.Chromatogram.UserInfo.ManualAmbientTemperature) * 101.3) * sumCarbonOxides / 2240;
                        var mass = 0.0;
                        var peakconc = 0.0;

                        // First pass: for each component found in the channel, Value0 takes the
                        // concentration and Value1 takes concentration / MolarMass. The variable
                        // mass sums those Value1 amounts. Example: concentration 9.806 with molar
                        // mass 98.06 gives 0.1.
                        foreach (var component in components)
                        {
                            var comppeak = channel.Peaks.FirstOrDefault(p => p.Name == component.Name);
                            if (comppeak != null)
                            {
                                peakconc = (double)(comppeak.Calculation.Concentration.Value / component.MolarMass);
                                comppeak.Doubles.Value0 = comppeak.Calculation.Concentration.Value;
                                comppeak.Doubles.Value1 = peakconc;
                                mass += peakconc;
                            }
                        }
                        // This second pass needs the finished sum, so it cannot be merged into the
                        // first: Value2 = Value1 × 100 / (mass + gasVolume). With the figures
                        // above and one component present, 0.1 × 100 / (0.1 + 0.4464) ≈ 18.30.
                        foreach (var component in components)
                        {
                            var comppeak = channel.Peaks.FirstOrDefault(p => p.Name == component.Name);
                            if (comppeak != null)
                            {
                                comppeak.Doubles.Value2 = ((comppeak.Doubles.Value1*100) / (mass + gasVolume));
                            }
                        }

                        // The row reads the listed peak's own Doubles. The passes above fill them
                        // only if that peak is the first with a component's name in its channel;
                        // otherwise the cells show whatever those slots already hold.
                        var table = ts.Table;
                        var row = new Cells
                        {
                        new Cell(parallel.Peak.Name, "R"),
                        new Cell(parallel.Peak.Points.Top.Time, "F3"),
                        new Cell(parallel.Peak.Calculation.Area, "F3"),
                        new Cell(parallel.Peak.Calculation.Height, "F3"),
                        new Cell(parallel.Peak.Doubles.Value0, "F3"),
                        new Cell(parallel.Peak.Doubles.Value1, "F3"),
                        new Cell(parallel.Peak.Doubles.Value2, "F3"),
                        new Cell(parallel.Channel.Name, "R"),
                        };
                        table.Add(row);

                    }
                }

            }
            // The summary table is computed after the per-peak loop and does not read the per-peak
            // values.
            reportSec.AddSubSection(ts);
            var PhthalidesResult = GetCalcPhthalides(data, section);
            reportSec.SubSections.Add(GetSlaveTable(PhthalidesResult, data, section));
            return reportSec;
        }

        /// <summary>
        /// Returns the peak's parallel tuples, or an empty array when the peak is null, is not
        /// permanent, or has no owning channel or package. When chan and pack are given, the owner
        /// lookups are skipped.
        /// </summary>
        private static IEnumerable<PeakTuple> GetParallelPeaks(Peak peak, ChromatogramPurpose purpose, Channel chan = null, ChromatogramPackage pack = null)
        {
            if (peak == null || !peak.IsPermanent)
                return new PeakTuple[0];

            var channel = chan ?? ((IOwned)peak).FindOwner<Channel>();
            var package = pack ?? ((IOwned)peak).FindOwner<ChromatogramPackage>();
            if (package == null || channel == null)
                return new PeakTuple[0];

            // Puts tuples from the package's own chromatogram first (false sorts before true),
            // then those that have a peak, then the newest AnalyseDate first. ToArray fixes the
            // result so it is enumerated only once.
            return PeakTuple.ParallelPeaks(peak, channel, package, purpose)
                .OrderBy(a => !ReferenceEquals(a.Chromatogram, package.Chromatogram))
                .ThenBy(a => a.Peak == null)
                .ThenByDescending(a => a.Chromatogram.AnalyseDate)
                .ToArray();
        }

        /// <summary>
        /// Derives the summary figures from the section inputs and the chromatogram's sample
        /// volume, manual pressure and manual temperature. It stores four of them in the
        /// chromatogram's Doubles.Value0 to Value3.
        /// </summary>
        private static PhthalidesResult GetCalcPhthalides(PluginData data, SettingsSection section)
        {
            // 1. Расчет массы внутреннего стандарта Вi, выраженной в граммах
            var IstdVolume = Process.ReportHelper.GetValue(section, SpecialCalcPhthalides.IstdVolume, 1.0);
            var IstdMassConc = Process.ReportHelper.GetValue(section, SpecialCalcPhthalides.IstdMassConc, 1.0);
            // AmbientPressure is only passed into the result; the volume formula uses the
            // chromatogram's ManualAmbientPressure.
            var AmbientPressure = Process.ReportHelper.GetValue(section, SpecialCalcPhthalides.AmbientPressure, 1.0);


            // IstdMass is returned but not shown in the slave table.
            var IstdMass = IstdVolume * IstdMassConc; // внутр стандарт в граммах

            // 2.1 Расчет количества монооксида и диоксида углерода
            var SumCarbonOxides = Process.ReportHelper.GetValue(section, SpecialCalcPhthalides.SumCarbonOxides, 1.0);
            // Reduces the sample volume with 273 and 101.325 as reference values, using the manual
            // pressure and 273 + manual temperature.
            var Vg = data.Package.Chromatogram.Sample.Volume.Value * 273 * data.Package.Chromatogram.UserInfo.ManualAmbientPressure / ((273 + data.Package.Chromatogram.UserInfo.ManualAmbientTemperature) * 101.325); // объем (класс пробы) к нормальным условиям
            var AmountCarbonOxides = Vg * SumCarbonOxides / 2240;
            // The chromatogram's Value0 holds the carbon-oxide amount; Value1 to Value3 are filled
            // by the steps below.
            data.Package.Chromatogram.Doubles.Value0 = AmountCarbonOxides;

            // Both are fixed at 0, so AmountXilol reduces to AmountCarbonOxides / 8 and the mole
            // fraction to 12.5 whenever AmountCarbonOxides is non-zero. A zero amount gives NaN,
            // since 0/0 in double arithmetic is NaN.
            var Echromat = 0.000;
            var Axylene = 0.000;

            // 2.2 Точное значение количества орто-ксилола
            var AmountXilol = (AmountCarbonOxides - 4 * Echromat) / 8;
            data.Package.Chromatogram.Doubles.Value1 = AmountXilol;

            // 2.3 Расчет мольной доли орто-ксилола
            var AmountMoleOxylene = (data.Package.Chromatogram.Doubles.Value2 = (double)AmountXilol * 100 / (Axylene + AmountCarbonOxides));

            // 2.4 Расчет массовой концентрации орто-ксилола
            var MassOxylene = (data.Package.Chromatogram.Doubles.Value3 = (double)(Axylene + AmountCarbonOxides) * 106.2 * 1000 / Vg);

            // MassOxylene uses Vg as its divisor, so a zero sample volume makes it infinite or
            // NaN.
            return new PhthalidesResult()
            {
                AmountCarbonOxides = AmountCarbonOxides,
                AmountXilol = AmountXilol,
                AmountMoleOxylene = AmountMoleOxylene,
                MassOxylene = MassOxylene,
                IstdVolume = IstdVolume,
                IstdMassConc = IstdMassConc,
                SumCarbonOxides = SumCarbonOxides,
                AmbientPressure = AmbientPressure,
                IstdMass = IstdMass
            };
        }

        /// <summary>
        /// Renders the four computed amounts as parameter/value rows with fixed Russian labels and
        /// three decimals; the data and section arguments are not read.
        /// </summary>
        public static ReportSubSection GetSlaveTable(PhthalidesResult result, PluginData data, SettingsSection section)
        {
            var slaveTable = new ReportSubSection()
            {
                Style = TableStyle.Gradient,
                IsGroup = false,
                SimpleHeaders = new List<string>()
                {
                    Resources.CommonParameter,
                    Resources.CommonValue
                },
                Table = new ReportTable
                {
                    new Cells
                    {
                        new Cell("Количество суммы оксидов углерода (CO и CO₂), моль", "R"),
                        new Cell(result.AmountCarbonOxides, "F3")
                    },
                    new Cells
                    {
                        new Cell("Количество орто-ксилола, сгоревшее до оксидов углерода, моль", "R"),
                        new Cell(result.AmountXilol, "F3")
                    },
                    new Cells
                    {
                        new Cell("Мольная доля орто-ксилола, сгоревшая до оксидов углерода, %", "R"),
                        new Cell(result.AmountMoleOxylene, "F3")
                    },
                    new Cells
                    {
                        new Cell("Массовая концентрация орто-ксилола, г/м³", "R"),
                        new Cell(result.MassOxylene, "F3")
                    }
                }
            };

            return slaveTable;
        }
    }

    

    /// <summary>
    /// Name must equal a peak's Name exactly for the component to be picked up. A zero MolarMass
    /// would make Value1 infinite or NaN.
    /// </summary>
    public class Component
    {
        public string Name { get; set; }
        public double MolarMass { get; set; }
    }

    /// <summary>
    /// Carries both the section inputs and the derived amounts out of GetCalcPhthalides.
    /// </summary>
    public class PhthalidesResult
    {
        public double IstdVolume { get; set; }
        public double IstdMassConc { get; set; }
        public double SumCarbonOxides { get; set; }
        public double AmbientPressure { get; set; }
        public double IstdMass { get; set; }
        public double AmountCarbonOxides { get; set; }
        public double AmountXilol { get; set; }
        public double AmountMoleOxylene { get; set; }
        public double MassOxylene { get; set; }
    }

    /// <summary>
    /// Pairs a peak with its channel and chromatogram for the sorted query; GetReportSection reads
    /// only Peak from it.
    /// </summary>
    public class CalcPhthalidesPeak
    {
        public Peak Peak    { get; set; }
        public Channel Channel { get; set; }
        public Model.Chromatogram Chromatogram { get; set; }
        public CalcPhthalidesPeak(Peak peak, Channel channel, Model.Chromatogram chromatogram)
        {
            Peak    = peak;
            Channel = channel;
            Chromatogram = chromatogram;
        }
    }
}
