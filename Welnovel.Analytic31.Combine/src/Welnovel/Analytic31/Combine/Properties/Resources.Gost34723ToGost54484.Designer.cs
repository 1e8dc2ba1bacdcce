namespace Welnovel.Analytic31.Combine.Properties {
    public partial class Resources {
        
        public static string Gost34723NoZeroChrom2 {
            get {
                return ResourceManager.GetString("Gost34723NoZeroChrom2", resourceCulture);
            }
        }
        
        public static string Gost34723OutOfB1Range1 {
            get {
                return ResourceManager.GetString("Gost34723OutOfB1Range1", resourceCulture);
            }
        }
        
        public static string Gost34723OutOfB1Range1_1 {
            get {
                return ResourceManager.GetString("Gost34723OutOfB1Range1_1", resourceCulture);
            }
        }
        
        public static string Gost34723OutOfB1Range1_11 {
            get {
                return ResourceManager.GetString("Gost34723OutOfB1Range1_11", resourceCulture);
            }
        }
        
        public static string Gost34723OutOfB1Range2 {
            get {
                return ResourceManager.GetString("Gost34723OutOfB1Range2", resourceCulture);
            }
        }
        
        public static string Gost34723OutOfTable1Range1 {
            get {
                return ResourceManager.GetString("Gost34723OutOfTable1Range1", resourceCulture);
            }
        }
        
        public static string Gost34723OutOfTable1Range1_1 {
            get {
                return ResourceManager.GetString("Gost34723OutOfTable1Range1_1", resourceCulture);
            }
        }
        
        public static string Gost34723OutOfTable1Range2 {
            get {
                return ResourceManager.GetString("Gost34723OutOfTable1Range2", resourceCulture);
            }
        }
        
        public static string Gost34723OutOfTable1Range2_1 {
            get {
                return ResourceManager.GetString("Gost34723OutOfTable1Range2_1", resourceCulture);
            }
        }
        
        public static string Gost34723OutOfTable1Range3 {
            get {
                return ResourceManager.GetString("Gost34723OutOfTable1Range3", resourceCulture);
            }
        }
        
        public static string Gost34723OutOfTable1Range3_1 {
            get {
                return ResourceManager.GetString("Gost34723OutOfTable1Range3_1", resourceCulture);
            }
        }
        
        public static string Gost34723PassportGradSample {
            get {
                return ResourceManager.GetString("Gost34723PassportGradSample", resourceCulture);
            }
        }
        
        public static string Gost34723Pressure {
            get {
                return ResourceManager.GetString("Gost34723Pressure", resourceCulture);
            }
        }
        
        public static string Gost34723Range {
            get {
                return ResourceManager.GetString("Gost34723Range", resourceCulture);
            }
        }
        
        public static string Gost34723RangeConcA1 {
            get {
                return ResourceManager.GetString("Gost34723RangeConcA1", resourceCulture);
            }
        }
        
        public static string Gost34723RealValue {
            get {
                return ResourceManager.GetString("Gost34723RealValue", resourceCulture);
            }
        }
        
        public static string Gost34723RelativeDiscrepancy {
            get {
                return ResourceManager.GetString("Gost34723RelativeDiscrepancy", resourceCulture);
            }
        }
        
        public static string Gost34723Resolution {
            get {
                return ResourceManager.GetString("Gost34723Resolution", resourceCulture);
            }
        }
        
        public static string Gost34723ResponceRangeNorm {
            get {
                return ResourceManager.GetString("Gost34723ResponceRangeNorm", resourceCulture);
            }
        }
        
        public static string Gost34723Response {
            get {
                return ResourceManager.GetString("Gost34723Response", resourceCulture);
            }
        }
        
        public static string Gost34723RkjNormConcError {
            get {
                return ResourceManager.GetString("Gost34723RkjNormConcError", resourceCulture);
            }
        }
        
        public static string Gost34723SampleChroms {
            get {
                return ResourceManager.GetString("Gost34723SampleChroms", resourceCulture);
            }
        }
        
        public static string Gost34723SignalMv {
            get {
                return ResourceManager.GetString("Gost34723SignalMv", resourceCulture);
            }
        }
        
        public static string Gost34723Sn1MgM3 {
            get {
                return ResourceManager.GetString("Gost34723Sn1MgM3", resourceCulture);
            }
        }
        
        public static string Gost34723SpecialCaseA {
            get {
                return ResourceManager.GetString("Gost34723SpecialCaseA", resourceCulture);
            }
        }
        
        public static string Gost34723SpecialCaseA_1 {
            get {
                return ResourceManager.GetString("Gost34723SpecialCaseA_1", resourceCulture);
            }
        }
        
        public static string Gost34723SpecialCaseB {
            get {
                return ResourceManager.GetString("Gost34723SpecialCaseB", resourceCulture);
            }
        }
        
        public static string Gost34723SpecialCaseB_1 {
            get {
                return ResourceManager.GetString("Gost34723SpecialCaseB_1", resourceCulture);
            }
        }
        
        public static string Gost34723SulfarsTable {
            get {
                return ResourceManager.GetString("Gost34723SulfarsTable", resourceCulture);
            }
        }
        
        public static string Gost34723SulfursConcsLessRDIRangeNote {
            get {
                return ResourceManager.GetString("Gost34723SulfursConcsLessRDIRangeNote", resourceCulture);
            }
        }
        
        public static string Gost34723SulfursConcsLessRDIRangeNote_1 {
            get {
                return ResourceManager.GetString("Gost34723SulfursConcsLessRDIRangeNote_1", resourceCulture);
            }
        }
        
        public static string Gost34723SulfursConcsMoreRDIRangeNote {
            get {
                return ResourceManager.GetString("Gost34723SulfursConcsMoreRDIRangeNote", resourceCulture);
            }
        }
        
        public static string Gost34723SulfursConcsMoreRDIRangeNote_1 {
            get {
                return ResourceManager.GetString("Gost34723SulfursConcsMoreRDIRangeNote_1", resourceCulture);
            }
        }
        
        public static string Gost34723Temperature {
            get {
                return ResourceManager.GetString("Gost34723Temperature", resourceCulture);
            }
        }
        
        public static string Gost34723TemperatureToken_C00 {
            get {
                return ResourceManager.GetString("Gost34723TemperatureToken_C00", resourceCulture);
            }
        }
        
        public static string Gost34723TemperatureToken_C15 {
            get {
                return ResourceManager.GetString("Gost34723TemperatureToken_C15", resourceCulture);
            }
        }
        
        public static string Gost34723TemperatureToken_C20 {
            get {
                return ResourceManager.GetString("Gost34723TemperatureToken_C20", resourceCulture);
            }
        }
        
        public static string Gost34723TemperatureToken_C25 {
            get {
                return ResourceManager.GetString("Gost34723TemperatureToken_C25", resourceCulture);
            }
        }
        
        public static string Gost34723TotalSulfur {
            get {
                return ResourceManager.GetString("Gost34723TotalSulfur", resourceCulture);
            }
        }
        
        public static string Gost34723TypeCalibrationDependencies {
            get {
                return ResourceManager.GetString("Gost34723TypeCalibrationDependencies", resourceCulture);
            }
        }
        
        public static string Gost34723TypeOfCalibrationFunction {
            get {
                return ResourceManager.GetString("Gost34723TypeOfCalibrationFunction", resourceCulture);
            }
        }
        
        public static string Gost34723Uncertainty {
            get {
                return ResourceManager.GetString("Gost34723Uncertainty", resourceCulture);
            }
        }
        
        public static string Gost34723UncertaintyAbs {
            get {
                return ResourceManager.GetString("Gost34723UncertaintyAbs", resourceCulture);
            }
        }
        
        public static string Gost34723UncertaintyGm {
            get {
                return ResourceManager.GetString("Gost34723UncertaintyGm", resourceCulture);
            }
        }
        
        public static string Gost34723UncertaintyMolPerc {
            get {
                return ResourceManager.GetString("Gost34723UncertaintyMolPerc", resourceCulture);
            }
        }
        
        public static string Gost34723UncertaintyNorm {
            get {
                return ResourceManager.GetString("Gost34723UncertaintyNorm", resourceCulture);
            }
        }
        
        public static string Gost34723UncertaintyOtn {
            get {
                return ResourceManager.GetString("Gost34723UncertaintyOtn", resourceCulture);
            }
        }
        
        public static string Gost34723UncontrolledComponents {
            get {
                return ResourceManager.GetString("Gost34723UncontrolledComponents", resourceCulture);
            }
        }
        
        public static string Gost34723UnOtn {
            get {
                return ResourceManager.GetString("Gost34723UnOtn", resourceCulture);
            }
        }
        
        public static string Gost34723Value {
            get {
                return ResourceManager.GetString("Gost34723Value", resourceCulture);
            }
        }
        
        public static string Gost34723Volume {
            get {
                return ResourceManager.GetString("Gost34723Volume", resourceCulture);
            }
        }
        
        public static string Gost34723XY {
            get {
                return ResourceManager.GetString("Gost34723XY", resourceCulture);
            }
        }
        
        public static string Gost34723ZeroSignalChrom {
            get {
                return ResourceManager.GetString("Gost34723ZeroSignalChrom", resourceCulture);
            }
        }
        
        public static string Gost34858_2022 {
            get {
                return ResourceManager.GetString("Gost34858_2022", resourceCulture);
            }
        }
        
        public static byte[] Gost34858_2022Ref {
            get {
                object obj = ResourceManager.GetObject("Gost34858_2022Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Gost34858Bt {
            get {
                return ResourceManager.GetString("Gost34858Bt", resourceCulture);
            }
        }
        
        public static string Gost34858ConcType_Gas {
            get {
                return ResourceManager.GetString("Gost34858ConcType_Gas", resourceCulture);
            }
        }
        
        public static string Gost34858ConcType_Liq {
            get {
                return ResourceManager.GetString("Gost34858ConcType_Liq", resourceCulture);
            }
        }
        
        public static string Gost34858ConcType_Mass {
            get {
                return ResourceManager.GetString("Gost34858ConcType_Mass", resourceCulture);
            }
        }
        
        public static string Gost34858ConcType_Molar {
            get {
                return ResourceManager.GetString("Gost34858ConcType_Molar", resourceCulture);
            }
        }
        
        public static string Gost34858ErrorNoMassGroup {
            get {
                return ResourceManager.GetString("Gost34858ErrorNoMassGroup", resourceCulture);
            }
        }
        
        public static string Gost34858ErrorOctaneNumberCalc {
            get {
                return ResourceManager.GetString("Gost34858ErrorOctaneNumberCalc", resourceCulture);
            }
        }
        
        public static string Gost34858ErrorOctaneNumberVol {
            get {
                return ResourceManager.GetString("Gost34858ErrorOctaneNumberVol", resourceCulture);
            }
        }
        
        public static string Gost34858GroupButaneButylene {
            get {
                return ResourceManager.GetString("Gost34858GroupButaneButylene", resourceCulture);
            }
        }
        
        public static string Gost34858GroupMetanEtanEthylene {
            get {
                return ResourceManager.GetString("Gost34858GroupMetanEtanEthylene", resourceCulture);
            }
        }
        
        public static string Gost34858GroupPropane {
            get {
                return ResourceManager.GetString("Gost34858GroupPropane", resourceCulture);
            }
        }
        
        public static string Gost34858GroupPropanePropylene {
            get {
                return ResourceManager.GetString("Gost34858GroupPropanePropylene", resourceCulture);
            }
        }
        
        public static string Gost34858groupUnsaturatedHydr {
            get {
                return ResourceManager.GetString("Gost34858groupUnsaturatedHydr", resourceCulture);
            }
        }
        
        public static string Gost34858InputData {
            get {
                return ResourceManager.GetString("Gost34858InputData", resourceCulture);
            }
        }
        
        public static string Gost34858Pa {
            get {
                return ResourceManager.GetString("Gost34858Pa", resourceCulture);
            }
        }
        
        public static string Gost34858Pba {
            get {
                return ResourceManager.GetString("Gost34858Pba", resourceCulture);
            }
        }
        
        public static string Gost34858Pbt {
            get {
                return ResourceManager.GetString("Gost34858Pbt", resourceCulture);
            }
        }
        
        public static string Gost34858Pt {
            get {
                return ResourceManager.GetString("Gost34858Pt", resourceCulture);
            }
        }
        
        public static string Gost34858RepColMass {
            get {
                return ResourceManager.GetString("Gost34858RepColMass", resourceCulture);
            }
        }
        
        public static string Gost34858RepColMol {
            get {
                return ResourceManager.GetString("Gost34858RepColMol", resourceCulture);
            }
        }
        
        public static string Gost34858RepColVolGas {
            get {
                return ResourceManager.GetString("Gost34858RepColVolGas", resourceCulture);
            }
        }
        
        public static string Gost34858RepColVolLiq {
            get {
                return ResourceManager.GetString("Gost34858RepColVolLiq", resourceCulture);
            }
        }
        
        public static string Gost34858RepHeadersIndComp {
            get {
                return ResourceManager.GetString("Gost34858RepHeadersIndComp", resourceCulture);
            }
        }
        
        public static string Gost34858RepHeadersOct {
            get {
                return ResourceManager.GetString("Gost34858RepHeadersOct", resourceCulture);
            }
        }
        
        public static string Gost34858RepMessagesGas {
            get {
                return ResourceManager.GetString("Gost34858RepMessagesGas", resourceCulture);
            }
        }
        
        public static string Gost34858RepMessagesLiq {
            get {
                return ResourceManager.GetString("Gost34858RepMessagesLiq", resourceCulture);
            }
        }
        
        public static string Gost34858RepMessagesMass {
            get {
                return ResourceManager.GetString("Gost34858RepMessagesMass", resourceCulture);
            }
        }
        
        public static string Gost34858RepMessagesMol {
            get {
                return ResourceManager.GetString("Gost34858RepMessagesMol", resourceCulture);
            }
        }
        
        public static string Gost34858RepMessagesNormative {
            get {
                return ResourceManager.GetString("Gost34858RepMessagesNormative", resourceCulture);
            }
        }
        
        public static string Gost34858RepMessagesVol {
            get {
                return ResourceManager.GetString("Gost34858RepMessagesVol", resourceCulture);
            }
        }
        
        public static string Gost34858SugMarkHeader {
            get {
                return ResourceManager.GetString("Gost34858SugMarkHeader", resourceCulture);
            }
        }
        
        public static string Gost34858SugMarkPlus {
            get {
                return ResourceManager.GetString("Gost34858SugMarkPlus", resourceCulture);
            }
        }
        
        public static string Gost50802_2021 {
            get {
                return ResourceManager.GetString("Gost50802_2021", resourceCulture);
            }
        }
        
        public static string Gost50802_95 {
            get {
                return ResourceManager.GetString("Gost50802_95", resourceCulture);
            }
        }
        
        public static string Gost52087_2018 {
            get {
                return ResourceManager.GetString("Gost52087_2018", resourceCulture);
            }
        }
        
        public static byte[] Gost52087_2018Ref {
            get {
                object obj = ResourceManager.GetObject("Gost52087_2018Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Gost52087GroupButaneButene {
            get {
                return ResourceManager.GetString("Gost52087GroupButaneButene", resourceCulture);
            }
        }
        
        public static string Gost52087GroupMethaneEthane {
            get {
                return ResourceManager.GetString("Gost52087GroupMethaneEthane", resourceCulture);
            }
        }
        
        public static string Gost52087GroupOther {
            get {
                return ResourceManager.GetString("Gost52087GroupOther", resourceCulture);
            }
        }
        
        public static string Gost52087GroupPropanePropylen {
            get {
                return ResourceManager.GetString("Gost52087GroupPropanePropylen", resourceCulture);
            }
        }
        
        public static string Gost52087NoRequiredCalc {
            get {
                return ResourceManager.GetString("Gost52087NoRequiredCalc", resourceCulture);
            }
        }
        
        public static string Gost52087NoRequiredCalcUnacceptable {
            get {
                return ResourceManager.GetString("Gost52087NoRequiredCalcUnacceptable", resourceCulture);
            }
        }
        
        public static string Gost52087OctaneNumber {
            get {
                return ResourceManager.GetString("Gost52087OctaneNumber", resourceCulture);
            }
        }
        
        public static string Gost52087OctaneNumberOutOfRange {
            get {
                return ResourceManager.GetString("Gost52087OctaneNumberOutOfRange", resourceCulture);
            }
        }
        
        public static string Gost52087SumAll {
            get {
                return ResourceManager.GetString("Gost52087SumAll", resourceCulture);
            }
        }
        
        public static string Gost52714_0_2018 {
            get {
                return ResourceManager.GetString("Gost52714_0_2018", resourceCulture);
            }
        }
        
        public static string Gost52714_35_2018 {
            get {
                return ResourceManager.GetString("Gost52714_35_2018", resourceCulture);
            }
        }
        
        public static string Gost53367_2009 {
            get {
                return ResourceManager.GetString("Gost53367_2009", resourceCulture);
            }
        }
        
        public static byte[] Gost53367_2009Ref {
            get {
                object obj = ResourceManager.GetObject("Gost53367_2009Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Gost53367AbsUncert {
            get {
                return ResourceManager.GetString("Gost53367AbsUncert", resourceCulture);
            }
        }
        
        public static string Gost53367AccuracyControl {
            get {
                return ResourceManager.GetString("Gost53367AccuracyControl", resourceCulture);
            }
        }
        
        public static string Gost53367AccuracyControlIncorrectPeaks {
            get {
                return ResourceManager.GetString("Gost53367AccuracyControlIncorrectPeaks", resourceCulture);
            }
        }
        
        public static string Gost53367AccuracyControlIsIncorrect {
            get {
                return ResourceManager.GetString("Gost53367AccuracyControlIsIncorrect", resourceCulture);
            }
        }
        
        public static string Gost53367AccuracyControlNotPerformed {
            get {
                return ResourceManager.GetString("Gost53367AccuracyControlNotPerformed", resourceCulture);
            }
        }
        
        public static string Gost53367Average {
            get {
                return ResourceManager.GetString("Gost53367Average", resourceCulture);
            }
        }
        
        public static string Gost53367BadAnalysisResults {
            get {
                return ResourceManager.GetString("Gost53367BadAnalysisResults", resourceCulture);
            }
        }
        
        public static string Gost53367BadComponentsCalcTry {
            get {
                return ResourceManager.GetString("Gost53367BadComponentsCalcTry", resourceCulture);
            }
        }
        
        public static string Gost53367CalculateType_GradControl {
            get {
                return ResourceManager.GetString("Gost53367CalculateType_GradControl", resourceCulture);
            }
        }
        
        public static string Gost53367CalculateType_SulfurContainingComponents {
            get {
                return ResourceManager.GetString("Gost53367CalculateType_SulfurContainingComponents", resourceCulture);
            }
        }
        
        public static string Gost53367CalibrationAcceptable {
            get {
                return ResourceManager.GetString("Gost53367CalibrationAcceptable", resourceCulture);
            }
        }
        
        public static string Gost53367CalibrationUnacceptable {
            get {
                return ResourceManager.GetString("Gost53367CalibrationUnacceptable", resourceCulture);
            }
        }
        
        public static string Gost53367CarbonylSulfide {
            get {
                return ResourceManager.GetString("Gost53367CarbonylSulfide", resourceCulture);
            }
        }
        
        public static string Gost53367CheckingCorrectness {
            get {
                return ResourceManager.GetString("Gost53367CheckingCorrectness", resourceCulture);
            }
        }
        
        public static string Gost53367CheckingTheAcceptabilityOfGraduation {
            get {
                return ResourceManager.GetString("Gost53367CheckingTheAcceptabilityOfGraduation", resourceCulture);
            }
        }
        
        public static string Gost53367Chromatogram {
            get {
                return ResourceManager.GetString("Gost53367Chromatogram", resourceCulture);
            }
        }
        
        public static string Gost53367CommonMdl {
            get {
                return ResourceManager.GetString("Gost53367CommonMdl", resourceCulture);
            }
        }
        
        public static string Gost53367CommonMdlNorm {
            get {
                return ResourceManager.GetString("Gost53367CommonMdlNorm", resourceCulture);
            }
        }
        
        public static string Gost53367Component {
            get {
                return ResourceManager.GetString("Gost53367Component", resourceCulture);
            }
        }
        
        public static string Gost53367Components {
            get {
                return ResourceManager.GetString("Gost53367Components", resourceCulture);
            }
        }
        
        public static string Gost53367Concentration {
            get {
                return ResourceManager.GetString("Gost53367Concentration", resourceCulture);
            }
        }
        
        public static string Gost53367ConcLess3 {
            get {
                return ResourceManager.GetString("Gost53367ConcLess3", resourceCulture);
            }
        }
        
        public static string Gost53367ConcLess6 {
            get {
                return ResourceManager.GetString("Gost53367ConcLess6", resourceCulture);
            }
        }
        
        public static string Gost53367ConcLessRange {
            get {
                return ResourceManager.GetString("Gost53367ConcLessRange", resourceCulture);
            }
        }
        
        public static string Gost53367ConcMeasured {
            get {
                return ResourceManager.GetString("Gost53367ConcMeasured", resourceCulture);
            }
        }
        
        public static string Gost53367ConcSetted {
            get {
                return ResourceManager.GetString("Gost53367ConcSetted", resourceCulture);
            }
        }
        
        public static string Gost53367ConcUnit {
            get {
                return ResourceManager.GetString("Gost53367ConcUnit", resourceCulture);
            }
        }
        
        public static string Gost53367ControlSampleConc {
            get {
                return ResourceManager.GetString("Gost53367ControlSampleConc", resourceCulture);
            }
        }
        
        public static string Gost53367DetectLimitError {
            get {
                return ResourceManager.GetString("Gost53367DetectLimitError", resourceCulture);
            }
        }
        
        public static string Gost53367DetectorDTP {
            get {
                return ResourceManager.GetString("Gost53367DetectorDTP", resourceCulture);
            }
        }
        
        public static string Gost53367DetectorDTX {
            get {
                return ResourceManager.GetString("Gost53367DetectorDTX", resourceCulture);
            }
        }
        
        public static string Gost53367DetectorPFD {
            get {
                return ResourceManager.GetString("Gost53367DetectorPFD", resourceCulture);
            }
        }
        
        public static string Gost53367DetectorPPFD {
            get {
                return ResourceManager.GetString("Gost53367DetectorPPFD", resourceCulture);
            }
        }
        
        public static string Gost53367Deviation {
            get {
                return ResourceManager.GetString("Gost53367Deviation", resourceCulture);
            }
        }
        
        public static string Gost53367DiscrepancyGradCoeffsIncorrect {
            get {
                return ResourceManager.GetString("Gost53367DiscrepancyGradCoeffsIncorrect", resourceCulture);
            }
        }
        
        public static string Gost53367ErrorTable1 {
            get {
                return ResourceManager.GetString("Gost53367ErrorTable1", resourceCulture);
            }
        }
        
        public static string Gost53367GradCheckHeader {
            get {
                return ResourceManager.GetString("Gost53367GradCheckHeader", resourceCulture);
            }
        }
        
        public static string Gost53367GradControlNormNan {
            get {
                return ResourceManager.GetString("Gost53367GradControlNormNan", resourceCulture);
            }
        }
        
        public static string Gost53367HydrogenSulfide {
            get {
                return ResourceManager.GetString("Gost53367HydrogenSulfide", resourceCulture);
            }
        }
        
        public static string Gost53367IsNeedCalcAccuracy {
            get {
                return ResourceManager.GetString("Gost53367IsNeedCalcAccuracy", resourceCulture);
            }
        }
        
        public static string Gost53367IsNeedCalcTry {
            get {
                return ResourceManager.GetString("Gost53367IsNeedCalcTry", resourceCulture);
            }
        }
        
        public static string Gost53367MercaptaneSulfur {
            get {
                return ResourceManager.GetString("Gost53367MercaptaneSulfur", resourceCulture);
            }
        }
        
        public static string Gost53367NeedLogEquation {
            get {
                return ResourceManager.GetString("Gost53367NeedLogEquation", resourceCulture);
            }
        }
        
        public static string Gost53367NoCompsInRef {
            get {
                return ResourceManager.GetString("Gost53367NoCompsInRef", resourceCulture);
            }
        }
        
        public static string Gost53367NoCompsInRef2 {
            get {
                return ResourceManager.GetString("Gost53367NoCompsInRef2", resourceCulture);
            }
        }
        
        public static string Gost53367NoGradComponents {
            get {
                return ResourceManager.GetString("Gost53367NoGradComponents", resourceCulture);
            }
        }
        
        public static string Gost53367NoHaChromNoDetectlimit {
            get {
                return ResourceManager.GetString("Gost53367NoHaChromNoDetectlimit", resourceCulture);
            }
        }
        
        public static string Gost53367NonNormalized {
            get {
                return ResourceManager.GetString("Gost53367NonNormalized", resourceCulture);
            }
        }
        
        public static string Gost53367NoOghChroms {
            get {
                return ResourceManager.GetString("Gost53367NoOghChroms", resourceCulture);
            }
        }
        
        public static string Gost53367NormValue {
            get {
                return ResourceManager.GetString("Gost53367NormValue", resourceCulture);
            }
        }
        
        public static string Gost53367NotEqual3Measures {
            get {
                return ResourceManager.GetString("Gost53367NotEqual3Measures", resourceCulture);
            }
        }
        
        public static string Gost53367NotEqualDetectors1 {
            get {
                return ResourceManager.GetString("Gost53367NotEqualDetectors1", resourceCulture);
            }
        }
        
        public static string Gost53367NotEqualDetectors2 {
            get {
                return ResourceManager.GetString("Gost53367NotEqualDetectors2", resourceCulture);
            }
        }
        
        public static string Gost53367NoUncertainty {
            get {
                return ResourceManager.GetString("Gost53367NoUncertainty", resourceCulture);
            }
        }
        
        public static string Gost53367PassportGradSample {
            get {
                return ResourceManager.GetString("Gost53367PassportGradSample", resourceCulture);
            }
        }
        
        public static string Gost53367Range {
            get {
                return ResourceManager.GetString("Gost53367Range", resourceCulture);
            }
        }
        
        public static string Gost53367RangeConcA1 {
            get {
                return ResourceManager.GetString("Gost53367RangeConcA1", resourceCulture);
            }
        }
        
        public static string Gost53367RealValue {
            get {
                return ResourceManager.GetString("Gost53367RealValue", resourceCulture);
            }
        }
        
        public static string Gost53367RelativeDiscrepancy {
            get {
                return ResourceManager.GetString("Gost53367RelativeDiscrepancy", resourceCulture);
            }
        }
        
        public static string Gost53367Resolution {
            get {
                return ResourceManager.GetString("Gost53367Resolution", resourceCulture);
            }
        }
        
        public static string Gost53367ResponceRangeNorm {
            get {
                return ResourceManager.GetString("Gost53367ResponceRangeNorm", resourceCulture);
            }
        }
        
        public static string Gost53367Response {
            get {
                return ResourceManager.GetString("Gost53367Response", resourceCulture);
            }
        }
        
        public static string Gost53367RkjNormConcError {
            get {
                return ResourceManager.GetString("Gost53367RkjNormConcError", resourceCulture);
            }
        }
        
        public static string Gost53367SampleChroms {
            get {
                return ResourceManager.GetString("Gost53367SampleChroms", resourceCulture);
            }
        }
        
        public static string Gost53367SulfarsTable {
            get {
                return ResourceManager.GetString("Gost53367SulfarsTable", resourceCulture);
            }
        }
        
        public static string Gost53367TemperatureToken_C00 {
            get {
                return ResourceManager.GetString("Gost53367TemperatureToken_C00", resourceCulture);
            }
        }
        
        public static string Gost53367TemperatureToken_C15 {
            get {
                return ResourceManager.GetString("Gost53367TemperatureToken_C15", resourceCulture);
            }
        }
        
        public static string Gost53367TemperatureToken_C20 {
            get {
                return ResourceManager.GetString("Gost53367TemperatureToken_C20", resourceCulture);
            }
        }
        
        public static string Gost53367TemperatureToken_C25 {
            get {
                return ResourceManager.GetString("Gost53367TemperatureToken_C25", resourceCulture);
            }
        }
        
        public static string Gost53367TotalSulfur {
            get {
                return ResourceManager.GetString("Gost53367TotalSulfur", resourceCulture);
            }
        }
        
        public static string Gost53367TypeCalibrationDependencies {
            get {
                return ResourceManager.GetString("Gost53367TypeCalibrationDependencies", resourceCulture);
            }
        }
        
        public static string Gost53367TypeOfCalibrationFunction {
            get {
                return ResourceManager.GetString("Gost53367TypeOfCalibrationFunction", resourceCulture);
            }
        }
        
        public static string Gost53367Uncertainty {
            get {
                return ResourceManager.GetString("Gost53367Uncertainty", resourceCulture);
            }
        }
        
        public static string Gost53367UncertaintyAbs {
            get {
                return ResourceManager.GetString("Gost53367UncertaintyAbs", resourceCulture);
            }
        }
        
        public static string Gost53367UncertaintyNorm {
            get {
                return ResourceManager.GetString("Gost53367UncertaintyNorm", resourceCulture);
            }
        }
        
        public static string Gost53367UncertaintyOtn {
            get {
                return ResourceManager.GetString("Gost53367UncertaintyOtn", resourceCulture);
            }
        }
        
        public static string Gost53367UnControlled {
            get {
                return ResourceManager.GetString("Gost53367UnControlled", resourceCulture);
            }
        }
        
        public static string Gost53367UncontrolledComponents {
            get {
                return ResourceManager.GetString("Gost53367UncontrolledComponents", resourceCulture);
            }
        }
        
        public static string Gost53367UnOtn {
            get {
                return ResourceManager.GetString("Gost53367UnOtn", resourceCulture);
            }
        }
        
        public static string Gost53367UotnNormConcError {
            get {
                return ResourceManager.GetString("Gost53367UotnNormConcError", resourceCulture);
            }
        }
        
        public static string Gost53367Value {
            get {
                return ResourceManager.GetString("Gost53367Value", resourceCulture);
            }
        }
        
        public static string Gost53367Volume {
            get {
                return ResourceManager.GetString("Gost53367Volume", resourceCulture);
            }
        }
        
        public static string Gost53367XY {
            get {
                return ResourceManager.GetString("Gost53367XY", resourceCulture);
            }
        }
        
        public static string Gost54291_2010 {
            get {
                return ResourceManager.GetString("Gost54291_2010", resourceCulture);
            }
        }
        
        public static string Gost54484_2011 {
            get {
                return ResourceManager.GetString("Gost54484_2011", resourceCulture);
            }
        }
        
        public static byte[] Gost54484_2011Ref {
            get {
                object obj = ResourceManager.GetObject("Gost54484_2011Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Gost54484Abs {
            get {
                return ResourceManager.GetString("Gost54484Abs", resourceCulture);
            }
        }
        
        public static string Gost54484AbsoluteCoeffsOutOfNorm {
            get {
                return ResourceManager.GetString("Gost54484AbsoluteCoeffsOutOfNorm", resourceCulture);
            }
        }
        
        public static string Gost54484AbsUncert {
            get {
                return ResourceManager.GetString("Gost54484AbsUncert", resourceCulture);
            }
        }
        
        public static string Gost54484AccuracyControlImpossible {
            get {
                return ResourceManager.GetString("Gost54484AccuracyControlImpossible", resourceCulture);
            }
        }
        
        public static string Gost54484AnalysesLess5 {
            get {
                return ResourceManager.GetString("Gost54484AnalysesLess5", resourceCulture);
            }
        }
        
        public static string Gost54484AppA {
            get {
                return ResourceManager.GetString("Gost54484AppA", resourceCulture);
            }
        }
        
        public static string Gost54484AtmospherePressureAnalyzes {
            get {
                return ResourceManager.GetString("Gost54484AtmospherePressureAnalyzes", resourceCulture);
            }
        }
        
        public static string Gost54484AtmospherePressureCallibration {
            get {
                return ResourceManager.GetString("Gost54484AtmospherePressureCallibration", resourceCulture);
            }
        }
        
        public static string Gost54484CalcCoeffsMethod {
            get {
                return ResourceManager.GetString("Gost54484CalcCoeffsMethod", resourceCulture);
            }
        }
        
        public static string Gost54484CalcConcUnc {
            get {
                return ResourceManager.GetString("Gost54484CalcConcUnc", resourceCulture);
            }
        }
        
        public static string Gost54484CalcConcUncertMessages {
            get {
                return ResourceManager.GetString("Gost54484CalcConcUncertMessages", resourceCulture);
            }
        }
        
        public static string Gost54484CalcDiscrepancy {
            get {
                return ResourceManager.GetString("Gost54484CalcDiscrepancy", resourceCulture);
            }
        }
        
        public static string Gost54484CalibrationAcceptable {
            get {
                return ResourceManager.GetString("Gost54484CalibrationAcceptable", resourceCulture);
            }
        }
    }
}
