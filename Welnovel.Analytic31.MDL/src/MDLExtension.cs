/*
 * Runs the detection-limit calculation over the loaded chromatograms and stores per-component
 * results in an MDLResult. Calculate splits the chromatograms by purpose into spiked (anything not
 * Baseline) and blank (Baseline) and groups their peaks into MDLComponent objects by peak name. It
 * pads missing entries through FillZero, and then Calc derives the statistics. Calc uses SubCalc
 * for the mean and sample deviation and StudentCriteria for the multipliers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.MDL
{
    public class MDLExtension : DefaultCalculation
    {
        /// <summary>
        /// Also returned by MDLSettings.IdCalculation, so the settings and the calculation share
        /// one id.
        /// </summary>
        public const string MDLExtensionId = "Welnovel.Analytic31.MDL";

        public MDLExtension()
        {
            Settings = new MDLSettings();
            // Registers this assembly's resources with Enums, whose ConvertToString MDLSettings
            // uses for MDLChromatogramType values.
            Enums.AddResourceManager(Properties.Resources.ResourceManager);
        }

        public MDLSettings Settings { get; private set; }
        public override string Id
        {
            get { return MDLExtensionId; }
        }
        public override string Name
        {
            get { return Properties.Resources.MDLExtension_Name_Расчет_MDL; }
        }
        public override string Icon
        {
            get { return Properties.Resources.ExtensionIcon; }
        }
        public Icon IconForDesctop
        {
            get { return Properties.Resources.Welnovel_Analytic31_MDL; }
        }

        public override BaseSettings GetSettings()
        {
            return Settings;
        }

        public override void Calculate(CalculationObject param)
        {
            // Result is set before validation so the error message is reachable through it.
            // ReportResult is set only after every component is computed, so a failed run leaves
            // it null.
            ReportResult = null;
            var result = new MDLResult();
            Result = result;

            var loadedResult = LoadChromatograms(param, Settings.GroupsInfo);
            // Nothing loaded, or fewer than 7 spiked chromatograms, ends with an error and leaves
            // Components null; the StudentCriteria table also starts at 7.
            if (loadedResult == null || loadedResult.Chromatograms.Count(a => a.Purpose != ChromatogramPurpose.Baseline) < 7)
            {
                result.Error = Properties.Resources.MDLExtension_Calculate_The_number_of_spiked_chromatograms_must_be_at_least_7;
                return;
            }
            var components = new List<MDLComponent>();
            result.Components = components;
            // Every non-Baseline chromatogram counts as spiked, and each of its peaks is added
            // under the peak's name.
            var spikeChroms = loadedResult.Chromatograms.Where(a => a.Purpose != ChromatogramPurpose.Baseline).ToArray();
            foreach (var chromatogram in spikeChroms)
                foreach (var peak in chromatogram.AllPeaks(true))
                    GetComponent(components, peak).AddInfo(peak, chromatogram);

            // Blank peaks use the same lookup, so a name seen only in blanks still gets a
            // component, with an empty Infos list until FillZero pads it.
            var blankChroms = loadedResult.Chromatograms.Where(a => a.Purpose == ChromatogramPurpose.Baseline).ToArray();
            foreach (var chromatogram in blankChroms)
                foreach (var peak in chromatogram.AllPeaks(true))
                    GetComponent(components, peak).AddBlankInfo(peak, chromatogram);
            // FillZero must run before Calc so that missing chromatograms are padded before the
            // means and deviations are taken.
            foreach (var component in components)
            {
                component.FillZero(spikeChroms, blankChroms);
                Calc(component);
            }
            ReportResult = result;
        }

        #region Private methods
        /// <summary>
        /// Linear search by exact peak name; a new name creates and appends a component, so
        /// components keep first-seen order.
        /// </summary>
        private MDLComponent GetComponent(List<MDLComponent> components, Peak peak)
        {
            var component = components.FirstOrDefault(a => a.Name == peak.Name);
            if (component == null)
            {
                component = new MDLComponent { Name = peak.Name };
                components.Add(component);
            }
            return component;
        }

        /// <summary>
        /// Order matters: the spike pass runs first because the blank pass reads MDLs, and the n
        /// and xS it captures feed the interval and ratio figures below.
        /// </summary>
        private void Calc(MDLComponent component)
        {
            var n = 0;
            var xS = 0d;
            SubCalc(component.Infos, delegate(double Ss, double mid, int count)
                {
                    n = count;
                    component.XMid = xS = mid;
                    component.Ss = Ss;
                    // Example: 7 spike values with Ss = 0.5 give MDLs = 3.143 * 0.5 = 1.5715,
                    // using the table row for 7.
                    component.MDLs = StudentCriteria.GetStudentValue(count).T099 * Ss;
                });
            SubCalc(component.BlankInfos, delegate(double Sb, double mid, int count)
                {
                    component.Sb = Sb;
                    // With fewer than 7 blank entries, including none, MDLb is NaN and MDL falls
                    // back to MDLs. Otherwise a negative blank mean is clamped to 0 before it is
                    // added, and MDL is the larger of the two limits.
                    component.MDLb = count < 7 ? double.NaN : StudentCriteria.GetStudentValue(count).T099 * Sb + Math.Max(mid, 0);
                    component.MDL = count < 7 ? component.MDLs : Math.Max(component.MDLb, component.MDLs);
                });

            // A set concentration of zero makes both checks NA. Otherwise, with MDLs = 1.5715 and
            // a set concentration of 10, HSL passes because 15.715 > 10.
            if (component.ConcentrationPredefined.IsSame(0))
                component.HSL = SLVals.NA;
            else if (10 * component.MDLs > component.ConcentrationPredefined)
                component.HSL = SLVals.Pass;
            else
                component.HSL = SLVals.Fail;

            // LSL passes only when MDLs is strictly below the set concentration: 1.5715 < 10
            // passes, and an MDLs equal to it fails.
            if (component.ConcentrationPredefined.IsSame(0))
                component.LSL = SLVals.NA;
            else if (component.MDLs < component.ConcentrationPredefined)
                component.LSL = SLVals.Pass;
            else
                component.LSL = SLVals.Fail;

            // Half-width around the spike mean, using the T099_2 multiplier. Example: n = 7 and Ss
            // = 0.5 give 3.707 * 0.5 * sqrt(1 + 1/7) ≈ 1.981.
            component.HRPIR = StudentCriteria.GetStudentValue(n).T099_2 * component.Ss * Math.Sqrt(1 + 1D / n);
            // These are percentages of the set concentration: with xS = 9 and a set value of 10,
            // UPIR ≈ 109.8 and LPIR ≈ 70.2. A set value of 0 makes these double divisions give
            // infinity or NaN instead of throwing.
            component.UPIR = 100 * (xS + component.HRPIR) / component.ConcentrationPredefined;
            component.LPIR = 100 * (xS - component.HRPIR) / component.ConcentrationPredefined;
            // SN is the mean over the deviation, and RSD is the deviation over the mean times 100;
            // a zero Ss or mean gives infinity or NaN.
            component.SN = xS / component.Ss;
            component.Recovery = 100 * xS / component.ConcentrationPredefined;
            component.RSD = 100 * component.Ss / xS;
        }

        /// <summary>
        /// Computes the mean and the sample standard deviation (n - 1 denominator) of the list's
        /// concentrations and passes both to setter with the count. Example: 1, 2, 3 give mean 2
        /// and squared deviations summing to 2, so the deviation is sqrt(2 / 2) = 1.
        /// </summary>
        private void SubCalc(List<MDLChromatogramInfo> list, Action<double, double, int> setter)
        {
            var count = 0;
            var sum = 0d;
            foreach (var info in list)
            {
                sum += info.Concentration;
                count++;
            }
            // An empty list gives 0 / 0 = NaN for the mean.
            var mid = sum / count;
            var sum2 = 0d;
            foreach (var info in list)
            {
                var n = mid - info.Concentration;
                sum2 += n * n;
            }
            // A single value has no deviation, so NaN is passed instead of dividing by zero.
            setter(count > 1 ? Math.Sqrt(sum2 / (count - 1)) : double.NaN, mid, count);
        }

        #endregion
    }
}
