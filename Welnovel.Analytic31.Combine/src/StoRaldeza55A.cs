/*
 * Builds a report section for a distillation analysis. Chromatograms are sorted by calculation
 * type into a separated-gas package and a stabilized-liquid package. Each package becomes a
 * component composition with repeatability and expanded uncertainty, and the two are merged into
 * an unstable gas condensate result. GetReportSection stores the calculation name in a static
 * field, builds the config, hands CalculateAction to the section's error handler, then passes any
 * result to the report builder. The config object is shared and changed along the way: each
 * composition step switches its composition type and C-plus group first, so the gas step, the
 * physical characteristics and the condensate step must run in that order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference.Helpers;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    using Chromatogram = Welnovel.Chromatogram.Model.Chromatogram;

    public class StoRaldeza55A
    {
        #region Стандартные методы расчета

        public const string Id = "StoRaldeza55A";

        public const int Version = 17;

        /// <summary>
        /// Calculation name shared between GetReportSection, which sets it on every call, and
        /// CalculateAction and its helpers, which read it to find components and reference tables;
        /// it must be set before the action runs.
        /// </summary>
        private static string _calcName;

        /// <summary>Параметры по умолчанию для СТО Газпром 55-А</summary>
        public static CalculationSettings DefaultSettings()
        {
            // New settings, active and enabled, with the Id and Version constants and parameters
            // taken from the config's defaults.
            return new CalculationSettings
            {
                Id = Id,
                Version = Version,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>(StoRaldeza55A_Config.DefaultParameters())
            };
        }

        /// <summary>
        /// Метод расчета для СТО Газпром 55-А, основанный на технологии раздельного анализа при дистилляции
        /// </summary>
        /// <param name="data">Данные</param>
        /// <param name="settings">Параметры</param>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // Stored first, because CalculateAction and the component lookups read it only through
            // the static field.
            _calcName = calcName;

            var section = new ReportSection
            {
                Id = Id,
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>(),
            };

            // A package whose chromatogram number is 0 yields an empty section carrying the
            // not-selected message, and no calculation is run.
            if (data.Package.Chromatogram.Number == 0)
            {
                return section.ReturnEmptySection(Properties.Resources.NotSelectedChromatograms);
            }

            var config = new StoRaldeza55A_Config(settings, Id, _calcName);
            // CalculateAction runs through DistillationHandleError with the chromatogram list, the
            // config and the settings as its arguments, in that order.
            var result = section.DistillationHandleError(CalculateAction, data.Package.AllChromatograms.ToList(), config, settings);

            // A null result leaves the section with its header only and no subsections.
            if (result == null)
            {
                return section;
            }

            // Each subsection the builder makes from the result is appended in the order it is
            // returned.
            var builder = new StoRaldeza55A_ReportBuilder(config);
            foreach (var subSection in builder.MakeReportSubSections(_calcName, data, settings, result, config))
                section.AddSubSection(subSection);

            return section;
        }

        private static StoRaldeza55A_Result CalculateAction(object[] args)
        {
            // The argument order must match the list passed at the DistillationHandleError call:
            // chromatograms, config, combine settings; any other order fails these casts.
            var chromatograms = (List<Chromatogram>)args[0];
            var config = (StoRaldeza55A_Config)args[1];
            var combineSettings = (CombineSettings)args[2];

            var result = new StoRaldeza55A_Result();

            RepeatabilityCompositionDistillationPackage dgPackage;
            RepeatabilityCompositionDistillationPackage dcPackage;
            // Either package comes back null when no chromatogram of its type exists, and the
            // warnings collected here start the result's message list.
            result.WarningMessages = MakePackages(chromatograms, config, out dgPackage, out dcPackage);

            // Gas components use the configured metering and combustion temperatures and are
            // checked against the DG absolute type.
            var dgComponents = DistillationCommonFunctions.GetDistillationComponents(combineSettings, Id, _calcName, config.MeteringTemperature, config.CombustionTemperature);
            dgComponents.ForEach(c => { c.ChangeIsAbsoluteToCheck(AbsoluteType.AbsDG); });
            // Condensate components are read with fixed temperatures of 20 and 25 instead of the
            // configured ones, and are checked against the DC absolute type.
            var dcComponents = DistillationCommonFunctions
                    .GetDistillationComponents(combineSettings, Id, _calcName, 20d, 25d);
            dcComponents.ForEach(c => { c.ChangeIsAbsoluteToCheck(AbsoluteType.AbsDC); });

            var expandedDgUncertaintyCalculator = new StoRaldeza55A_DgExpandedUncertaintyCalculator();
            var expandedDcUncertaintyCalculator = new StoRaldeza55A_DcExpandedUncertaintyCalculator();
            var expandedUgcUncertaintyCalculator = new StoRaldeza55A_UgcExpandedUncertaintyCalculator();

            // The gas composition must be calculated before the condensate one: it switches the
            // shared config to the separated-gas composition and gas C-plus group, and the
            // physical characteristics below read the gas result.
            result.DegassingGas = CalculateDegassingGas(dgPackage, config, dgComponents, expandedDgUncertaintyCalculator);

            // The enthalpy row is matched by its first column against the combustion temperature
            // in round-trip format, so 25 gives the key "25" and 15.55 gives "15.55"; columns 1
            // and 2 hold the value and its delta.
            var enthalpyRow = CombineHelper.GetReference(combineSettings.Calculations, Id, _calcName).GetTable("Enthalpy").FirstOrDefault(e => e[0] == config.CombustionTemperature.ToString("R"));
            // Without a matching row, or with an unparsable cell, the enthalpy value and delta
            // become NaN rather than raising an error.
            var enthalpyValue = enthalpyRow == null ? new DeltaValue { Value = double.NaN, Delta = double.NaN } :
                    new DeltaValue
                    {
                        Value = CombineBase.ToDoubleSafe(enthalpyRow[1], double.NaN),
                        Delta = CombineBase.ToDoubleSafe(enthalpyRow[2], double.NaN)
                    };

            CalculatePhysicalCharacteristics(result, config, dgComponents, enthalpyValue);

            // Switches the shared config to the stabilized-liquid composition and condensate
            // C-plus group before its own calculation.
            result.DegassedCondensate = CalculateDegassedCondensate(dcPackage, config, dcComponents, expandedDcUncertaintyCalculator);
            // Either composition may be null; the merged result is skipped only when both are.
            result.UnstableGasCondensate = CalculateUnstableGasCondensateResult(result.DegassingGas?.Composition, result.DegassedCondensate?.Composition,
                    config, expandedUgcUncertaintyCalculator);

            // A step counts as failed only when its package held chromatograms yet produced no
            // result; a missing package is not a failure.
            var dgFailed = dgPackage != null && dgPackage.Packages.Count() > 0 && result.DegassingGas == null;
            var dcFailed = dcPackage != null && dcPackage.Packages.Count() > 0 && result.DegassedCondensate == null;
            // The settings warning is added only when the merged result is also missing, so one
            // failed side with a usable merge adds no message.
            if (result.UnstableGasCondensate == null && (dgFailed || dcFailed))
            {
                result.WarningMessages.Add(Properties.Resources.DistillationErrorCheckSettings);
            }

            // Sets the gas factor from GdGasFactor after every step, leaving the shared config
            // with that factor once the calculation returns.
            config.SetGasFactor(config.GdGasFactor);

            return result;
        }

        /// <summary>Вычисляет данные анализа ПСГ</summary>
        /// <param name="package">Пакет повторяемости</param>
        /// <param name="config">Настройки</param>
        /// <param name="expandedUncertaintyCalculator">Калькулятор расчѐта расширенной неопределѐнности ПСГ</param>
        /// <returns>Результат анализа ПСГ</returns>
        private static StoRaldeza55A_CalculationResult CalculateDegassingGas(RepeatabilityCompositionDistillationPackage package,
                StoRaldeza55A_Config config,
                ICollection<DistComponent> components,
                IExpandedUncertaintyCalculator expandedUncertaintyCalculator)
        {
            // No separated-gas chromatograms means no gas result and no config switch.
            if (package == null)
                return null;

            config.SwitchComposition("SimDisSeparatedGas");
            config.DefineCPlusGroup(StoRaldeza55AGasType.Dg);

            package.DgVolume = package.TedlarPackageVolume > 0d
                    ? package.TedlarPackageVolume
                    : 0d;

            // DgVolume was just set to the Tedlar package volume, or to 0 when that volume is zero
            // or negative, and it feeds the gas composition.
            var result = CalculateComposition(package, true, config, components, expandedUncertaintyCalculator);
            if (result == null)
                return null;

            result.Name = Properties.Resources.Distillation_Composition_DegassingGas;
            result.ShortName = Properties.Resources.Distillation_Composition_DG;

            // Composition is null when repeatability reported exceptions, so sulfur stays unset in
            // that case.
            if (result.Composition != null)
            {
                var sulfurConcentration = CalculateSulfurConcentration(result.Composition.Fractions, components);
                result.Sulfur = sulfurConcentration;
            }

            return result;
        }

        private static DeltaValue CalculateSulfurConcentration(IEnumerable<Fraction> fractions, ICollection<DistComponent> components)
        {
            // Every name of each component with a positive FormulaSn, alternative names included,
            // marks the fractions that add to the sulfur total.
            var sulfurNames = new HashSet<string>(components.Where(c => c.FormulaSn > 0).SelectMany(c => c.Names));
            var sConcentration = 0d;

            foreach (var fr in fractions)
            {
                if (sulfurNames.Contains(fr.Name))
                {
                    // Each matching fraction adds 32.07 × Xmol / MolarMass, so Xmol 2 with molar
                    // mass 64.14 adds 1.0; a zero molar mass adds nothing instead of dividing by
                    // zero.
                    sConcentration += fr.MolarMass == 0d ? 0d : 32.07 * fr.Xmol / fr.MolarMass;
                }
            }

            // The sigma is used as a percentage of the concentration, so sigma 5 on a total of 1.0
            // gives a delta of 0.05; a zero total forces the delta to 0.
            var delta = 0.01 * StoRaldeza55A_DgExpandedUncertaintyCalculator.GetSigma(sConcentration) * sConcentration;
            return new DeltaValue { Value = sConcentration, Delta = sConcentration.IsZero() ? 0d : delta };
        }

        private static void CalculatePhysicalCharacteristics(StoRaldeza55A_Result result, StoRaldeza55A_Config config, IEnumerable<DistComponent> refComponents,
            DeltaValue enthalpy)
        {
            // Needs the gas group composition, which is built only on the gas path and only when
            // repeatability had no exceptions; otherwise both characteristics stay unset.
            if (result.DegassingGas == null || result.DegassingGas.GroupComposition == null || result.DegassingGas.GroupComposition.Fractions == null)
                return;

            var components = new List<Gost31369Component>();
            foreach (var fr in result.DegassingGas.GroupComposition.Fractions)
            {
                // Xmol is a percentage and becomes a fraction, so 95.2 gives X = 0.952.
                var component = new Gost31369Component
                {
                    Name = fr.Name,
                    X = fr.Xmol / 100.0,
                    M = fr.MolarMass,
                };

                var syn = fr.Name.ToSynonym();
                // Reference data is matched by synonym against the component's main name or any
                // alternative name; without a match, S, S0, Hcg and B keep their defaults.
                var refComp = refComponents.FirstOrDefault(c => c.Name.ToSynonym() == syn || c.Names.Any(n => n.ToSynonym() == syn));
                if (refComp != null)
                {
                    component.S = refComp.S;
                    component.S0 = refComp.S0;
                    component.Hcg = refComp.Hcg;
                    component.B = refComp.FormulaHn;
                }

                components.Add(component);
            }

            // Pressure and both temperatures are copied from the config, and Zair is derived from
            // the metering temperature.
            var gost31369Settings = new Gost31369Settings
            {
                CombustionTemperature = config.CombustionTemperature,
                MeteringTemperature = config.MeteringTemperature,
                Pressure = config.StandardPressure,
                Enthalpy = enthalpy,
                Zair = Gost31369_2021.GetZair(config.MeteringTemperature),
            };

            var physicalCharacteristics = Gost31369_2021ex.CalcPhysicalParameters(components, gost31369Settings);

            // Only a two-element answer is used, index 0 as ideal and index 1 as real; any other
            // length leaves both properties unset.
            if (physicalCharacteristics.Length == 2)
            {
                result.PhysicalCharacteristicsIdeal = physicalCharacteristics[0];
                result.PhysicalCharacteristicsReal = physicalCharacteristics[1];
            }
        }

        private static StoRaldeza55A_CalculationResult CalculateDegassedCondensate(RepeatabilityCompositionDistillationPackage package,
                StoRaldeza55A_Config config, ICollection<DistComponent> components,
                IExpandedUncertaintyCalculator expandedUncertaintyCalculator)
        {
            if (package == null)
                return null;

            // Like the gas step, this changes the shared config before calculating, so the
            // condensate settings stay in effect afterwards.
            config.SwitchComposition("SimDisStabilizedLiquid");
            config.DefineCPlusGroup(StoRaldeza55AGasType.Dc);
            var result = CalculateComposition(package, false, config, components, expandedUncertaintyCalculator);

            if (result == null)
                return null;

            result.Name = Properties.Resources.Distillation_Composition_DegassedCondensate;
            result.ShortName = Properties.Resources.Distillation_Composition_DC;

            return result;
        }

        private static StoRaldeza55A_CalculationResult CalculateComposition(RepeatabilityCompositionDistillationPackage dgPackage,
            bool isDg,
            StoRaldeza55A_Config config,
            ICollection<DistComponent> components,
            IExpandedUncertaintyCalculator expandedUncertaintyCalculator)
        {
            // Считаем концентрацию пиков с учѐтом повторяемости в пакетах
            var distillationCalculator = new RepeatabilityDistillationCalculator(components, expandedUncertaintyCalculator, config);
            // Repeatability uses the normalization channel check and the UGC volume from the
            // config for both gas and condensate.
            var repeatabilityResult = distillationCalculator.CalculateRepeatabilityDistillation(dgPackage, isDg,
                    config.CheckNormChannel, config.UgcVolume);

            CompositionResult compositionResult = null;
            CompositionResult groupCompositionResult = null;
            // Any repeatability exception skips the composition entirely; the method then still
            // returns a result that holds only the repeatability data, with null compositions.
            if (repeatabilityResult.ExceptionMessages.Count == 0)
            {
                var fractions = repeatabilityResult.AverageTables.GetFractions();

                // Высчитываем состав компонентов с учѐтом группового компонента C6+ и процентов
                var compositionCalculator = new CompositionCalculator(config, expandedUncertaintyCalculator);

                // Gas passes the package's DgVolume and condensate passes 0; both use DcMass,
                // which MakePackages sets from the condensate packages.
                compositionResult = isDg
                        ? compositionCalculator.CalcComposition(fractions, isDg, dgPackage.DcMass, dgPackage.DgVolume, false)
                        : compositionCalculator.CalcComposition(fractions, isDg, dgPackage.DcMass, 0d, false);

                // A null composition makes the whole result null, which CalculateAction counts as
                // a failed step.
                if (compositionResult == null)
                {
                    return null;
                }

                // The group composition is built only for gas, from the group average tables
                // instead of the regular ones.
                if (isDg)
                {
                    // Нужен состав без разделения CG на группы компонентов для расчѐта физвеличин
                    var groupFraction = repeatabilityResult.GroupAverageTables.GetFractions();
                    groupCompositionResult = compositionCalculator.CalcComposition(groupFraction, isDg, dgPackage.DcMass, dgPackage.DgVolume,
                        false);
                }

                // Sort data is defined only for the C-plus fractions the composition calculator
                // actually produced.
                if (compositionResult.CPlusFraction != null)
                    distillationCalculator.DefineSortData((IEditableSortData)compositionResult.CPlusFraction);

                if (compositionResult.UgcCPlusFraction != null)
                    distillationCalculator.DefineSortData((IEditableSortData)compositionResult.UgcCPlusFraction);
            }

            return new StoRaldeza55A_CalculationResult
            {
                Repeatability = repeatabilityResult,
                Composition = compositionResult,
                GroupComposition = groupCompositionResult
            };
        }

        private static AverageCompositionCalculatorResult CalculateUnstableGasCondensateResult(CompositionResult dgComposition, CompositionResult dcComposition,
                IAverageCompositionCalculatorConfig config,
                IAbsoluteErrorCalculator ugcExpandedUncertaintyCalculator)
        {
            // Both compositions missing gives null; when only one side is missing, it is passed to
            // the calculator as null.
            if (dgComposition == null && dcComposition == null)
                return null;
            var calculator = new AverageCompositionCalculator(config, ugcExpandedUncertaintyCalculator);
            return calculator.Calculate(dgComposition, dcComposition);
        }

        private static List<string> MakePackages(IEnumerable<Chromatogram> chromatograms, StoRaldeza55A_Config config,
            out RepeatabilityCompositionDistillationPackage dgPackage,
            out RepeatabilityCompositionDistillationPackage dcPackage)
        {
            var dgChromatograms = new List<Chromatogram>();
            var dcChromatograms = new List<Chromatogram>();

            var warningMessages = new List<string>();
            var undefined = new List<string>();

            foreach (var ch in chromatograms)
            {
                // A null or "None" type lists the chromatogram as undefined instead of assigning
                // it to a package.
                if (ch.CalcType.Id == null || ch.CalcType.Id == "None")
                {
                    var msg = string.Format(Properties.Resources.DistillationWarningNotSetExtType, ch.Number);
                    undefined.Add(msg);
                    continue;
                }

                if (ch.CalcType.Id == "SimDisSeparatedGas")
                {
                    dgChromatograms.Add(ch);
                }
                else if (ch.CalcType.Id == "SimDisStabilizedLiquid")
                {
                    dcChromatograms.Add(ch);
                }
                else
                {

                    // Any other type is reported, and the chromatogram is left out of both
                    // packages.
                    var msg = string.Format(Properties.Resources.DistillationNotMatchExtendedType, ch.Number);
                    warningMessages.Add(msg);
                }
            }

            // A package is built only when its type has at least one chromatogram; otherwise the
            // out value is null, which the calculation steps treat as nothing to do.
            dgPackage = dgChromatograms.Count > 0
                    ? new RepeatabilityCompositionDistillationPackage(config.DgNormDetectorId, dgChromatograms,
                    false, "")
                    : null;

            dcPackage = dcChromatograms.Count > 0
                    ? new RepeatabilityCompositionDistillationPackage(config.DcNormDetectorId, dcChromatograms,
                    false, "")
                    : null;


            // The averaged condensate mass is copied to the gas package too, so both compositions
            // use the same mass; without condensate chromatograms, DcMass is left as the package
            // constructor set it.
            if (dcPackage != null)
            {
                // СТО 4.5
                var averDcMass = dcPackage.Packages.AverageBySettings(true, p => p.DcMass);
                dcPackage.DcMass = averDcMass;
                if (dgPackage != null)
                    dgPackage.DcMass = averDcMass;
            }

            // Insert and then InsertRange at position 0 put the undefined-type messages first,
            // then the info line, then the mismatch messages; two undefined chromatograms and one
            // mismatched give four lines in that order.
            if (undefined.Count() > 0)
            {
                warningMessages.Insert(0, Properties.Resources.DistillationSetExtTypeInfo);
                warningMessages.InsertRange(0, undefined);
            }
            return warningMessages;
        }

        #endregion
    }
}
