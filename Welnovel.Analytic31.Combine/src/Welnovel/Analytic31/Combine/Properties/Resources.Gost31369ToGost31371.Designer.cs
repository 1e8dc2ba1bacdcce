namespace Welnovel.Analytic31.Combine.Properties {
    public partial class Resources {
        
        public static string Gost31369UncertaintyAbs21 {
            get {
                return ResourceManager.GetString("Gost31369UncertaintyAbs21", resourceCulture);
            }
        }
        
        public static string Gost31369UncertaintyOutOfRange {
            get {
                return ResourceManager.GetString("Gost31369UncertaintyOutOfRange", resourceCulture);
            }
        }
        
        public static string Gost31369UncertaintyOutOfRange_Approximation {
            get {
                return ResourceManager.GetString("Gost31369UncertaintyOutOfRange_Approximation", resourceCulture);
            }
        }
        
        public static string Gost31369UncertaintyOutOfRange_ClosestLimit {
            get {
                return ResourceManager.GetString("Gost31369UncertaintyOutOfRange_ClosestLimit", resourceCulture);
            }
        }
        
        public static string Gost31369UncertaintyRel {
            get {
                return ResourceManager.GetString("Gost31369UncertaintyRel", resourceCulture);
            }
        }
        
        public static string Gost31369UncertExt {
            get {
                return ResourceManager.GetString("Gost31369UncertExt", resourceCulture);
            }
        }
        
        public static string Gost31369UncertStandard {
            get {
                return ResourceManager.GetString("Gost31369UncertStandard", resourceCulture);
            }
        }
        
        public static string Gost31369UseRoundedData {
            get {
                return ResourceManager.GetString("Gost31369UseRoundedData", resourceCulture);
            }
        }
        
        public static string Gost31369VolumeConc {
            get {
                return ResourceManager.GetString("Gost31369VolumeConc", resourceCulture);
            }
        }
        
        public static string Gost31369Wobbe {
            get {
                return ResourceManager.GetString("Gost31369Wobbe", resourceCulture);
            }
        }
        
        public static string Gost31371_7_2020 {
            get {
                return ResourceManager.GetString("Gost31371_7_2020", resourceCulture);
            }
        }
        
        public static string Gost31371_7_2020_1 {
            get {
                return ResourceManager.GetString("Gost31371_7_2020_1", resourceCulture);
            }
        }
        
        public static byte[] Gost31371_7_2020_1Ref {
            get {
                return ((byte[])(ResourceManager.GetObject("Gost31371_7_2020_1Ref", resourceCulture)));
            }
        }
        
        public static string Gost31371_7_2020ConcOutOfRange {
            get {
                return ResourceManager.GetString("Gost31371_7_2020ConcOutOfRange", resourceCulture);
            }
        }
        
        public static byte[] Gost31371_7_2020Ref {
            get {
                return ((byte[])(ResourceManager.GetObject("Gost31371_7_2020Ref", resourceCulture)));
            }
        }
        
        public static string Gost31371_7_2020UndetectedInCalibration {
            get {
                return ResourceManager.GetString("Gost31371_7_2020UndetectedInCalibration", resourceCulture);
            }
        }
        
        public static string Gost31371AcceptabilityV {
            get {
                return ResourceManager.GetString("Gost31371AcceptabilityV", resourceCulture);
            }
        }
        
        public static string Gost31371Acceptable {
            get {
                return ResourceManager.GetString("Gost31371Acceptable", resourceCulture);
            }
        }
        
        public static string Gost31371Accuracy {
            get {
                return ResourceManager.GetString("Gost31371Accuracy", resourceCulture);
            }
        }
        
        public static string Gost31371AccuracyControl {
            get {
                return ResourceManager.GetString("Gost31371AccuracyControl", resourceCulture);
            }
        }
        
        public static string Gost31371AccuracyControlImpossible {
            get {
                return ResourceManager.GetString("Gost31371AccuracyControlImpossible", resourceCulture);
            }
        }
        
        public static string Gost31371AccuracyNorm {
            get {
                return ResourceManager.GetString("Gost31371AccuracyNorm", resourceCulture);
            }
        }
        
        public static string Gost31371AccuracyUnnormed {
            get {
                return ResourceManager.GetString("Gost31371AccuracyUnnormed", resourceCulture);
            }
        }
        
        public static string Gost31371Amend1AnalysisMethod {
            get {
                return ResourceManager.GetString("Gost31371Amend1AnalysisMethod", resourceCulture);
            }
        }
        
        public static string Gost31371Amend1AnalysisMethod_MethodAOrV {
            get {
                return ResourceManager.GetString("Gost31371Amend1AnalysisMethod_MethodAOrV", resourceCulture);
            }
        }
        
        public static string Gost31371Amend1AnalysisMethod_MethodB {
            get {
                return ResourceManager.GetString("Gost31371Amend1AnalysisMethod_MethodB", resourceCulture);
            }
        }
        
        public static string Gost31371AnalysesLess5 {
            get {
                return ResourceManager.GetString("Gost31371AnalysesLess5", resourceCulture);
            }
        }
        
        public static string Gost31371AnalysisMethod {
            get {
                return ResourceManager.GetString("Gost31371AnalysisMethod", resourceCulture);
            }
        }
        
        public static string Gost31371AnalysisMethod_Auto {
            get {
                return ResourceManager.GetString("Gost31371AnalysisMethod_Auto", resourceCulture);
            }
        }
        
        public static string Gost31371AnalysisMethod_MethodB {
            get {
                return ResourceManager.GetString("Gost31371AnalysisMethod_MethodB", resourceCulture);
            }
        }
        
        public static string Gost31371ByGraduation {
            get {
                return ResourceManager.GetString("Gost31371ByGraduation", resourceCulture);
            }
        }
        
        public static string Gost31371C6Group {
            get {
                return ResourceManager.GetString("Gost31371C6Group", resourceCulture);
            }
        }
        
        public static string Gost31371CalcMethodAForce {
            get {
                return ResourceManager.GetString("Gost31371CalcMethodAForce", resourceCulture);
            }
        }
        
        public static string Gost31371CalibrationControl {
            get {
                return ResourceManager.GetString("Gost31371CalibrationControl", resourceCulture);
            }
        }
        
        public static string Gost31371CalibrationControlImpossible {
            get {
                return ResourceManager.GetString("Gost31371CalibrationControlImpossible", resourceCulture);
            }
        }
        
        public static string Gost31371CalibrationControlIncorrect {
            get {
                return ResourceManager.GetString("Gost31371CalibrationControlIncorrect", resourceCulture);
            }
        }
        
        public static string Gost31371CalibrationControlLevelsLess3 {
            get {
                return ResourceManager.GetString("Gost31371CalibrationControlLevelsLess3", resourceCulture);
            }
        }
        
        public static string Gost31371CalibrationControlLevelsLess5 {
            get {
                return ResourceManager.GetString("Gost31371CalibrationControlLevelsLess5", resourceCulture);
            }
        }
        
        public static string Gost31371CalibrationDependenciesAcceptability {
            get {
                return ResourceManager.GetString("Gost31371CalibrationDependenciesAcceptability", resourceCulture);
            }
        }
        
        public static string Gost31371CalibrationFactorsAcceptability {
            get {
                return ResourceManager.GetString("Gost31371CalibrationFactorsAcceptability", resourceCulture);
            }
        }
        
        public static string Gost31371CalibrationFunction {
            get {
                return ResourceManager.GetString("Gost31371CalibrationFunction", resourceCulture);
            }
        }
        
        public static string Gost31371CalibrationFunctions {
            get {
                return ResourceManager.GetString("Gost31371CalibrationFunctions", resourceCulture);
            }
        }
        
        public static string Gost31371CalibrationFunctionsNote {
            get {
                return ResourceManager.GetString("Gost31371CalibrationFunctionsNote", resourceCulture);
            }
        }
        
        public static string Gost31371CalibrationLevels {
            get {
                return ResourceManager.GetString("Gost31371CalibrationLevels", resourceCulture);
            }
        }
        
        public static string Gost31371CalibrationLevelsLess5 {
            get {
                return ResourceManager.GetString("Gost31371CalibrationLevelsLess5", resourceCulture);
            }
        }
        
        public static string Gost31371CalibrationRange {
            get {
                return ResourceManager.GetString("Gost31371CalibrationRange", resourceCulture);
            }
        }
        
        public static string Gost31371CalibrationRepeatability {
            get {
                return ResourceManager.GetString("Gost31371CalibrationRepeatability", resourceCulture);
            }
        }
        
        public static string Gost31371CH4UncertCalcImpossible {
            get {
                return ResourceManager.GetString("Gost31371CH4UncertCalcImpossible", resourceCulture);
            }
        }
        
        public static string Gost31371CheckLinearity {
            get {
                return ResourceManager.GetString("Gost31371CheckLinearity", resourceCulture);
            }
        }
        
        public static string Gost31371CO2Linearity {
            get {
                return ResourceManager.GetString("Gost31371CO2Linearity", resourceCulture);
            }
        }
        
        public static string Gost31371Composition {
            get {
                return ResourceManager.GetString("Gost31371Composition", resourceCulture);
            }
        }
        
        public static string Gost31371CompositionInCustomFormat {
            get {
                return ResourceManager.GetString("Gost31371CompositionInCustomFormat", resourceCulture);
            }
        }
        
        public static string Gost31371CompositionInCustomFormat_F3 {
            get {
                return ResourceManager.GetString("Gost31371CompositionInCustomFormat_F3", resourceCulture);
            }
        }
        
        public static string Gost31371CompositionInCustomFormat_F4 {
            get {
                return ResourceManager.GetString("Gost31371CompositionInCustomFormat_F4", resourceCulture);
            }
        }
        
        public static string Gost31371CompositionInCustomFormat_F5 {
            get {
                return ResourceManager.GetString("Gost31371CompositionInCustomFormat_F5", resourceCulture);
            }
        }
        
        public static string Gost31371CompositionInCustomFormat_Gost31371 {
            get {
                return ResourceManager.GetString("Gost31371CompositionInCustomFormat_Gost31371", resourceCulture);
            }
        }
        
        public static string Gost31371CompositionInCustomFormat_None {
            get {
                return ResourceManager.GetString("Gost31371CompositionInCustomFormat_None", resourceCulture);
            }
        }
        
        public static string Gost31371CompositionInCustomFormatHeader {
            get {
                return ResourceManager.GetString("Gost31371CompositionInCustomFormatHeader", resourceCulture);
            }
        }
        
        public static string Gost31371CompositionWithC6UnCorreсt {
            get {
                return ResourceManager.GetString("Gost31371CompositionWithC6UnCorreсt", resourceCulture);
            }
        }
        
        public static string Gost31371Conc {
            get {
                return ResourceManager.GetString("Gost31371Conc", resourceCulture);
            }
        }
        
        public static string Gost31371ConcNotNormalized {
            get {
                return ResourceManager.GetString("Gost31371ConcNotNormalized", resourceCulture);
            }
        }
        
        public static string Gost31371ConcOutOfRange {
            get {
                return ResourceManager.GetString("Gost31371ConcOutOfRange", resourceCulture);
            }
        }
        
        public static string Gost31371ConcOutOfRange2 {
            get {
                return ResourceManager.GetString("Gost31371ConcOutOfRange2", resourceCulture);
            }
        }
        
        public static string Gost31371ConcStandard {
            get {
                return ResourceManager.GetString("Gost31371ConcStandard", resourceCulture);
            }
        }
        
        public static string Gost31371ConcStandardOutOfRange {
            get {
                return ResourceManager.GetString("Gost31371ConcStandardOutOfRange", resourceCulture);
            }
        }
        
        public static string Gost31371ControlChromatograms {
            get {
                return ResourceManager.GetString("Gost31371ControlChromatograms", resourceCulture);
            }
        }
        
        public static string Gost31371E1AccuracyUnnormed {
            get {
                return ResourceManager.GetString("Gost31371E1AccuracyUnnormed", resourceCulture);
            }
        }
        
        public static string Gost31371E1AnalysesLess5 {
            get {
                return ResourceManager.GetString("Gost31371E1AnalysesLess5", resourceCulture);
            }
        }
        
        public static string Gost31371E1CalcMethodAForce {
            get {
                return ResourceManager.GetString("Gost31371E1CalcMethodAForce", resourceCulture);
            }
        }
        
        public static string Gost31371E1CalcNormByToleranceRange {
            get {
                return ResourceManager.GetString("Gost31371E1CalcNormByToleranceRange", resourceCulture);
            }
        }
        
        public static string Gost31371E1CalcUncertMethodAForce {
            get {
                return ResourceManager.GetString("Gost31371E1CalcUncertMethodAForce", resourceCulture);
            }
        }
        
        public static string Gost31371E1CalcUncertMethodAForceWithComps {
            get {
                return ResourceManager.GetString("Gost31371E1CalcUncertMethodAForceWithComps", resourceCulture);
            }
        }
        
        public static string Gost31371E1CalibrationControlIncorrect {
            get {
                return ResourceManager.GetString("Gost31371E1CalibrationControlIncorrect", resourceCulture);
            }
        }
        
        public static string Gost31371E1CalibrationControlLevelsLess3 {
            get {
                return ResourceManager.GetString("Gost31371E1CalibrationControlLevelsLess3", resourceCulture);
            }
        }
        
        public static string Gost31371E1CalibrationControlLevelsLess5 {
            get {
                return ResourceManager.GetString("Gost31371E1CalibrationControlLevelsLess5", resourceCulture);
            }
        }
        
        public static string Gost31371E1CalibrationLevelsLess2ForSubRanges {
            get {
                return ResourceManager.GetString("Gost31371E1CalibrationLevelsLess2ForSubRanges", resourceCulture);
            }
        }
        
        public static string Gost31371E1CalibrationLevelsLess5 {
            get {
                return ResourceManager.GetString("Gost31371E1CalibrationLevelsLess5", resourceCulture);
            }
        }
        
        public static string Gost31371E1CH4UncertCalcImpossible {
            get {
                return ResourceManager.GetString("Gost31371E1CH4UncertCalcImpossible", resourceCulture);
            }
        }
        
        public static string Gost31371E1CompositionWithC6UnCorreсt {
            get {
                return ResourceManager.GetString("Gost31371E1CompositionWithC6UnCorreсt", resourceCulture);
            }
        }
        
        public static string Gost31371E1Conc2OutOfTable1 {
            get {
                return ResourceManager.GetString("Gost31371E1Conc2OutOfTable1", resourceCulture);
            }
        }
        
        public static string Gost31371E1ConcOutOfRange {
            get {
                return ResourceManager.GetString("Gost31371E1ConcOutOfRange", resourceCulture);
            }
        }
        
        public static string Gost31371E1ConcOutOfRange2 {
            get {
                return ResourceManager.GetString("Gost31371E1ConcOutOfRange2", resourceCulture);
            }
        }
        
        public static string Gost31371E1ConcOutOfRangeToZero {
            get {
                return ResourceManager.GetString("Gost31371E1ConcOutOfRangeToZero", resourceCulture);
            }
        }
        
        public static string Gost31371E1ConcStandardOutOfRange {
            get {
                return ResourceManager.GetString("Gost31371E1ConcStandardOutOfRange", resourceCulture);
            }
        }
        
        public static string Gost31371E1EquationNotCalculated {
            get {
                return ResourceManager.GetString("Gost31371E1EquationNotCalculated", resourceCulture);
            }
        }
        
        public static string Gost31371E1ExistUndetectedPeaks {
            get {
                return ResourceManager.GetString("Gost31371E1ExistUndetectedPeaks", resourceCulture);
            }
        }
        
        public static string Gost31371E1ExternalLinearityNote {
            get {
                return ResourceManager.GetString("Gost31371E1ExternalLinearityNote", resourceCulture);
            }
        }
        
        public static string Gost31371E1ImpossibleCalculateNormativ {
            get {
                return ResourceManager.GetString("Gost31371E1ImpossibleCalculateNormativ", resourceCulture);
            }
        }
        
        public static string Gost31371E1IncorrectCompositionMethodB {
            get {
                return ResourceManager.GetString("Gost31371E1IncorrectCompositionMethodB", resourceCulture);
            }
        }
        
        public static string Gost31371E1InRangeMethodA {
            get {
                return ResourceManager.GetString("Gost31371E1InRangeMethodA", resourceCulture);
            }
        }
        
        public static string Gost31371E1LevelsLess5 {
            get {
                return ResourceManager.GetString("Gost31371E1LevelsLess5", resourceCulture);
            }
        }
        
        public static string Gost31371E1LevelsLess5ForLinearity {
            get {
                return ResourceManager.GetString("Gost31371E1LevelsLess5ForLinearity", resourceCulture);
            }
        }
        
        public static string Gost31371E1MainConcentrationError {
            get {
                return ResourceManager.GetString("Gost31371E1MainConcentrationError", resourceCulture);
            }
        }
        
        public static string Gost31371E1MeasuredConcOutOfRange {
            get {
                return ResourceManager.GetString("Gost31371E1MeasuredConcOutOfRange", resourceCulture);
            }
        }
        
        public static string Gost31371E1MethaneByDifferenceRangeNormMsg {
            get {
                return ResourceManager.GetString("Gost31371E1MethaneByDifferenceRangeNormMsg", resourceCulture);
            }
        }
        
        public static string Gost31371E1NameOutOfTable1 {
            get {
                return ResourceManager.GetString("Gost31371E1NameOutOfTable1", resourceCulture);
            }
        }
        
        public static string Gost31371E1NameOutOfTable1RangeNormNotCalc {
            get {
                return ResourceManager.GetString("Gost31371E1NameOutOfTable1RangeNormNotCalc", resourceCulture);
            }
        }
        
        public static string Gost31371E1NonlinearityFrom2RangeComponent {
            get {
                return ResourceManager.GetString("Gost31371E1NonlinearityFrom2RangeComponent", resourceCulture);
            }
        }
        
        public static string Gost31371E1NoPeakInTable1 {
            get {
                return ResourceManager.GetString("Gost31371E1NoPeakInTable1", resourceCulture);
            }
        }
        
        public static string Gost31371E1NormalizationIncorrect {
            get {
                return ResourceManager.GetString("Gost31371E1NormalizationIncorrect", resourceCulture);
            }
        }
        
        public static string Gost31371E1NotExecureAccuracyControl {
            get {
                return ResourceManager.GetString("Gost31371E1NotExecureAccuracyControl", resourceCulture);
            }
        }
        
        public static string Gost31371E1OSKOUnnormed {
            get {
                return ResourceManager.GetString("Gost31371E1OSKOUnnormed", resourceCulture);
            }
        }
        
        public static string Gost31371E1PeaksUnacceptable {
            get {
                return ResourceManager.GetString("Gost31371E1PeaksUnacceptable", resourceCulture);
            }
        }
        
        public static string Gost31371E1SettedConcOutOfToleranceRange {
            get {
                return ResourceManager.GetString("Gost31371E1SettedConcOutOfToleranceRange", resourceCulture);
            }
        }
        
        public static string Gost31371E1SettedConcOutOfToleranceRangeForComponents {
            get {
                return ResourceManager.GetString("Gost31371E1SettedConcOutOfToleranceRangeForComponents", resourceCulture);
            }
        }
        
        public static string Gost31371E1UnacceptableNormWithDangerousRange {
            get {
                return ResourceManager.GetString("Gost31371E1UnacceptableNormWithDangerousRange", resourceCulture);
            }
        }
        
        public static string Gost31371E1UncertCalcImpossible {
            get {
                return ResourceManager.GetString("Gost31371E1UncertCalcImpossible", resourceCulture);
            }
        }
        
        public static string Gost31371E1UncontrolRange {
            get {
                return ResourceManager.GetString("Gost31371E1UncontrolRange", resourceCulture);
            }
        }
        
        public static string Gost31371E1UncontrolRangeNorm {
            get {
                return ResourceManager.GetString("Gost31371E1UncontrolRangeNorm", resourceCulture);
            }
        }
        
        public static string Gost31371E1UncontrolRangeNormCalcForce {
            get {
                return ResourceManager.GetString("Gost31371E1UncontrolRangeNormCalcForce", resourceCulture);
            }
        }
        
        public static string Gost31371E1UncontrolUncert {
            get {
                return ResourceManager.GetString("Gost31371E1UncontrolUncert", resourceCulture);
            }
        }
        
        public static string Gost31371EquationNotCalculated {
            get {
                return ResourceManager.GetString("Gost31371EquationNotCalculated", resourceCulture);
            }
        }
        
        public static string Gost31371ExistExternalLinearityProtocol {
            get {
                return ResourceManager.GetString("Gost31371ExistExternalLinearityProtocol", resourceCulture);
            }
        }
        
        public static string Gost31371ExistUndetectedPeaks {
            get {
                return ResourceManager.GetString("Gost31371ExistUndetectedPeaks", resourceCulture);
            }
        }
        
        public static string Gost31371Function {
            get {
                return ResourceManager.GetString("Gost31371Function", resourceCulture);
            }
        }
        
        public static string Gost31371ImpossibleCalculateNormativ {
            get {
                return ResourceManager.GetString("Gost31371ImpossibleCalculateNormativ", resourceCulture);
            }
        }
        
        public static string Gost31371IncorrectCompositionMethodB {
            get {
                return ResourceManager.GetString("Gost31371IncorrectCompositionMethodB", resourceCulture);
            }
        }
        
        public static string Gost31371InputChromatograms {
            get {
                return ResourceManager.GetString("Gost31371InputChromatograms", resourceCulture);
            }
        }
        
        public static string Gost31371InputData {
            get {
                return ResourceManager.GetString("Gost31371InputData", resourceCulture);
            }
        }
        
        public static string Gost31371InRangeMethodA {
            get {
                return ResourceManager.GetString("Gost31371InRangeMethodA", resourceCulture);
            }
        }
        
        public static string Gost31371IsLinearity {
            get {
                return ResourceManager.GetString("Gost31371IsLinearity", resourceCulture);
            }
        }
        
        public static string Gost31371IsNotLinearity {
            get {
                return ResourceManager.GetString("Gost31371IsNotLinearity", resourceCulture);
            }
        }
        
        public static string Gost31371LevelsLess5 {
            get {
                return ResourceManager.GetString("Gost31371LevelsLess5", resourceCulture);
            }
        }
        
        public static string Gost31371LevelsLess5ForLinearity {
            get {
                return ResourceManager.GetString("Gost31371LevelsLess5ForLinearity", resourceCulture);
            }
        }
        
        public static string Gost31371LowRange {
            get {
                return ResourceManager.GetString("Gost31371LowRange", resourceCulture);
            }
        }
        
        public static string Gost31371MainConcentrationError {
            get {
                return ResourceManager.GetString("Gost31371MainConcentrationError", resourceCulture);
            }
        }
        
        public static string Gost31371Measured {
            get {
                return ResourceManager.GetString("Gost31371Measured", resourceCulture);
            }
        }
        
        public static string Gost31371MeasuredConcOutOfRange {
            get {
                return ResourceManager.GetString("Gost31371MeasuredConcOutOfRange", resourceCulture);
            }
        }
        
        public static string Gost31371MeasuredMolarPercent {
            get {
                return ResourceManager.GetString("Gost31371MeasuredMolarPercent", resourceCulture);
            }
        }
        
        public static string Gost31371MethaneRangeMsg {
            get {
                return ResourceManager.GetString("Gost31371MethaneRangeMsg", resourceCulture);
            }
        }
        
        public static string Gost31371Method {
            get {
                return ResourceManager.GetString("Gost31371Method", resourceCulture);
            }
        }
        
        public static string Gost31371Method_A {
            get {
                return ResourceManager.GetString("Gost31371Method_A", resourceCulture);
            }
        }
        
        public static string Gost31371Method_B {
            get {
                return ResourceManager.GetString("Gost31371Method_B", resourceCulture);
            }
        }
        
        public static string Gost31371Method_V {
            get {
                return ResourceManager.GetString("Gost31371Method_V", resourceCulture);
            }
        }
        
        public static string Gost31371Molar {
            get {
                return ResourceManager.GetString("Gost31371Molar", resourceCulture);
            }
        }
        
        public static string Gost31371MolarRelRange {
            get {
                return ResourceManager.GetString("Gost31371MolarRelRange", resourceCulture);
            }
        }
        
        public static string Gost31371N2Linearity {
            get {
                return ResourceManager.GetString("Gost31371N2Linearity", resourceCulture);
            }
        }
        
        public static string Gost31371NameOutOfTable1 {
            get {
                return ResourceManager.GetString("Gost31371NameOutOfTable1", resourceCulture);
            }
        }
        
        public static string Gost31371NameOutOfTable1RangeNormNotCalc {
            get {
                return ResourceManager.GetString("Gost31371NameOutOfTable1RangeNormNotCalc", resourceCulture);
            }
        }
        
        public static string Gost31371NoPeakInTable1 {
            get {
                return ResourceManager.GetString("Gost31371NoPeakInTable1", resourceCulture);
            }
        }
        
        public static string Gost31371NormalizationIncorrect {
            get {
                return ResourceManager.GetString("Gost31371NormalizationIncorrect", resourceCulture);
            }
        }
        
        public static string Gost31371Normative {
            get {
                return ResourceManager.GetString("Gost31371Normative", resourceCulture);
            }
        }
        
        public static string Gost31371NotExecureAccuracyControl {
            get {
                return ResourceManager.GetString("Gost31371NotExecureAccuracyControl", resourceCulture);
            }
        }
        
        public static string Gost31371NotExecureCalibrationControl {
            get {
                return ResourceManager.GetString("Gost31371NotExecureCalibrationControl", resourceCulture);
            }
        }
        
        public static string Gost31371O2Linearity {
            get {
                return ResourceManager.GetString("Gost31371O2Linearity", resourceCulture);
            }
        }
        
        public static string Gost31371OSKOUnnormed {
            get {
                return ResourceManager.GetString("Gost31371OSKOUnnormed", resourceCulture);
            }
        }
        
        public static string Gost31371OtherLinearity {
            get {
                return ResourceManager.GetString("Gost31371OtherLinearity", resourceCulture);
            }
        }
        
        public static string Gost31371PeaksUnacceplableRef {
            get {
                return ResourceManager.GetString("Gost31371PeaksUnacceplableRef", resourceCulture);
            }
        }
        
        public static string Gost31371PeaksUnacceptable {
            get {
                return ResourceManager.GetString("Gost31371PeaksUnacceptable", resourceCulture);
            }
        }
        
        public static string Gost31371R2Acceptability {
            get {
                return ResourceManager.GetString("Gost31371R2Acceptability", resourceCulture);
            }
        }
        
        public static string Gost31371R2AcceptabilityMsg1 {
            get {
                return ResourceManager.GetString("Gost31371R2AcceptabilityMsg1", resourceCulture);
            }
        }
        
        public static string Gost31371R2AcceptabilityMsg2 {
            get {
                return ResourceManager.GetString("Gost31371R2AcceptabilityMsg2", resourceCulture);
            }
        }
        
        public static string Gost31371Range {
            get {
                return ResourceManager.GetString("Gost31371Range", resourceCulture);
            }
        }
        
        public static string Gost31371RangeRelNorm {
            get {
                return ResourceManager.GetString("Gost31371RangeRelNorm", resourceCulture);
            }
        }
        
        public static string Gost31371RelResponceRange {
            get {
                return ResourceManager.GetString("Gost31371RelResponceRange", resourceCulture);
            }
        }
        
        public static string Gost31371ResponceRange {
            get {
                return ResourceManager.GetString("Gost31371ResponceRange", resourceCulture);
            }
        }
        
        public static string Gost31371ResponceRangeNorm {
            get {
                return ResourceManager.GetString("Gost31371ResponceRangeNorm", resourceCulture);
            }
        }
        
        public static string Gost31371ResultForInformation {
            get {
                return ResourceManager.GetString("Gost31371ResultForInformation", resourceCulture);
            }
        }
        
        public static string Gost31371Round {
            get {
                return ResourceManager.GetString("Gost31371Round", resourceCulture);
            }
        }
        
        public static string Gost31371SeparateRanges {
            get {
                return ResourceManager.GetString("Gost31371SeparateRanges", resourceCulture);
            }
        }
        
        public static string Gost31371SettedConcOutOfRange {
            get {
                return ResourceManager.GetString("Gost31371SettedConcOutOfRange", resourceCulture);
            }
        }
        
        public static string Gost31371SettedConcOutOfRangeForComponents {
            get {
                return ResourceManager.GetString("Gost31371SettedConcOutOfRangeForComponents", resourceCulture);
            }
        }
        
        public static string Gost31371SettingsNote {
            get {
                return ResourceManager.GetString("Gost31371SettingsNote", resourceCulture);
            }
        }
        
        public static string Gost31371SettingsNote_Value {
            get {
                return ResourceManager.GetString("Gost31371SettingsNote_Value", resourceCulture);
            }
        }
        
        public static string Gost31371SingleIsLinearity {
            get {
                return ResourceManager.GetString("Gost31371SingleIsLinearity", resourceCulture);
            }
        }
        
        public static string Gost31371SingleIsNotLinearity {
            get {
                return ResourceManager.GetString("Gost31371SingleIsNotLinearity", resourceCulture);
            }
        }
        
        public static string Gost31371Standard {
            get {
                return ResourceManager.GetString("Gost31371Standard", resourceCulture);
            }
        }
        
        public static string Gost31371StandardAndSampleСompliance {
            get {
                return ResourceManager.GetString("Gost31371StandardAndSampleСompliance", resourceCulture);
            }
        }
        
        public static string Gost31371StandardAndUnnormSampleCompliance {
            get {
                return ResourceManager.GetString("Gost31371StandardAndUnnormSampleCompliance", resourceCulture);
            }
        }
        
        public static string Gost31371StandardConc {
            get {
                return ResourceManager.GetString("Gost31371StandardConc", resourceCulture);
            }
        }
        
        public static string Gost31371StandardMolarPercent {
            get {
                return ResourceManager.GetString("Gost31371StandardMolarPercent", resourceCulture);
            }
        }
        
        public static string Gost31371StandardSampleInfo {
            get {
                return ResourceManager.GetString("Gost31371StandardSampleInfo", resourceCulture);
            }
        }
        
        public static string Gost31371SumConcOutOfRange {
            get {
                return ResourceManager.GetString("Gost31371SumConcOutOfRange", resourceCulture);
            }
        }
        
        public static string Gost31371TabularCalibrationFunctionAndStandard {
            get {
                return ResourceManager.GetString("Gost31371TabularCalibrationFunctionAndStandard", resourceCulture);
            }
        }
        
        public static string Gost31371TopRange {
            get {
                return ResourceManager.GetString("Gost31371TopRange", resourceCulture);
            }
        }
        
        public static string Gost31371Unacceptable {
            get {
                return ResourceManager.GetString("Gost31371Unacceptable", resourceCulture);
            }
        }
        
        public static string Gost31371Uncert {
            get {
                return ResourceManager.GetString("Gost31371Uncert", resourceCulture);
            }
        }
        
        public static string Gost31371UncertaintyMolExt {
            get {
                return ResourceManager.GetString("Gost31371UncertaintyMolExt", resourceCulture);
            }
        }
        
        public static string Gost31371UncertCalcImpossible {
            get {
                return ResourceManager.GetString("Gost31371UncertCalcImpossible", resourceCulture);
            }
        }
        
        public static string Gost31371UncertCalculation_Always {
            get {
                return ResourceManager.GetString("Gost31371UncertCalculation_Always", resourceCulture);
            }
        }
        
        public static string Gost31371UncertCalculation_NoWarn {
            get {
                return ResourceManager.GetString("Gost31371UncertCalculation_NoWarn", resourceCulture);
            }
        }
        
        public static string Gost31371UncertOutOfRange {
            get {
                return ResourceManager.GetString("Gost31371UncertOutOfRange", resourceCulture);
            }
        }
        
        public static string Gost31371UncertOutOfRange_AnnexA {
            get {
                return ResourceManager.GetString("Gost31371UncertOutOfRange_AnnexA", resourceCulture);
            }
        }
        
        public static string Gost31371UncertOutOfRange_Approximation {
            get {
                return ResourceManager.GetString("Gost31371UncertOutOfRange_Approximation", resourceCulture);
            }
        }
        
        public static string Gost31371UncertOutOfRange_ClosestLimit {
            get {
                return ResourceManager.GetString("Gost31371UncertOutOfRange_ClosestLimit", resourceCulture);
            }
        }
        
        public static string Gost31371UncertOutOfRange_NaN {
            get {
                return ResourceManager.GetString("Gost31371UncertOutOfRange_NaN", resourceCulture);
            }
        }
        
        public static string Gost31371UncontrolRange {
            get {
                return ResourceManager.GetString("Gost31371UncontrolRange", resourceCulture);
            }
        }
        
        public static string Gost31371UncontrolRangeNorm {
            get {
                return ResourceManager.GetString("Gost31371UncontrolRangeNorm", resourceCulture);
            }
        }
        
        public static string Gost31371UncontrolRangeNormCalcForce {
            get {
                return ResourceManager.GetString("Gost31371UncontrolRangeNormCalcForce", resourceCulture);
            }
        }
    }
}
