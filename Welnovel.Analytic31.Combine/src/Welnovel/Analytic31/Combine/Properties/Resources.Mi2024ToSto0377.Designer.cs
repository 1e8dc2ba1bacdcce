namespace Welnovel.Analytic31.Combine.Properties {
    public partial class Resources {

        public static string Mi2024UncertaintyOMR_LessMore {
            get {
                return ResourceManager.GetString("Mi2024UncertaintyOMR_LessMore", resourceCulture);
            }
        }

        public static string Mi2024UncertaintyOMR_NoCalc {
            get {
                return ResourceManager.GetString("Mi2024UncertaintyOMR_NoCalc", resourceCulture);
            }
        }

        public static string Mi2024UncertError {
            get {
                return ResourceManager.GetString("Mi2024UncertError", resourceCulture);
            }
        }

        public static string Mi2024Uncontrolled {
            get {
                return ResourceManager.GetString("Mi2024Uncontrolled", resourceCulture);
            }
        }

        public static string Mvi263_12 {
            get {
                return ResourceManager.GetString("Mvi263_12", resourceCulture);
            }
        }

        public static byte[] Mvi263_12Ref {
            get {
                return ((byte[])(ResourceManager.GetObject("Mvi263_12Ref", resourceCulture)));
            }
        }

        public static string Mvi263AcceptCallAreas {
            get {
                return ResourceManager.GetString("Mvi263AcceptCallAreas", resourceCulture);
            }
        }

        public static string Mvi263CallChromsLess5 {
            get {
                return ResourceManager.GetString("Mvi263CallChromsLess5", resourceCulture);
            }
        }

        public static string Mvi263ConcStandardOutOfRange {
            get {
                return ResourceManager.GetString("Mvi263ConcStandardOutOfRange", resourceCulture);
            }
        }

        public static string Mvi263ConcStandardOutOfRangeTable1 {
            get {
                return ResourceManager.GetString("Mvi263ConcStandardOutOfRangeTable1", resourceCulture);
            }
        }

        public static string Mvi263ControlChroms {
            get {
                return ResourceManager.GetString("Mvi263ControlChroms", resourceCulture);
            }
        }

        public static string Mvi263ControlGH {
            get {
                return ResourceManager.GetString("Mvi263ControlGH", resourceCulture);
            }
        }

        public static string Mvi263GradControlAccHeader {
            get {
                return ResourceManager.GetString("Mvi263GradControlAccHeader", resourceCulture);
            }
        }

        public static string Mvi263GradControlHeader {
            get {
                return ResourceManager.GetString("Mvi263GradControlHeader", resourceCulture);
            }
        }

        public static string Mvi263IncorrectCalc {
            get {
                return ResourceManager.GetString("Mvi263IncorrectCalc", resourceCulture);
            }
        }

        public static string Mvi263NonNormalized {
            get {
                return ResourceManager.GetString("Mvi263NonNormalized", resourceCulture);
            }
        }

        public static string Mvi263OskoNorm {
            get {
                return ResourceManager.GetString("Mvi263OskoNorm", resourceCulture);
            }
        }

        public static string Mvi263PeakArea {
            get {
                return ResourceManager.GetString("Mvi263PeakArea", resourceCulture);
            }
        }

        public static string Mvi263PeakAreaAver {
            get {
                return ResourceManager.GetString("Mvi263PeakAreaAver", resourceCulture);
            }
        }

        public static string Mvi263PeakAreaSt {
            get {
                return ResourceManager.GetString("Mvi263PeakAreaSt", resourceCulture);
            }
        }

        public static string Mvi263UncertaintyMol {
            get {
                return ResourceManager.GetString("Mvi263UncertaintyMol", resourceCulture);
            }
        }

        public static string Mvi263UncertaintyRel {
            get {
                return ResourceManager.GetString("Mvi263UncertaintyRel", resourceCulture);
            }
        }

        public static string NormalizationMethod_Average {
            get {
                return ResourceManager.GetString("NormalizationMethod_Average", resourceCulture);
            }
        }

        public static string NormalizationMethod_Step {
            get {
                return ResourceManager.GetString("NormalizationMethod_Step", resourceCulture);
            }
        }

        public static string NotSelectedChromatograms {
            get {
                return ResourceManager.GetString("NotSelectedChromatograms", resourceCulture);
            }
        }

        public static string PageOrientation_Landscape {
            get {
                return ResourceManager.GetString("PageOrientation_Landscape", resourceCulture);
            }
        }

        public static string PageOrientation_Portrait {
            get {
                return ResourceManager.GetString("PageOrientation_Portrait", resourceCulture);
            }
        }

        public static string PeakParamArea {
            get {
                return ResourceManager.GetString("PeakParamArea", resourceCulture);
            }
        }

        public static string PeakParamAsymmetry {
            get {
                return ResourceManager.GetString("PeakParamAsymmetry", resourceCulture);
            }
        }

        public static string PeakParamConc {
            get {
                return ResourceManager.GetString("PeakParamConc", resourceCulture);
            }
        }

        public static string PeakParamDetector {
            get {
                return ResourceManager.GetString("PeakParamDetector", resourceCulture);
            }
        }

        public static string PeakParamFResult {
            get {
                return ResourceManager.GetString("PeakParamFResult", resourceCulture);
            }
        }

        public static string PeakParamFunction {
            get {
                return ResourceManager.GetString("PeakParamFunction", resourceCulture);
            }
        }

        public static string PeakParamHeight {
            get {
                return ResourceManager.GetString("PeakParamHeight", resourceCulture);
            }
        }

        public static string PeakParamIndex {
            get {
                return ResourceManager.GetString("PeakParamIndex", resourceCulture);
            }
        }

        public static string PeakParamNum {
            get {
                return ResourceManager.GetString("PeakParamNum", resourceCulture);
            }
        }

        public static string PeakParamPlates {
            get {
                return ResourceManager.GetString("PeakParamPlates", resourceCulture);
            }
        }

        public static string PeakParamPlatesPerMeter {
            get {
                return ResourceManager.GetString("PeakParamPlatesPerMeter", resourceCulture);
            }
        }

        public static string PeakParamRange {
            get {
                return ResourceManager.GetString("PeakParamRange", resourceCulture);
            }
        }

        public static string PeakParamRangePercent {
            get {
                return ResourceManager.GetString("PeakParamRangePercent", resourceCulture);
            }
        }

        public static string PeakParamResolution {
            get {
                return ResourceManager.GetString("PeakParamResolution", resourceCulture);
            }
        }

        public static string PeakParamRsdArea {
            get {
                return ResourceManager.GetString("PeakParamRsdArea", resourceCulture);
            }
        }

        public static string PeakParamRsdConc {
            get {
                return ResourceManager.GetString("PeakParamRsdConc", resourceCulture);
            }
        }

        public static string PeakParamRsdHeight {
            get {
                return ResourceManager.GetString("PeakParamRsdHeight", resourceCulture);
            }
        }

        public static string PeakParamRsdTime {
            get {
                return ResourceManager.GetString("PeakParamRsdTime", resourceCulture);
            }
        }

        public static string PeakParamSignalNoise {
            get {
                return ResourceManager.GetString("PeakParamSignalNoise", resourceCulture);
            }
        }

        public static string PeakParamStandard {
            get {
                return ResourceManager.GetString("PeakParamStandard", resourceCulture);
            }
        }

        public static string PeakParamTime {
            get {
                return ResourceManager.GetString("PeakParamTime", resourceCulture);
            }
        }

        public static string PeakParamUncert {
            get {
                return ResourceManager.GetString("PeakParamUncert", resourceCulture);
            }
        }

        public static string PeakParamUnit {
            get {
                return ResourceManager.GetString("PeakParamUnit", resourceCulture);
            }
        }

        public static string PeakParamWidth {
            get {
                return ResourceManager.GetString("PeakParamWidth", resourceCulture);
            }
        }

        public static string Probability31369_P95 {
            get {
                return ResourceManager.GetString("Probability31369_P95", resourceCulture);
            }
        }

        public static string Probability31369_P9545 {
            get {
                return ResourceManager.GetString("Probability31369_P9545", resourceCulture);
            }
        }

        public static string Probability31369_P99 {
            get {
                return ResourceManager.GetString("Probability31369_P99", resourceCulture);
            }
        }

        public static string ReportBaseFontFamily {
            get {
                return ResourceManager.GetString("ReportBaseFontFamily", resourceCulture);
            }
        }

        public static string ReportBaseFontSize {
            get {
                return ResourceManager.GetString("ReportBaseFontSize", resourceCulture);
            }
        }

        public static string ReportEngine {
            get {
                return ResourceManager.GetString("ReportEngine", resourceCulture);
            }
        }

        public static string ReportFileNameDefault {
            get {
                return ResourceManager.GetString("ReportFileNameDefault", resourceCulture);
            }
        }

        public static string ReportFileNameTemplate {
            get {
                return ResourceManager.GetString("ReportFileNameTemplate", resourceCulture);
            }
        }

        public static string ReportFileNameTemplateDateTime {
            get {
                return ResourceManager.GetString("ReportFileNameTemplateDateTime", resourceCulture);
            }
        }

        public static string ReportFileNameTemplateDateTimeAnalysis {
            get {
                return ResourceManager.GetString("ReportFileNameTemplateDateTimeAnalysis", resourceCulture);
            }
        }

        public static string ReportFileNameTemplateDay {
            get {
                return ResourceManager.GetString("ReportFileNameTemplateDay", resourceCulture);
            }
        }

        public static string ReportFileNameTemplateMonth {
            get {
                return ResourceManager.GetString("ReportFileNameTemplateMonth", resourceCulture);
            }
        }

        public static string ReportFileNameTemplateSampleLocation {
            get {
                return ResourceManager.GetString("ReportFileNameTemplateSampleLocation", resourceCulture);
            }
        }

        public static string ReportFileNameTemplateSampleName {
            get {
                return ResourceManager.GetString("ReportFileNameTemplateSampleName", resourceCulture);
            }
        }

        public static string ReportFileNameTemplateYear {
            get {
                return ResourceManager.GetString("ReportFileNameTemplateYear", resourceCulture);
            }
        }

        public static string ReportFormats {
            get {
                return ResourceManager.GetString("ReportFormats", resourceCulture);
            }
        }

        public static string ReportHeader {
            get {
                return ResourceManager.GetString("ReportHeader", resourceCulture);
            }
        }

        public static string ReportHeaderLayout {
            get {
                return ResourceManager.GetString("ReportHeaderLayout", resourceCulture);
            }
        }

        public static string ReportHeaderTitleDefault {
            get {
                return ResourceManager.GetString("ReportHeaderTitleDefault", resourceCulture);
            }
        }

        public static string ReportOpen {
            get {
                return ResourceManager.GetString("ReportOpen", resourceCulture);
            }
        }

        public static string ReportPageOrientation {
            get {
                return ResourceManager.GetString("ReportPageOrientation", resourceCulture);
            }
        }

        public static string ReportPath {
            get {
                return ResourceManager.GetString("ReportPath", resourceCulture);
            }
        }

        public static string ReportPfdMargins {
            get {
                return ResourceManager.GetString("ReportPfdMargins", resourceCulture);
            }
        }

        public static string ReportSaveHistory {
            get {
                return ResourceManager.GetString("ReportSaveHistory", resourceCulture);
            }
        }

        public static string ReportSaveHistory_No {
            get {
                return ResourceManager.GetString("ReportSaveHistory_No", resourceCulture);
            }
        }

        public static string ReportSaveHistory_Yes {
            get {
                return ResourceManager.GetString("ReportSaveHistory_Yes", resourceCulture);
            }
        }

        public static string ReportTemplate {
            get {
                return ResourceManager.GetString("ReportTemplate", resourceCulture);
            }
        }

        public static string ReportTemplateXlsx {
            get {
                return ResourceManager.GetString("ReportTemplateXlsx", resourceCulture);
            }
        }

        public static string ReportTemplateXlsxNote {
            get {
                return ResourceManager.GetString("ReportTemplateXlsxNote", resourceCulture);
            }
        }

        public static string ReportTemplateXlsxNote_Value {
            get {
                return ResourceManager.GetString("ReportTemplateXlsxNote_Value", resourceCulture);
            }
        }

        public static string RRaldeza59_2010 {
            get {
                return ResourceManager.GetString("RRaldeza59_2010", resourceCulture);
            }
        }

        public static byte[] RRaldeza59_2010Ref {
            get {
                return ((byte[])(ResourceManager.GetObject("RRaldeza59_2010Ref", resourceCulture)));
            }
        }

        public static string RRaldeza59AirCorrection_ColumnDivideO2N2 {
            get {
                return ResourceManager.GetString("RRaldeza59AirCorrection_ColumnDivideO2N2", resourceCulture);
            }
        }

        public static string RRaldeza59AirCorrection_NoCorrection {
            get {
                return ResourceManager.GetString("RRaldeza59AirCorrection_NoCorrection", resourceCulture);
            }
        }

        public static string RRaldeza59CalcC3 {
            get {
                return ResourceManager.GetString("RRaldeza59CalcC3", resourceCulture);
            }
        }

        public static string RRaldeza59CalcC5 {
            get {
                return ResourceManager.GetString("RRaldeza59CalcC5", resourceCulture);
            }
        }

        public static string RRaldeza59CalcTableHeader {
            get {
                return ResourceManager.GetString("RRaldeza59CalcTableHeader", resourceCulture);
            }
        }

        public static string RRaldeza59CalculateType_CompositionDetermination {
            get {
                return ResourceManager.GetString("RRaldeza59CalculateType_CompositionDetermination", resourceCulture);
            }
        }

        public static string RRaldeza59CalculateType_GradControl {
            get {
                return ResourceManager.GetString("RRaldeza59CalculateType_GradControl", resourceCulture);
            }
        }

        public static string RRaldeza59CheckChroms {
            get {
                return ResourceManager.GetString("RRaldeza59CheckChroms", resourceCulture);
            }
        }

        public static string RRaldeza59ConcLessThanRange {
            get {
                return ResourceManager.GetString("RRaldeza59ConcLessThanRange", resourceCulture);
            }
        }

        public static string RRaldeza59ConcMoreThanRange {
            get {
                return ResourceManager.GetString("RRaldeza59ConcMoreThanRange", resourceCulture);
            }
        }

        public static string RRaldeza59DetectorDTP {
            get {
                return ResourceManager.GetString("RRaldeza59DetectorDTP", resourceCulture);
            }
        }

        public static string RRaldeza59DetectorFID {
            get {
                return ResourceManager.GetString("RRaldeza59DetectorFID", resourceCulture);
            }
        }

        public static string RRaldeza59DetectorPFD {
            get {
                return ResourceManager.GetString("RRaldeza59DetectorPFD", resourceCulture);
            }
        }

        public static string RRaldeza59DetectorPID {
            get {
                return ResourceManager.GetString("RRaldeza59DetectorPID", resourceCulture);
            }
        }

        public static string RRaldeza59DetectorTCD {
            get {
                return ResourceManager.GetString("RRaldeza59DetectorTCD", resourceCulture);
            }
        }

        public static string RRaldeza59GradChroms {
            get {
                return ResourceManager.GetString("RRaldeza59GradChroms", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNote1 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNote1", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNote10 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNote10", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNote11 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNote11", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNote12 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNote12", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNote2 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNote2", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNote3 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNote3", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNote4 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNote4", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNote5 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNote5", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNote6 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNote6", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNote7 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNote7", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNote8 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNote8", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNote9 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNote9", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNoteС1 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNoteС1", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNoteС10 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNoteС10", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNoteС11 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNoteС11", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNoteС12 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNoteС12", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNoteС2 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNoteС2", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNoteС3 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNoteС3", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNoteС4 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNoteС4", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNoteС5 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNoteС5", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNoteС6 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNoteС6", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNoteС7 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNoteС7", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNoteС8 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNoteС8", resourceCulture);
            }
        }

        public static string RRaldeza59GradControlNoteС9 {
            get {
                return ResourceManager.GetString("RRaldeza59GradControlNoteС9", resourceCulture);
            }
        }

        public static string RRaldeza59GradResult {
            get {
                return ResourceManager.GetString("RRaldeza59GradResult", resourceCulture);
            }
        }

        public static string RRaldeza59MassComposition {
            get {
                return ResourceManager.GetString("RRaldeza59MassComposition", resourceCulture);
            }
        }

        public static string RRaldeza59MeasurementsAmount {
            get {
                return ResourceManager.GetString("RRaldeza59MeasurementsAmount", resourceCulture);
            }
        }

        public static string RRaldeza59MolarFraction {
            get {
                return ResourceManager.GetString("RRaldeza59MolarFraction", resourceCulture);
            }
        }

        public static string RRaldeza59MolComposition {
            get {
                return ResourceManager.GetString("RRaldeza59MolComposition", resourceCulture);
            }
        }

        public static string RRaldeza59Ost {
            get {
                return ResourceManager.GetString("RRaldeza59Ost", resourceCulture);
            }
        }

        public static string RRaldeza59OST153 {
            get {
                return ResourceManager.GetString("RRaldeza59OST153", resourceCulture);
            }
        }

        public static string RRaldeza59OstHeader {
            get {
                return ResourceManager.GetString("RRaldeza59OstHeader", resourceCulture);
            }
        }

        public static string RRaldeza59Pressure {
            get {
                return ResourceManager.GetString("RRaldeza59Pressure", resourceCulture);
            }
        }

        public static string RRaldeza59С3TableHeader {
            get {
                return ResourceManager.GetString("RRaldeza59С3TableHeader", resourceCulture);
            }
        }

        public static string RRaldeza59С5TableHeader {
            get {
                return ResourceManager.GetString("RRaldeza59С5TableHeader", resourceCulture);
            }
        }

        public static string RRaldezaDiscrepancyNorm {
            get {
                return ResourceManager.GetString("RRaldezaDiscrepancyNorm", resourceCulture);
            }
        }

        public static string RRaldezaExpandedMolarFraction {
            get {
                return ResourceManager.GetString("RRaldezaExpandedMolarFraction", resourceCulture);
            }
        }

        public static string SampleName {
            get {
                return ResourceManager.GetString("SampleName", resourceCulture);
            }
        }

        public static string Sto03776_2016 {
            get {
                return ResourceManager.GetString("Sto03776_2016", resourceCulture);
            }
        }

        public static byte[] Sto03776_2016Ref {
            get {
                return ((byte[])(ResourceManager.GetObject("Sto03776_2016Ref", resourceCulture)));
            }
        }

        public static string Sto03776By {
            get {
                return ResourceManager.GetString("Sto03776By", resourceCulture);
            }
        }

        public static string Sto03776CalculateType_Grad {
            get {
                return ResourceManager.GetString("Sto03776CalculateType_Grad", resourceCulture);
            }
        }

        public static string Sto03776CalculateType_Passport {
            get {
                return ResourceManager.GetString("Sto03776CalculateType_Passport", resourceCulture);
            }
        }

        public static string Sto03776Cert {
            get {
                return ResourceManager.GetString("Sto03776Cert", resourceCulture);
            }
        }

        public static string Sto03776DateVerCert {
            get {
                return ResourceManager.GetString("Sto03776DateVerCert", resourceCulture);
            }
        }

        public static System.Drawing.Bitmap Sto03776GazLogo {
            get {
                object obj = ResourceManager.GetObject("Sto03776GazLogo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static string Sto03776LessNorm {
            get {
                return ResourceManager.GetString("Sto03776LessNorm", resourceCulture);
            }
        }

        public static string Sto03776Mark {
            get {
                return ResourceManager.GetString("Sto03776Mark", resourceCulture);
            }
        }

        public static string Sto03776Mark_A {
            get {
                return ResourceManager.GetString("Sto03776Mark_A", resourceCulture);
            }
        }

        public static string Sto03776Mark_B {
            get {
                return ResourceManager.GetString("Sto03776Mark_B", resourceCulture);
            }
        }

        public static string Sto03776MarkAText1 {
            get {
                return ResourceManager.GetString("Sto03776MarkAText1", resourceCulture);
            }
        }

        public static string Sto03776MarkAText2 {
            get {
                return ResourceManager.GetString("Sto03776MarkAText2", resourceCulture);
            }
        }

        public static string Sto03776MarkBText1 {
            get {
                return ResourceManager.GetString("Sto03776MarkBText1", resourceCulture);
            }
        }

        public static string Sto03776MarkBText2 {
            get {
                return ResourceManager.GetString("Sto03776MarkBText2", resourceCulture);
            }
        }

        public static string Sto03776MoreNorm {
            get {
                return ResourceManager.GetString("Sto03776MoreNorm", resourceCulture);
            }
        }

        public static string Sto03776Nd {
            get {
                return ResourceManager.GetString("Sto03776Nd", resourceCulture);
            }
        }

        public static string Sto03776NdText {
            get {
                return ResourceManager.GetString("Sto03776NdText", resourceCulture);
            }
        }

        public static string Sto03776NumberVerCert {
            get {
                return ResourceManager.GetString("Sto03776NumberVerCert", resourceCulture);
            }
        }

        public static string Sto03776PassportInfo1 {
            get {
                return ResourceManager.GetString("Sto03776PassportInfo1", resourceCulture);
            }
        }

        public static string Sto03776PassportInfo2 {
            get {
                return ResourceManager.GetString("Sto03776PassportInfo2", resourceCulture);
            }
        }

        public static string Sto03776RoundingGrad {
            get {
                return ResourceManager.GetString("Sto03776RoundingGrad", resourceCulture);
            }
        }

        public static string Sto03776TuDescription {
            get {
                return ResourceManager.GetString("Sto03776TuDescription", resourceCulture);
            }
        }

        public static string Sto03776VolumeFractionHelium {
            get {
                return ResourceManager.GetString("Sto03776VolumeFractionHelium", resourceCulture);
            }
        }

        public static string Sto0377AmountHeliumStConditions {
            get {
                return ResourceManager.GetString("Sto0377AmountHeliumStConditions", resourceCulture);
            }
        }

        public static string Sto0377AverageArea {
            get {
                return ResourceManager.GetString("Sto0377AverageArea", resourceCulture);
            }
        }

        public static string Sto0377AverageGradK {
            get {
                return ResourceManager.GetString("Sto0377AverageGradK", resourceCulture);
            }
        }

        public static string Sto0377AverageK {
            get {
                return ResourceManager.GetString("Sto0377AverageK", resourceCulture);
            }
        }

        public static string Sto0377BatchNumber {
            get {
                return ResourceManager.GetString("Sto0377BatchNumber", resourceCulture);
            }
        }

        public static string Sto0377Co2CoMethod {
            get {
                return ResourceManager.GetString("Sto0377Co2CoMethod", resourceCulture);
            }
        }

        public static string Sto0377Co2CoName {
            get {
                return ResourceManager.GetString("Sto0377Co2CoName", resourceCulture);
            }
        }

        public static string Sto0377DateFilling {
            get {
                return ResourceManager.GetString("Sto0377DateFilling", resourceCulture);
            }
        }

        public static string Sto0377DetailPassport {
            get {
                return ResourceManager.GetString("Sto0377DetailPassport", resourceCulture);
            }
        }

        public static string Sto0377FactOsko {
            get {
                return ResourceManager.GetString("Sto0377FactOsko", resourceCulture);
            }
        }

        public static string Sto0377GradK {
            get {
                return ResourceManager.GetString("Sto0377GradK", resourceCulture);
            }
        }

        public static string Sto0377Header {
            get {
                return ResourceManager.GetString("Sto0377Header", resourceCulture);
            }
        }

        public static string Sto0377HeliumMethod {
            get {
                return ResourceManager.GetString("Sto0377HeliumMethod", resourceCulture);
            }
        }

        public static string Sto0377HeliumName {
            get {
                return ResourceManager.GetString("Sto0377HeliumName", resourceCulture);
            }
        }

        public static string Sto0377HydrocarbonsMethod {
            get {
                return ResourceManager.GetString("Sto0377HydrocarbonsMethod", resourceCulture);
            }
        }

        public static string Sto0377HydrocarbonsName {
            get {
                return ResourceManager.GetString("Sto0377HydrocarbonsName", resourceCulture);
            }
        }

        public static string Sto0377HydrogenMethod {
            get {
                return ResourceManager.GetString("Sto0377HydrogenMethod", resourceCulture);
            }
        }

        public static string Sto0377HydrogenName {
            get {
                return ResourceManager.GetString("Sto0377HydrogenName", resourceCulture);
            }
        }

        public static string Sto0377IndicatorsName {
            get {
                return ResourceManager.GetString("Sto0377IndicatorsName", resourceCulture);
            }
        }

        public static string Sto0377Less {
            get {
                return ResourceManager.GetString("Sto0377Less", resourceCulture);
            }
        }

        public static string Sto0377NdNorm {
            get {
                return ResourceManager.GetString("Sto0377NdNorm", resourceCulture);
            }
        }

        public static string Sto0377NeonMethod {
            get {
                return ResourceManager.GetString("Sto0377NeonMethod", resourceCulture);
            }
        }

        public static string Sto0377NeonName {
            get {
                return ResourceManager.GetString("Sto0377NeonName", resourceCulture);
            }
        }

        public static string Sto0377Neud {
            get {
                return ResourceManager.GetString("Sto0377Neud", resourceCulture);
            }
        }

        public static string Sto0377NitrogenMethod {
            get {
                return ResourceManager.GetString("Sto0377NitrogenMethod", resourceCulture);
            }
        }

        public static string Sto0377NitrogenName {
            get {
                return ResourceManager.GetString("Sto0377NitrogenName", resourceCulture);
            }
        }

        public static string Sto0377Okpd2Code {
            get {
                return ResourceManager.GetString("Sto0377Okpd2Code", resourceCulture);
            }
        }

        public static string Sto0377Okpd2CodeText {
            get {
                return ResourceManager.GetString("Sto0377Okpd2CodeText", resourceCulture);
            }
        }

        public static string Sto0377Osko {
            get {
                return ResourceManager.GetString("Sto0377Osko", resourceCulture);
            }
        }

        public static string Sto0377OxygenArgonMethod {
            get {
                return ResourceManager.GetString("Sto0377OxygenArgonMethod", resourceCulture);
            }
        }

        public static string Sto0377OxygenArgonName {
            get {
                return ResourceManager.GetString("Sto0377OxygenArgonName", resourceCulture);
            }
        }

        public static string Sto0377ResultOk {
            get {
                return ResourceManager.GetString("Sto0377ResultOk", resourceCulture);
            }
        }

        public static string Sto0377ResultSatUnsat {
            get {
                return ResourceManager.GetString("Sto0377ResultSatUnsat", resourceCulture);
            }
        }

        public static string Sto0377Sto776 {
            get {
                return ResourceManager.GetString("Sto0377Sto776", resourceCulture);
            }
        }

        public static string Sto0377TestMethod {
            get {
                return ResourceManager.GetString("Sto0377TestMethod", resourceCulture);
            }
        }

        public static string Sto0377TestResults {
            get {
                return ResourceManager.GetString("Sto0377TestResults", resourceCulture);
            }
        }

        public static string Sto0377Tu52 {
            get {
                return ResourceManager.GetString("Sto0377Tu52", resourceCulture);
            }
        }

        public static string Sto0377Tu54 {
            get {
                return ResourceManager.GetString("Sto0377Tu54", resourceCulture);
            }
        }

        public static string Sto0377Ud {
            get {
                return ResourceManager.GetString("Sto0377Ud", resourceCulture);
            }
        }

        public static string Sto0377VolumeFractionHydrocarbons {
            get {
                return ResourceManager.GetString("Sto0377VolumeFractionHydrocarbons", resourceCulture);
            }
        }

        public static string Sto0377VolumeFractionHydrogen {
            get {
                return ResourceManager.GetString("Sto0377VolumeFractionHydrogen", resourceCulture);
            }
        }

        public static string Sto0377VolumeFractionNeon {
            get {
                return ResourceManager.GetString("Sto0377VolumeFractionNeon", resourceCulture);
            }
        }

        public static string Sto0377VolumeFractionNitrogen {
            get {
                return ResourceManager.GetString("Sto0377VolumeFractionNitrogen", resourceCulture);
            }
        }

        public static string Sto0377VolumeFractionSumCO2AndCO {
            get {
                return ResourceManager.GetString("Sto0377VolumeFractionSumCO2AndCO", resourceCulture);
            }
        }

        public static string Sto0377VolumeFractionSumOxygenAndArgon {
            get {
                return ResourceManager.GetString("Sto0377VolumeFractionSumOxygenAndArgon", resourceCulture);
            }
        }

        public static string Sto0377VolumeFractionWaterVapor {
            get {
                return ResourceManager.GetString("Sto0377VolumeFractionWaterVapor", resourceCulture);
            }
        }

        public static string Sto0377WarrantyPeriod {
            get {
                return ResourceManager.GetString("Sto0377WarrantyPeriod", resourceCulture);
            }
        }

        public static string Sto0377Water {
            get {
                return ResourceManager.GetString("Sto0377Water", resourceCulture);
            }
        }

        public static string Sto0377WaterMethod {
            get {
                return ResourceManager.GetString("Sto0377WaterMethod", resourceCulture);
            }
        }

        public static string Sto0377WaterName {
            get {
                return ResourceManager.GetString("Sto0377WaterName", resourceCulture);
            }
        }
    }
}
