/*
 * Converts each peak's concentration between mass and volume form using a sample density and a
 * per-peak density, then optionally rescales both results to a percentage of each channel's total.
 * Init registers the density, unit and normalization settings through InitSettings and labels the
 * result columns. Run reads those values back and writes mass to FormulaResult.Value0 and volume
 * to FormulaResult.Value1 for each peak. Normalization runs as a second pass, after every channel
 * has been converted.
 */
using System;
using System.ComponentModel;
using System.Linq;
using CalcMassVolume.Properties;
using Welnovel.Analytic3.SourceProcess;
using Welnovel.Chromatogram.Model;

namespace CalcMassVolume
{
    [PluginExport("Rennodex.Chromatogram.CalcMassVolume.Id")]
    public class CalcMassVolume : BaseProcess, IPluginInfo, IPluginMetadata, IPluginInitSettings
    {
        [TypeConverter(typeof(ResourceEnumConverter))]
        public enum Dimension
        {
            Vol,
            Mass,
        }

        PluginUse IPluginInfo.Use
        {
            get { return PluginUse.Calculation; }
        }

        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
        {
            // Density is read from the sample data, not the plugin settings; a zero, negative or
            // NaN density ends the run before any peak is changed.
            var density = GetValue(data, "Density", 0.0);
            if (density < double.Epsilon || double.IsNaN(density))
            {
                log.Info(Resources.LogDensityNotSet);
                return;
            }
            var sumConcentration = 0.0;
            var sumConcentrationVol = 0.0;
            foreach (var channel in data.Package.Chromatogram.Channels)
            {
                // Only peaks with Points are converted; other peaks keep whatever FormulaResult
                // values they already had.
                foreach (var peak in channel.Peaks.Where(p => p.Points != null))
                {
                    var concentration = 0.0;
                    var concentrationVol = 0.0;

                    if (GetValue(settings, "UnitsDimension", Dimension.Mass) == Dimension.Mass)
                    {
                        concentration = peak.Calculation.Concentration.Value;
                        // In mass mode the stored concentration is a mass, and volume = sample
                        // density × mass / peak density (Doubles.Value1), e.g. 720 × 10 / 800 = 9.
                        concentrationVol = (GetValue(data, "Density", 0.0)*peak.Calculation.Concentration.Value/peak.Doubles.Value1);
                    }
                    if (GetValue(settings, "UnitsDimension", Dimension.Vol) == Dimension.Vol)
                    {
                        concentrationVol = peak.Calculation.Concentration.Value;
                        // Volume mode inverts the same ratio, e.g. 9 × 800 / 720 = 10.
                        concentration = (peak.Calculation.Concentration.Value * peak.Doubles.Value1 / GetValue(data, "Density", 0.0));
                    }
                    peak.FormulaResult.Value0 = concentration;
                    peak.FormulaResult.Value1 = concentrationVol;
                }
                // These sums are reassigned per channel; normalization recomputes each channel's
                // totals before scaling its peaks.
                sumConcentration = channel.Peaks.Sum(p => p.FormulaResult.Value0);
                sumConcentrationVol = channel.Peaks.Sum(p => p.FormulaResult.Value1);
            }
            // Normalization stays on unless the setting is false; when it is off, the converted
            // values are left as they are.
            if (!GetValue(settings, "IsNormalization", true)) return;
            foreach (var channel in data.Package.Chromatogram.Channels)
            {
                // The sums cover every peak in the channel, but only peaks with Points are
                // rescaled.
                sumConcentration = channel.Peaks.Sum(p => p.FormulaResult.Value0);
                sumConcentrationVol = channel.Peaks.Sum(p => p.FormulaResult.Value1);
                foreach (var peak in channel.Peaks.Where(p => p.Points != null))
                {
                    // Each value becomes a percentage of its channel total, e.g. 2 and 6 become 25
                    // and 75.
                    peak.FormulaResult.Value0 = peak.FormulaResult.Value0*100/sumConcentration;
                    peak.FormulaResult.Value1 = peak.FormulaResult.Value1*100/sumConcentrationVol;
                }
            }
        }

        public void InitSettings(PluginData data, Extras settings)
        {
            this.SetDescription(settings, Resources.Description);

            // Density has a default of 720 and is stored in the sample data, while the unit choice
            // and normalization flag are stored in the plugin settings.
            this.AddValue(data, "Density", Resources.SampleDensity, 720.0);
            this.AddValue(settings, "UnitsDimension", Resources.UnitsDimension, Dimension.Mass);
            this.AddValue(settings, "IsNormalization", Resources.Normalization, true);
        }

        public override void Init(PluginData data, Extras settings)
        {
            InitSettings(data, settings);
            // Shows the per-peak density and both results as visible table columns.
            this.SetColumnName("Doubles.Value1", Resources.Density);
            this.SetColumnVisible("Doubles.Value1", true);

            this.SetColumnName("FormulaResult.Value0", Resources.ConcentrationMass);
            this.SetColumnVisible("FormulaResult.Value0", true);

            this.SetColumnName("FormulaResult.Value1", Resources.ConcentrationVolume);
            this.SetColumnVisible("FormulaResult.Value1", true);
        }

        public CalcMassVolume() : base(Resources.ProcessName)
        {
            Icon = Resources.Plugin_Icon;
            Group = Resources.ProcessGroup;
        }
    }
}
