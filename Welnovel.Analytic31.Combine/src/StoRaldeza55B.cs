/*
 * Builds the report section for the unstable gas condensate composition calculation.
 * GetReportSection checks that chromatograms are selected, reads the configuration, runs
 * CalculateAction through a shared error handler, and then lets a report builder add subsections.
 * CalculateAction unpacks the chromatograms, config and settings, prepares the distillation
 * components and an uncertainty calculator, and hands them to CalculateUgc, which computes
 * repeatability and then composition. The calculation name lives in a static field that
 * GetReportSection sets before CalculateAction reads it. A null result at any step leaves the
 * section without calculated subsections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class StoRaldeza55B
    {
        public const string Id = "StoRaldeza55B";
        public const int Version = 10;
        /// <summary>
        /// Shared by all calls, this field holds the name from the latest GetReportSection call,
        /// which CalculateAction later reads for the component lookup.
        /// </summary>
        private static string _calcName;

        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
            {
                Id = Id,
                Version = Version,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>(StoRaldeza55B_Config.DefaultParameters())
            };
        }
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // This must be set before CalculateAction runs, because that method reads the field
            // instead of taking the name as an argument.
            _calcName = calcName;
            var section = new ReportSection
            {
                Id = Id,
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>()
            };

            // A chromatogram number of zero means none was selected, so an empty section with a
            // message is returned and no calculation runs.
            if (data.Package.Chromatogram.Number == 0)
                return section.ReturnEmptySection(Resources.NotSelectedChromatograms);

            var calculationSettings = new StoRaldeza55B_Config(settings, Id, _calcName);
            // The argument order here must match the casts at the top of CalculateAction.
            var result = DistillationCommonFunctions.DistillationHandleError<StoRaldeza55B_CalculationResult>(section, CalculateAction, new object[] { data.Package.AllChromatograms.ToList(), calculationSettings, settings });

            // A null result returns the section without calculated subsections.
            if (result == null)
            {
                return section;
            }

            var builder = new StoRaldeza55B_ReportBuilder(calculationSettings);
            var subSections = builder.MakeReportSubSections(calcName, data, settings, result);

            foreach (var sectionToAdd in subSections)
            {
                section.AddSubSection(sectionToAdd);
            }
            return section;
        }

        private static StoRaldeza55B_CalculationResult CalculateAction(object[] args)
        {
            var chromatograms = (List<Welnovel.Chromatogram.Model.Chromatogram>)args[0];
            var config = (StoRaldeza55B_Config)args[1];
            var settings = (CombineSettings)args[2];
            // With no chromatograms the package is null, and CalculateUgc turns that into a null
            // result.
            var package = chromatograms.Count() > 0 ? new RepeatabilityCompositionDistillationPackage(config.NormDetectorId, chromatograms, false, "", false) : null;
            var components = DistillationCommonFunctions.GetDistillationComponents(settings, Id, _calcName, 20, 25);
            // Every component is switched to the AbsDC check before the uncertainty calculator
            // receives the list.
            components.ForEach(c => c.ChangeIsAbsoluteToCheck(AbsoluteType.AbsDC));
            var expandedUncertaintyCalculatorUgc = new StoRaldeza55B_UgcExpandedUncertaintyCalculator(components);
            return CalculateUgc(package, config, components, expandedUncertaintyCalculatorUgc);
        }

        private static StoRaldeza55B_CalculationResult CalculateUgc(RepeatabilityCompositionDistillationPackage package, StoRaldeza55B_Config config, ICollection<DistComponent> components, IExpandedUncertaintyCalculator expandedUncertaintyCalculator)
        {
            if (package == null)
            {
                return null;
            }

            var result = CalculateComposition(package, config, components, expandedUncertaintyCalculator);
            if (result == null)
            {
                return null;
            }
            result.Name = Resources.Distillation_Composition_UnstableGasCondensate;
            result.ShortName = Resources.Distillation_Composition_UGC;
            return result;
        }

        private static StoRaldeza55B_CalculationResult CalculateComposition(RepeatabilityCompositionDistillationPackage dgPackage, StoRaldeza55B_Config config, ICollection<DistComponent> components, IExpandedUncertaintyCalculator expandedUncertaintyCalculator)
        {
            var calculateStatistics = new RepeatabilityDistillationCalculator(components, expandedUncertaintyCalculator, config);
            var repeatabilityResult = calculateStatistics.CalculateRepeatabilityDistillation(dgPackage, false, config.CheckNormChannel, config.UgcVolume);
            CompositionResult composition = null;

            // Composition is computed only when repeatability produced no exception messages;
            // otherwise the result carries repeatability alone, with a null Composition.
            if (repeatabilityResult.ExceptionMessages.Count == 0)
            {
                var fractions = FractionExtensions.GetFractions(repeatabilityResult.AverageTables);
                var calculateComposition = new CompositionCalculator(config, expandedUncertaintyCalculator);
                composition = calculateComposition.CalcComposition(fractions, false, dgPackage.DcMass, 0, false);
                // A null composition discards the repeatability result too, and null is returned.
                if (composition == null)
                {
                    return null;
                }
                if (composition.CPlusFraction != null)
                {
                    FractionExtensions.DefineSortData(calculateStatistics, composition.CPlusFraction);
                }
            }

            return new StoRaldeza55B_CalculationResult
            {
                Repeatability = repeatabilityResult,
                Composition = composition
            };
        }
    }
}
