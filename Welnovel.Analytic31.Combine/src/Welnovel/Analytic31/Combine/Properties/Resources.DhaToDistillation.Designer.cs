namespace Welnovel.Analytic31.Combine.Properties {
    public partial class Resources {
        
        public static string DhaFatalErrorHexenMissing {
            get {
                return ResourceManager.GetString("DhaFatalErrorHexenMissing", resourceCulture);
            }
        }
        
        public static string DhaGroupPlus {
            get {
                return ResourceManager.GetString("DhaGroupPlus", resourceCulture);
            }
        }
        
        public static string DhaGroups {
            get {
                return ResourceManager.GetString("DhaGroups", resourceCulture);
            }
        }
        
        public static string DhahexenMissing {
            get {
                return ResourceManager.GetString("DhahexenMissing", resourceCulture);
            }
        }
        
        public static string DhaHexenName {
            get {
                return ResourceManager.GetString("DhaHexenName", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonContentGroup {
            get {
                return ResourceManager.GetString("DhaHydrocarbonContentGroup", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonContentInGasolineFraction_Benzene {
            get {
                return ResourceManager.GetString("DhaHydrocarbonContentInGasolineFraction_Benzene", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonContentInGasolineFraction_FiveMembered {
            get {
                return ResourceManager.GetString("DhaHydrocarbonContentInGasolineFraction_FiveMembered", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonContentInGasolineFraction_IsomericStructure {
            get {
                return ResourceManager.GetString("DhaHydrocarbonContentInGasolineFraction_IsomericStructure", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonContentInGasolineFraction_NormalStructure {
            get {
                return ResourceManager.GetString("DhaHydrocarbonContentInGasolineFraction_NormalStructure", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonContentInGasolineFraction_SixMembered {
            get {
                return ResourceManager.GetString("DhaHydrocarbonContentInGasolineFraction_SixMembered", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonContentInGasolineFraction_Toluene {
            get {
                return ResourceManager.GetString("DhaHydrocarbonContentInGasolineFraction_Toluene", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonContentInGasolineFraction_Total {
            get {
                return ResourceManager.GetString("DhaHydrocarbonContentInGasolineFraction_Total", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonRatios_Alkanes_Cycloalcanes {
            get {
                return ResourceManager.GetString("DhaHydrocarbonRatios_Alkanes_Cycloalcanes", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonRatios_Aromatics_plus_2__Cycloalkanes {
            get {
                return ResourceManager.GetString("DhaHydrocarbonRatios_Aromatics_plus_2__Cycloalkanes", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonRatios_Aromatics_plus_cycloalkanes {
            get {
                return ResourceManager.GetString("DhaHydrocarbonRatios_Aromatics_plus_cycloalkanes", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonRatios_benzene_2_4_dimethylpentane {
            get {
                return ResourceManager.GetString("DhaHydrocarbonRatios_benzene_2_4_dimethylpentane", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonRatios_benzene_n_C6 {
            get {
                return ResourceManager.GetString("DhaHydrocarbonRatios_benzene_n_C6", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonRatios_Cyclohexanes_Alkanes {
            get {
                return ResourceManager.GetString("DhaHydrocarbonRatios_Cyclohexanes_Alkanes", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonRatios_Cyclopentanes_Cyclohexanes {
            get {
                return ResourceManager.GetString("DhaHydrocarbonRatios_Cyclopentanes_Cyclohexanes", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonRatios_cyclopentanes_isoalkanes {
            get {
                return ResourceManager.GetString("DhaHydrocarbonRatios_cyclopentanes_isoalkanes", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonRatios_ethylbenzene_xylene {
            get {
                return ResourceManager.GetString("DhaHydrocarbonRatios_ethylbenzene_xylene", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonRatios_Kmet {
            get {
                return ResourceManager.GetString("DhaHydrocarbonRatios_Kmet", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonRatios_mPXylenes_oXylene {
            get {
                return ResourceManager.GetString("DhaHydrocarbonRatios_mPXylenes_oXylene", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonRatios_mXylene_oXyl {
            get {
                return ResourceManager.GetString("DhaHydrocarbonRatios_mXylene_oXyl", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonRatios_Nalkanes_IsoAlkanes {
            get {
                return ResourceManager.GetString("DhaHydrocarbonRatios_Nalkanes_IsoAlkanes", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonRatios_nHeptane_methylcyclohexane {
            get {
                return ResourceManager.GetString("DhaHydrocarbonRatios_nHeptane_methylcyclohexane", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonRatios_toluene_n_C7 {
            get {
                return ResourceManager.GetString("DhaHydrocarbonRatios_toluene_n_C7", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonRatios_tsS6_2_mS6 {
            get {
                return ResourceManager.GetString("DhaHydrocarbonRatios_tsS6_2_mS6", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonRatios_tsS6_mtss5 {
            get {
                return ResourceManager.GetString("DhaHydrocarbonRatios_tsS6_mtss5", resourceCulture);
            }
        }
        
        public static string DhaHydrocarbonRatiosString {
            get {
                return ResourceManager.GetString("DhaHydrocarbonRatiosString", resourceCulture);
            }
        }
        
        public static string DhaHydrogenRep {
            get {
                return ResourceManager.GetString("DhaHydrogenRep", resourceCulture);
            }
        }
        
        public static string DhaIsoparaffins {
            get {
                return ResourceManager.GetString("DhaIsoparaffins", resourceCulture);
            }
        }
        
        public static string DhaKeys {
            get {
                return ResourceManager.GetString("DhaKeys", resourceCulture);
            }
        }
        
        public static string DhaKeys_Empty {
            get {
                return ResourceManager.GetString("DhaKeys_Empty", resourceCulture);
            }
        }
        
        public static string DhaKeys_Hint {
            get {
                return ResourceManager.GetString("DhaKeys_Hint", resourceCulture);
            }
        }
        
        public static string DhaKmetFormulaMessage {
            get {
                return ResourceManager.GetString("DhaKmetFormulaMessage", resourceCulture);
            }
        }
        
        public static string DhaMassFractionInternalStandard {
            get {
                return ResourceManager.GetString("DhaMassFractionInternalStandard", resourceCulture);
            }
        }
        
        public static string DhaMassPerc {
            get {
                return ResourceManager.GetString("DhaMassPerc", resourceCulture);
            }
        }
        
        public static string DhaMassTable {
            get {
                return ResourceManager.GetString("DhaMassTable", resourceCulture);
            }
        }
        
        public static string DhaMethod {
            get {
                return ResourceManager.GetString("DhaMethod", resourceCulture);
            }
        }
        
        public static string DhaMissingInTheHandBook {
            get {
                return ResourceManager.GetString("DhaMissingInTheHandBook", resourceCulture);
            }
        }
        
        public static string DhaMolarMassGramMol {
            get {
                return ResourceManager.GetString("DhaMolarMassGramMol", resourceCulture);
            }
        }
        
        public static string DhaMolarPerc {
            get {
                return ResourceManager.GetString("DhaMolarPerc", resourceCulture);
            }
        }
        
        public static string DhaMolarTable {
            get {
                return ResourceManager.GetString("DhaMolarTable", resourceCulture);
            }
        }
        
        public static string DhaMolMassAvg {
            get {
                return ResourceManager.GetString("DhaMolMassAvg", resourceCulture);
            }
        }
        
        public static string DhaMotorMethod {
            get {
                return ResourceManager.GetString("DhaMotorMethod", resourceCulture);
            }
        }
        
        public static string DhaNamesAreUnderlined {
            get {
                return ResourceManager.GetString("DhaNamesAreUnderlined", resourceCulture);
            }
        }
        
        public static string DhaNaphtenes {
            get {
                return ResourceManager.GetString("DhaNaphtenes", resourceCulture);
            }
        }
        
        public static string DhaNoChrom {
            get {
                return ResourceManager.GetString("DhaNoChrom", resourceCulture);
            }
        }
        
        public static string DhaNoInBaseIdenComponents {
            get {
                return ResourceManager.GetString("DhaNoInBaseIdenComponents", resourceCulture);
            }
        }
        
        public static string DhaNonNormalized {
            get {
                return ResourceManager.GetString("DhaNonNormalized", resourceCulture);
            }
        }
        
        public static string DhaNormalizationDetectPart {
            get {
                return ResourceManager.GetString("DhaNormalizationDetectPart", resourceCulture);
            }
        }
        
        public static string DhaNotIdentified {
            get {
                return ResourceManager.GetString("DhaNotIdentified", resourceCulture);
            }
        }
        
        public static string DhaNotIdentifiedPeakName {
            get {
                return ResourceManager.GetString("DhaNotIdentifiedPeakName", resourceCulture);
            }
        }
        
        public static string DhaOctaneMotorRep {
            get {
                return ResourceManager.GetString("DhaOctaneMotorRep", resourceCulture);
            }
        }
        
        public static string DhaOctaneNumForUnidentified {
            get {
                return ResourceManager.GetString("DhaOctaneNumForUnidentified", resourceCulture);
            }
        }
        
        public static string DhaOctaneResearchRep {
            get {
                return ResourceManager.GetString("DhaOctaneResearchRep", resourceCulture);
            }
        }
        
        public static string DhaOilDensity {
            get {
                return ResourceManager.GetString("DhaOilDensity", resourceCulture);
            }
        }
        
        public static string DhaOlefins {
            get {
                return ResourceManager.GetString("DhaOlefins", resourceCulture);
            }
        }
        
        public static string DhaOxygenates {
            get {
                return ResourceManager.GetString("DhaOxygenates", resourceCulture);
            }
        }
        
        public static string DhaOxygenatesRep {
            get {
                return ResourceManager.GetString("DhaOxygenatesRep", resourceCulture);
            }
        }
        
        public static string DhaOxygenPartMassPerc {
            get {
                return ResourceManager.GetString("DhaOxygenPartMassPerc", resourceCulture);
            }
        }
        
        public static string DhaOxygenRep {
            get {
                return ResourceManager.GetString("DhaOxygenRep", resourceCulture);
            }
        }
        
        public static string DhaParaffins {
            get {
                return ResourceManager.GetString("DhaParaffins", resourceCulture);
            }
        }
        
        public static string DhaPeaksGroups {
            get {
                return ResourceManager.GetString("DhaPeaksGroups", resourceCulture);
            }
        }
        
        public static string DhaPeakWrapper_ComponentCycleCn {
            get {
                return ResourceManager.GetString("DhaPeakWrapper_ComponentCycleCn", resourceCulture);
            }
        }
        
        public static string Dhapieces {
            get {
                return ResourceManager.GetString("Dhapieces", resourceCulture);
            }
        }
        
        public static string DhaPmIndex {
            get {
                return ResourceManager.GetString("DhaPmIndex", resourceCulture);
            }
        }
        
        public static string DhaPMindexRep {
            get {
                return ResourceManager.GetString("DhaPMindexRep", resourceCulture);
            }
        }
        
        public static string Dhar1MassPerc {
            get {
                return ResourceManager.GetString("Dhar1MassPerc", resourceCulture);
            }
        }
        
        public static string DhaR2MassPerc {
            get {
                return ResourceManager.GetString("DhaR2MassPerc", resourceCulture);
            }
        }
        
        public static string DhaRelDensityAvg15 {
            get {
                return ResourceManager.GetString("DhaRelDensityAvg15", resourceCulture);
            }
        }
        
        public static string DhaRelDensityAvg20 {
            get {
                return ResourceManager.GetString("DhaRelDensityAvg20", resourceCulture);
            }
        }
        
        public static string DhaRepeatedPeaksMessage {
            get {
                return ResourceManager.GetString("DhaRepeatedPeaksMessage", resourceCulture);
            }
        }
        
        public static string DhaReportType {
            get {
                return ResourceManager.GetString("DhaReportType", resourceCulture);
            }
        }
        
        public static string DhaReportType_Detailed {
            get {
                return ResourceManager.GetString("DhaReportType_Detailed", resourceCulture);
            }
        }
        
        public static string DhaReportType_Summary {
            get {
                return ResourceManager.GetString("DhaReportType_Summary", resourceCulture);
            }
        }
        
        public static string DhaResearchMethod {
            get {
                return ResourceManager.GetString("DhaResearchMethod", resourceCulture);
            }
        }
        
        public static string DhaSettingss {
            get {
                return ResourceManager.GetString("DhaSettingss", resourceCulture);
            }
        }
        
        public static string DhaThereAreComponents {
            get {
                return ResourceManager.GetString("DhaThereAreComponents", resourceCulture);
            }
        }
        
        public static string DhaToGroupCPlus {
            get {
                return ResourceManager.GetString("DhaToGroupCPlus", resourceCulture);
            }
        }
        
        public static string DhaTotal_Result {
            get {
                return ResourceManager.GetString("DhaTotal_Result", resourceCulture);
            }
        }
        
        public static string DhaVaporPressure {
            get {
                return ResourceManager.GetString("DhaVaporPressure", resourceCulture);
            }
        }
        
        public static string DhaVolumePerc {
            get {
                return ResourceManager.GetString("DhaVolumePerc", resourceCulture);
            }
        }
        
        public static string DhaVolumeTable {
            get {
                return ResourceManager.GetString("DhaVolumeTable", resourceCulture);
            }
        }
        
        public static string DhaWarning {
            get {
                return ResourceManager.GetString("DhaWarning", resourceCulture);
            }
        }
        
        public static string Distillation {
            get {
                return ResourceManager.GetString("Distillation", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_ComponentFractionComposition {
            get {
                return ResourceManager.GetString("Distillation_Composition_ComponentFractionComposition", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_ComponentGroupComposition {
            get {
                return ResourceManager.GetString("Distillation_Composition_ComponentGroupComposition", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_ComponentMass {
            get {
                return ResourceManager.GetString("Distillation_Composition_ComponentMass", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_ContentOfFractions {
            get {
                return ResourceManager.GetString("Distillation_Composition_ContentOfFractions", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_ContentOfGroups {
            get {
                return ResourceManager.GetString("Distillation_Composition_ContentOfGroups", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_DC {
            get {
                return ResourceManager.GetString("Distillation_Composition_DC", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_DegassedCondensate {
            get {
                return ResourceManager.GetString("Distillation_Composition_DegassedCondensate", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_DegassingGas {
            get {
                return ResourceManager.GetString("Distillation_Composition_DegassingGas", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_Density {
            get {
                return ResourceManager.GetString("Distillation_Composition_Density", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_Detailed {
            get {
                return ResourceManager.GetString("Distillation_Composition_Detailed", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_DG {
            get {
                return ResourceManager.GetString("Distillation_Composition_DG", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_DgMolarMass {
            get {
                return ResourceManager.GetString("Distillation_Composition_DgMolarMass", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_Mass {
            get {
                return ResourceManager.GetString("Distillation_Composition_Mass", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_MassFractionOfComponent {
            get {
                return ResourceManager.GetString("Distillation_Composition_MassFractionOfComponent", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_MassFractionOfSulfur {
            get {
                return ResourceManager.GetString("Distillation_Composition_MassFractionOfSulfur", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_MassFractionOfTotalSulfur {
            get {
                return ResourceManager.GetString("Distillation_Composition_MassFractionOfTotalSulfur", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_MassOfComponent {
            get {
                return ResourceManager.GetString("Distillation_Composition_MassOfComponent", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_MassOfSulfur {
            get {
                return ResourceManager.GetString("Distillation_Composition_MassOfSulfur", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_MassPerc {
            get {
                return ResourceManager.GetString("Distillation_Composition_MassPerc", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_Molar {
            get {
                return ResourceManager.GetString("Distillation_Composition_Molar", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_MolarMass_gmol {
            get {
                return ResourceManager.GetString("Distillation_Composition_MolarMass_gmol", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_MolarPerc {
            get {
                return ResourceManager.GetString("Distillation_Composition_MolarPerc", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_MolCount {
            get {
                return ResourceManager.GetString("Distillation_Composition_MolCount", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_MolecularMass {
            get {
                return ResourceManager.GetString("Distillation_Composition_MolecularMass", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_MoleFractionOfTotalSulfur {
            get {
                return ResourceManager.GetString("Distillation_Composition_MoleFractionOfTotalSulfur", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_SeparationGas {
            get {
                return ResourceManager.GetString("Distillation_Composition_SeparationGas", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_SG {
            get {
                return ResourceManager.GetString("Distillation_Composition_SG", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_ShowAbsoluteErrors {
            get {
                return ResourceManager.GetString("Distillation_Composition_ShowAbsoluteErrors", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_UGC {
            get {
                return ResourceManager.GetString("Distillation_Composition_UGC", resourceCulture);
            }
        }
        
        public static string Distillation_Composition_UnstableGasCondensate {
            get {
                return ResourceManager.GetString("Distillation_Composition_UnstableGasCondensate", resourceCulture);
            }
        }
        
        public static string Distillation_Repeatability_AccepatbleRating {
            get {
                return ResourceManager.GetString("Distillation_Repeatability_AccepatbleRating", resourceCulture);
            }
        }
        
        public static string Distillation_Repeatability_Acceptability {
            get {
                return ResourceManager.GetString("Distillation_Repeatability_Acceptability", resourceCulture);
            }
        }
        
        public static string Distillation_Repeatability_Acceptable {
            get {
                return ResourceManager.GetString("Distillation_Repeatability_Acceptable", resourceCulture);
            }
        }
        
        public static string Distillation_Repeatability_AllowableDifference {
            get {
                return ResourceManager.GetString("Distillation_Repeatability_AllowableDifference", resourceCulture);
            }
        }
        
        public static string Distillation_Repeatability_AllowableDifference_Mass {
            get {
                return ResourceManager.GetString("Distillation_Repeatability_AllowableDifference_Mass", resourceCulture);
            }
        }
        
        public static string Distillation_Repeatability_AllowableDifference_Shortcut {
            get {
                return ResourceManager.GetString("Distillation_Repeatability_AllowableDifference_Shortcut", resourceCulture);
            }
        }
        
        public static string Distillation_Repeatability_Average {
            get {
                return ResourceManager.GetString("Distillation_Repeatability_Average", resourceCulture);
            }
        }
        
        public static string Distillation_Repeatability_Average_Mass {
            get {
                return ResourceManager.GetString("Distillation_Repeatability_Average_Mass", resourceCulture);
            }
        }
        
        public static string Distillation_Repeatability_Average_Shortcut {
            get {
                return ResourceManager.GetString("Distillation_Repeatability_Average_Shortcut", resourceCulture);
            }
        }
        
        public static string Distillation_Repeatability_AverageMassSumCheckMessage {
            get {
                return ResourceManager.GetString("Distillation_Repeatability_AverageMassSumCheckMessage", resourceCulture);
            }
        }
        
        public static string Distillation_Repeatability_Difference {
            get {
                return ResourceManager.GetString("Distillation_Repeatability_Difference", resourceCulture);
            }
        }
        
        public static string Distillation_Repeatability_Difference_Mass {
            get {
                return ResourceManager.GetString("Distillation_Repeatability_Difference_Mass", resourceCulture);
            }
        }
        
        public static string Distillation_Repeatability_Difference_Shortcut {
            get {
                return ResourceManager.GetString("Distillation_Repeatability_Difference_Shortcut", resourceCulture);
            }
        }
        
        public static string Distillation_Repeatability_HydrocarbonAverageMassSumCheckMessage {
            get {
                return ResourceManager.GetString("Distillation_Repeatability_HydrocarbonAverageMassSumCheckMessage", resourceCulture);
            }
        }
        
        public static string Distillation_Repeatability_Molar {
            get {
                return ResourceManager.GetString("Distillation_Repeatability_Molar", resourceCulture);
            }
        }
        
        public static string Distillation_Repeatability_RepeatabilityLimit {
            get {
                return ResourceManager.GetString("Distillation_Repeatability_RepeatabilityLimit", resourceCulture);
            }
        }
        
        public static string Distillation_Repeatability_Temperature {
            get {
                return ResourceManager.GetString("Distillation_Repeatability_Temperature", resourceCulture);
            }
        }
        
        public static string Distillation_Repeatability_Unacceptable {
            get {
                return ResourceManager.GetString("Distillation_Repeatability_Unacceptable", resourceCulture);
            }
        }
        
        public static string Distillation_Repeatability_Unnormed {
            get {
                return ResourceManager.GetString("Distillation_Repeatability_Unnormed", resourceCulture);
            }
        }
        
        public static string DistillationAirCorrection {
            get {
                return ResourceManager.GetString("DistillationAirCorrection", resourceCulture);
            }
        }
        
        public static string DistillationCalcStandardResidue {
            get {
                return ResourceManager.GetString("DistillationCalcStandardResidue", resourceCulture);
            }
        }
        
        public static string DistillationCalculate {
            get {
                return ResourceManager.GetString("DistillationCalculate", resourceCulture);
            }
        }
        
        public static string DistillationCalculateCompositionAndDensity {
            get {
                return ResourceManager.GetString("DistillationCalculateCompositionAndDensity", resourceCulture);
            }
        }
        
        public static string DistillationCalculateGasFactor {
            get {
                return ResourceManager.GetString("DistillationCalculateGasFactor", resourceCulture);
            }
        }
        
        public static string DistillationCalculateK1 {
            get {
                return ResourceManager.GetString("DistillationCalculateK1", resourceCulture);
            }
        }
        
        public static string DistillationCalculateMr {
            get {
                return ResourceManager.GetString("DistillationCalculateMr", resourceCulture);
            }
        }
        
        public static string DistillationCalculationChromatograms {
            get {
                return ResourceManager.GetString("DistillationCalculationChromatograms", resourceCulture);
            }
        }
        
        public static string DistillationCalculationType {
            get {
                return ResourceManager.GetString("DistillationCalculationType", resourceCulture);
            }
        }
        
        public static string DistillationCalculationType_ByFractions {
            get {
                return ResourceManager.GetString("DistillationCalculationType_ByFractions", resourceCulture);
            }
        }
        
        public static string DistillationCalculationType_ByGroups {
            get {
                return ResourceManager.GetString("DistillationCalculationType_ByGroups", resourceCulture);
            }
        }
        
        public static string DistillationCalculationType_ByGroupsByParaffin {
            get {
                return ResourceManager.GetString("DistillationCalculationType_ByGroupsByParaffin", resourceCulture);
            }
        }
        
        public static string DistillationCalculationType_Standard {
            get {
                return ResourceManager.GetString("DistillationCalculationType_Standard", resourceCulture);
            }
        }
        
        public static string DistillationCalibrationUnits_Mass {
            get {
                return ResourceManager.GetString("DistillationCalibrationUnits_Mass", resourceCulture);
            }
        }
        
        public static string DistillationCalibrationUnits_Molar {
            get {
                return ResourceManager.GetString("DistillationCalibrationUnits_Molar", resourceCulture);
            }
        }
        
        public static string DistillationCalibrationUnitsDc {
            get {
                return ResourceManager.GetString("DistillationCalibrationUnitsDc", resourceCulture);
            }
        }
        
        public static string DistillationCarbon {
            get {
                return ResourceManager.GetString("DistillationCarbon", resourceCulture);
            }
        }
        
        public static string DistillationChannelsForHydrocarbonComposition {
            get {
                return ResourceManager.GetString("DistillationChannelsForHydrocarbonComposition", resourceCulture);
            }
        }
        
        public static string DistillationChartCoefficients {
            get {
                return ResourceManager.GetString("DistillationChartCoefficients", resourceCulture);
            }
        }
        
        public static string DistillationChartDistOffPercent2Temperature {
            get {
                return ResourceManager.GetString("DistillationChartDistOffPercent2Temperature", resourceCulture);
            }
        }
        
        public static string DistillationChartHeight {
            get {
                return ResourceManager.GetString("DistillationChartHeight", resourceCulture);
            }
        }
        
        public static string DistillationChartMolarMass {
            get {
                return ResourceManager.GetString("DistillationChartMolarMass", resourceCulture);
            }
        }
        
        public static string DistillationChartRepeatability {
            get {
                return ResourceManager.GetString("DistillationChartRepeatability", resourceCulture);
            }
        }
        
        public static string DistillationCharts {
            get {
                return ResourceManager.GetString("DistillationCharts", resourceCulture);
            }
        }
        
        public static string DistillationChartTemperatureFromTime {
            get {
                return ResourceManager.GetString("DistillationChartTemperatureFromTime", resourceCulture);
            }
        }
        
        public static string DistillationChartTemperatures {
            get {
                return ResourceManager.GetString("DistillationChartTemperatures", resourceCulture);
            }
        }
        
        public static string DistillationChromatogramIstd {
            get {
                return ResourceManager.GetString("DistillationChromatogramIstd", resourceCulture);
            }
        }
        
        public static string DistillationComponent {
            get {
                return ResourceManager.GetString("DistillationComponent", resourceCulture);
            }
        }
        
        public static string DistillationComponentFractionSorting {
            get {
                return ResourceManager.GetString("DistillationComponentFractionSorting", resourceCulture);
            }
        }
        
        public static string DistillationComponentFractionSortingMode_Fifth {
            get {
                return ResourceManager.GetString("DistillationComponentFractionSortingMode_Fifth", resourceCulture);
            }
        }
        
        public static string DistillationComponentFractionSortingMode_First {
            get {
                return ResourceManager.GetString("DistillationComponentFractionSortingMode_First", resourceCulture);
            }
        }
        
        public static string DistillationComponentFractionSortingMode_Forth {
            get {
                return ResourceManager.GetString("DistillationComponentFractionSortingMode_Forth", resourceCulture);
            }
        }
        
        public static string DistillationComponentFractionSortingMode_Second {
            get {
                return ResourceManager.GetString("DistillationComponentFractionSortingMode_Second", resourceCulture);
            }
        }
        
        public static string DistillationComponentFractionSortingMode_Seventh {
            get {
                return ResourceManager.GetString("DistillationComponentFractionSortingMode_Seventh", resourceCulture);
            }
        }
        
        public static string DistillationComponentFractionSortingMode_Sixth {
            get {
                return ResourceManager.GetString("DistillationComponentFractionSortingMode_Sixth", resourceCulture);
            }
        }
        
        public static string DistillationComponentFractionSortingMode_Third {
            get {
                return ResourceManager.GetString("DistillationComponentFractionSortingMode_Third", resourceCulture);
            }
        }
        
        public static string DistillationComposition {
            get {
                return ResourceManager.GetString("DistillationComposition", resourceCulture);
            }
        }
        
        public static string DistillationCompositionComponentOrFraction {
            get {
                return ResourceManager.GetString("DistillationCompositionComponentOrFraction", resourceCulture);
            }
        }
        
        public static string DistillationCompositionComponents {
            get {
                return ResourceManager.GetString("DistillationCompositionComponents", resourceCulture);
            }
        }
        
        public static string DistillationCompositionComponentsFractions {
            get {
                return ResourceManager.GetString("DistillationCompositionComponentsFractions", resourceCulture);
            }
        }
        
        public static string DistillationCompositionFractions {
            get {
                return ResourceManager.GetString("DistillationCompositionFractions", resourceCulture);
            }
        }
        
        public static string DistillationCompositionGroup {
            get {
                return ResourceManager.GetString("DistillationCompositionGroup", resourceCulture);
            }
        }
        
        public static string DistillationCompositionGroupHeavy {
            get {
                return ResourceManager.GetString("DistillationCompositionGroupHeavy", resourceCulture);
            }
        }
        
        public static string DistillationCompositionGroupLight {
            get {
                return ResourceManager.GetString("DistillationCompositionGroupLight", resourceCulture);
            }
        }
        
        public static string DistillationCorrelation {
            get {
                return ResourceManager.GetString("DistillationCorrelation", resourceCulture);
            }
        }
        
        public static string DistillationCorrelation_AstmD1160 {
            get {
                return ResourceManager.GetString("DistillationCorrelation_AstmD1160", resourceCulture);
            }
        }
        
        public static string DistillationCorrelation_AstmD2887 {
            get {
                return ResourceManager.GetString("DistillationCorrelation_AstmD2887", resourceCulture);
            }
        }
        
        public static string DistillationCorrelation_Custom {
            get {
                return ResourceManager.GetString("DistillationCorrelation_Custom", resourceCulture);
            }
        }
        
        public static string DistillationCorrelation_STP577 {
            get {
                return ResourceManager.GetString("DistillationCorrelation_STP577", resourceCulture);
            }
        }
        
        public static string DistillationCorrelationShortTitle {
            get {
                return ResourceManager.GetString("DistillationCorrelationShortTitle", resourceCulture);
            }
        }
        
        public static string DistillationCorrelationStep {
            get {
                return ResourceManager.GetString("DistillationCorrelationStep", resourceCulture);
            }
        }
        
        public static string DistillationCorrelationTitle {
            get {
                return ResourceManager.GetString("DistillationCorrelationTitle", resourceCulture);
            }
        }
        
        public static string DistillationCustomCompositionFractions {
            get {
                return ResourceManager.GetString("DistillationCustomCompositionFractions", resourceCulture);
            }
        }
        
        public static string DistillationCustomCompositionFractionsByTemperatureShort {
            get {
                return ResourceManager.GetString("DistillationCustomCompositionFractionsByTemperatureShort", resourceCulture);
            }
        }
        
        public static string DistillationDegassedCondensateNormDetector {
            get {
                return ResourceManager.GetString("DistillationDegassedCondensateNormDetector", resourceCulture);
            }
        }
        
        public static string DistillationDegassingGasNormDetector {
            get {
                return ResourceManager.GetString("DistillationDegassingGasNormDetector", resourceCulture);
            }
        }
        
        public static string DistillationDensityDg {
            get {
                return ResourceManager.GetString("DistillationDensityDg", resourceCulture);
            }
        }
    }
}
