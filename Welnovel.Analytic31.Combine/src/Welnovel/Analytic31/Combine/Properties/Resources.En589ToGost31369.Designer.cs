namespace Welnovel.Analytic31.Combine.Properties {
    /// <summary>
    ///   Класс ресурсов со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    public partial class Resources {

        public static string En589OctaneNumberMolar {
            get {
                return ResourceManager.GetString("En589OctaneNumberMolar", resourceCulture);
            }
        }

        public static string En589OctaneNumberNormative {
            get {
                return ResourceManager.GetString("En589OctaneNumberNormative", resourceCulture);
            }
        }

        public static string En589OctaneNumberVolume {
            get {
                return ResourceManager.GetString("En589OctaneNumberVolume", resourceCulture);
            }
        }

        public static string En589OutputDiens {
            get {
                return ResourceManager.GetString("En589OutputDiens", resourceCulture);
            }
        }

        public static string En589OverPressure {
            get {
                return ResourceManager.GetString("En589OverPressure", resourceCulture);
            }
        }

        public static string En589OverPressureNorm {
            get {
                return ResourceManager.GetString("En589OverPressureNorm", resourceCulture);
            }
        }

        public static string En589PressOverNormMax {
            get {
                return ResourceManager.GetString("En589PressOverNormMax", resourceCulture);
            }
        }

        public static string En589PressOverNormMin {
            get {
                return ResourceManager.GetString("En589PressOverNormMin", resourceCulture);
            }
        }

        public static string En589SaturatedVaporPressure {
            get {
                return ResourceManager.GetString("En589SaturatedVaporPressure", resourceCulture);
            }
        }

        public static string En589Sort {
            get {
                return ResourceManager.GetString("En589Sort", resourceCulture);
            }
        }

        public static string En589Stb {
            get {
                return ResourceManager.GetString("En589Stb", resourceCulture);
            }
        }

        public static string En589TableD1Note {
            get {
                return ResourceManager.GetString("En589TableD1Note", resourceCulture);
            }
        }

        public static string En589Temp {
            get {
                return ResourceManager.GetString("En589Temp", resourceCulture);
            }
        }

        public static string En589VolumeConcNote {
            get {
                return ResourceManager.GetString("En589VolumeConcNote", resourceCulture);
            }
        }

        public static string ExceptionInternalError {
            get {
                return ResourceManager.GetString("ExceptionInternalError", resourceCulture);
            }
        }

        public static string Export2NatGasHistory {
            get {
                return ResourceManager.GetString("Export2NatGasHistory", resourceCulture);
            }
        }

        public static string ExtensionIcon {
            get {
                return ResourceManager.GetString("ExtensionIcon", resourceCulture);
            }
        }

        public static string ExtensionLicense {
            get {
                return ResourceManager.GetString("ExtensionLicense", resourceCulture);
            }
        }

        public static string ExtensionName {
            get {
                return ResourceManager.GetString("ExtensionName", resourceCulture);
            }
        }

        public static string FromSensor {
            get {
                return ResourceManager.GetString("FromSensor", resourceCulture);
            }
        }

        public static string Gost10679_2019 {
            get {
                return ResourceManager.GetString("Gost10679_2019", resourceCulture);
            }
        }

        public static string Gost10679_2019_1 {
            get {
                return ResourceManager.GetString("Gost10679_2019_1", resourceCulture);
            }
        }

        public static byte[] Gost10679_2019_1Ref {
            get {
                object obj = ResourceManager.GetObject("Gost10679_2019_1Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static byte[] Gost10679_2019Ref {
            get {
                object obj = ResourceManager.GetObject("Gost10679_2019Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static string Gost10679AccuracyWarn {
            get {
                return ResourceManager.GetString("Gost10679AccuracyWarn", resourceCulture);
            }
        }

        public static string Gost10679ConcOutOfRangeMass {
            get {
                return ResourceManager.GetString("Gost10679ConcOutOfRangeMass", resourceCulture);
            }
        }

        public static string Gost10679ConcOutOfRangeMolar {
            get {
                return ResourceManager.GetString("Gost10679ConcOutOfRangeMolar", resourceCulture);
            }
        }

        public static string Gost10679ConcType {
            get {
                return ResourceManager.GetString("Gost10679ConcType", resourceCulture);
            }
        }

        public static string Gost10679ConcType_Mass {
            get {
                return ResourceManager.GetString("Gost10679ConcType_Mass", resourceCulture);
            }
        }

        public static string Gost10679ConcType_Molar {
            get {
                return ResourceManager.GetString("Gost10679ConcType_Molar", resourceCulture);
            }
        }

        public static string Gost10679ConvergenceControl {
            get {
                return ResourceManager.GetString("Gost10679ConvergenceControl", resourceCulture);
            }
        }

        public static string Gost10679Mass {
            get {
                return ResourceManager.GetString("Gost10679Mass", resourceCulture);
            }
        }

        public static string Gost10679MassFraction {
            get {
                return ResourceManager.GetString("Gost10679MassFraction", resourceCulture);
            }
        }

        public static string Gost10679MassNote {
            get {
                return ResourceManager.GetString("Gost10679MassNote", resourceCulture);
            }
        }

        public static string Gost10679MolarFraction {
            get {
                return ResourceManager.GetString("Gost10679MolarFraction", resourceCulture);
            }
        }

        public static string Gost10679MolarNote {
            get {
                return ResourceManager.GetString("Gost10679MolarNote", resourceCulture);
            }
        }

        public static string Gost10679Molars {
            get {
                return ResourceManager.GetString("Gost10679Molars", resourceCulture);
            }
        }

        public static string Gost10679NoDensity {
            get {
                return ResourceManager.GetString("Gost10679NoDensity", resourceCulture);
            }
        }

        public static string Gost10679NoMolarMass {
            get {
                return ResourceManager.GetString("Gost10679NoMolarMass", resourceCulture);
            }
        }

        public static string Gost10679NormComposition {
            get {
                return ResourceManager.GetString("Gost10679NormComposition", resourceCulture);
            }
        }

        public static string Gost10679NormNot100 {
            get {
                return ResourceManager.GetString("Gost10679NormNot100", resourceCulture);
            }
        }

        public static string Gost10679NormNot100Perc {
            get {
                return ResourceManager.GetString("Gost10679NormNot100Perc", resourceCulture);
            }
        }

        public static string Gost10679Note {
            get {
                return ResourceManager.GetString("Gost10679Note", resourceCulture);
            }
        }

        public static string Gost10679NotInRef {
            get {
                return ResourceManager.GetString("Gost10679NotInRef", resourceCulture);
            }
        }

        public static string Gost10679RepeatabilityWarn {
            get {
                return ResourceManager.GetString("Gost10679RepeatabilityWarn", resourceCulture);
            }
        }

        public static string Gost10679UncertWarn {
            get {
                return ResourceManager.GetString("Gost10679UncertWarn", resourceCulture);
            }
        }

        public static string Gost10679UvVolume {
            get {
                return ResourceManager.GetString("Gost10679UvVolume", resourceCulture);
            }
        }

        public static string Gost10679UwMass {
            get {
                return ResourceManager.GetString("Gost10679UwMass", resourceCulture);
            }
        }

        public static string Gost10679UxMolar {
            get {
                return ResourceManager.GetString("Gost10679UxMolar", resourceCulture);
            }
        }

        public static string Gost10679VolumeFraction {
            get {
                return ResourceManager.GetString("Gost10679VolumeFraction", resourceCulture);
            }
        }

        public static string Gost27577_2000 {
            get {
                return ResourceManager.GetString("Gost27577_2000", resourceCulture);
            }
        }

        public static byte[] Gost27577_2000Ref {
            get {
                object obj = ResourceManager.GetObject("Gost27577_2000Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static string Gost27577CalcOctaneNumber {
            get {
                return ResourceManager.GetString("Gost27577CalcOctaneNumber", resourceCulture);
            }
        }

        public static string Gost27577CombustionTemperature {
            get {
                return ResourceManager.GetString("Gost27577CombustionTemperature", resourceCulture);
            }
        }

        public static string Gost27577CommonConcentrations {
            get {
                return ResourceManager.GetString("Gost27577CommonConcentrations", resourceCulture);
            }
        }

        public static string Gost27577ErrorSumInputConc {
            get {
                return ResourceManager.GetString("Gost27577ErrorSumInputConc", resourceCulture);
            }
        }

        public static string Gost27577InputData {
            get {
                return ResourceManager.GetString("Gost27577InputData", resourceCulture);
            }
        }

        public static string Gost27577InputDataFromA31 {
            get {
                return ResourceManager.GetString("Gost27577InputDataFromA31", resourceCulture);
            }
        }

        public static string Gost27577InputDataFromFile {
            get {
                return ResourceManager.GetString("Gost27577InputDataFromFile", resourceCulture);
            }
        }

        public static string Gost27577NoCompressFactor {
            get {
                return ResourceManager.GetString("Gost27577NoCompressFactor", resourceCulture);
            }
        }

        public static string Gost27577NoMolarMass {
            get {
                return ResourceManager.GetString("Gost27577NoMolarMass", resourceCulture);
            }
        }

        public static string Gost27577NoOctaneNumber {
            get {
                return ResourceManager.GetString("Gost27577NoOctaneNumber", resourceCulture);
            }
        }

        public static string Gost27577OctaneNumberFormat {
            get {
                return ResourceManager.GetString("Gost27577OctaneNumberFormat", resourceCulture);
            }
        }

        public static string Gost27577OctaneNumMotor {
            get {
                return ResourceManager.GetString("Gost27577OctaneNumMotor", resourceCulture);
            }
        }

        public static string Gost27577Parameter {
            get {
                return ResourceManager.GetString("Gost27577Parameter", resourceCulture);
            }
        }

        public static string Gost27577SumNonFlammableComponents {
            get {
                return ResourceManager.GetString("Gost27577SumNonFlammableComponents", resourceCulture);
            }
        }

        public static string Gost27577TemperatureC20 {
            get {
                return ResourceManager.GetString("Gost27577TemperatureC20", resourceCulture);
            }
        }

        public static string Gost27577VolumeFractionOxygen {
            get {
                return ResourceManager.GetString("Gost27577VolumeFractionOxygen", resourceCulture);
            }
        }

        public static string Gost28656_2019 {
            get {
                return ResourceManager.GetString("Gost28656_2019", resourceCulture);
            }
        }

        public static string Gost28656_2019DensityTemperature {
            get {
                return ResourceManager.GetString("Gost28656_2019DensityTemperature", resourceCulture);
            }
        }

        public static string Gost28656_2019PressureTemperature {
            get {
                return ResourceManager.GetString("Gost28656_2019PressureTemperature", resourceCulture);
            }
        }

        public static byte[] Gost28656_2019Ref {
            get {
                object obj = ResourceManager.GetObject("Gost28656_2019Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static string Gost28656CalcMayBeIncorrect {
            get {
                return ResourceManager.GetString("Gost28656CalcMayBeIncorrect", resourceCulture);
            }
        }

        public static string Gost28656ComponentRefMiss {
            get {
                return ResourceManager.GetString("Gost28656ComponentRefMiss", resourceCulture);
            }
        }

        public static string Gost28656ComponentRefMiss2 {
            get {
                return ResourceManager.GetString("Gost28656ComponentRefMiss2", resourceCulture);
            }
        }

        public static string Gost28656ComponentRefMiss3 {
            get {
                return ResourceManager.GetString("Gost28656ComponentRefMiss3", resourceCulture);
            }
        }

        public static string Gost28656ComponentShares {
            get {
                return ResourceManager.GetString("Gost28656ComponentShares", resourceCulture);
            }
        }

        public static string Gost28656ConcType {
            get {
                return ResourceManager.GetString("Gost28656ConcType", resourceCulture);
            }
        }

        public static string Gost28656ConcType_Mass {
            get {
                return ResourceManager.GetString("Gost28656ConcType_Mass", resourceCulture);
            }
        }

        public static string Gost28656ConcType_Molar {
            get {
                return ResourceManager.GetString("Gost28656ConcType_Molar", resourceCulture);
            }
        }

        public static string Gost28656Density {
            get {
                return ResourceManager.GetString("Gost28656Density", resourceCulture);
            }
        }

        public static string Gost28656DensityTemperature {
            get {
                return ResourceManager.GetString("Gost28656DensityTemperature", resourceCulture);
            }
        }

        public static string Gost28656DensityValue {
            get {
                return ResourceManager.GetString("Gost28656DensityValue", resourceCulture);
            }
        }

        public static string Gost28656FugitivityForTemperature {
            get {
                return ResourceManager.GetString("Gost28656FugitivityForTemperature", resourceCulture);
            }
        }

        public static string Gost28656kgM3 {
            get {
                return ResourceManager.GetString("Gost28656kgM3", resourceCulture);
            }
        }

        public static string Gost28656LqGasDensity {
            get {
                return ResourceManager.GetString("Gost28656LqGasDensity", resourceCulture);
            }
        }

        public static string Gost28656NoCalcPeaks {
            get {
                return ResourceManager.GetString("Gost28656NoCalcPeaks", resourceCulture);
            }
        }

        public static string Gost28656NoDensityComponentsString {
            get {
                return ResourceManager.GetString("Gost28656NoDensityComponentsString", resourceCulture);
            }
        }

        public static string Gost28656NoFugComps {
            get {
                return ResourceManager.GetString("Gost28656NoFugComps", resourceCulture);
            }
        }

        public static string Gost28656NoFugPeaks {
            get {
                return ResourceManager.GetString("Gost28656NoFugPeaks", resourceCulture);
            }
        }

        public static string Gost28656NoFugPressComps {
            get {
                return ResourceManager.GetString("Gost28656NoFugPressComps", resourceCulture);
            }
        }

        public static string Gost28656NoMolarMass {
            get {
                return ResourceManager.GetString("Gost28656NoMolarMass", resourceCulture);
            }
        }

        public static string Gost28656NotCriticErrorTempDen {
            get {
                return ResourceManager.GetString("Gost28656NotCriticErrorTempDen", resourceCulture);
            }
        }

        public static string Gost28656notCriticErrorTempPres {
            get {
                return ResourceManager.GetString("Gost28656notCriticErrorTempPres", resourceCulture);
            }
        }

        public static string Gost28656NoteTempDen {
            get {
                return ResourceManager.GetString("Gost28656NoteTempDen", resourceCulture);
            }
        }

        public static string Gost28656NoteTempPres {
            get {
                return ResourceManager.GetString("Gost28656NoteTempPres", resourceCulture);
            }
        }

        public static string Gost28656OverPressureUncertainty {
            get {
                return ResourceManager.GetString("Gost28656OverPressureUncertainty", resourceCulture);
            }
        }

        public static string Gost28656OverPressureValue {
            get {
                return ResourceManager.GetString("Gost28656OverPressureValue", resourceCulture);
            }
        }

        public static string Gost28656PressureTemperature {
            get {
                return ResourceManager.GetString("Gost28656PressureTemperature", resourceCulture);
            }
        }

        public static string Gost28656Table1Note {
            get {
                return ResourceManager.GetString("Gost28656Table1Note", resourceCulture);
            }
        }

        public static string Gost28656Temperature {
            get {
                return ResourceManager.GetString("Gost28656Temperature", resourceCulture);
            }
        }

        public static string Gost28656UncertaintyValue {
            get {
                return ResourceManager.GetString("Gost28656UncertaintyValue", resourceCulture);
            }
        }

        public static string Gost28656VaporPressure {
            get {
                return ResourceManager.GetString("Gost28656VaporPressure", resourceCulture);
            }
        }

        public static string Gost28656VaporPressureAbsolute {
            get {
                return ResourceManager.GetString("Gost28656VaporPressureAbsolute", resourceCulture);
            }
        }

        public static string Gost28656VaporPressureOver {
            get {
                return ResourceManager.GetString("Gost28656VaporPressureOver", resourceCulture);
            }
        }

        public static string Gost31369_2008 {
            get {
                return ResourceManager.GetString("Gost31369_2008", resourceCulture);
            }
        }

        public static byte[] Gost31369_2008Ref {
            get {
                object obj = ResourceManager.GetObject("Gost31369_2008Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static string Gost31369_2021 {
            get {
                return ResourceManager.GetString("Gost31369_2021", resourceCulture);
            }
        }

        public static byte[] Gost31369_2021Ref {
            get {
                object obj = ResourceManager.GetObject("Gost31369_2021Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static string Gost31369AdditionalCalcs {
            get {
                return ResourceManager.GetString("Gost31369AdditionalCalcs", resourceCulture);
            }
        }

        public static string Gost31369AdditionalCalcs_Calorie {
            get {
                return ResourceManager.GetString("Gost31369AdditionalCalcs_Calorie", resourceCulture);
            }
        }

        public static string Gost31369AdditionalCalcs_English {
            get {
                return ResourceManager.GetString("Gost31369AdditionalCalcs_English", resourceCulture);
            }
        }

        public static string Gost31369AdditionalCalcs_Kwh {
            get {
                return ResourceManager.GetString("Gost31369AdditionalCalcs_Kwh", resourceCulture);
            }
        }

        public static string Gost31369AdditionalCalcs_None {
            get {
                return ResourceManager.GetString("Gost31369AdditionalCalcs_None", resourceCulture);
            }
        }

        public static string Gost31369AirCorrection {
            get {
                return ResourceManager.GetString("Gost31369AirCorrection", resourceCulture);
            }
        }

        public static string Gost31369AirCorrection_ColumnDivideO2N2 {
            get {
                return ResourceManager.GetString("Gost31369AirCorrection_ColumnDivideO2N2", resourceCulture);
            }
        }

        public static string Gost31369AirCorrection_ColumnNotDivideO2N2 {
            get {
                return ResourceManager.GetString("Gost31369AirCorrection_ColumnNotDivideO2N2", resourceCulture);
            }
        }

        public static string Gost31369AirCorrection_NoCorrection {
            get {
                return ResourceManager.GetString("Gost31369AirCorrection_NoCorrection", resourceCulture);
            }
        }

        public static string Gost31369CalcMethod {
            get {
                return ResourceManager.GetString("Gost31369CalcMethod", resourceCulture);
            }
        }

        public static string Gost31369CalcMethod_Average {
            get {
                return ResourceManager.GetString("Gost31369CalcMethod_Average", resourceCulture);
            }
        }

        public static string Gost31369CalcMethod_Individual {
            get {
                return ResourceManager.GetString("Gost31369CalcMethod_Individual", resourceCulture);
            }
        }

        public static string Gost31369ChangedCorrelationMatrixTypeToSingle {
            get {
                return ResourceManager.GetString("Gost31369ChangedCorrelationMatrixTypeToSingle", resourceCulture);
            }
        }

        public static string Gost31369CombustionHeatMassCalorie {
            get {
                return ResourceManager.GetString("Gost31369CombustionHeatMassCalorie", resourceCulture);
            }
        }

        public static string Gost31369CombustionHeatMassEng {
            get {
                return ResourceManager.GetString("Gost31369CombustionHeatMassEng", resourceCulture);
            }
        }

        public static string Gost31369CombustionHeatMassKwh {
            get {
                return ResourceManager.GetString("Gost31369CombustionHeatMassKwh", resourceCulture);
            }
        }

        public static string Gost31369CombustionHeatMassSi {
            get {
                return ResourceManager.GetString("Gost31369CombustionHeatMassSi", resourceCulture);
            }
        }

        public static string Gost31369CombustionHeatMolarCalorie {
            get {
                return ResourceManager.GetString("Gost31369CombustionHeatMolarCalorie", resourceCulture);
            }
        }

        public static string Gost31369CombustionHeatMolarEng {
            get {
                return ResourceManager.GetString("Gost31369CombustionHeatMolarEng", resourceCulture);
            }
        }

        public static string Gost31369CombustionHeatMolarKwh {
            get {
                return ResourceManager.GetString("Gost31369CombustionHeatMolarKwh", resourceCulture);
            }
        }

        public static string Gost31369CombustionHeatMolarSi {
            get {
                return ResourceManager.GetString("Gost31369CombustionHeatMolarSi", resourceCulture);
            }
        }

        public static string Gost31369CombustionHeatVolumeCalorie {
            get {
                return ResourceManager.GetString("Gost31369CombustionHeatVolumeCalorie", resourceCulture);
            }
        }

        public static string Gost31369CombustionHeatVolumeEng {
            get {
                return ResourceManager.GetString("Gost31369CombustionHeatVolumeEng", resourceCulture);
            }
        }

        public static string Gost31369CombustionHeatVolumeKwh {
            get {
                return ResourceManager.GetString("Gost31369CombustionHeatVolumeKwh", resourceCulture);
            }
        }

        public static string Gost31369CombustionHeatVolumeSi {
            get {
                return ResourceManager.GetString("Gost31369CombustionHeatVolumeSi", resourceCulture);
            }
        }

        public static string Gost31369CombustionTemperature_C0 {
            get {
                return ResourceManager.GetString("Gost31369CombustionTemperature_C0", resourceCulture);
            }
        }

        public static string Gost31369CombustionTemperature_C15 {
            get {
                return ResourceManager.GetString("Gost31369CombustionTemperature_C15", resourceCulture);
            }
        }

        public static string Gost31369CombustionTemperature_C20 {
            get {
                return ResourceManager.GetString("Gost31369CombustionTemperature_C20", resourceCulture);
            }
        }

        public static string Gost31369CombustionTemperature_C25 {
            get {
                return ResourceManager.GetString("Gost31369CombustionTemperature_C25", resourceCulture);
            }
        }

        public static string Gost31369CombustionTemperature_F60 {
            get {
                return ResourceManager.GetString("Gost31369CombustionTemperature_F60", resourceCulture);
            }
        }

        public static string Gost31369CommonConcentrations {
            get {
                return ResourceManager.GetString("Gost31369CommonConcentrations", resourceCulture);
            }
        }

        public static string Gost31369CompressFactor {
            get {
                return ResourceManager.GetString("Gost31369CompressFactor", resourceCulture);
            }
        }

        public static string Gost31369CompressFactorError {
            get {
                return ResourceManager.GetString("Gost31369CompressFactorError", resourceCulture);
            }
        }

        public static string Gost31369CompressFactorIncorrect {
            get {
                return ResourceManager.GetString("Gost31369CompressFactorIncorrect", resourceCulture);
            }
        }

        public static string Gost31369ConcLessMin {
            get {
                return ResourceManager.GetString("Gost31369ConcLessMin", resourceCulture);
            }
        }

        public static string Gost31369ConcLessMinExist {
            get {
                return ResourceManager.GetString("Gost31369ConcLessMinExist", resourceCulture);
            }
        }

        public static string Gost31369ConcUnit_Percents {
            get {
                return ResourceManager.GetString("Gost31369ConcUnit_Percents", resourceCulture);
            }
        }

        public static string Gost31369ConcUnit_UnitFraction {
            get {
                return ResourceManager.GetString("Gost31369ConcUnit_UnitFraction", resourceCulture);
            }
        }

        public static string Gost31369CorrelationMatrix {
            get {
                return ResourceManager.GetString("Gost31369CorrelationMatrix", resourceCulture);
            }
        }

        public static string Gost31369CorrelationMatrix_Calculate {
            get {
                return ResourceManager.GetString("Gost31369CorrelationMatrix_Calculate", resourceCulture);
            }
        }

        public static string Gost31369CorrelationMatrix_Single {
            get {
                return ResourceManager.GetString("Gost31369CorrelationMatrix_Single", resourceCulture);
            }
        }

        public static string Gost31369DensityAbs {
            get {
                return ResourceManager.GetString("Gost31369DensityAbs", resourceCulture);
            }
        }

        public static string Gost31369DensityAbs21 {
            get {
                return ResourceManager.GetString("Gost31369DensityAbs21", resourceCulture);
            }
        }

        public static string Gost31369DensityAbsEng {
            get {
                return ResourceManager.GetString("Gost31369DensityAbsEng", resourceCulture);
            }
        }

        public static string Gost31369DensityAbsSi {
            get {
                return ResourceManager.GetString("Gost31369DensityAbsSi", resourceCulture);
            }
        }

        public static string Gost31369DensityRel {
            get {
                return ResourceManager.GetString("Gost31369DensityRel", resourceCulture);
            }
        }

        public static string Gost31369Energy {
            get {
                return ResourceManager.GetString("Gost31369Energy", resourceCulture);
            }
        }

        public static string Gost31369EnergyCalorie {
            get {
                return ResourceManager.GetString("Gost31369EnergyCalorie", resourceCulture);
            }
        }

        public static string Gost31369EnergyCalorieWattHour {
            get {
                return ResourceManager.GetString("Gost31369EnergyCalorieWattHour", resourceCulture);
            }
        }

        public static string Gost31369EnergyJoule {
            get {
                return ResourceManager.GetString("Gost31369EnergyJoule", resourceCulture);
            }
        }

        public static string Gost31369ExtUncertaintyAbs {
            get {
                return ResourceManager.GetString("Gost31369ExtUncertaintyAbs", resourceCulture);
            }
        }

        public static string Gost31369GasResult {
            get {
                return ResourceManager.GetString("Gost31369GasResult", resourceCulture);
            }
        }

        public static string Gost31369HighCombustionHeatMass {
            get {
                return ResourceManager.GetString("Gost31369HighCombustionHeatMass", resourceCulture);
            }
        }

        public static string Gost31369HighCombustionHeatMass21 {
            get {
                return ResourceManager.GetString("Gost31369HighCombustionHeatMass21", resourceCulture);
            }
        }

        public static string Gost31369HighCombustionHeatMolar {
            get {
                return ResourceManager.GetString("Gost31369HighCombustionHeatMolar", resourceCulture);
            }
        }

        public static string Gost31369HighCombustionHeatMolar21 {
            get {
                return ResourceManager.GetString("Gost31369HighCombustionHeatMolar21", resourceCulture);
            }
        }

        public static string Gost31369HighCombustionHeatVolume {
            get {
                return ResourceManager.GetString("Gost31369HighCombustionHeatVolume", resourceCulture);
            }
        }

        public static string Gost31369HighCombustionHeatVolume21 {
            get {
                return ResourceManager.GetString("Gost31369HighCombustionHeatVolume21", resourceCulture);
            }
        }

        public static string Gost31369HighWobbe21 {
            get {
                return ResourceManager.GetString("Gost31369HighWobbe21", resourceCulture);
            }
        }

        public static string Gost31369IdealGasResult {
            get {
                return ResourceManager.GetString("Gost31369IdealGasResult", resourceCulture);
            }
        }

        public static string Gost31369IncorrectInputData {
            get {
                return ResourceManager.GetString("Gost31369IncorrectInputData", resourceCulture);
            }
        }

        public static string Gost31369InputChromatograms {
            get {
                return ResourceManager.GetString("Gost31369InputChromatograms", resourceCulture);
            }
        }

        public static string Gost31369InputData {
            get {
                return ResourceManager.GetString("Gost31369InputData", resourceCulture);
            }
        }

        public static string Gost31369InputDataRounding {
            get {
                return ResourceManager.GetString("Gost31369InputDataRounding", resourceCulture);
            }
        }

        public static string Gost31369LowCombustionHeatMass {
            get {
                return ResourceManager.GetString("Gost31369LowCombustionHeatMass", resourceCulture);
            }
        }

        public static string Gost31369LowCombustionHeatMass21 {
            get {
                return ResourceManager.GetString("Gost31369LowCombustionHeatMass21", resourceCulture);
            }
        }

        public static string Gost31369LowCombustionHeatMolar {
            get {
                return ResourceManager.GetString("Gost31369LowCombustionHeatMolar", resourceCulture);
            }
        }

        public static string Gost31369LowCombustionHeatMolar21 {
            get {
                return ResourceManager.GetString("Gost31369LowCombustionHeatMolar21", resourceCulture);
            }
        }

        public static string Gost31369LowCombustionHeatVolume {
            get {
                return ResourceManager.GetString("Gost31369LowCombustionHeatVolume", resourceCulture);
            }
        }

        public static string Gost31369LowCombustionHeatVolume21 {
            get {
                return ResourceManager.GetString("Gost31369LowCombustionHeatVolume21", resourceCulture);
            }
        }

        public static string Gost31369LowWobbe21 {
            get {
                return ResourceManager.GetString("Gost31369LowWobbe21", resourceCulture);
            }
        }

        public static string Gost31369MainConcentrationError {
            get {
                return ResourceManager.GetString("Gost31369MainConcentrationError", resourceCulture);
            }
        }

        public static string Gost31369MeasurementTemperature {
            get {
                return ResourceManager.GetString("Gost31369MeasurementTemperature", resourceCulture);
            }
        }

        public static string Gost31369MeasurementTemperature_C0 {
            get {
                return ResourceManager.GetString("Gost31369MeasurementTemperature_C0", resourceCulture);
            }
        }

        public static string Gost31369MeasurementTemperature_C15 {
            get {
                return ResourceManager.GetString("Gost31369MeasurementTemperature_C15", resourceCulture);
            }
        }

        public static string Gost31369MeasurementTemperature_C20 {
            get {
                return ResourceManager.GetString("Gost31369MeasurementTemperature_C20", resourceCulture);
            }
        }

        public static string Gost31369MeasurementTemperature_F60 {
            get {
                return ResourceManager.GetString("Gost31369MeasurementTemperature_F60", resourceCulture);
            }
        }

        public static string Gost31369MolarMass {
            get {
                return ResourceManager.GetString("Gost31369MolarMass", resourceCulture);
            }
        }

        public static string Gost31369MolarMassEng {
            get {
                return ResourceManager.GetString("Gost31369MolarMassEng", resourceCulture);
            }
        }

        public static string Gost31369MolarMassKSi {
            get {
                return ResourceManager.GetString("Gost31369MolarMassKSi", resourceCulture);
            }
        }

        public static string Gost31369MolarMassSi {
            get {
                return ResourceManager.GetString("Gost31369MolarMassSi", resourceCulture);
            }
        }

        public static string Gost31369NegativeNitrogenAfterCorrection {
            get {
                return ResourceManager.GetString("Gost31369NegativeNitrogenAfterCorrection", resourceCulture);
            }
        }

        public static string Gost31369Parameter {
            get {
                return ResourceManager.GetString("Gost31369Parameter", resourceCulture);
            }
        }

        public static string Gost31369ParamsRounding {
            get {
                return ResourceManager.GetString("Gost31369ParamsRounding", resourceCulture);
            }
        }

        public static string Gost31369ParamsRounding_ByGost {
            get {
                return ResourceManager.GetString("Gost31369ParamsRounding_ByGost", resourceCulture);
            }
        }

        public static string Gost31369ParamsRounding_ByUncert123 {
            get {
                return ResourceManager.GetString("Gost31369ParamsRounding_ByUncert123", resourceCulture);
            }
        }

        public static string Gost31369ParamsRounding_ByUncertG2 {
            get {
                return ResourceManager.GetString("Gost31369ParamsRounding_ByUncertG2", resourceCulture);
            }
        }

        public static string Gost31369RealGasResult {
            get {
                return ResourceManager.GetString("Gost31369RealGasResult", resourceCulture);
            }
        }

        public static string Gost31369Repeatability {
            get {
                return ResourceManager.GetString("Gost31369Repeatability", resourceCulture);
            }
        }

        public static string Gost31369ShowIdealGasParams {
            get {
                return ResourceManager.GetString("Gost31369ShowIdealGasParams", resourceCulture);
            }
        }

        public static string Gost31369StandardPressure {
            get {
                return ResourceManager.GetString("Gost31369StandardPressure", resourceCulture);
            }
        }

        public static string Gost31369TypeOfConcentrationUnit {
            get {
                return ResourceManager.GetString("Gost31369TypeOfConcentrationUnit", resourceCulture);
            }
        }

        public static string Gost31369UncertaintyAbs {
            get {
                return ResourceManager.GetString("Gost31369UncertaintyAbs", resourceCulture);
            }
        }
    }
}
