#pragma warning disable 1591

namespace Welnovel.Analytic31.Combine.Properties {
    
    
    public partial class Resources {
        
        public static string DistillationDgVolume {
            get {
                return ResourceManager.GetString("DistillationDgVolume", resourceCulture);
            }
        }

        public static string DistillationDistillateByComponent {
            get {
                return ResourceManager.GetString("DistillationDistillateByComponent", resourceCulture);
            }
        }

        public static string DistillationDistillateByComponentBegin {
            get {
                return ResourceManager.GetString("DistillationDistillateByComponentBegin", resourceCulture);
            }
        }

        public static string DistillationDistillateByComponentEnd {
            get {
                return ResourceManager.GetString("DistillationDistillateByComponentEnd", resourceCulture);
            }
        }

        public static string DistillationDrawChartError {
            get {
                return ResourceManager.GetString("DistillationDrawChartError", resourceCulture);
            }
        }

        public static string DistillationErrorApproximationFunctionCoeffsNotCalc {
            get {
                return ResourceManager.GetString("DistillationErrorApproximationFunctionCoeffsNotCalc", resourceCulture);
            }
        }

        public static string DistillationErrorApproximationFunctionCoeffsNotExist {
            get {
                return ResourceManager.GetString("DistillationErrorApproximationFunctionCoeffsNotExist", resourceCulture);
            }
        }

        public static string DistillationErrorChannelDataEmpty {
            get {
                return ResourceManager.GetString("DistillationErrorChannelDataEmpty", resourceCulture);
            }
        }

        public static string DistillationErrorChannelPeaksEmpty {
            get {
                return ResourceManager.GetString("DistillationErrorChannelPeaksEmpty", resourceCulture);
            }
        }

        public static string DistillationErrorCheckSettings {
            get {
                return ResourceManager.GetString("DistillationErrorCheckSettings", resourceCulture);
            }
        }

        public static string DistillationErrorCheckSimDisMarkup {
            get {
                return ResourceManager.GetString("DistillationErrorCheckSimDisMarkup", resourceCulture);
            }
        }

        public static string DistillationErrorComponentBoilingTemperatureNotSet {
            get {
                return ResourceManager.GetString("DistillationErrorComponentBoilingTemperatureNotSet", resourceCulture);
            }
        }

        public static string DistillationErrorComponentNotFound {
            get {
                return ResourceManager.GetString("DistillationErrorComponentNotFound", resourceCulture);
            }
        }

        public static string DistillationErrorCorrelationDataNotExist {
            get {
                return ResourceManager.GetString("DistillationErrorCorrelationDataNotExist", resourceCulture);
            }
        }

        public static string DistillationErrorDataEmpty {
            get {
                return ResourceManager.GetString("DistillationErrorDataEmpty", resourceCulture);
            }
        }

        public static string DistillationErrorDcDensityNotSpecified {
            get {
                return ResourceManager.GetString("DistillationErrorDcDensityNotSpecified", resourceCulture);
            }
        }

        public static string DistillationErrorDgDensityNotSpecified {
            get {
                return ResourceManager.GetString("DistillationErrorDgDensityNotSpecified", resourceCulture);
            }
        }

        public static string DistillationErrorInvalidList {
            get {
                return ResourceManager.GetString("DistillationErrorInvalidList", resourceCulture);
            }
        }

        public static string DistillationErrorNoDataForBoilingTempByTime {
            get {
                return ResourceManager.GetString("DistillationErrorNoDataForBoilingTempByTime", resourceCulture);
            }
        }

        public static string DistillationErrorNoDataForK1ByTime {
            get {
                return ResourceManager.GetString("DistillationErrorNoDataForK1ByTime", resourceCulture);
            }
        }

        public static string DistillationErrorNoDataForMrByTemperature {
            get {
                return ResourceManager.GetString("DistillationErrorNoDataForMrByTemperature", resourceCulture);
            }
        }

        public static string DistillationErrorNoDetectorNorm {
            get {
                return ResourceManager.GetString("DistillationErrorNoDetectorNorm", resourceCulture);
            }
        }

