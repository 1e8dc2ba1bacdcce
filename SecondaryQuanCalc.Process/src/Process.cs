/*
 * Runs a quantitation pass with the calibration type forced to external standard, while keeping
 * the concentration and accuracy results that permanent peaks already had. Run snapshots those
 * values, switches the calibration type, runs QuantitationProcess, writes the snapshots back by
 * channel and peak name, then restores the type. Init only sets the plugin's description.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Welnovel.Analytic3.SourceProcess;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Quantitation.Process;
using SecondaryQuanCalc.Properties;

namespace SecondaryQuanCalc
{
    [PluginExport("Rennodex.Chromatogram.SecondaryQuanCalc.Id")]
    public class SecondaryQuanCalc : BaseProcess, IPluginInitSettings
    {
        public const string id = "Rennodex.Chromatogram.SecondaryQuanCalc.Process";

        public SecondaryQuanCalc()
            : base(Resources.ProcessName)
        {
            Use = PluginUse.Processor;
            Icon = Resources.Plugin_Icon;
            Group = Resources.ProcessGroup;
            Id = id;
        }

        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
        {
            // Snapshots are keyed by channel and peak name, so they can be matched again after the
            // quantitation pass.
            List<PeakConcSaved> peakConcList = new List<PeakConcSaved>();
            foreach (Channel channel in  data.Package.Chromatogram.Channels.Where(c => c.IsIntegrable).ToList())
            {
                foreach (Peak peak in channel.Peaks.Where(p => p.IsPermanent).ToList())
                {
                    // Only peaks with a positive concentration are saved; peaks at zero or below
                    // keep whatever the new pass computes.
                    if (peak.Calculation.Concentration.Value > 0)
                    {
                        peakConcList.Add(new PeakConcSaved()
                        {
                            ChannelName = channel.Name,
                            PeakName = peak.Name,
                            Concentration = peak.Calculation.Concentration,
                            Concentration2 = ((PeakCalculation)peak.Calculation2).Concentration,
                            Accuracy = peak.Calculation.Accuracy,
                            AccuracyPercent = peak.Calculation.AccuracyPercent
                        });
                    }
                }
            }
            QuantitationProcess quanCalc = new QuantitationProcess();
            CalibrationType calType = data.Package.Chromatogram.ProcessCalibration.Type;
            // The original type is held in calType so it can be put back at the end.
            data.Package.Chromatogram.ProcessCalibration.Type = CalibrationType.ExternalStandard;
            ((IProcessPlugin)quanCalc).Run(data, settings, log, new ParallelOptions() );
            foreach (var peakConc in peakConcList)
            {
                // Lookup covers every channel, not only integrable ones; if names repeat, only the
                // first match gets the saved values.
                Channel channel = data.Package.Chromatogram.Channels.FirstOrDefault(c => c.Name == peakConc.ChannelName);
                if (channel != null)
                {
                    Peak peak = channel.Peaks.FirstOrDefault(p => p.Name == peakConc.PeakName);
                    if (peak != null)
                    {
                        // Overwrites the new pass's primary and secondary concentrations and
                        // accuracy, so saved peaks end up with their earlier results.
                        peak.Calculation.Concentration = peakConc.Concentration;
                        ((PeakCalculation)peak.Calculation2).Concentration = peakConc.Concentration2;
                        peak.Calculation.Accuracy = peakConc.Accuracy;
                        peak.Calculation.AccuracyPercent = peakConc.AccuracyPercent;
                    }
                }
            }
            // Restores the user's calibration type for any later processing.
            data.Package.Chromatogram.ProcessCalibration.Type = calType;

        }

        public void InitSettings(PluginData data, Extras settings)
        {
            SetDescription(settings, Resources.Description);
        }

        public override void Init(PluginData data, Extras settings)
        {
            InitSettings(data, settings);
        }
    }

    /// <summary>
    /// Holds one peak's results between the snapshot and the restore.
    /// </summary>
    public class PeakConcSaved
    {
        public string ChannelName { get; set; }
        public string PeakName { get; set; }
        public DeltaValue Concentration { get; set; }
        public DeltaValue Concentration2 { get; set; }
        public double Accuracy { get; set; }
        public double AccuracyPercent { get; set; }
    }
}
