/*
 * Turns peak concentrations from one chromatogram channel into amounts, mole percentages and
 * chromatogram-wide totals. Run checks ambient conditions and sets the internal standard's
 * concentration from user values. It then runs QuantitationProcess and divides each listed
 * component's calculated concentration by its molar mass. Carbon oxides, derived from gas volume,
 * are added into the mole balance. Init registers the user values, result columns and report
 * templates that Run and the reports depend on, and Clear removes those templates again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Quantitation.Process;
using Welnovel.Analytic3.SourceProcess;

namespace CalcPhthalides
{
    public class CalcPhthalides : BaseProcess
    {
        public const string ID = "Rennodex.Chromatogram.CalcPhthalides.Id";

        public CalcPhthalides()
            : base(Properties.Resources.ProcessName)
        {
            Order = -150;
            Id = ID;
            Use = PluginUse.Source;
            Icon = Properties.Resources.Plugin_Icon;
            Group = Properties.Resources.ProcessGroup;
        }

        /// <summary>
        /// Components whose peaks Run looks up by name; the name is the localized resource string,
        /// so peak names must match the current culture's text.
        /// </summary>
        List<Component> _components = new List<Component>()
        {
            new Component() { Name = Properties.Resources.CalcPhthalides__components_Малеиновый_ангидрид, MolarMass = 98.06 },
            new Component() { Name = Properties.Resources.CalcPhthalides__components_Орто_ксилол, MolarMass = 106.17 },
            new Component() { Name = Properties.Resources.CalcPhthalides__components_Цитраконовый_ангидрид, MolarMass = 112.08 },
            new Component() { Name = Properties.Resources.CalcPhthalides__components_Ортотолуиловый_альдегид, MolarMass = 120.08 },
            new Component() { Name = Properties.Resources.CalcPhthalides__components_Бензойная_кислота, MolarMass = 122.12 },
            new Component() { Name = Properties.Resources.CalcPhthalides__components_Фталевый_ангидрид, MolarMass = 148.12 },
            new Component() { Name = Properties.Resources.CalcPhthalides__components_Фталид, MolarMass = 134.13 }
        };

        protected override void Run(PluginData data,
            Extras settings, ILog log, Action checkChancel)
        {
            // Both values must be positive; they feed the gas-volume correction below.
            if (data.Package.Chromatogram.UserInfo.ManualAmbientPressure <= 0
                || data.Package.Chromatogram.UserInfo.ManualAmbientTemperature <= 0)
            {
                log.Error(Properties.Resources.CalcPhthalides_Run_Не_задано_давление_окружающей_среды, null);
                return;
            }

            // Keys must match those registered in Init; each defaults to 1.
            double IstdVolume = GetValue<double>(data, "IstdVolume", 1);
            double IstdMassConc = GetValue<double>(data, "IstdMassConc", 1);

            // Example: volume 2 and mass concentration 0.5 give 1.
            double IstdMass = IstdVolume * IstdMassConc;

            // Takes the first integrable channel that has peaks; without one, Run stops with no
            // log entry.
            var channel = data.Package.Chromatogram.Channels.FirstOrDefault(c => c.IsIntegrable && c.Peaks.Count > 0);
            if (channel == null)
                return;

            // The internal standard is the first peak whose Standard is null or empty.
            var istd = channel.Peaks.FirstOrDefault(p => string.IsNullOrEmpty(p.Standard));
            if (istd == null)
            {
                log.Error(string.Format(Properties.Resources.CalcPhthalides_Run_Не_найден_внутренний_стандарт, channel.Name), null);
                return;
            }
            // Set on the peak before QuantitationProcess runs on the same data.
            istd.Concentration.Value = IstdMass;

            Welnovel.Chromatogram.Quantitation.Process.QuantitationProcess qa = new Welnovel.Chromatogram.Quantitation.Process.QuantitationProcess();
            ((IProcessPlugin)qa).Run(data, settings, log, new ParallelOptions());
            // Copies the standard's calculated concentration into the Doubles.Value0 column that
            // Init makes visible.
            istd.Doubles.Value0 = istd.Calculation.Concentration.Value;

            double SumCarbonOxides = GetValue<double>(data, "SumCarbonOxides", 1);

            // Scales sample volume to 273 and 101.3; volume 10, pressure 101.3, temperature 27
            // gives 10 × 273 / 300 = 9.1.
            double V_gas = data.Package.Chromatogram.Sample.Volume.Value * 273 * data.Package.Chromatogram.UserInfo.ManualAmbientPressure / ((273 + data.Package.Chromatogram.UserInfo.ManualAmbientTemperature) * 101.3);
            // Example: V_gas 22.4 and sum 10 give 22.4 × 10 / 2240 = 0.1.
            double mmol_CarbonOxides = V_gas * SumCarbonOxides / 2240;
            data.Package.Chromatogram.Doubles.Value0 = mmol_CarbonOxides;
            double mmol_MaleicAnhydride = 0;
            double total = 0;

            foreach (var component in _components)
            {
                // A missing component logs an error and ends Run, leaving values already written
                // for earlier components in place.
                var peak = channel.Peaks.FirstOrDefault(p => p.Name == component.Name);
                if (peak == null)
                {
                    log.Error(string.Format(Properties.Resources.CalcPhthalides_Run_Не_найден_компонент, component.Name), null);
                    return;
                }
                // Example: concentration 98.06 for molar mass 98.06 gives 1.
                double mol = peak.Calculation.Concentration.Value / component.MolarMass;
                peak.Doubles.Value0 = peak.Calculation.Concentration.Value;
                peak.Doubles.Value1 = mol;
                total += mol;

                // Keeps the amount of the component matched by this resource name for the p1
                // formula.
                if (component.Name == Properties.Resources.CalcPhthalides__components_Малеиновый_ангидрид)
                {
                    mmol_MaleicAnhydride = mol;
                }
                
            }
            // A second pass is needed because total is complete only after the first loop.
            foreach (var component in _components)
            {
                var peak = channel.Peaks.FirstOrDefault(p => p.Name == component.Name);

                if (peak == null)
                {
                    return;
                }
                // Example: amount 1, total 3, carbon oxides 1 give 1 × 100 / 4 = 25 percent.
                peak.Doubles.Value2 = (peak.Doubles.Value1) * 100 / (total + mmol_CarbonOxides);
            }

            // Example: carbon oxides 10 and the kept amount 1 give (10 − 4) / 8 = 0.75; the result
            // goes negative once 4 × that amount exceeds carbon oxides.
            var p1 = (mmol_CarbonOxides - 4 * mmol_MaleicAnhydride) / 8;
            data.Package.Chromatogram.Doubles.Value1 = p1;
            data.Package.Chromatogram.Doubles.Value2 = (p1) * 100 / (total + mmol_CarbonOxides);
            // Example: total plus carbon oxides 1 and V_gas 10 give 1 × 106.2 × 1000 / 10 = 10620.
            data.Package.Chromatogram.Doubles.Value3 = (total + mmol_CarbonOxides) * 106.2 * 1000 / V_gas;
        }

        /// <summary>
        /// Static templates shared by all instances; Init adds each if absent and Clear removes
        /// both.
        /// </summary>
        public static ReportTemplate ReportTemplate = new ReportTemplate(Properties.Resources.ReportNameSlave, Properties.Resources.SlavePhthalides);
        public static ReportTemplate ReportTemplate30 = new ReportTemplate(Properties.Resources.ProcessName, Properties.Resources.ReportTemplate);

        public override void Init(PluginData data, Extras settings)
        {
            SetDescription(settings, Properties.Resources.Description);

            // Registers the inputs Run reads by the same keys, with default 1.
            AddValue<double>(data, "IstdVolume", Properties.Resources.CalcPhthalides_Init_Объём_раствора_внутреннего_стандарта, 1);
            AddValue<double>(data, "IstdMassConc", Properties.Resources.CalcPhthalides_Init_Массовая_концентрация_внутреннего_стандарта, 1);
            AddValue<double>(data, "SumCarbonOxides", Properties.Resources.CalcPhthalides_Init_Сумма_оксидов_углерода, 1);

            SetColumnName("Doubles.Value0", Properties.Resources.CalcPhthalides_Init_Масса);
            SetColumnName("Doubles.Value1", Properties.Resources.CalcPhthalides_Init_Количество);
            SetColumnName("Doubles.Value2", Properties.Resources.CalcPhthalides_Init_Мольная_доля);

            // Hides raw concentration and shows the three Doubles columns that Run fills.
            SetColumnVisible("Calculation.Concentration.Value", false);
            SetColumnVisible("Doubles.Value0", true);
            SetColumnVisible("Doubles.Value1", true);
            SetColumnVisible("Doubles.Value2", true);

            if (!data.ReportTemplates.Contains(ReportTemplate))
                data.ReportTemplates.Add(ReportTemplate);
            if (!data.ReportTemplates.Contains(ReportTemplate30))
                data.ReportTemplates.Add(ReportTemplate30);
        }

        public override void Clear(PluginData data)
        {
            data.ReportTemplates.Remove(ReportTemplate);
            data.ReportTemplates.Remove(ReportTemplate30);
        }
    }
}