        public static string DistillationErrorNoK1 {
            get {
                return ResourceManager.GetString("DistillationErrorNoK1", resourceCulture);
            }
        }

        public static string DistillationErrorNormalizationChannelNotFound {
            get {
                return ResourceManager.GetString("DistillationErrorNormalizationChannelNotFound", resourceCulture);
            }
        }

        public static string DistillationErrorNormalizationChannelNotFoundWithoutName {
            get {
                return ResourceManager.GetString("DistillationErrorNormalizationChannelNotFoundWithoutName", resourceCulture);
            }
        }

        public static string DistillationErrorNotSelectedDcCalibrationChromatograms {
            get {
                return ResourceManager.GetString("DistillationErrorNotSelectedDcCalibrationChromatograms", resourceCulture);
            }
        }

        public static string DistillationErrorNotSelectedDgCalibrationChromatograms {
            get {
                return ResourceManager.GetString("DistillationErrorNotSelectedDgCalibrationChromatograms", resourceCulture);
            }
        }

        public static string DistillationErrorResultsNotFound {
            get {
                return ResourceManager.GetString("DistillationErrorResultsNotFound", resourceCulture);
            }
        }

        public static string DistillationErrorTemperaturesNoMonotonic {
            get {
                return ResourceManager.GetString("DistillationErrorTemperaturesNoMonotonic", resourceCulture);
            }
        }

        public static string DistillationErrorTemperaturesNoMonotonicRowFormat {
            get {
                return ResourceManager.GetString("DistillationErrorTemperaturesNoMonotonicRowFormat", resourceCulture);
            }
        }

        public static string DistillationFirstFractionBeginTemperature {
            get {
                return ResourceManager.GetString("DistillationFirstFractionBeginTemperature", resourceCulture);
            }
        }

        public static string DistillationFirstFractionEndTemperature {
            get {
                return ResourceManager.GetString("DistillationFirstFractionEndTemperature", resourceCulture);
            }
        }

        public static string DistillationFlashPoint {
            get {
                return ResourceManager.GetString("DistillationFlashPoint", resourceCulture);
            }
        }

        public static string DistillationFlashPoint_All {
            get {
                return ResourceManager.GetString("DistillationFlashPoint_All", resourceCulture);
            }
        }

        public static string DistillationFlashPoint_AstmD3828 {
            get {
                return ResourceManager.GetString("DistillationFlashPoint_AstmD3828", resourceCulture);
            }
        }

        public static string DistillationFlashPoint_AstmD56 {
            get {
                return ResourceManager.GetString("DistillationFlashPoint_AstmD56", resourceCulture);
            }
        }

        public static string DistillationFlashPoint_AstmD93 {
            get {
                return ResourceManager.GetString("DistillationFlashPoint_AstmD93", resourceCulture);
            }
        }

        public static string DistillationFlashPointD3828 {
            get {
                return ResourceManager.GetString("DistillationFlashPointD3828", resourceCulture);
            }
        }

        public static string DistillationFlashPointD56 {
            get {
                return ResourceManager.GetString("DistillationFlashPointD56", resourceCulture);
            }
        }

        public static string DistillationFlashPointD93 {
            get {
                return ResourceManager.GetString("DistillationFlashPointD93", resourceCulture);
            }
        }

        public static string DistillationFlashPointNotValid {
            get {
                return ResourceManager.GetString("DistillationFlashPointNotValid", resourceCulture);
            }
        }

        public static string DistillationFractionalCompositionByDistillatePercentage {
            get {
                return ResourceManager.GetString("DistillationFractionalCompositionByDistillatePercentage", resourceCulture);
            }
        }

        public static string DistillationFractionalCompositionByDistillationTemperature {
            get {
                return ResourceManager.GetString("DistillationFractionalCompositionByDistillationTemperature", resourceCulture);
            }
        }

        public static string DistillationFractionsFromXlsx {
            get {
                return ResourceManager.GetString("DistillationFractionsFromXlsx", resourceCulture);
            }
        }

        public static string DistillationGasFactor {
            get {
                return ResourceManager.GetString("DistillationGasFactor", resourceCulture);
            }
        }

