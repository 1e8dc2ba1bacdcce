/*
 * Relabels the concentration units of peaks and sets the sample dilution from an ethanol
 * percentage. Init registers the setting keys with their defaults, adds the report template once
 * and shows the Sample.Dilution passport field. Run reads those same keys back, so key strings
 * must stay identical in both methods. Run sets Sample.Dilution from the settings and Clear resets
 * it to 1.0.
 */
using System;
using System.Linq;
using Welnovel.Analytic3.SourceProcess;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.CommonClasses;

namespace CalcAnhydrousAlcohol
{
    [PluginExport("Rennodex.Chromatogram.CalcAnhydrousAlcohol.Id")]
    public class Calc30536 : BaseProcess
    {
        /// <summary>
        /// One static instance is shared by every plugin object, so the Contains check in Init and
        /// the Remove call in Clear receive the same object that was added.
        /// </summary>
        private static readonly ReportTemplate ReportTemplate = 
            new ReportTemplate(Properties.Resources.ReportName, Properties.Resources.ReportTemplate);

        public Calc30536()
            : base(Properties.Resources.ProcessName)
        {
            Order = -150;
            Use = PluginUse.Both;
            Icon = Properties.Resources.Plugin_Icon;
            Group = Properties.Resources.ProcessGroup;
        }

        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
        {
			// The cast truncates, so any value from just above -1 to just below 1 (for example
			// 0.5) counts as zero. In that case the run logs the message and stops before any unit
			// or the dilution changes, which also keeps the division below from getting zero.
			if ((int)GetValue(settings,"EthanolPersent",40.0) == 0)
            {
                log.Info(Properties.Resources.EthanolPersentError);
                return;
            }

            var isCalcDilution = GetValue(settings, "IsCalcDilution",true);
            // The flag chooses which group of setting keys supplies all three units.
            var unit = isCalcDilution ? GetValue(settings, "UnitWithAbsAlcohol", Properties.Resources.DefaultUnit)
                : GetValue(settings, "UnitWithoutAbsAlcohol", Properties.Resources.DefaultUnit);

            var unitMethanol = isCalcDilution ? GetValue(settings, "UnitMethanolWithAbsAlcohol", Properties.Resources.DefaultUnitMethanol)
                : GetValue(settings, "UnitMethanolWithoutAbsAlcohol", Properties.Resources.DefaultUnitMethanol);

            var unitEthanol = isCalcDilution ? GetValue(settings, "UnitEthanolWithAbsAlcohol", Properties.Resources.DefaultUnitMethanol)
                : GetValue(settings, "UnitEthanolWithoutAbsAlcohol", Properties.Resources.DefaultUnitMethanol);

            var channels = data.Package.Chromatogram.Channels.Where(c => c.IsIntegrable);
            foreach (var channel in channels)
            {
                
                // Only permanent peaks on integrable channels are relabelled; other peaks keep
                // their units.
                var permanentPeaks = channel.Peaks.Where(p => p.IsPermanent);
                
                foreach (var peak in permanentPeaks)
                {
                    // The peak name is lowercased and then compared exactly to the resource text.
                    // A peak that matches neither name gets the general unit.
                    if (peak.Name.ToLower() == Properties.Resources.Methanol)
                        {
                            peak.Concentration.Unit = unitMethanol;
                        }
						else if (peak.Name.ToLower() == Properties.Resources.Ethanol)
                        {
                            peak.Concentration.Unit = unitEthanol;
                        }
                    else
                    {
                        peak.Concentration.Unit = unit;
                    }
                }
            }
			
            // The untruncated setting is read again here: 40 gives 100 / 40 = 2.5. When the flag
            // is off, the dilution is 1.0.
            data.Package.Chromatogram.Sample.Dilution = isCalcDilution? 100.0 / GetValue(settings, "EthanolPersent", 40.0): 1.0;
			
        }



        public override void Init(PluginData data, Extras settings)
        {
            SetDescription(settings, Properties.Resources.Description);
            AddValue(settings, "EthanolPersent", Properties.Resources.EthanolPersent, 40.0);
            AddValue(settings, "IsCalcDilution", Properties.Resources.CalcDilution, true);

            AddValue(settings, "UnitMethanolWithAbsAlcohol", Properties.Resources.UnitMethanolWithAbsAlcohol, Properties.Resources.DefaultUnitMethanol);
            AddValue(settings, "UnitMethanolWithoutAbsAlcohol", Properties.Resources.UnitMethanolWithoutAbsAlcohol, Properties.Resources.DefaultUnitMethanol);
            AddValue(settings, "UnitEthanolWithAbsAlcohol", Properties.Resources.UnitEthanolWithAbsAlcohol, Properties.Resources.DefaultUnitMethanol);
            AddValue(settings, "UnitEthanolWithoutAbsAlcohol", Properties.Resources.UnitEthanolWithoutAbsAlcohol, Properties.Resources.DefaultUnitMethanol);

            AddValue(settings, "UnitWithoutAbsAlcohol", Properties.Resources.UnitWithoutAbsAlcohol, Properties.Resources.DefaultUnit);
            AddValue(settings, "UnitWithAbsAlcohol", Properties.Resources.UnitWithAbsAlcohol, Properties.Resources.DefaultUnit);

            // Guards against adding the template twice when Init runs more than once.
            if (!data.ReportTemplates.Contains(ReportTemplate))
            {
                data.ReportTemplates.Add(ReportTemplate);
            }

            // If no passport field has this path, nothing is made visible.
            var field = Storage.ProjectSettings.PassportFields.Fields.FirstOrDefault(f => f.FullPath == "Sample.Dilution");
            if (field != null)
            {
                field.IsVisible = true;
            }
        }

        public override void Clear(PluginData data)
        {
            data.ReportTemplates.Remove(ReportTemplate);
            // Returns the dilution to the same neutral value Run uses when the flag is off.
            data.Package.Chromatogram.Sample.Dilution = 1.0;
        }
    }
}
