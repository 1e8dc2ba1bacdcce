/*
 * Recalculates a pyrolysis-gas analysis chromatogram. Permanent TCD peaks named in the configured
 * component list keep their concentrations, and the FID peaks share the rest of the 100% in
 * proportion to area times calibration factor. Each integrable peak's concentration is then
 * weighted by its per-peak density to get a mass concentration normalized to 100%. The mean
 * density is logged and stored as the PyrogasDensity entry of the ExtraParams table. InitSettings
 * registers the component-list setting and labels the density and mass-concentration columns that
 * Run reads and writes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Drawing;
using Welnovel.Analytic3.SourceProcess;
using Welnovel.Chromatogram.Model;
using System.Linq;
using System.Text.RegularExpressions;

namespace CalcPyrogas
{
    [PluginExport("Rennodex.Chromatogram.CalcPyrogas.Id")]
    public class CalcPyrogas: BaseProcess
    {
        /// <summary>
        /// Sets the process name, group and icon from resources.
        /// </summary>
        public CalcPyrogas()
            : base(Properties.Resources.ProcessName)
        {
            Group = Properties.Resources.ProcessGroup;
            Icon = Properties.Resources.Plugin_Icon;
        }

        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
        {
            // Only analysis chromatograms are recalculated; any other purpose leaves all peaks
            // unchanged.
            if (data.Package.Chromatogram.Purpose != ChromatogramPurpose.Analysis)
                return;

            var tcd = GetChannel(data, Properties.Resources.ChannelTcd);
            var fid = GetChannel(data, Properties.Resources.ChannelFid);
            // Lower-cased once so the match below ignores case; a name matches only as a whole
            // entry, not bordered by letters or digits, so "этан" does not match "метан".
            var componentNames = GetValue<string>(settings, "AbsCalibrationComponents", Properties.Resources.AbsCalibrationComponentsValue).ToLower();

            // Both channels are checked before any peak is changed, so a missing channel leaves
            // the chromatogram as it was.
            if (tcd == null)
                { log.Error(string.Format(Properties.Resources.ErrorNotChannel, Properties.Resources.ChannelTcd)); return; }
            if (fid == null)
                { log.Error(string.Format(Properties.Resources.ErrorNotChannel, Properties.Resources.ChannelFid)); return; }

            Extras extraParams;
            try
            {
                // An empty Extras is used both when the lookup throws and when the table is not an
                // Extras.
                extraParams = data.ObjectTables["ExtraParams"] as Extras ?? new Extras();
            }
            catch
            {
                extraParams = new Extras();
            }

            var sumAllComponents = 0.0;
            // Only permanent TCD peaks count toward the fixed share that the FID peaks must not
            // take.
            var components = tcd.Peaks.Where(p => p.IsPermanent);
            foreach (var peak in components)
            {
                if (Regex.IsMatch(componentNames,
                        @"(?<![\p{L}\p{N}])" + Regex.Escape(peak.Name.ToLower()) + @"(?![\p{L}\p{N}])"))
                    sumAllComponents += peak.Calculation.Concentration.Value;
            }

            // This sum must be complete before the next loop, because every FID concentration
            // divides by it.
            var normFactor = 0.0;
            foreach (Peak peak in fid.Peaks)
            {
                var calibrationFunction = peak.CalibrationFunc as TabularCalibrationFunction;
                if (calibrationFunction != null)
                {
                    var correctionFactor = calibrationFunction.K;
                    normFactor += peak.Calculation.Area * correctionFactor;
                }
            }

            foreach (Peak peak in fid.Peaks)
            {
                var calibrationFunction = peak.CalibrationFunc as TabularCalibrationFunction;
                if (calibrationFunction != null)
                {
                    var correctionFactor = calibrationFunction.K;
                    try
                    {
                        // Example: TCD sum 40 and FID peaks with area 10, K 2 and area 30, K 1
                        // give a normFactor of 50, so the concentrations are 20·60/50 = 24 and
                        // 30·60/50 = 36, which add up to 60 = 100 − 40.
                        peak.Calculation.Concentration.Value = peak.Calculation.Area * correctionFactor * (100 - sumAllComponents) / normFactor;
                    }
                    catch
                    {
                        log.Info(Properties.Resources.ErrorCalc);
                    }
                }
            }


            double massTotalConcentration = 0;

            foreach (Channel channel in data.Package.Chromatogram.Channels.Where(c => c.IsIntegrable))
            {
                foreach (Peak peak in channel.Peaks)
                {
                    // Doubles.Value1 is the column labelled as density in InitSettings, so Value0
                    // first holds the volume concentration times density.
                    peak.FormulaResult.Value0 = peak.Calculation.Concentration.Value * peak.Doubles.Value1;
                    massTotalConcentration += peak.FormulaResult.Value0;
                }
            }

            // Runs only after the total is complete. Example: 60% at 1.2 and 40% at 0.8 give 72 +
            // 32 = 104, so the mass concentrations are 69.2 and 30.8 and the density is 1.04.
            foreach (Channel channel in data.Package.Chromatogram.Channels.Where(c => c.IsIntegrable))
            {
                foreach (Peak peak in channel.Peaks)
                {
                    peak.FormulaResult.Value0 = peak.FormulaResult.Value0 * 100 / massTotalConcentration;
                }
            }

            var density = massTotalConcentration / 100;
            log.Info(Properties.Resources.Density + " = " + density.ToString("F3"));

            // Updating an existing entry in place keeps a single PyrogasDensity entry across
            // repeated runs. The table is passed to ToReport only when the entry is new.
            var densityParameter = extraParams.FirstOrDefault(e => e.Key == "PyrogasDensity");
            if (densityParameter == null)
            {
                extraParams.Add(new Extra()
                {
                    Key = "PyrogasDensity",
                    Name = Properties.Resources.Density,
                    Value = density
                });

                ToReport(data, "ExtraParams", extraParams);
            }
            else
                densityParameter.Value = density;
        }

        /// <summary>
        /// Registers the component list with its resource default under the same key that Run
        /// reads. It also names and shows the density input column and the mass-concentration
        /// output column.
        /// </summary>
        public void InitSettings(PluginData data, Extras settings)
        {
            SetDescription(settings, Properties.Resources.Description);
            AddValue<string>(settings, "AbsCalibrationComponents", Properties.Resources.AbsCalibrationComponents, Properties.Resources.AbsCalibrationComponentsValue);
            SetColumnName("Doubles.Value1", Properties.Resources.Density);
            SetColumnVisible("Doubles.Value1", true);
            SetColumnName("FormulaResult.Value0", Properties.Resources.ConcentrationMass);
            SetColumnVisible("FormulaResult.Value0", true);

        }
        public override void Init(PluginData data, Extras settings)
        {
            InitSettings(data, settings);
        }
    }
}