        public static string DistillationGroupIntoCPlus {
            get {
                return ResourceManager.GetString("DistillationGroupIntoCPlus", resourceCulture);
            }
        }

        public static string DistillationGroupIntoCPlusDc {
            get {
                return ResourceManager.GetString("DistillationGroupIntoCPlusDc", resourceCulture);
            }
        }

        public static string DistillationGroupIntoCPlusDg {
            get {
                return ResourceManager.GetString("DistillationGroupIntoCPlusDg", resourceCulture);
            }
        }

        public static string DistillationGroupIntoCPlusStartingFrom {
            get {
                return ResourceManager.GetString("DistillationGroupIntoCPlusStartingFrom", resourceCulture);
            }
        }

        public static string DistillationGroupIntoCPlusStartingFromDc {
            get {
                return ResourceManager.GetString("DistillationGroupIntoCPlusStartingFromDc", resourceCulture);
            }
        }

        public static string DistillationGroupIntoCPlusStartingFromDg {
            get {
                return ResourceManager.GetString("DistillationGroupIntoCPlusStartingFromDg", resourceCulture);
            }
        }

        public static string DistillationGroupIntoCPlusStartingFromUgc {
            get {
                return ResourceManager.GetString("DistillationGroupIntoCPlusStartingFromUgc", resourceCulture);
            }
        }

        public static string DistillationGroupIntoCPlusUgc {
            get {
                return ResourceManager.GetString("DistillationGroupIntoCPlusUgc", resourceCulture);
            }
        }

        public static string DistillationGroupProfile {
            get {
                return ResourceManager.GetString("DistillationGroupProfile", resourceCulture);
            }
        }

        public static string DistillationGroupProfileCarbon {
            get {
                return ResourceManager.GetString("DistillationGroupProfileCarbon", resourceCulture);
            }
        }

        public static string DistillationGroupProfileNonParaffines {
            get {
                return ResourceManager.GetString("DistillationGroupProfileNonParaffines", resourceCulture);
            }
        }

        public static string DistillationGroupProfileParaffines {
            get {
                return ResourceManager.GetString("DistillationGroupProfileParaffines", resourceCulture);
            }
        }

        public static string DistillationGroupProfiles {
            get {
                return ResourceManager.GetString("DistillationGroupProfiles", resourceCulture);
            }
        }

        public static string DistillationHelium {
            get {
                return ResourceManager.GetString("DistillationHelium", resourceCulture);
            }
        }

        public static string DistillationIndividualDistOffMassPoints {
            get {
                return ResourceManager.GetString("DistillationIndividualDistOffMassPoints", resourceCulture);
            }
        }

        public static string DistillationIndividualDistOffTemperaturePoints {
            get {
                return ResourceManager.GetString("DistillationIndividualDistOffTemperaturePoints", resourceCulture);
            }
        }

        public static string DistillationInterpolation {
            get {
                return ResourceManager.GetString("DistillationInterpolation", resourceCulture);
            }
        }

        public static string DistillationInterpolation_Linear {
            get {
                return ResourceManager.GetString("DistillationInterpolation_Linear", resourceCulture);
            }
        }

        public static string DistillationInterpolation_Polynomial {
            get {
                return ResourceManager.GetString("DistillationInterpolation_Polynomial", resourceCulture);
            }
        }

        public static string DistillationK1 {
            get {
                return ResourceManager.GetString("DistillationK1", resourceCulture);
            }
        }

        public static string DistillationLowerLimit_Mass {
            get {
                return ResourceManager.GetString("DistillationLowerLimit_Mass", resourceCulture);
            }
        }

        public static string DistillationLowerLimit_Temperature {
            get {
                return ResourceManager.GetString("DistillationLowerLimit_Temperature", resourceCulture);
            }
        }

        public static string DistillationMassDc {
            get {
                return ResourceManager.GetString("DistillationMassDc", resourceCulture);
            }
        }

        public static string DistillationMassPerc {
            get {
                return ResourceManager.GetString("DistillationMassPerc", resourceCulture);
            }
        }

