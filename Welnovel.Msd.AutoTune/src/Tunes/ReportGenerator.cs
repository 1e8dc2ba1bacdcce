/*
 * Builds a tune report as an XPS document from a template. Generate creates a temp directory and
 * constructs an instance from the queue state, the report centroids and the report data. It then
 * clones the repeating template blocks and fills the named placeholders. OnCloneTemplates expands
 * blocks once per report mass or tune interval, recursing for nested tables. OnReplaceFragments
 * and the two static per-item replacers turn each placeholder id into text, using the fragment
 * value as a format string or a chart size. Charts are saved as bitmaps in the temp directory,
 * their paths are substituted into the document, and the directory is deleted afterwards.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Msd.AutoTune.Helpers;
using Welnovel.Msd.AutoTune.Properties;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.UI.Chart;
using Welnovel.UI.Chart.Helpers;
#endregion

namespace Welnovel.Msd.AutoTune.Tunes
{
    class ReportGenerator
    {
        const string Bmp = ".bmp";

        /// <summary>
        /// Owned by Generate, which creates it before construction and deletes it in its finally
        /// block, so chart paths point at files that exist only during generation.
        /// </summary>
        readonly DirectoryInfo _temp;
        readonly Communication.Msd _msd;
        readonly Tune _tune;
        /// <summary>
        /// Centroids of the report's built scan, passed in as an array by Generate.
        /// </summary>
        readonly Centroid[] _centroids;
        readonly ReportData _data;

        /// <summary>
        /// Returns a new chart on every read, so each image starts from the same style: no border,
        /// horizontal decimated labels, a hidden Y axis and an X axis that is not clipped.
        /// </summary>
        static PointsChart Chart {
            get {
                var chart = new PointsChart {
                    BorderThickness = new Thickness(),
                    Plot = {
                        LabelsOrientation = Orientation.Horizontal,
                        UseLabelsDecimator = true,
                    },
                };

                chart.AxisX.ClipToBounds = false;
                chart.AxisY.Visibility = Visibility.Hidden;

                return chart;
            }
        }

        /// <summary>
        /// Draws one mass's built scan with its peak information as the header and returns the
        /// saved bitmap path. The file is named after the mass rounded to whole units, for example
        /// 69.0 gives Mass69.bmp. Returns null when the mass has no built scan.
        /// </summary>
        string GenerateChart(ReportMass mass, Size size) {
            var scan = mass.ScanBuilded;

            if (scan == null)
                return null;

            var chart = Chart;
            var plot = chart.Plot;

            plot.Padding = new Thickness();
            plot.Draw(scan);
            plot.Header.Text = scan.CalcPeakInfo().ToString(false);

            var path = Path.Combine(_temp.FullName, "Mass" + mass.Mass.ToString("F0") + Bmp);

            // Resize before saving, so the bitmap has the size parsed from the template fragment.
            chart.Resize(size);
            chart.SaveAsImage(path);

            return path;
        }
        /// <summary>
        /// Plots centroids as sticks scaled so the tallest is 100. Only sticks above 0.5 get a
        /// label, and each stick's weight is its scaled value. For example, values 200 and 50
        /// become 100 and 25, labelled "100" and "25". A chart is saved even when there are no
        /// centroids, so the placeholder still receives a path.
        /// </summary>
        string GenerateChart(Centroid[] centroids, Size size) {
            var chart = Chart;

            // Max throws on an empty sequence, so scaling runs only when centroids exist.
            if (centroids.Length > 0) {
                var max = centroids.Max(centroid => centroid.Value);
                var points = centroids.Select(centroid => new { centroid, value = centroid.Value * 100 / max }).Select(c => new LabeledPoint(c.centroid.Mass, c.value, c.value > 0.5 ? c.value.ToString("F0") : null) { Weight = c.value });
                var plot = chart.Plot;

                plot.Padding = new Thickness(1, 0, 1, 0);
                plot.AddSpectrum(points, Colors.Black);
            }

            var path = Path.Combine(_temp.FullName, "Centroids" + Bmp);

            chart.Resize(size);
            chart.SaveAsImage(path);

            return path;
        }
        /// <summary>
        /// Callback for XpsReport.CloneTemplates that yields one filled copy of a repeating block
        /// per item. MassChart and MassRow repeat per report mass, and MassCell and CoeffCell
        /// repeat per tune interval. Unknown ids yield nothing, and so does IonRatioTable when the
        /// tune has no intervals.
        /// </summary>
        IEnumerable<string> OnCloneTemplates(XpsReportFragment fragment) {
            if (fragment.Id == "MassChart") {
                foreach (var mass in _data.Masses) {
                    // A per-iteration copy keeps each replacement lambda bound to its own mass,
                    // whatever foreach capture rules apply.
                    var local = mass;
                    
                    // Each chart fragment inside the block is replaced by a bitmap path, with the
                    // chart size read from the fragment value.
                    yield return XpsReport.ReplaceFragments(fragment.Value, f => GenerateChart(local, XpsReport.ParseSize(f.Value)));
                }
            } else if (fragment.Id == "MassRow") {
                foreach (var mass in _data.Masses) {
                    var local = mass;

                    yield return XpsReport.ReplaceFragments(fragment.Value, f => OnReplaceMassFragments(f, local));
                }
            } else if (fragment.Id == "IonRatioTable" && _tune.Intervals.Length > 0) {
                // Cloning the table content passes this same method as the callback, so repeating
                // blocks nested inside the table are expanded by the cases here.
                yield return XpsReport.CloneTemplates(fragment.Value, OnCloneTemplates);
            } else if (fragment.Id == "MassCell") {
                foreach (var interval in _tune.Intervals) {
                    var local = interval;

                    yield return XpsReport.ReplaceFragments(fragment.Value, f => OnReplaceIntervalFragments(f, local));
                }
            } else if (fragment.Id == "CoeffCell") {
                foreach (var interval in _tune.Intervals) {
                    var local = interval;

                    yield return XpsReport.ReplaceFragments(fragment.Value, f => OnReplaceIntervalFragments(f, local));
                }
            }
        }
        /// <summary>
        /// Fills the top-level placeholders once cloning is done. The fragment value is a format
        /// string for numbers and dates, or a size for the centroid chart, and unknown ids become
        /// empty text.
        /// </summary>
        string OnReplaceFragments(XpsReportFragment fragment) {
            switch (fragment.Id) {
                case "SerialId": {
                        return _msd.Connection.Identify.SerialId;
                    }

                case "DateTime": {
                        return DateTime.Now.ToString(fragment.Value);
                    }

                case "CentroidsChart": {
                        return GenerateChart(_centroids, XpsReport.ParseSize(fragment.Value));
                    }

                case "Leak": {
                        // Leak is nullable, so a missing measurement leaves the cell blank.
                        if (_data.Leak == null)
                            return string.Empty;

                        return _data.Leak.Value.ToString(fragment.Value);
                    }
                case "ForePressure": {
                        return _msd.Diagnostic.Voltages.CgOutFb.ToString(fragment.Value);
                    }

                case "DeepVacuum": {
                        // Left blank unless IgVacOk is set, whereas ForePressure above is always
                        // printed.
                        if (!_msd.Diagnostic.Vacuum.State.HasFlag(DiagnosticReadableVacuumState.IgVacOk))
                            return string.Empty;

                        return _msd.Diagnostic.Voltages.IgOutFb.ToString(fragment.Value);
                    }

                case "CathodeNumber": {
                        if (!_msd.Connection.Configuration.Params.HasFlag(ConfigurationParams.Fil2))
                            return "1";

                        return "2";
                    }

                case "IonizationType": {
                        // Only 'C' reports chemical ionization; any other character, including the
                        // default '\0', reports electron ionization.
                        if (_tune.IonizationType != 'C')
                            return Resources.ReportTune_ElectronIonization;

                        return Resources.ReportTune_ChemicalIonization;
                    }

                case "IonizationPolarity": {
                        // Zero is shown as positive polarity.
                        if (_tune.IonizationPolarity < 0)
                            return "-";

                        return "+";
                    }

                case "RodsPolarity": {
                        if (!_msd.Connection.Configuration.Params.HasFlag(ConfigurationParams.RodInv))
                            return "+";

                        return "-";
                    }

                case "GeneratorFrequency": {
                        return _msd.Connection.Configuration.Frequency.ToString(fragment.Value);
                    }

                case "RfAmplitudeFactor": {
                        return _msd.Connection.Configuration.DcRfRatio.ToString(fragment.Value);
                    }

                case "IonSourceTemperature": {
                        return _tune.IonSourceTemperature.ToString(fragment.Value);
                    }

                case "TransferLineTemperature": {
                        return _tune.TransferLineTemperature.ToString(fragment.Value);
                    }

                case "RfDetectorTemperature": {
                        return _tune.RfDetectorTemperature.ToString(fragment.Value);
                    }

                case "DetectorGain": {
                        return _tune.DetectorGain.ToString(fragment.Value);
                    }

                case "MultiplierVoltage": {
                        // Derived from the tune through CalcMultiplierVoltage rather than read
                        // from a stored field.
                        return _tune.CalcMultiplierVoltage().ToString(fragment.Value);
                    }

                case "BenderVoltage": {
                        return _msd.Diagnostic.Voltages.BenderRb.ToString(fragment.Value);
                    }

                case "ElectronEnergy": {
                        return _tune.ElectronEnergy.ToString(fragment.Value);
                    }

                case "EmissionCurrent": {
                        return _tune.EmissionCurrent.ToString(fragment.Value);
                    }

                case "ElectronLensVoltage": {
                        return _tune.ElectronLensVoltage.ToString(fragment.Value);
                    }

                case "Lens1Voltage": {
                        return _tune.Lens1Voltage.ToString(fragment.Value);
                    }

                case "Lens2Voltage": {
                        return _tune.Lens2Voltage.ToString(fragment.Value);
                    }

                case "Lens3Voltage": {
                        return _tune.Lens3Voltage.ToString(fragment.Value);
                    }

                case "PrefilterOffset": {
                        return _tune.PrefilterOffset.ToString(fragment.Value);
                    }

                case "IonOffsetMin": {
                        return _tune.IonOffsetMin.ToString(fragment.Value);
                    }

                case "IonOffsetMax": {
                        return _tune.IonOffsetMax.ToString(fragment.Value);
                    }

                case "ResolutionSlope": {
                        return _tune.ResolutionSlope.ToString(fragment.Value);
                    }

                case "SlowResolutionIntercept": {
                        return _tune.SlowResolutionIntercept.ToString(fragment.Value);
                    }

                case "FastResolutionIntercept": {
                        return _tune.FastResolutionIntercept.ToString(fragment.Value);
                    }

                case "MassSlope": {
                        return _tune.MassSlope.ToString(fragment.Value);
                    }

                case "SlowMassIntercept": {
                        return _tune.SlowMassIntercept.ToString(fragment.Value);
                    }

                case "FastMassIntercept": {
                        return _tune.FastMassIntercept.ToString(fragment.Value);
                    }

                case "SlowScanRate": {
                        return _tune.SlowScanRate.ToString(fragment.Value);
                    }

                case "FastScanRate": {
                        return _tune.FastScanRate.ToString(fragment.Value);
                    }

                default: {
                        return string.Empty;
                    }
            }
        }
        /// <summary>
        /// Fills placeholders inside one MassRow copy. The Iso ids read from the mass's Isotope
        /// entry instead of the mass itself.
        /// </summary>
        static string OnReplaceMassFragments(XpsReportFragment fragment, ReportMass mass) {
            switch (fragment.Id) {
                case "Mass": {
                        return mass.Mass.ToString(fragment.Value);
                    }

                case "AbsIntensity": {
                        return mass.AbsIntensity.ToString(fragment.Value);
                    }
                case "RelIntensity": {
                        return mass.RelIntensity.ToString(fragment.Value);
                    }
                case "IsoMass": {
                        return mass.Isotope.Mass.ToString(fragment.Value);
                    }

                case "IsoAbsIntensity": {
                        return mass.Isotope.AbsIntensity.ToString(fragment.Value);
                    }

                case "IsoRelIntensity": {
                        return mass.Isotope.RelIntensity.ToString(fragment.Value);
                    }

                default: {
                        return string.Empty;
                    }
            }
        }
        /// <summary>
        /// Shared by the MassCell and CoeffCell blocks, so either block can show the interval mass,
        /// the coefficient or both.
        /// </summary>
        static string OnReplaceIntervalFragments(XpsReportFragment fragment, TuneInterval interval) {
            switch (fragment.Id) {
                case "Mass": {
                        return interval.Mass.ToString(fragment.Value);
                    }
                case "Coeff": {
                        return interval.Coeff.ToString(fragment.Value);
                    }

                default: {
                        return string.Empty;
                    }
            }
        }

        /// <summary>
        /// Writes the report to a path that ReportStorage derives from the instrument serial id,
        /// returns that path, and opens the document when the queue state is interactive.
        /// </summary>
        public static string Generate(ReportTune report, QueueState state) {
            var path = ReportStorage.GenerateReportPath(state.Msd.Connection.Identify.SerialId, "Tune");
            // Declared outside the try block so finally can delete whatever was created. It stays
            // null only when creating the directory failed.
            DirectoryInfo temp = null;

            try {
                temp = XpsReport.CreateTempDirectory();

                var cultureWrapper = new CultureWrapper(null);

                // Chart rendering and document writing run inside cultureWrapper.Invoke, on the
                // thread that XpsReport.ThreadSta runs them on.
                XpsReport.ThreadSta(() => cultureWrapper.Invoke(() => {
                                                                        // A report without a built scan falls back to new
                                                                        // ScanBuilded(0, 0), so Centroids is read from an
                                                                        // object rather than from null.
                                                                        var generator = new ReportGenerator(state, (report.ScanBuilded ?? new ScanBuilded(0, 0)).Centroids.ToArray(), report.Data, temp);

                                                                        // Cloning runs first, so the per-mass and
                                                                        // per-interval blocks exist before
                                                                        // OnReplaceFragments fills the remaining top-level
                                                                        // placeholders. The package callback then stores the
                                                                        // report data and the tune as XML sources inside the
                                                                        // document.
                                                                        XpsReport.WriteXps(XpsReport.ReplaceFragments(XpsReport.CloneTemplates(ReportStorage.TuneTemplateContents, generator.OnCloneTemplates), generator.OnReplaceFragments), path, package => {
                                                                                                                                                                                                                                        Serializer.SerializeToXml(report.Data, package.CreateStream("Sources\\Report.xml", CompressionOption.Normal));
                                                                                                                                                                                                                                        Serializer.SerializeToXml(state.Tune, package.CreateStream("Sources\\Tune.xml", CompressionOption.Normal));
                                                                                                                                                                                                                                    });
                                                                    }));
            } finally {
                // A failed delete is only logged, so cleanup never replaces the result or an
                // exception thrown in the try block.
                if (temp != null)
                    try {
                        temp.Delete(true);
                    } catch (Exception e) {
                        Log.Instance.Error(e);
                    }
            }

            // Reached only when generation did not throw.
            if (state.IsInteractive)
                XpsReport.ShowXps(path);

            return path;
        }

        /// <summary>
        /// Private, so instances come only from Generate, which supplies and later deletes the temp
        /// directory.
        /// </summary>
        ReportGenerator(QueueState state, Centroid[] centroids, ReportData data, DirectoryInfo temp) {
            _msd = state.Msd;
            _tune = state.Tune;
            _centroids = centroids;
            _data = data;
            _temp = temp;
        }
    }
}
