/*
 * Builds one report section for a distillation analysis of unstable gas condensate.
 * GetReportSection checks that chromatograms are selected and runs CalculateAction through
 * DistillationCommonFunctions.DistillationHandleError. It then passes the result to
 * Gost57851_2_2017_ReportBuilder for the subsections. CalculateAction splits chromatograms by calc
 * type into a degassing-gas (DG) package and a degassed-condensate (DC) package, computes each
 * composition with repeatability and expanded uncertainty, adds sulfur content and physical
 * characteristics for the gas, and merges both sides into a combined result. The static _calcName
 * is set by GetReportSection and read by CalculateAction, and the shared config object is switched
 * between DG and DC modes as the steps run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine.Base;
using ReportSection = Welnovel.ReportHelper.ReportSection;
using Welnovel.ReportHelper;
using Welnovel.Reference;
using Welnovel.Chromatogram.Checkup.Process;
using Welnovel.Chromatogram.Quantitation.Process;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Reference.Helpers;
using Welnovel.UI.Chart;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Combine.Calculations;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost57851_2_2017
    {
        /// <summary>
        /// Serves both as the report section Id and as the settings Id, and is passed to the
        /// reference and component lookups.
        /// </summary>
        public const string Id = "Gost57851_2_2017";
        public const int Version = 16;
        /// <summary>
        /// Name of the reference table whose rows hold a combustion temperature in column 0, an
        /// enthalpy value in column 1 and its delta in column 2.
        /// </summary>
        private const string Enthalpy = "Enthalpy";
        #region CalculationSettings
        /// <summary>
        /// Static, so CalculateAction reads whatever name the most recent GetReportSection call
        /// stored.
        /// </summary>
        private static string _calcName;
        private static bool _isExtendedMode;

        /// <summary>
        /// Produces settings that are active and enabled, carrying the config class's default
        /// parameter list.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            var result = new CalculationSettings
            {
                Id = Id,
                Version = Version,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>(Gost57851_2_2017_Config.DefaultParameters())
            };
            return result;
        }
        #endregion
        #region Get report

        /// <summary>
        /// Returns a section with no calculated subsections when no chromatogram is selected or
        /// when the wrapped calculation yields null.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            _calcName = calcName;
            var reportSection = new ReportSection
            {
                Id = Id,
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>()
            };
            // A selection count of zero short-circuits with a "not selected" message before any
            // config is built.
            if (data.Package.Chromatogram.Number == 0)
            {
                return reportSection.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }

            var config = new Gost57851_2_2017_Config(settings, Id, _calcName);

            // The argument list is chromatograms, config, settings; CalculateAction casts
            // args[0..2] in exactly this order, so the two must change together.
            var tempResult = DistillationCommonFunctions.DistillationHandleError(reportSection,
                CalculateAction,
                data.Package.AllChromatograms.ToList(), config, settings);
            // A null result means the error handler stopped the calculation, so the section is
            // returned as the handler left it.
            if (tempResult == null)
                return reportSection;

            var reportBuilder = new Gost57851_2_2017_ReportBuilder(config, _isExtendedMode);
            var subSections = reportBuilder.MakeReportSubSections(_calcName, data, settings, tempResult, config);
            foreach (var subSection in subSections)
            {
                reportSection.AddSubSection(subSection);
            }
            return reportSection;
        }

        /// <summary>
        /// Runs DG before DC because each step reconfigures the shared config. The degassing-gas
        /// result must exist before physical characteristics are computed, and both compositions
        /// feed the combined result.
        /// </summary>
        private static Gost57851_2_2017_Result CalculateAction(params object[] args)
        {
            var chromatograms = (List<Chromatogram.Model.Chromatogram>)args[0];
            var config = (Gost57851_2_2017_Config)args[1];
            var settings = (CombineSettings)args[2];

            var result = new Gost57851_2_2017_Result();

            RepeatabilityCompositionDistillationPackage dgPackage;
            RepeatabilityCompositionDistillationPackage dcPackage;
            // Either package comes back null when no chromatogram of that type was found; the
            // returned warnings become the result's starting warning list.
            result.WarningMessages = MakePackages(chromatograms, config, out dgPackage, out dcPackage);

            // Gas components use the configured metering and combustion temperatures and are
            // checked as absolute DG values.
            var refComponents = DistillationCommonFunctions.GetDistillationComponents(settings, Id, _calcName, config.MeteringTemperature, config.CombustionTemperature);
            refComponents.ForEach(c =>
            {
                c.ChangeIsAbsoluteToCheck(AbsoluteType.AbsDG);
            });

            // Condensate components use fixed 20 and 25 temperatures instead of the configured
            // ones and are checked as absolute DC values.
            var refComponents20 = DistillationCommonFunctions.GetDistillationComponents(settings, Id, _calcName, 20, 25);
            refComponents20.ForEach(c =>
            {
                c.ChangeIsAbsoluteToCheck(AbsoluteType.AbsDC);
            });

            var dgExpandedUncertaintyCalculator = new Gost57851_2_2017_DgExpandedUncertaintyCalculator(refComponents);
            var dcExpandedUncertaintyCalculator =
                new Gost57851_2_2017_DcExpandedUncertaintyCalculator(refComponents20, config.DcResponseFactor, config.DcCalibrationUnits);
            // The combined-result uncertainty is built from the two side calculators, so it
            // depends on both component sets above.
            var ugcExpandedUncertaintyCalculator =
                new Gost57851_2_2017_UgcExpandedUncertaintyCalculator(dgExpandedUncertaintyCalculator, dcExpandedUncertaintyCalculator);

            result.DegassingGas = CalculateDegassingGas(dgPackage, config, refComponents, dgExpandedUncertaintyCalculator);
            var reference = CombineHelper.GetReference(settings.Calculations, Id, _calcName);
            // Matches the combustion temperature as a round-trip "R" string, so a temperature of
            // 15 only matches a row whose first cell is exactly "15".
            var enthalpyRow = reference.GetTable(Enthalpy)
            .FirstOrDefault(e =>
            {
                return e[0] == config.CombustionTemperature.ToString("R");
            });
            // A missing row or an unparsable cell yields NaN for value and delta rather than
            // failing.
            DeltaValue enthalpy = enthalpyRow == null
                ? new DeltaValue()
                {
                    Value = double.NaN,
                    Delta = double.NaN,
                }
                : new DeltaValue()
                {
                    Value = enthalpyRow[1].ToDoubleSafe(double.NaN),
                    Delta = enthalpyRow[2].ToDoubleSafe(double.NaN),
                };
            CalculatePhysicalCharacteristics(result, config, refComponents, enthalpy);

            result.DegassedCondensate = CalculateDegassedCondensate(dcPackage, config, refComponents20, dcExpandedUncertaintyCalculator);

            // A side that was not calculated passes a null composition; the combined calculation
            // still runs if the other side exists.
            result.UnstableGasCondensate = CalculateUnstableGasCondensateResult(result.DegassingGas?.Composition, result.DegassedCondensate?.Composition, config, ugcExpandedUncertaintyCalculator);
            // A "check settings" warning is added only when the combined result is null and a
            // package that had chromatograms produced no result.
            var notCalculateDg = dgPackage != null && dgPackage.Packages.Count() > 0 && result.DegassingGas == null;
            var notCalculateDc = dcPackage != null && dcPackage.Packages.Count() > 0 && result.DegassedCondensate == null;
            if (result.UnstableGasCondensate == null && (notCalculateDg || notCalculateDc))
            {
                result.WarningMessages.Add(Resources.DistillationErrorCheckSettings);
            }

            config.SetGasFactor(config.GdGasFactor);
            return result;
        }

        /// <summary>
        /// Returns null when there are no DG chromatograms or when the composition step fails.
        /// </summary>
        private static Gost57851_2_2017_CalculationResult CalculateDegassingGas(
            RepeatabilityCompositionDistillationPackage package,
            Gost57851_2_2017_Config config,
            ICollection<DistComponent> components,
            Gost57851_2_2017_DgExpandedUncertaintyCalculator expandedUncertaintyCalculator)
        {
            if (package == null)
            {
                return null;
            }

            // The composition and C+ group must be switched to gas mode before
            // CalculateComposition reads the config. A Tedlar package volume that is not positive
            // is stored as a gas volume of 0.
            config.SwitchComposition("SimDisSeparatedGas");
            config.DefineCPlusGroup(Gost57851GasType.Dg);
            package.DgVolume = package.TedlarPackageVolume > 0 ? package.TedlarPackageVolume : 0;

            var result = CalculateComposition(package, true, config, components, expandedUncertaintyCalculator);
            if (result == null)
            {
                return null;
            }

            result.Name = Resources.Distillation_Composition_DegassingGas;
            result.ShortName = Resources.Distillation_Composition_DG;
            // Composition is null when repeatability reported exceptions, in which case no sulfur
            // value is set.
            if (result.Composition != null)
            {
                var sulfurConcentration = CalculateSulfurConcentration(result.Composition.Fractions, expandedUncertaintyCalculator);
                result.Sulfur = sulfurConcentration;
            }

            return result;
        }

        /// <summary>
        /// Sums the sulfur contribution of every fraction classified as a sulphide and combines
        /// their uncertainties as a root-sum-square.
        /// </summary>
        private static DeltaValue CalculateSulfurConcentration(IEnumerable<Fraction> fractions,
            Gost57851_2_2017_DgExpandedUncertaintyCalculator dgExpandedUncertaintyCalculator)
        {
            double deltaSquaredSum = 0;
            double value = 0;
            foreach (var fraction in fractions)
            {
                var fractionType = dgExpandedUncertaintyCalculator.GetDgType(fraction.Name);
                if (fractionType != Gost57851_2DgFractionExpandedUncertaintyType.Sulphide)
                {
                    continue;
                }

                // Converts mole content to sulfur content with 32.07, the molar mass of sulfur.
                // For Xmol 0.5 and MolarMass 34.08 this gives 32.07 × 0.5 / 34.08 ≈ 0.4705. A
                // fraction with zero molar mass adds 0.
                var fractionValue = fraction.MolarMass == 0 ? 0 : (32.07 * fraction.Xmol / fraction.MolarMass);
                value += fractionValue;
                var expandedUcertainty = dgExpandedUncertaintyCalculator.CalcExpandedUncertainty(fraction.Xmol, fractionType);
                // Scales the fraction's expanded uncertainty by the ratio of sulfur content to
                // mole content, times 100.
                var delta = fractionValue * expandedUcertainty / fraction.Xmol * 100;
                deltaSquaredSum += Math.Pow(delta, 2);
            }
            // The factor 0.01 reverses the ×100 above. For deltas of 3 and 4, sqrt(9 + 16) = 5
            // gives 0.05.
            deltaSquaredSum = 0.01 * Math.Sqrt(deltaSquaredSum);
            var result = new DeltaValue
            {
                Value = value,
                Delta = deltaSquaredSum
            };
            return result;
        }

        /// <summary>
        /// Leaves both characteristics unset unless the DG group composition and its fractions
        /// exist.
        /// </summary>
        private static void CalculatePhysicalCharacteristics(Gost57851_2_2017_Result result,
            Gost57851_2_2017_Config config,
            IEnumerable<DistComponent> refComponents,
            DeltaValue enthalpy)
        {
            if (result.DegassingGas == null
                || result.DegassingGas.GroupComposition == null
                || result.DegassingGas.GroupComposition.Fractions == null)
            {
                return;
            }

            var components = new List<Gost31369Component>();
            foreach (var fraction in result.DegassingGas.GroupComposition.Fractions)
            {
                // Mole percent becomes a mole fraction here, so an Xmol of 85 becomes X = 0.85.
                var component = new Gost31369Component
                {
                    Name = fraction.Name,
                    X = fraction.Xmol / 100,
                    M = fraction.MolarMass
                };
                // Matches by synonym against the reference component's name or any of its
                // alternative names. A fraction with no match is still added, without S, S0, Hcg
                // or B values.
                var name = fraction.Name.ToSynonym();
                var refComponent = refComponents.FirstOrDefault(c =>
                {
                    return c.Name.ToSynonym() == name
                        || c.Names.Any(n => n.ToSynonym() == name);
                });
                if (refComponent != null)
                {
                    component.S = refComponent.S;
                    component.S0 = refComponent.S0;
                    component.Hcg = refComponent.Hcg;
                    component.B = refComponent.FormulaHn;
                }
                components.Add(component);
            }

            // Pressure, temperatures, the enthalpy looked up earlier and the air compressibility
            // at the metering temperature drive the calculation.
            var settings = new Gost31369Settings
            {
                CombustionTemperature = config.CombustionTemperature,
                MeteringTemperature = config.MeteringTemperature,
                Pressure = config.StandardPressure,
                Enthalpy = enthalpy,
                Zair = Gost31369_2021.GetZair(config.MeteringTemperature),
            };
            var physicalParameters = Gost31369_2021ex.CalcPhysicalParameters(components, settings);

            // Results are taken only when exactly an ideal and a real set come back; any other
            // length leaves both properties unset.
            if (physicalParameters.Length == 2)
            {
                result.PhysicalCharacteristicsIdeal = physicalParameters[0];
                result.PhysicalCharacteristicsReal = physicalParameters[1];
            }
        }

        /// <summary>
        /// Returns null when there are no DC chromatograms or when the composition step fails; no
        /// sulfur or physical characteristics are derived for the condensate.
        /// </summary>
        private static Gost57851_2_2017_CalculationResult CalculateDegassedCondensate(
            RepeatabilityCompositionDistillationPackage package,
            Gost57851_2_2017_Config config,
            ICollection<DistComponent> components,
            IExpandedUncertaintyCalculator expandedUncertaintyCalculator)
        {
            if (package == null)
            {
                return null;
            }

            // Switches the shared config to condensate mode, so it must run after every gas-side
            // step that reads the config.
            config.SwitchComposition("SimDisStabilizedLiquid");
            config.DefineCPlusGroup(Gost57851GasType.Dc);

            var result = CalculateComposition(package, false, config, components, expandedUncertaintyCalculator);
            if (result == null)
            {
                return null;
            }

            result.Name = Resources.Distillation_Composition_DegassedCondensate;
            result.ShortName = Resources.Distillation_Composition_DC;

            return result;
        }

        /// <summary>
        /// Shared by DG and DC despite the parameter name; isDg selects gas volume use and group
        /// composition.
        /// </summary>
        private static Gost57851_2_2017_CalculationResult CalculateComposition(
            RepeatabilityCompositionDistillationPackage dgPackage,
            bool isDg,
            Gost57851_2_2017_Config config,
            ICollection<DistComponent> components,
            IExpandedUncertaintyCalculator expandedUncertaintyCalculator)
        {
            var repeatabilityCalculator = new RepeatabilityDistillationCalculator(
                components,
                expandedUncertaintyCalculator,
                config);
            // Repeatability is computed first and kept in the result even when compositions are
            // skipped.
            var repeatability = repeatabilityCalculator.CalculateRepeatabilityDistillation(dgPackage, isDg, config.CheckNormChannel, config.UgcVolume);
            CompositionResult composition = null;
            CompositionResult groupComposition = null;
            // Any repeatability exception message skips the composition entirely, giving a result
            // with the repeatability but null compositions.
            if (repeatability.ExceptionMessages.Count == 0)
            {
                var fractions = repeatability.AverageTables.GetFractions();
                var compositionCalculator = new CompositionCalculator(config, expandedUncertaintyCalculator);
                // Only the gas side passes its gas volume; the condensate side passes 0.
                composition = isDg
                    ? compositionCalculator.CalcComposition(fractions, isDg, dgPackage.DcMass, dgPackage.DgVolume, false)
                    : compositionCalculator.CalcComposition(fractions, isDg, dgPackage.DcMass, 0, false);
                // A null composition discards the whole result, including the repeatability
                // already computed.
                if (composition == null)
                {
                    return null;
                }

                // Group composition is built only for gas, from the group-averaged tables, and is
                // what the physical characteristics use.
                if (isDg)
                {
                    var groupFractions = repeatability.GroupAverageTables.GetFractions();
                    groupComposition = compositionCalculator.CalcComposition(groupFractions, isDg, dgPackage.DcMass, dgPackage.DgVolume, false);
                }

                // Hands each C+ fraction that exists to the repeatability calculator as sort data.
                if (composition.CPlusFraction != null)
                {
                    repeatabilityCalculator.DefineSortData(composition.CPlusFraction);
                }

                if (composition.UgcCPlusFraction != null)
                {
                    repeatabilityCalculator.DefineSortData(composition.UgcCPlusFraction);
                }
            }

            var result = new Gost57851_2_2017_CalculationResult
            {
                Repeatability = repeatability,
                Composition = composition,
                GroupComposition = groupComposition
            };
            return result;
        }

        /// <summary>
        /// Returns null only when both sides are missing, so a one-sided combined result is
        /// possible.
        /// </summary>
        private static AverageCompositionCalculatorResult CalculateUnstableGasCondensateResult(
            CompositionResult dgComposition,
            CompositionResult dcComposition,
            IAverageCompositionCalculatorConfig config,
            IAbsoluteErrorCalculator ugcExpandedUncertaintyCalculator)
        {
            if (dgComposition == null
                && dcComposition == null)
            {
                return null;
            }

            var calculator = new AverageCompositionCalculator(config, ugcExpandedUncertaintyCalculator);
            var result = calculator.Calculate(dgComposition, dcComposition);
            return result;
        }

        /// <summary>
        /// Sorts chromatograms by calc type Id: "SimDisSeparatedGas" goes to DG,
        /// "SimDisStabilizedLiquid" goes to DC, a null or "None" type gets a "type not set"
        /// warning, and any other type gets a mismatch warning.
        /// </summary>
        private static List<string> MakePackages(
            IEnumerable<Chromatogram.Model.Chromatogram> chromatograms,
            Gost57851_2_2017_Config config,
            out RepeatabilityCompositionDistillationPackage dgPackage,
            out RepeatabilityCompositionDistillationPackage dcPackage)
        {
            var packageDGChromatograms = new List<Chromatogram.Model.Chromatogram>();
            var packageDCChromatograms = new List<Chromatogram.Model.Chromatogram>();
            var result = new List<string>();
            var warningMessagesNotSetExtType = new List<string>();
            foreach (var chromatogram in chromatograms)
            {
                if (chromatogram.CalcType.Id == null || chromatogram.CalcType.Id == "None")
                {
                    var warning = String.Format(Resources.DistillationWarningNotSetExtType, chromatogram.Number);
                    warningMessagesNotSetExtType.Add(warning);
                }
                else if (chromatogram.CalcType.Id == "SimDisSeparatedGas")
                {
                    packageDGChromatograms.Add(chromatogram);
                }
                else if (chromatogram.CalcType.Id == "SimDisStabilizedLiquid")
                {
                    packageDCChromatograms.Add(chromatogram);
                }
                else
                {
                    var warningMessage = String.Format(
                        Resources.DistillationNotMatchExtendedType,
                        chromatogram.Number);
                    result.Add(warningMessage);
                }
            }
            // A package exists only for a non-empty list, each tied to its own normalising
            // detector Id from the config.
            dgPackage = packageDGChromatograms.Count > 0 ? new RepeatabilityCompositionDistillationPackage(config.DgNormDetectorId, packageDGChromatograms) : null;
            dcPackage = packageDCChromatograms.Count > 0 ? new RepeatabilityCompositionDistillationPackage(config.DcNormDetectorId, packageDCChromatograms) : null;
            if (dcPackage != null)
            {
                // The condensate mass is averaged over the DC packages and copied to the DG
                // package, because the gas composition also reads DcMass.
                var volume = CombineHelper.AverageBySettings(dcPackage.Packages, true, p => p.DcMass);
                dcPackage.DcMass = volume;
                if (dgPackage != null)
                {
                    dgPackage.DcMass = volume;
                }
            }

            // The final order is the "type not set" warnings first, then the info message, then
            // the mismatch warnings.
            if (warningMessagesNotSetExtType.Count() > 0)
            {
                result.Insert(0, Resources.DistillationSetExtTypeInfo);
                result.InsertRange(0, warningMessagesNotSetExtType);
            }
            return result;
        }
        #endregion
    }
}