        public static string DistillationMassPercent {
            get {
                return ResourceManager.GetString("DistillationMassPercent", resourceCulture);
            }
        }

        public static string DistillationMassPercentSep {
            get {
                return ResourceManager.GetString("DistillationMassPercentSep", resourceCulture);
            }
        }

        public static string DistillationMethane {
            get {
                return ResourceManager.GetString("DistillationMethane", resourceCulture);
            }
        }

        public static string DistillationMethane_ByAnalysis {
            get {
                return ResourceManager.GetString("DistillationMethane_ByAnalysis", resourceCulture);
            }
        }

        public static string DistillationMethane_ByDifferenсe {
            get {
                return ResourceManager.GetString("DistillationMethane_ByDifferenсe", resourceCulture);
            }
        }

        public static string DistillationMethanol {
            get {
                return ResourceManager.GetString("DistillationMethanol", resourceCulture);
            }
        }

        public static string DistillationMethanol_Direct {
            get {
                return ResourceManager.GetString("DistillationMethanol_Direct", resourceCulture);
            }
        }

        public static string DistillationMethanol_Water {
            get {
                return ResourceManager.GetString("DistillationMethanol_Water", resourceCulture);
            }
        }

        public static string DistillationMolarMass {
            get {
                return ResourceManager.GetString("DistillationMolarMass", resourceCulture);
            }
        }

        public static string DistillationNormDetector {
            get {
                return ResourceManager.GetString("DistillationNormDetector", resourceCulture);
            }
        }

        public static string DistillationNormDetectorDefault {
            get {
                return ResourceManager.GetString("DistillationNormDetectorDefault", resourceCulture);
            }
        }

        public static string DistillationNormPercent {
            get {
                return ResourceManager.GetString("DistillationNormPercent", resourceCulture);
            }
        }

        public static string DistillationNotMatchExtendedType {
            get {
                return ResourceManager.GetString("DistillationNotMatchExtendedType", resourceCulture);
            }
        }

        public static string DistillationOffPercent {
            get {
                return ResourceManager.GetString("DistillationOffPercent", resourceCulture);
            }
        }

        public static string DistillationOffTemperature {
            get {
                return ResourceManager.GetString("DistillationOffTemperature", resourceCulture);
            }
        }

        public static string DistillationParaffins {
            get {
                return ResourceManager.GetString("DistillationParaffins", resourceCulture);
            }
        }

        public static string DistillationParamVolatilityByAstm {
            get {
                return ResourceManager.GetString("DistillationParamVolatilityByAstm", resourceCulture);
            }
        }

        public static string DistillationParamVolatilityByTemperature {
            get {
                return ResourceManager.GetString("DistillationParamVolatilityByTemperature", resourceCulture);
            }
        }

        public static string DistillationPeaks {
            get {
                return ResourceManager.GetString("DistillationPeaks", resourceCulture);
            }
        }

        public static string DistillationQfCoefficient {
            get {
                return ResourceManager.GetString("DistillationQfCoefficient", resourceCulture);
            }
        }

        public static string DistillationQfWindowEnd {
            get {
                return ResourceManager.GetString("DistillationQfWindowEnd", resourceCulture);
            }
        }

        public static string DistillationQfWindowStart {
            get {
                return ResourceManager.GetString("DistillationQfWindowStart", resourceCulture);
            }
        }

        public static string DistillationRecoveryMassPercent {
            get {
                return ResourceManager.GetString("DistillationRecoveryMassPercent", resourceCulture);
            }
        }

        public static string DistillationRecoveryVolumePercent {
            get {
                return ResourceManager.GetString("DistillationRecoveryVolumePercent", resourceCulture);
            }
        }

