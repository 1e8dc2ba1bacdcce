namespace Welnovel.Analytic31.Combine.Properties {
    using System;
    
    
    public partial class Resources {
        
        public static string CommonCalculationChromatograms {
            get {
                return ResourceManager.GetString("CommonCalculationChromatograms", resourceCulture);
            }
        }
        
        public static string CommonCalculationIncorrect {
            get {
                return ResourceManager.GetString("CommonCalculationIncorrect", resourceCulture);
            }
        }
        
        public static string CommonCalculationResults {
            get {
                return ResourceManager.GetString("CommonCalculationResults", resourceCulture);
            }
        }
        
        public static string CommonCalibrationChromatograms {
            get {
                return ResourceManager.GetString("CommonCalibrationChromatograms", resourceCulture);
            }
        }
        
        public static string CommonCalibrationChromatogramsNotSelect {
            get {
                return ResourceManager.GetString("CommonCalibrationChromatogramsNotSelect", resourceCulture);
            }
        }
        
        public static string CommonCalicrationFactors {
            get {
                return ResourceManager.GetString("CommonCalicrationFactors", resourceCulture);
            }
        }
        
        public static string CommonChromatogram {
            get {
                return ResourceManager.GetString("CommonChromatogram", resourceCulture);
            }
        }
        
        public static string CommonChromatogramBlank {
            get {
                return ResourceManager.GetString("CommonChromatogramBlank", resourceCulture);
            }
        }
        
        public static string CommonChromatograms {
            get {
                return ResourceManager.GetString("CommonChromatograms", resourceCulture);
            }
        }
        
        public static string CommonCoeff {
            get {
                return ResourceManager.GetString("CommonCoeff", resourceCulture);
            }
        }
        
        public static string CommonCombustionTemperature {
            get {
                return ResourceManager.GetString("CommonCombustionTemperature", resourceCulture);
            }
        }
        
        public static string CommonComponent {
            get {
                return ResourceManager.GetString("CommonComponent", resourceCulture);
            }
        }
        
        public static string CommonCompositionIndividual {
            get {
                return ResourceManager.GetString("CommonCompositionIndividual", resourceCulture);
            }
        }
        
        public static string CommonConcentration {
            get {
                return ResourceManager.GetString("CommonConcentration", resourceCulture);
            }
        }
        
        public static string CommonConcentrations {
            get {
                return ResourceManager.GetString("CommonConcentrations", resourceCulture);
            }
        }
        
        public static string CommonConcentrationSource {
            get {
                return ResourceManager.GetString("CommonConcentrationSource", resourceCulture);
            }
        }
        
        public static string CommonConcentrationUnit {
            get {
                return ResourceManager.GetString("CommonConcentrationUnit", resourceCulture);
            }
        }
        
        public static string CommonConclusion {
            get {
                return ResourceManager.GetString("CommonConclusion", resourceCulture);
            }
        }
        
        public static string CommonConcType {
            get {
                return ResourceManager.GetString("CommonConcType", resourceCulture);
            }
        }
        
        public static string CommonConcUnit {
            get {
                return ResourceManager.GetString("CommonConcUnit", resourceCulture);
            }
        }
        
        public static string CommonConfidenceProbability {
            get {
                return ResourceManager.GetString("CommonConfidenceProbability", resourceCulture);
            }
        }
        
        public static string CommonCorrectedConcentration {
            get {
                return ResourceManager.GetString("CommonCorrectedConcentration", resourceCulture);
            }
        }
        
        public static string CommonCount {
            get {
                return ResourceManager.GetString("CommonCount", resourceCulture);
            }
        }
        
        public static string CommonDate {
            get {
                return ResourceManager.GetString("CommonDate", resourceCulture);
            }
        }
        
        public static string CommonEdit {
            get {
                return ResourceManager.GetString("CommonEdit", resourceCulture);
            }
        }
        
        public static string CommonEmbedded {
            get {
                return ResourceManager.GetString("CommonEmbedded", resourceCulture);
            }
        }
        
        public static string CommonErrorCreateFile {
            get {
                return ResourceManager.GetString("CommonErrorCreateFile", resourceCulture);
            }
        }
        
        public static string CommonErrorNoBlank {
            get {
                return ResourceManager.GetString("CommonErrorNoBlank", resourceCulture);
            }
        }
        
        public static string CommonEstd {
            get {
                return ResourceManager.GetString("CommonEstd", resourceCulture);
            }
        }
        
        public static string CommonFallibility {
            get {
                return ResourceManager.GetString("CommonFallibility", resourceCulture);
            }
        }
        
        public static string CommonFile {
            get {
                return ResourceManager.GetString("CommonFile", resourceCulture);
            }
        }
        
        public static string CommonFlammable {
            get {
                return ResourceManager.GetString("CommonFlammable", resourceCulture);
            }
        }
        
        public static string CommonFraction {
            get {
                return ResourceManager.GetString("CommonFraction", resourceCulture);
            }
        }
        
        public static string CommonGroup {
            get {
                return ResourceManager.GetString("CommonGroup", resourceCulture);
            }
        }
        
        public static string CommonIdealGas {
            get {
                return ResourceManager.GetString("CommonIdealGas", resourceCulture);
            }
        }
        
        public static string CommonInfo {
            get {
                return ResourceManager.GetString("CommonInfo", resourceCulture);
            }
        }
        
        public static string CommonInfoContainer {
            get {
                return ResourceManager.GetString("CommonInfoContainer", resourceCulture);
            }
        }
        
        public static string CommonInfoNotes {
            get {
                return ResourceManager.GetString("CommonInfoNotes", resourceCulture);
            }
        }
        
        public static string CommonInfoProtocolNumber {
            get {
                return ResourceManager.GetString("CommonInfoProtocolNumber", resourceCulture);
            }
        }
        
        public static string CommonInfoSamplingCondition {
            get {
                return ResourceManager.GetString("CommonInfoSamplingCondition", resourceCulture);
            }
        }
        
        public static string CommonInfoSamplingDate {
            get {
                return ResourceManager.GetString("CommonInfoSamplingDate", resourceCulture);
            }
        }
        
        public static string CommonInfoSamplingLocation {
            get {
                return ResourceManager.GetString("CommonInfoSamplingLocation", resourceCulture);
            }
        }
        
        public static string CommonInfoShowApp {
            get {
                return ResourceManager.GetString("CommonInfoShowApp", resourceCulture);
            }
        }
        
        public static string CommonInfoShowHeader {
            get {
                return ResourceManager.GetString("CommonInfoShowHeader", resourceCulture);
            }
        }
        
        public static string CommonInfoShowInstrument {
            get {
                return ResourceManager.GetString("CommonInfoShowInstrument", resourceCulture);
            }
        }
        
        public static string CommonInfoShowProject {
            get {
                return ResourceManager.GetString("CommonInfoShowProject", resourceCulture);
            }
        }
        
        public static string CommonInfoShowSamplindDate {
            get {
                return ResourceManager.GetString("CommonInfoShowSamplindDate", resourceCulture);
            }
        }
        
        public static string CommonInfoSource {
            get {
                return ResourceManager.GetString("CommonInfoSource", resourceCulture);
            }
        }
        
        public static string CommonInfoSource_FirstChrom {
            get {
                return ResourceManager.GetString("CommonInfoSource_FirstChrom", resourceCulture);
            }
        }
        
        public static string CommonInfoSource_LastChrom {
            get {
                return ResourceManager.GetString("CommonInfoSource_LastChrom", resourceCulture);
            }
        }
        
        public static string CommonInfoSource_Settings {
            get {
                return ResourceManager.GetString("CommonInfoSource_Settings", resourceCulture);
            }
        }
        
        public static string CommonInputDataFromCalc {
            get {
                return ResourceManager.GetString("CommonInputDataFromCalc", resourceCulture);
            }
        }
        
        public static string CommonInstrument {
            get {
                return ResourceManager.GetString("CommonInstrument", resourceCulture);
            }
        }
        
        public static string CommonMass {
            get {
                return ResourceManager.GetString("CommonMass", resourceCulture);
            }
        }
        
        public static string CommonMax {
            get {
                return ResourceManager.GetString("CommonMax", resourceCulture);
            }
        }
        
        public static string CommonMaxConcCorrectionTo100 {
            get {
                return ResourceManager.GetString("CommonMaxConcCorrectionTo100", resourceCulture);
            }
        }
        
        public static string CommonMdl {
            get {
                return ResourceManager.GetString("CommonMdl", resourceCulture);
            }
        }
        
        public static string CommonMeasureCount {
            get {
                return ResourceManager.GetString("CommonMeasureCount", resourceCulture);
            }
        }
        
        public static string CommonMeasuredValue {
            get {
                return ResourceManager.GetString("CommonMeasuredValue", resourceCulture);
            }
        }
        
        public static string CommonMeasurementTemperature {
            get {
                return ResourceManager.GetString("CommonMeasurementTemperature", resourceCulture);
            }
        }
        
        public static string CommonMethane {
            get {
                return ResourceManager.GetString("CommonMethane", resourceCulture);
            }
        }
        
        public static string CommonMin {
            get {
                return ResourceManager.GetString("CommonMin", resourceCulture);
            }
        }
        
        public static string CommonMinutesShort {
            get {
                return ResourceManager.GetString("CommonMinutesShort", resourceCulture);
            }
        }
        
        public static string CommonMolar {
            get {
                return ResourceManager.GetString("CommonMolar", resourceCulture);
            }
        }
        
        public static string CommonNewPdfPage {
            get {
                return ResourceManager.GetString("CommonNewPdfPage", resourceCulture);
            }
        }
        
        public static string CommonNo {
            get {
                return ResourceManager.GetString("CommonNo", resourceCulture);
            }
        }
        
        public static string CommonNormalization {
            get {
                return ResourceManager.GetString("CommonNormalization", resourceCulture);
            }
        }
        
        public static string CommonNormalizationMethod {
            get {
                return ResourceManager.GetString("CommonNormalizationMethod", resourceCulture);
            }
        }
        
        public static string CommonNormalizedComposition {
            get {
                return ResourceManager.GetString("CommonNormalizedComposition", resourceCulture);
            }
        }
        
        public static string CommonNormative {
            get {
                return ResourceManager.GetString("CommonNormative", resourceCulture);
            }
        }
        
        public static string CommonNumber {
            get {
                return ResourceManager.GetString("CommonNumber", resourceCulture);
            }
        }
        
        public static string CommonOriginalConcentration {
            get {
                return ResourceManager.GetString("CommonOriginalConcentration", resourceCulture);
            }
        }
        
        public static string CommonOutOfNorm {
            get {
                return ResourceManager.GetString("CommonOutOfNorm", resourceCulture);
            }
        }
        
        public static string CommonOutOfRange {
            get {
                return ResourceManager.GetString("CommonOutOfRange", resourceCulture);
            }
        }
        
        public static string CommonParameters {
            get {
                return ResourceManager.GetString("CommonParameters", resourceCulture);
            }
        }
        
        public static string CommonPassportValue {
            get {
                return ResourceManager.GetString("CommonPassportValue", resourceCulture);
            }
        }
        
        public static string CommonProject {
            get {
                return ResourceManager.GetString("CommonProject", resourceCulture);
            }
        }
        
        public static string CommonRange {
            get {
                return ResourceManager.GetString("CommonRange", resourceCulture);
            }
        }
        
        public static string CommonRangeNorm {
            get {
                return ResourceManager.GetString("CommonRangeNorm", resourceCulture);
            }
        }
        
        public static string CommonRealGas {
            get {
                return ResourceManager.GetString("CommonRealGas", resourceCulture);
            }
        }
        
        public static string CommonReference {
            get {
                return ResourceManager.GetString("CommonReference", resourceCulture);
            }
        }
        
        public static string CommonReferenceBoilingTemperature {
            get {
                return ResourceManager.GetString("CommonReferenceBoilingTemperature", resourceCulture);
            }
        }
        
        public static string CommonReferenceChanged {
            get {
                return ResourceManager.GetString("CommonReferenceChanged", resourceCulture);
            }
        }
        
        public static string CommonReferenceComponent {
            get {
                return ResourceManager.GetString("CommonReferenceComponent", resourceCulture);
            }
        }
        
        public static string CommonReferenceDensity {
            get {
                return ResourceManager.GetString("CommonReferenceDensity", resourceCulture);
            }
        }
        
        public static string CommonReferenceMolarMass {
            get {
                return ResourceManager.GetString("CommonReferenceMolarMass", resourceCulture);
            }
        }
        
        public static string CommonReferenceNoData {
            get {
                return ResourceManager.GetString("CommonReferenceNoData", resourceCulture);
            }
        }
        
        public static string CommonReferenceOctaneNumberMotor {
            get {
                return ResourceManager.GetString("CommonReferenceOctaneNumberMotor", resourceCulture);
            }
        }
        
        public static string CommonReferenceOriginal {
            get {
                return ResourceManager.GetString("CommonReferenceOriginal", resourceCulture);
            }
        }
        
        public static string CommonReferenceTemperatures2AbsoluteDensities {
            get {
                return ResourceManager.GetString("CommonReferenceTemperatures2AbsoluteDensities", resourceCulture);
            }
        }
        
        public static string CommonReferenceTemperatures2CompressFactors {
            get {
                return ResourceManager.GetString("CommonReferenceTemperatures2CompressFactors", resourceCulture);
            }
        }
        
        public static string CommonReferenceTemperatures2HighCombustionHeats {
            get {
                return ResourceManager.GetString("CommonReferenceTemperatures2HighCombustionHeats", resourceCulture);
            }
        }
        
        public static string CommonReferenceTemperatures2LowCombustionHeats {
            get {
                return ResourceManager.GetString("CommonReferenceTemperatures2LowCombustionHeats", resourceCulture);
            }
        }
        
        public static string CommonReferenceTemperatures2Pressures {
            get {
                return ResourceManager.GetString("CommonReferenceTemperatures2Pressures", resourceCulture);
            }
        }
        
        public static string CommonReferenceTemperatures2SumFactors {
            get {
                return ResourceManager.GetString("CommonReferenceTemperatures2SumFactors", resourceCulture);
            }
        }
        
        public static string CommonReferenceVapourPressure {
            get {
                return ResourceManager.GetString("CommonReferenceVapourPressure", resourceCulture);
            }
        }
        
        public static string CommonRelativeFactor {
            get {
                return ResourceManager.GetString("CommonRelativeFactor", resourceCulture);
            }
        }
        
        public static string CommonRepeatability {
            get {
                return ResourceManager.GetString("CommonRepeatability", resourceCulture);
            }
        }
        
        public static string CommonRepeatabilityControl {
            get {
                return ResourceManager.GetString("CommonRepeatabilityControl", resourceCulture);
            }
        }
        
        public static string CommonReportSections {
            get {
                return ResourceManager.GetString("CommonReportSections", resourceCulture);
            }
        }
        
        public static string CommonReportShowAll {
            get {
                return ResourceManager.GetString("CommonReportShowAll", resourceCulture);
            }
        }
        
        public static string CommonReportStandard {
            get {
                return ResourceManager.GetString("CommonReportStandard", resourceCulture);
            }
        }
        
        public static string CommonReportStyle {
            get {
                return ResourceManager.GetString("CommonReportStyle", resourceCulture);
            }
        }
        
        public static string CommonResolution {
            get {
                return ResourceManager.GetString("CommonResolution", resourceCulture);
            }
        }
        
        public static string CommonResult {
            get {
                return ResourceManager.GetString("CommonResult", resourceCulture);
            }
        }
        
        public static string CommonRounding {
            get {
                return ResourceManager.GetString("CommonRounding", resourceCulture);
            }
        }
        
        public static string CommonRoundRules {
            get {
                return ResourceManager.GetString("CommonRoundRules", resourceCulture);
            }
        }
        
        public static string CommonSample {
            get {
                return ResourceManager.GetString("CommonSample", resourceCulture);
            }
        }
        
        public static string CommonSetted {
            get {
                return ResourceManager.GetString("CommonSetted", resourceCulture);
            }
        }
        
        public static string CommonSettings {
            get {
                return ResourceManager.GetString("CommonSettings", resourceCulture);
            }
        }
        
        public static string CommonSettingsFile {
            get {
                return ResourceManager.GetString("CommonSettingsFile", resourceCulture);
            }
        }
        
        public static string CommonSettingsInReport {
            get {
                return ResourceManager.GetString("CommonSettingsInReport", resourceCulture);
            }
        }
        
        public static string CommonSettingsResetInfo {
            get {
                return ResourceManager.GetString("CommonSettingsResetInfo", resourceCulture);
            }
        }
        
        public static string CommonShowInputData {
            get {
                return ResourceManager.GetString("CommonShowInputData", resourceCulture);
            }
        }
        
        public static string CommonSignalNoise {
            get {
                return ResourceManager.GetString("CommonSignalNoise", resourceCulture);
            }
        }
        
        public static string CommonStandard {
            get {
                return ResourceManager.GetString("CommonStandard", resourceCulture);
            }
        }
        
        public static string CommonSum {
            get {
                return ResourceManager.GetString("CommonSum", resourceCulture);
            }
        }
        
        public static string CommonTemperature {
            get {
                return ResourceManager.GetString("CommonTemperature", resourceCulture);
            }
        }
        
        public static string CommonTime {
            get {
                return ResourceManager.GetString("CommonTime", resourceCulture);
            }
        }
        
        public static string CommonTotal {
            get {
                return ResourceManager.GetString("CommonTotal", resourceCulture);
            }
        }
        
        public static string CommonUnacceptable {
            get {
                return ResourceManager.GetString("CommonUnacceptable", resourceCulture);
            }
        }
        
        public static string CommonUncertainty {
            get {
                return ResourceManager.GetString("CommonUncertainty", resourceCulture);
            }
        }
        
        public static string CommonUnnormed {
            get {
                return ResourceManager.GetString("CommonUnnormed", resourceCulture);
            }
        }
        
        public static string CommonUnsaturated {
            get {
                return ResourceManager.GetString("CommonUnsaturated", resourceCulture);
            }
        }
        
        public static string CommonUnsaturatedComposition {
            get {
                return ResourceManager.GetString("CommonUnsaturatedComposition", resourceCulture);
            }
        }
        
        public static string CommonValue {
            get {
                return ResourceManager.GetString("CommonValue", resourceCulture);
            }
        }
        
        public static string CommonVersion {
            get {
                return ResourceManager.GetString("CommonVersion", resourceCulture);
            }
        }

        public static string CommonVial {
            get {
                return ResourceManager.GetString("CommonVial", resourceCulture);
            }
        }

        public static string CommonVolume {
            get {
                return ResourceManager.GetString("CommonVolume", resourceCulture);
            }
        }

        public static string CommonYes {
            get {
                return ResourceManager.GetString("CommonYes", resourceCulture);
            }
        }

        public static string CompositionCalculationType_ByComponentTemperatureFractions {
            get {
                return ResourceManager.GetString("CompositionCalculationType_ByComponentTemperatureFractions", resourceCulture);
            }
        }

        public static string CompositionCalculationType_ByGroups {
            get {
                return ResourceManager.GetString("CompositionCalculationType_ByGroups", resourceCulture);
            }
        }

        public static string CompositionOrCalibration {
            get {
                return ResourceManager.GetString("CompositionOrCalibration", resourceCulture);
            }
        }

        public static string CompositionOrCalibration_CalibrationAcceptability {
            get {
                return ResourceManager.GetString("CompositionOrCalibration_CalibrationAcceptability", resourceCulture);
            }
        }

        public static string CompositionOrCalibration_Composition {
            get {
                return ResourceManager.GetString("CompositionOrCalibration_Composition", resourceCulture);
            }
        }

        public static string ConcType_Mass {
            get {
                return ResourceManager.GetString("ConcType_Mass", resourceCulture);
            }
        }
        
        public static string ConcType_Molar {
            get {
                return ResourceManager.GetString("ConcType_Molar", resourceCulture);
            }
        }
        
        public static string ConcType_Volume {
            get {
                return ResourceManager.GetString("ConcType_Volume", resourceCulture);
            }
        }
        
        public static string ConcUnit_PartOfOne {
            get {
                return ResourceManager.GetString("ConcUnit_PartOfOne", resourceCulture);
            }
        }
        
        public static string ConcUnit_Percent {
            get {
                return ResourceManager.GetString("ConcUnit_Percent", resourceCulture);
            }
        }
        
        public static string ConfidenceProbabilityEnum_P95 {
            get {
                return ResourceManager.GetString("ConfidenceProbabilityEnum_P95", resourceCulture);
            }
        }
        
        public static string ConfidenceProbabilityEnum_P99 {
            get {
                return ResourceManager.GetString("ConfidenceProbabilityEnum_P99", resourceCulture);
            }
        }
        
        public static string Convergence {
            get {
                return ResourceManager.GetString("Convergence", resourceCulture);
            }
        }
        
        public static string ConvergenceAccuracyControl {
            get {
                return ResourceManager.GetString("ConvergenceAccuracyControl", resourceCulture);
            }
        }
        
        public static string ConvergenceAccuracySettingsFile {
            get {
                return ResourceManager.GetString("ConvergenceAccuracySettingsFile", resourceCulture);
            }
        }
        
        public static string ConvergenceCalcUncertError {
            get {
                return ResourceManager.GetString("ConvergenceCalcUncertError", resourceCulture);
            }
        }
        
        public static string ConvergenceConcMeasured {
            get {
                return ResourceManager.GetString("ConvergenceConcMeasured", resourceCulture);
            }
        }
        
        public static string ConvergenceConcOutOfRange_Actual {
            get {
                return ResourceManager.GetString("ConvergenceConcOutOfRange_Actual", resourceCulture);
            }
        }
        
        public static string ConvergenceConcOutOfRange_Limit {
            get {
                return ResourceManager.GetString("ConvergenceConcOutOfRange_Limit", resourceCulture);
            }
        }
        
        public static string ConvergenceConcOutOfRange_LimitAndActual {
            get {
                return ResourceManager.GetString("ConvergenceConcOutOfRange_LimitAndActual", resourceCulture);
            }
        }
        
        public static string ConvergenceConcStandard {
            get {
                return ResourceManager.GetString("ConvergenceConcStandard", resourceCulture);
            }
        }
        
        public static string ConvergenceControlParameter {
            get {
                return ResourceManager.GetString("ConvergenceControlParameter", resourceCulture);
            }
        }
        
        public static string ConvergenceDefault {
            get {
                return ResourceManager.GetString("ConvergenceDefault", resourceCulture);
            }
        }
        
        public static string ConvergenceDelta_Absolute {
            get {
                return ResourceManager.GetString("ConvergenceDelta_Absolute", resourceCulture);
            }
        }
        
        public static string ConvergenceDelta_Relative {
            get {
                return ResourceManager.GetString("ConvergenceDelta_Relative", resourceCulture);
            }
        }
        
        public static string ConvergenceFail {
            get {
                return ResourceManager.GetString("ConvergenceFail", resourceCulture);
            }
        }
        
        public static string ConvergenceFunction_Degree {
            get {
                return ResourceManager.GetString("ConvergenceFunction_Degree", resourceCulture);
            }
        }
        
        public static string ConvergenceFunction_DegreeEx {
            get {
                return ResourceManager.GetString("ConvergenceFunction_DegreeEx", resourceCulture);
            }
        }
        
        public static string ConvergenceFunction_Linear {
            get {
                return ResourceManager.GetString("ConvergenceFunction_Linear", resourceCulture);
            }
        }
        
        public static string ConvergenceFunction_Ln {
            get {
                return ResourceManager.GetString("ConvergenceFunction_Ln", resourceCulture);
            }
        }
        
        public static string ConvergenceLimitInclude {
            get {
                return ResourceManager.GetString("ConvergenceLimitInclude", resourceCulture);
            }
        }
        
        public static string ConvergenceNormativeAbs {
            get {
                return ResourceManager.GetString("ConvergenceNormativeAbs", resourceCulture);
            }
        }
        
        public static string ConvergenceNormativeFunction {
            get {
                return ResourceManager.GetString("ConvergenceNormativeFunction", resourceCulture);
            }
        }
        
        public static string ConvergenceNormativeRel {
            get {
                return ResourceManager.GetString("ConvergenceNormativeRel", resourceCulture);
            }
        }
        
        public static string ConvergenceNotSelectedUncertainty {
            get {
                return ResourceManager.GetString("ConvergenceNotSelectedUncertainty", resourceCulture);
            }
        }
        
        public static string ConvergencePass {
            get {
                return ResourceManager.GetString("ConvergencePass", resourceCulture);
            }
        }
        
        public static string ConvergenceRangeComponents {
            get {
                return ResourceManager.GetString("ConvergenceRangeComponents", resourceCulture);
            }
        }
        
        public static string ConvergenceRangeDescription {
            get {
                return ResourceManager.GetString("ConvergenceRangeDescription", resourceCulture);
            }
        }
        
        public static string ConvergenceRangeMax {
            get {
                return ResourceManager.GetString("ConvergenceRangeMax", resourceCulture);
            }
        }
        
        public static string ConvergenceRangeMin {
            get {
                return ResourceManager.GetString("ConvergenceRangeMin", resourceCulture);
            }
        }
        
        public static string ConvergenceRangeType_Absolute {
            get {
                return ResourceManager.GetString("ConvergenceRangeType_Absolute", resourceCulture);
            }
        }
        
        public static string ConvergenceRangeType_Relative {
            get {
                return ResourceManager.GetString("ConvergenceRangeType_Relative", resourceCulture);
            }
        }
        
        public static string ConvergenceRangeType_Uncert {
            get {
                return ResourceManager.GetString("ConvergenceRangeType_Uncert", resourceCulture);
            }
        }
        
        public static string ConvergenceRepeatabilityBy {
            get {
                return ResourceManager.GetString("ConvergenceRepeatabilityBy", resourceCulture);
            }
        }
        
        public static string ConvergenceRepeatabilitySettingsFile {
            get {
                return ResourceManager.GetString("ConvergenceRepeatabilitySettingsFile", resourceCulture);
            }
        }
        
        public static string ConvergenceResult {
            get {
                return ResourceManager.GetString("ConvergenceResult", resourceCulture);
            }
        }
        
        public static string ConvergenceRound {
            get {
                return ResourceManager.GetString("ConvergenceRound", resourceCulture);
            }
        }
        
        public static string ConvergenceRound_None {
            get {
                return ResourceManager.GetString("ConvergenceRound_None", resourceCulture);
            }
        }
        
        public static string ConvergenceRound_Rule123 {
            get {
                return ResourceManager.GetString("ConvergenceRound_Rule123", resourceCulture);
            }
        }
        
        public static string ConvergenceRound_Sign2 {
            get {
                return ResourceManager.GetString("ConvergenceRound_Sign2", resourceCulture);
            }
        }
        
        public static string ConvergenceSettingsDefault {
            get {
                return ResourceManager.GetString("ConvergenceSettingsDefault", resourceCulture);
            }
        }
        
        public static string ConvergenceShowChromatograms {
            get {
                return ResourceManager.GetString("ConvergenceShowChromatograms", resourceCulture);
            }
        }
        
        public static string ConvergenceShowIndividualConc {
            get {
                return ResourceManager.GetString("ConvergenceShowIndividualConc", resourceCulture);
            }
        }
        
        public static string ConvergenceShowMessages {
            get {
                return ResourceManager.GetString("ConvergenceShowMessages", resourceCulture);
            }
        }
        
        public static string ConvergenceShowParams {
            get {
                return ResourceManager.GetString("ConvergenceShowParams", resourceCulture);
            }
        }
        
        public static string ConvergenceShowSettings {
            get {
                return ResourceManager.GetString("ConvergenceShowSettings", resourceCulture);
            }
        }
        
        public static string ConvergenceUncertaintyBy {
            get {
                return ResourceManager.GetString("ConvergenceUncertaintyBy", resourceCulture);
            }
        }
        
        public static string ConvergenceUncertaintySettingsFile {
            get {
                return ResourceManager.GetString("ConvergenceUncertaintySettingsFile", resourceCulture);
            }
        }
        
        public static string ConvergenceUncontrolled {
            get {
                return ResourceManager.GetString("ConvergenceUncontrolled", resourceCulture);
            }
        }
        
        public static string DataPreparation {
            get {
                return ResourceManager.GetString("DataPreparation", resourceCulture);
            }
        }
        
        public static string DataPreparationAverageWithoutZero {
            get {
                return ResourceManager.GetString("DataPreparationAverageWithoutZero", resourceCulture);
            }
        }
        
        public static string DataPreparationColArea {
            get {
                return ResourceManager.GetString("DataPreparationColArea", resourceCulture);
            }
        }
        
        public static string DataPreparationColConc {
            get {
                return ResourceManager.GetString("DataPreparationColConc", resourceCulture);
            }
        }
        
        public static string DataPreparationColConcStd {
            get {
                return ResourceManager.GetString("DataPreparationColConcStd", resourceCulture);
            }
        }
        
        public static string DataPreparationColHeight {
            get {
                return ResourceManager.GetString("DataPreparationColHeight", resourceCulture);
            }
        }
        
        public static string DataPreparationColTime {
            get {
                return ResourceManager.GetString("DataPreparationColTime", resourceCulture);
            }
        }
        
        public static string DataPreparationColUncert {
            get {
                return ResourceManager.GetString("DataPreparationColUncert", resourceCulture);
            }
        }
        
        public static string DataPreparationColUncertStd {
            get {
                return ResourceManager.GetString("DataPreparationColUncertStd", resourceCulture);
            }
        }
        
        public static string DataPreparationOutputNullComponents {
            get {
                return ResourceManager.GetString("DataPreparationOutputNullComponents", resourceCulture);
            }
        }
        
        public static string DataPreparationSumComponents {
            get {
                return ResourceManager.GetString("DataPreparationSumComponents", resourceCulture);
            }
        }
        
        public static string DataPreparationXlsxColumns {
            get {
                return ResourceManager.GetString("DataPreparationXlsxColumns", resourceCulture);
            }
        }
        
        public static string DataPreparationXlsxFile {
            get {
                return ResourceManager.GetString("DataPreparationXlsxFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        public static byte[] DefaultFrx {
            get {
                return ((byte[])(ResourceManager.GetObject("DefaultFrx", resourceCulture)));
            }
        }
        
        public static string DefaultSettingsName {
            get {
                return ResourceManager.GetString("DefaultSettingsName", resourceCulture);
            }
        }
        
        public static string Dha {
            get {
                return ResourceManager.GetString("Dha", resourceCulture);
            }
        }
        
        public static string DhaAromatics {
            get {
                return ResourceManager.GetString("DhaAromatics", resourceCulture);
            }
        }
        
        public static string DhaAstm7900 {
            get {
                return ResourceManager.GetString("DhaAstm7900", resourceCulture);
            }
        }
        
        public static string DhaBoilingTemperature {
            get {
                return ResourceManager.GetString("DhaBoilingTemperature", resourceCulture);
            }
        }
        
        public static string DhaByMassC {
            get {
                return ResourceManager.GetString("DhaByMassC", resourceCulture);
            }
        }
        
        public static string DhaByVolumeC {
            get {
                return ResourceManager.GetString("DhaByVolumeC", resourceCulture);
            }
        }
        
        public static string DhaCalcMayBeIncorrect {
            get {
                return ResourceManager.GetString("DhaCalcMayBeIncorrect", resourceCulture);
            }
        }
        
        public static string DhaCalibrationFactor {
            get {
                return ResourceManager.GetString("DhaCalibrationFactor", resourceCulture);
            }
        }
        
        public static string DhaCarbonRep {
            get {
                return ResourceManager.GetString("DhaCarbonRep", resourceCulture);
            }
        }
        
        public static string DhaChemicalComposition {
            get {
                return ResourceManager.GetString("DhaChemicalComposition", resourceCulture);
            }
        }
        
        public static string DhaConcInternalStandard {
            get {
                return ResourceManager.GetString("DhaConcInternalStandard", resourceCulture);
            }
        }
        
        public static string DhaConcInternalStandardNotExist {
            get {
                return ResourceManager.GetString("DhaConcInternalStandardNotExist", resourceCulture);
            }
        }
        
        public static string DhaDensityMolarMassPressure {
            get {
                return ResourceManager.GetString("DhaDensityMolarMassPressure", resourceCulture);
            }
        }
        
        public static string DhaDetailedReportSections {
            get {
                return ResourceManager.GetString("DhaDetailedReportSections", resourceCulture);
            }
        }
        
        public static string DhaDetector {
            get {
                return ResourceManager.GetString("DhaDetector", resourceCulture);
            }
        }
        
        public static string DhaDetector_Fid1 {
            get {
                return ResourceManager.GetString("DhaDetector_Fid1", resourceCulture);
            }
        }
        
        public static string DhaDetector_Fid2 {
            get {
                return ResourceManager.GetString("DhaDetector_Fid2", resourceCulture);
            }
        }
        
        public static string DhaDetector_NoFilter {
            get {
                return ResourceManager.GetString("DhaDetector_NoFilter", resourceCulture);
            }
        }
        
        public static string DhaEmptyHandbook {
            get {
                return ResourceManager.GetString("DhaEmptyHandbook", resourceCulture);
            }
        }
    }
}