        public static byte[] DistillationRef {
            get {
                object obj = ResourceManager.GetObject("DistillationRef", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static string DistillationReportRoundFormat {
            get {
                return ResourceManager.GetString("DistillationReportRoundFormat", resourceCulture);
            }
        }

        public static string DistillationReportSections {
            get {
                return ResourceManager.GetString("DistillationReportSections", resourceCulture);
            }
        }

        public static string DistillationReportSections_DCSulfurComposition {
            get {
                return ResourceManager.GetString("DistillationReportSections_DCSulfurComposition", resourceCulture);
            }
        }

        public static string DistillationReportSections_DegassedCondensateComposition {
            get {
                return ResourceManager.GetString("DistillationReportSections_DegassedCondensateComposition", resourceCulture);
            }
        }

        public static string DistillationReportSections_DegassedCondensateRepeatability {
            get {
                return ResourceManager.GetString("DistillationReportSections_DegassedCondensateRepeatability", resourceCulture);
            }
        }

        public static string DistillationReportSections_DegassingGasComposition {
            get {
                return ResourceManager.GetString("DistillationReportSections_DegassingGasComposition", resourceCulture);
            }
        }

        public static string DistillationReportSections_DegassingGasRepeatability {
            get {
                return ResourceManager.GetString("DistillationReportSections_DegassingGasRepeatability", resourceCulture);
            }
        }

        public static string DistillationReportSections_DGHydrocarbonComposition {
            get {
                return ResourceManager.GetString("DistillationReportSections_DGHydrocarbonComposition", resourceCulture);
            }
        }

        public static string DistillationReportSections_DGSulfurComposition {
            get {
                return ResourceManager.GetString("DistillationReportSections_DGSulfurComposition", resourceCulture);
            }
        }

        public static string DistillationReportSections_GasFactorCalculation {
            get {
                return ResourceManager.GetString("DistillationReportSections_GasFactorCalculation", resourceCulture);
            }
        }

        public static string DistillationReportSections_GS_PhysicalCharacteristics {
            get {
                return ResourceManager.GetString("DistillationReportSections_GS_PhysicalCharacteristics", resourceCulture);
            }
        }

        public static string DistillationReportSections_GS_PhysicalCharacteristicsShort {
            get {
                return ResourceManager.GetString("DistillationReportSections_GS_PhysicalCharacteristicsShort", resourceCulture);
            }
        }

        public static string DistillationReportSections_PhysicalCharacteristics {
            get {
                return ResourceManager.GetString("DistillationReportSections_PhysicalCharacteristics", resourceCulture);
            }
        }

        public static string DistillationReportSections_PhysicalCharacteristicsShort {
            get {
                return ResourceManager.GetString("DistillationReportSections_PhysicalCharacteristicsShort", resourceCulture);
            }
        }

        public static string DistillationReportSections_StandardControl {
            get {
                return ResourceManager.GetString("DistillationReportSections_StandardControl", resourceCulture);
            }
        }

        public static string DistillationReportSections_UGCDetailedSulfurComposition {
            get {
                return ResourceManager.GetString("DistillationReportSections_UGCDetailedSulfurComposition", resourceCulture);
            }
        }

        public static string DistillationReportSections_UGCSulfurComposition {
            get {
                return ResourceManager.GetString("DistillationReportSections_UGCSulfurComposition", resourceCulture);
            }
        }

        public static string DistillationReportSections_UnstableGasCondensateComposition {
            get {
                return ResourceManager.GetString("DistillationReportSections_UnstableGasCondensateComposition", resourceCulture);
            }
        }

        public static string DistillationReportSections_UnstableGasCondensateDetailedComposition {
            get {
                return ResourceManager.GetString("DistillationReportSections_UnstableGasCondensateDetailedComposition", resourceCulture);
            }
        }

        public static string DistillationReportSections_UnstableGasCondensateRepeatability {
            get {
                return ResourceManager.GetString("DistillationReportSections_UnstableGasCondensateRepeatability", resourceCulture);
            }
        }

        public static string DistillationReportSlices {
            get {
                return ResourceManager.GetString("DistillationReportSlices", resourceCulture);
            }
        }

        public static string DistillationResidue {
            get {
                return ResourceManager.GetString("DistillationResidue", resourceCulture);
            }
        }

        public static string DistillationResponseFactor_Absolute {
            get {
                return ResourceManager.GetString("DistillationResponseFactor_Absolute", resourceCulture);
            }
        }

        public static string DistillationResponseFactor_Relative {
            get {
                return ResourceManager.GetString("DistillationResponseFactor_Relative", resourceCulture);
            }
        }

        public static string DistillationResponseFactorDc {
            get {
                return ResourceManager.GetString("DistillationResponseFactorDc", resourceCulture);
            }
        }

        public static string DistillationSearchWindow {
            get {
                return ResourceManager.GetString("DistillationSearchWindow", resourceCulture);
            }
        }

        public static string DistillationSetExtTypeInfo {
            get {
                return ResourceManager.GetString("DistillationSetExtTypeInfo", resourceCulture);
            }
        }

        public static string DistillationSliceArea {
            get {
                return ResourceManager.GetString("DistillationSliceArea", resourceCulture);
            }
        }

        public static string DistillationStandardChromatograms {
            get {
                return ResourceManager.GetString("DistillationStandardChromatograms", resourceCulture);
            }
        }

        public static string DistillationStepBoilingTemperature {
            get {
                return ResourceManager.GetString("DistillationStepBoilingTemperature", resourceCulture);
            }
        }

        public static string DistillationStepOffPercent {
            get {
                return ResourceManager.GetString("DistillationStepOffPercent", resourceCulture);
            }
        }

        public static string DistillationSumOut {
            get {
                return ResourceManager.GetString("DistillationSumOut", resourceCulture);
            }
        }

        public static string DistillationTemperature2OffPercent {
            get {
                return ResourceManager.GetString("DistillationTemperature2OffPercent", resourceCulture);
            }
        }

        public static string DistillationTemperatureFahrenheit {
            get {
                return ResourceManager.GetString("DistillationTemperatureFahrenheit", resourceCulture);
            }
        }

        public static string DistillationTemperaturesFromXlsx {
            get {
                return ResourceManager.GetString("DistillationTemperaturesFromXlsx", resourceCulture);
            }
        }

        public static string DistillationTemperatureStep {
            get {
                return ResourceManager.GetString("DistillationTemperatureStep", resourceCulture);
            }
        }

        public static string DistillationTotal {
            get {
                return ResourceManager.GetString("DistillationTotal", resourceCulture);
            }
        }

        public static string DistillationUnitTypeVolume {
            get {
                return ResourceManager.GetString("DistillationUnitTypeVolume", resourceCulture);
            }
        }

        public static string DistillationUpperLimit_Mass {
            get {
                return ResourceManager.GetString("DistillationUpperLimit_Mass", resourceCulture);
            }
        }

        public static string DistillationUpperLimit_Temperature {
            get {
                return ResourceManager.GetString("DistillationUpperLimit_Temperature", resourceCulture);
            }
        }

        public static string DistillationVolatility {
            get {
                return ResourceManager.GetString("DistillationVolatility", resourceCulture);
            }
        }

        public static string DistillationVolatilityByAstm {
            get {
                return ResourceManager.GetString("DistillationVolatilityByAstm", resourceCulture);
            }
        }

        public static string DistillationVolatilityByTemperature {
            get {
                return ResourceManager.GetString("DistillationVolatilityByTemperature", resourceCulture);
            }
        }

        public static string DistillationVolatilityDoNotCalculate {
            get {
                return ResourceManager.GetString("DistillationVolatilityDoNotCalculate", resourceCulture);
            }
        }

        public static string DistillationVolatilityFBPNotValid {
            get {
                return ResourceManager.GetString("DistillationVolatilityFBPNotValid", resourceCulture);
            }
        }

        public static string DistillationVolatilityIBPNotValid {
            get {
                return ResourceManager.GetString("DistillationVolatilityIBPNotValid", resourceCulture);
            }
        }

        public static string DistillationVolatilityMass {
            get {
                return ResourceManager.GetString("DistillationVolatilityMass", resourceCulture);
            }
        }

        public static string DistillationVolumeDg {
            get {
                return ResourceManager.GetString("DistillationVolumeDg", resourceCulture);
            }
        }

        public static string DistillationVolumePerc {
            get {
                return ResourceManager.GetString("DistillationVolumePerc", resourceCulture);
            }
        }

        public static string DistillationVolumePercent {
            get {
                return ResourceManager.GetString("DistillationVolumePercent", resourceCulture);
            }
        }

        public static string DistillationVolumePercentSep {
            get {
                return ResourceManager.GetString("DistillationVolumePercentSep", resourceCulture);
            }
        }

        public static string DistillationWarningNotSetExtType {
            get {
                return ResourceManager.GetString("DistillationWarningNotSetExtType", resourceCulture);
            }
        }

        public static string En13132_2012 {
            get {
                return ResourceManager.GetString("En13132_2012", resourceCulture);
            }
        }

        public static byte[] En13132_2012Ref {
            get {
                object obj = ResourceManager.GetObject("En13132_2012Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static string En13132Chroms {
            get {
                return ResourceManager.GetString("En13132Chroms", resourceCulture);
            }
        }

        public static string En13132ConcType {
            get {
                return ResourceManager.GetString("En13132ConcType", resourceCulture);
            }
        }

        public static string En13132ConcType_Mass {
            get {
                return ResourceManager.GetString("En13132ConcType_Mass", resourceCulture);
            }
        }

        public static string En13132ConcType_Volume {
            get {
                return ResourceManager.GetString("En13132ConcType_Volume", resourceCulture);
            }
        }

        public static string En13132Density1 {
            get {
                return ResourceManager.GetString("En13132Density1", resourceCulture);
            }
        }

        public static string En13132Density2 {
            get {
                return ResourceManager.GetString("En13132Density2", resourceCulture);
            }
        }

        public static string En13132DensitySample {
            get {
                return ResourceManager.GetString("En13132DensitySample", resourceCulture);
            }
        }

        public static string En13132Istd {
            get {
                return ResourceManager.GetString("En13132Istd", resourceCulture);
            }
        }

        public static string En13132Keys_Empty {
            get {
                return ResourceManager.GetString("En13132Keys_Empty", resourceCulture);
            }
        }

        public static string En13132Keys_Hint {
            get {
                return ResourceManager.GetString("En13132Keys_Hint", resourceCulture);
            }
        }

        public static string En13132Mass {
            get {
                return ResourceManager.GetString("En13132Mass", resourceCulture);
            }
        }

        public static string En13132NoNormative {
            get {
                return ResourceManager.GetString("En13132NoNormative", resourceCulture);
            }
        }

        public static string En13132OxygenMass {
            get {
                return ResourceManager.GetString("En13132OxygenMass", resourceCulture);
            }
        }

        public static string En13132OxygenPart {
            get {
                return ResourceManager.GetString("En13132OxygenPart", resourceCulture);
            }
        }

        public static string En13132OxygenVolume {
            get {
                return ResourceManager.GetString("En13132OxygenVolume", resourceCulture);
            }
        }

        public static string En13132ResultMass {
            get {
                return ResourceManager.GetString("En13132ResultMass", resourceCulture);
            }
        }

        public static string En13132ResultVolume {
            get {
                return ResourceManager.GetString("En13132ResultVolume", resourceCulture);
            }
        }

        public static string En13132Total {
            get {
                return ResourceManager.GetString("En13132Total", resourceCulture);
            }
        }

        public static string En13132Volume {
            get {
                return ResourceManager.GetString("En13132Volume", resourceCulture);
            }
        }

        public static string En15199_2_2020 {
            get {
                return ResourceManager.GetString("En15199_2_2020", resourceCulture);
            }
        }

        public static byte[] En15199_2_2020Ref {
            get {
                object obj = ResourceManager.GetObject("En15199_2_2020Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static string En15199_3_2021 {
            get {
                return ResourceManager.GetString("En15199_3_2021", resourceCulture);
            }
        }

        public static byte[] En15199_3_2021Ref {
            get {
                object obj = ResourceManager.GetObject("En15199_3_2021Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static string En15199_4_0_2015 {
            get {
                return ResourceManager.GetString("En15199_4_0_2015", resourceCulture);
            }
        }

        public static byte[] En15199_4_0_2015Ref {
            get {
                object obj = ResourceManager.GetObject("En15199_4_0_2015Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static string En15199_4_35_2015 {
            get {
                return ResourceManager.GetString("En15199_4_35_2015", resourceCulture);
            }
        }

        public static byte[] En15199_4_35_2015Ref {
            get {
                object obj = ResourceManager.GetObject("En15199_4_35_2015Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static string En27941 {
            get {
                return ResourceManager.GetString("En27941", resourceCulture);
            }
        }

        public static string En27941DinEn {
            get {
                return ResourceManager.GetString("En27941DinEn", resourceCulture);
            }
        }

        public static string En27941Dstu {
            get {
                return ResourceManager.GetString("En27941Dstu", resourceCulture);
            }
        }

        public static string En27941GasType {
            get {
                return ResourceManager.GetString("En27941GasType", resourceCulture);
            }
        }

        public static string En27941GasType_Butane {
            get {
                return ResourceManager.GetString("En27941GasType_Butane", resourceCulture);
            }
        }

        public static string En27941GasType_Other {
            get {
                return ResourceManager.GetString("En27941GasType_Other", resourceCulture);
            }
        }

        public static string En27941GasType_Propane {
            get {
                return ResourceManager.GetString("En27941GasType_Propane", resourceCulture);
            }
        }

        public static string En27941Gost {
            get {
                return ResourceManager.GetString("En27941Gost", resourceCulture);
            }
        }

        public static string En27941Iso {
            get {
                return ResourceManager.GetString("En27941Iso", resourceCulture);
            }
        }

        public static string En27941Phase {
            get {
                return ResourceManager.GetString("En27941Phase", resourceCulture);
            }
        }

        public static string En27941Phase_Gas {
            get {
                return ResourceManager.GetString("En27941Phase_Gas", resourceCulture);
            }
        }

        public static string En27941Phase_Liquid {
            get {
                return ResourceManager.GetString("En27941Phase_Liquid", resourceCulture);
            }
        }

        public static byte[] En27941Ref {
            get {
                object obj = ResourceManager.GetObject("En27941Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static string En27941RepeatabilityMass {
            get {
                return ResourceManager.GetString("En27941RepeatabilityMass", resourceCulture);
            }
        }

        public static string En27941ReproducebilityMass {
            get {
                return ResourceManager.GetString("En27941ReproducebilityMass", resourceCulture);
            }
        }

        public static string En27941ValueForReproducebiliry {
            get {
                return ResourceManager.GetString("En27941ValueForReproducebiliry", resourceCulture);
            }
        }

        public static string En589_2008 {
            get {
                return ResourceManager.GetString("En589_2008", resourceCulture);
            }
        }

        public static byte[] En589_2008Ref {
            get {
                object obj = ResourceManager.GetObject("En589_2008Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static string En589AbsPressure {
            get {
                return ResourceManager.GetString("En589AbsPressure", resourceCulture);
            }
        }

        public static string En589AtmPressure {
            get {
                return ResourceManager.GetString("En589AtmPressure", resourceCulture);
            }
        }

        public static string En589DienSum {
            get {
                return ResourceManager.GetString("En589DienSum", resourceCulture);
            }
        }

        public static string En589DnpNote {
            get {
                return ResourceManager.GetString("En589DnpNote", resourceCulture);
            }
        }

        public static string En589Dstu {
            get {
                return ResourceManager.GetString("En589Dstu", resourceCulture);
            }
        }

        public static string En589ErrorMolDien {
            get {
                return ResourceManager.GetString("En589ErrorMolDien", resourceCulture);
            }
        }

        public static string En589FuelId {
            get {
                return ResourceManager.GetString("En589FuelId", resourceCulture);
            }
        }

        public static string En589Gost {
            get {
                return ResourceManager.GetString("En589Gost", resourceCulture);
            }
        }

        public static string En589NormalizedCompound {
            get {
                return ResourceManager.GetString("En589NormalizedCompound", resourceCulture);
            }
        }

        public static string En589OctaneNumber {
            get {
                return ResourceManager.GetString("En589OctaneNumber", resourceCulture);
            }
        }

        public static string En589OctaneNumberMass {
            get {
                return ResourceManager.GetString("En589OctaneNumberMass", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
