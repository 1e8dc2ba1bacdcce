namespace Welnovel.Analytic31.Combine.Properties {
    using System;
    
    
    /// <summary>
    ///   Класс ресурсов со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    public partial class Resources {
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost31371UncontrolUncert {
            get {
                return ResourceManager.GetString("Gost31371UncontrolUncert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost31371Unnormed {
            get {
                return ResourceManager.GetString("Gost31371Unnormed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost31371WithoutCalibration {
            get {
                return ResourceManager.GetString("Gost31371WithoutCalibration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost31371WorkingRange {
            get {
                return ResourceManager.GetString("Gost31371WorkingRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost31371С6 {
            get {
                return ResourceManager.GetString("Gost31371С6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost31371С6AndHigher {
            get {
                return ResourceManager.GetString("Gost31371С6AndHigher", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost31372UncertaintyMol {
            get {
                return ResourceManager.GetString("Gost31372UncertaintyMol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32507_2013a {
            get {
                return ResourceManager.GetString("Gost32507_2013a", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        public static byte[] Gost32507_2013aRef {
            get {
                object obj = ResourceManager.GetObject("Gost32507_2013aRef", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32507_2013b {
            get {
                return ResourceManager.GetString("Gost32507_2013b", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        public static byte[] Gost32507_2013bRef {
            get {
                object obj = ResourceManager.GetObject("Gost32507_2013bRef", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32507_35_2013b {
            get {
                return ResourceManager.GetString("Gost32507_35_2013b", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        public static byte[] Gost32507_35_2013bRef {
            get {
                object obj = ResourceManager.GetObject("Gost32507_35_2013bRef", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost328198NoCalibrationFunctionsFound {
            get {
                return ResourceManager.GetString("Gost328198NoCalibrationFunctionsFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918_2014 {
            get {
                return ResourceManager.GetString("Gost32918_2014", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918_2014Determination {
            get {
                return ResourceManager.GetString("Gost32918_2014Determination", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        public static byte[] Gost32918_2014Ref {
            get {
                object obj = ResourceManager.GetObject("Gost32918_2014Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918Accuracy {
            get {
                return ResourceManager.GetString("Gost32918Accuracy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918AccuracyNorm {
            get {
                return ResourceManager.GetString("Gost32918AccuracyNorm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918AnalisysChromatogramNotSelected {
            get {
                return ResourceManager.GetString("Gost32918AnalisysChromatogramNotSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918Area {
            get {
                return ResourceManager.GetString("Gost32918Area", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918Calibration {
            get {
                return ResourceManager.GetString("Gost32918Calibration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918CalibrationAcceptable {
            get {
                return ResourceManager.GetString("Gost32918CalibrationAcceptable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918CalibrationAmount {
            get {
                return ResourceManager.GetString("Gost32918CalibrationAmount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918CalibrationControlDate {
            get {
                return ResourceManager.GetString("Gost32918CalibrationControlDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918CalibrationFunction {
            get {
                return ResourceManager.GetString("Gost32918CalibrationFunction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918CalibrationFunctionNotFound {
            get {
                return ResourceManager.GetString("Gost32918CalibrationFunctionNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918CalibrationNote {
            get {
                return ResourceManager.GetString("Gost32918CalibrationNote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918CalibrationUnacceptable {
            get {
                return ResourceManager.GetString("Gost32918CalibrationUnacceptable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918Conc {
            get {
                return ResourceManager.GetString("Gost32918Conc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918Conc_Mgm3 {
            get {
                return ResourceManager.GetString("Gost32918Conc_Mgm3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918Conc_PpmMass {
            get {
                return ResourceManager.GetString("Gost32918Conc_PpmMass", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918Conc_PpmMolar {
            get {
                return ResourceManager.GetString("Gost32918Conc_PpmMolar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918Conc_PpmVolume {
            get {
                return ResourceManager.GetString("Gost32918Conc_PpmVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918Conc_VolPercent {
            get {
                return ResourceManager.GetString("Gost32918Conc_VolPercent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918ConcSource {
            get {
                return ResourceManager.GetString("Gost32918ConcSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918Control {
            get {
                return ResourceManager.GetString("Gost32918Control", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918ControlAverageConc {
            get {
                return ResourceManager.GetString("Gost32918ControlAverageConc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918ControlChromatogramNotSelected {
            get {
                return ResourceManager.GetString("Gost32918ControlChromatogramNotSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918ControlChromatogramsNotSelect {
            get {
                return ResourceManager.GetString("Gost32918ControlChromatogramsNotSelect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918ControlSample {
            get {
                return ResourceManager.GetString("Gost32918ControlSample", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918ControlSection {
            get {
                return ResourceManager.GetString("Gost32918ControlSection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918Conс {
            get {
                return ResourceManager.GetString("Gost32918Conс", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918ConсStandard {
            get {
                return ResourceManager.GetString("Gost32918ConсStandard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918DensityMsg {
            get {
                return ResourceManager.GetString("Gost32918DensityMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918DensityMsgWarn {
            get {
                return ResourceManager.GetString("Gost32918DensityMsgWarn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918DiluentGas {
            get {
                return ResourceManager.GetString("Gost32918DiluentGas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918DiluentGas_Argon {
            get {
                return ResourceManager.GetString("Gost32918DiluentGas_Argon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918DiluentGas_Ethane {
            get {
                return ResourceManager.GetString("Gost32918DiluentGas_Ethane", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918DiluentGas_Helium {
            get {
                return ResourceManager.GetString("Gost32918DiluentGas_Helium", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918DiluentGas_Methane {
            get {
                return ResourceManager.GetString("Gost32918DiluentGas_Methane", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918DiluentGas_Nitrogen {
            get {
                return ResourceManager.GetString("Gost32918DiluentGas_Nitrogen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918DiluentGas_Propane {
            get {
                return ResourceManager.GetString("Gost32918DiluentGas_Propane", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918DisplayCalibration {
            get {
                return ResourceManager.GetString("Gost32918DisplayCalibration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918ErrorNoPeakConc {
            get {
                return ResourceManager.GetString("Gost32918ErrorNoPeakConc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918Keys {
            get {
                return ResourceManager.GetString("Gost32918Keys", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918Keys_Empty {
            get {
                return ResourceManager.GetString("Gost32918Keys_Empty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918Keys_Hint {
            get {
                return ResourceManager.GetString("Gost32918Keys_Hint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918MercaptanesSum {
            get {
                return ResourceManager.GetString("Gost32918MercaptanesSum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918NameErrorSection {
            get {
                return ResourceManager.GetString("Gost32918NameErrorSection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918NoChromatogramsToCalculation {
            get {
                return ResourceManager.GetString("Gost32918NoChromatogramsToCalculation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918NoMolarMass {
            get {
                return ResourceManager.GetString("Gost32918NoMolarMass", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918PpmMass {
            get {
                return ResourceManager.GetString("Gost32918PpmMass", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918Q {
            get {
                return ResourceManager.GetString("Gost32918Q", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918QuanCalc {
            get {
                return ResourceManager.GetString("Gost32918QuanCalc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918Range {
            get {
                return ResourceManager.GetString("Gost32918Range", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918RangeNorm {
            get {
                return ResourceManager.GetString("Gost32918RangeNorm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918S {
            get {
                return ResourceManager.GetString("Gost32918S", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918Unacceptable {
            get {
                return ResourceManager.GetString("Gost32918Unacceptable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost32918Unnormed {
            get {
                return ResourceManager.GetString("Gost32918Unnormed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost33012_2014b {
            get {
                return ResourceManager.GetString("Gost33012_2014b", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        public static byte[] Gost33012_2014bRef {
            get {
                object obj = ResourceManager.GetObject("Gost33012_2014bRef", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost33012AverageValue {
            get {
                return ResourceManager.GetString("Gost33012AverageValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost33012ButaneButene {
            get {
                return ResourceManager.GetString("Gost33012ButaneButene", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost33012Kavg {
            get {
                return ResourceManager.GetString("Gost33012Kavg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost33012Kmax {
            get {
                return ResourceManager.GetString("Gost33012Kmax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost33012Kmin {
            get {
                return ResourceManager.GetString("Gost33012Kmin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost33012MassPerc {
            get {
                return ResourceManager.GetString("Gost33012MassPerc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost33012MethaneEthaneEthene {
            get {
                return ResourceManager.GetString("Gost33012MethaneEthaneEthene", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost33012NoMolarMassComponents {
            get {
                return ResourceManager.GetString("Gost33012NoMolarMassComponents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost33012PropanePropene {
            get {
                return ResourceManager.GetString("Gost33012PropanePropene", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost33012Range {
            get {
                return ResourceManager.GetString("Gost33012Range", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost33012RangeNormative {
            get {
                return ResourceManager.GetString("Gost33012RangeNormative", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost33012Xmax {
            get {
                return ResourceManager.GetString("Gost33012Xmax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost33012Xmin {
            get {
                return ResourceManager.GetString("Gost33012Xmin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost33690_2015 {
            get {
                return ResourceManager.GetString("Gost33690_2015", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost3369Homogeneity {
            get {
                return ResourceManager.GetString("Gost3369Homogeneity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34704_2020 {
            get {
                return ResourceManager.GetString("Gost34704_2020", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        public static byte[] Gost34704_2020_Mix1 {
            get {
                object obj = ResourceManager.GetObject("Gost34704_2020_Mix1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        public static byte[] Gost34704_2020_Mix2 {
            get {
                object obj = ResourceManager.GetObject("Gost34704_2020_Mix2", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        public static byte[] Gost34704_2020_Mix3 {
            get {
                object obj = ResourceManager.GetObject("Gost34704_2020_Mix3", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        public static byte[] Gost34704_2020_Mix4 {
            get {
                object obj = ResourceManager.GetObject("Gost34704_2020_Mix4", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        public static byte[] Gost34704_2020Ref {
            get {
                object obj = ResourceManager.GetObject("Gost34704_2020Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34704Buthane {
            get {
                return ResourceManager.GetString("Gost34704Buthane", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34704Error {
            get {
                return ResourceManager.GetString("Gost34704Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34704Info {
            get {
                return ResourceManager.GetString("Gost34704Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34704MethaneNumber {
            get {
                return ResourceManager.GetString("Gost34704MethaneNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34704OpenExcel {
            get {
                return ResourceManager.GetString("Gost34704OpenExcel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34704Result {
            get {
                return ResourceManager.GetString("Gost34704Result", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34704TemplateError {
            get {
                return ResourceManager.GetString("Gost34704TemplateError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723_2021 {
            get {
                return ResourceManager.GetString("Gost34723_2021", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723_2021_1 {
            get {
                return ResourceManager.GetString("Gost34723_2021_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        public static byte[] Gost34723_2021_1Ref {
            get {
                object obj = ResourceManager.GetObject("Gost34723_2021_1Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        public static byte[] Gost34723_2021Ref {
            get {
                object obj = ResourceManager.GetObject("Gost34723_2021Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723AbsUncert {
            get {
                return ResourceManager.GetString("Gost34723AbsUncert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723AccuracyControl {
            get {
                return ResourceManager.GetString("Gost34723AccuracyControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723AccuracyControlIncorrect {
            get {
                return ResourceManager.GetString("Gost34723AccuracyControlIncorrect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723AccuracyControlIncorrectPeaks {
            get {
                return ResourceManager.GetString("Gost34723AccuracyControlIncorrectPeaks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723AccuracyControlIsIncorrect {
            get {
                return ResourceManager.GetString("Gost34723AccuracyControlIsIncorrect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723AccuracyControlNotPerformed {
            get {
                return ResourceManager.GetString("Gost34723AccuracyControlNotPerformed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723AccuracyNormative {
            get {
                return ResourceManager.GetString("Gost34723AccuracyNormative", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723Average {
            get {
                return ResourceManager.GetString("Gost34723Average", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723BadAnalysisResults {
            get {
                return ResourceManager.GetString("Gost34723BadAnalysisResults", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723BadComponentsCalcTry {
            get {
                return ResourceManager.GetString("Gost34723BadComponentsCalcTry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723CalcSulfurNoNoiseChrom {
            get {
                return ResourceManager.GetString("Gost34723CalcSulfurNoNoiseChrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723CalculateType_GradControl {
            get {
                return ResourceManager.GetString("Gost34723CalculateType_GradControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723CalculateType_SulfurContainingComponents {
            get {
                return ResourceManager.GetString("Gost34723CalculateType_SulfurContainingComponents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723CalibrationAcceptable {
            get {
                return ResourceManager.GetString("Gost34723CalibrationAcceptable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723CalibrationUnacceptable {
            get {
                return ResourceManager.GetString("Gost34723CalibrationUnacceptable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723CarbonylSulfide {
            get {
                return ResourceManager.GetString("Gost34723CarbonylSulfide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723CheckingTheAcceptabilityOfGraduation {
            get {
                return ResourceManager.GetString("Gost34723CheckingTheAcceptabilityOfGraduation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723ChromatogarmsForEquation {
            get {
                return ResourceManager.GetString("Gost34723ChromatogarmsForEquation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723Chromatogram {
            get {
                return ResourceManager.GetString("Gost34723Chromatogram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723ChromForCradCheck {
            get {
                return ResourceManager.GetString("Gost34723ChromForCradCheck", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723CmgM3 {
            get {
                return ResourceManager.GetString("Gost34723CmgM3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723CminRdiMgM {
            get {
                return ResourceManager.GetString("Gost34723CminRdiMgM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723Component {
            get {
                return ResourceManager.GetString("Gost34723Component", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723Components {
            get {
                return ResourceManager.GetString("Gost34723Components", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723CompositionAdditionalTable {
            get {
                return ResourceManager.GetString("Gost34723CompositionAdditionalTable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723Concentration {
            get {
                return ResourceManager.GetString("Gost34723Concentration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723Concentration2 {
            get {
                return ResourceManager.GetString("Gost34723Concentration2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723ConcentrationsOutRange {
            get {
                return ResourceManager.GetString("Gost34723ConcentrationsOutRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723ConcLess1Error {
            get {
                return ResourceManager.GetString("Gost34723ConcLess1Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723ConcLess1Error_1 {
            get {
                return ResourceManager.GetString("Gost34723ConcLess1Error_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723ConcLess2Message {
            get {
                return ResourceManager.GetString("Gost34723ConcLess2Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723ConcLess3 {
            get {
                return ResourceManager.GetString("Gost34723ConcLess3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723ConcLess6 {
            get {
                return ResourceManager.GetString("Gost34723ConcLess6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723ConcLessRange {
            get {
                return ResourceManager.GetString("Gost34723ConcLessRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723ConcMeasured {
            get {
                return ResourceManager.GetString("Gost34723ConcMeasured", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723ConcSetted {
            get {
                return ResourceManager.GetString("Gost34723ConcSetted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723ConcUnit {
            get {
                return ResourceManager.GetString("Gost34723ConcUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723ControlSampleConc {
            get {
                return ResourceManager.GetString("Gost34723ControlSampleConc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723ConversionFactor {
            get {
                return ResourceManager.GetString("Gost34723ConversionFactor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723ConversionFactor_D {
            get {
                return ResourceManager.GetString("Gost34723ConversionFactor_D", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723ConversionFactor_None {
            get {
                return ResourceManager.GetString("Gost34723ConversionFactor_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723CorMult {
            get {
                return ResourceManager.GetString("Gost34723CorMult", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723DetectLimitError {
            get {
                return ResourceManager.GetString("Gost34723DetectLimitError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723DetectorDTP {
            get {
                return ResourceManager.GetString("Gost34723DetectorDTP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723DetectorDTX {
            get {
                return ResourceManager.GetString("Gost34723DetectorDTX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723DetectorPFD {
            get {
                return ResourceManager.GetString("Gost34723DetectorPFD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723DetectorPPFD {
            get {
                return ResourceManager.GetString("Gost34723DetectorPPFD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723Deviation {
            get {
                return ResourceManager.GetString("Gost34723Deviation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723DifferentCaqlibrationPeaks {
            get {
                return ResourceManager.GetString("Gost34723DifferentCaqlibrationPeaks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723DiscrepancyGradCoeffsIncorrect {
            get {
                return ResourceManager.GetString("Gost34723DiscrepancyGradCoeffsIncorrect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723DTP {
            get {
                return ResourceManager.GetString("Gost34723DTP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723EquationCoeffsConc {
            get {
                return ResourceManager.GetString("Gost34723EquationCoeffsConc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723ErrorNoBlank {
            get {
                return ResourceManager.GetString("Gost34723ErrorNoBlank", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723ErrorTable1 {
            get {
                return ResourceManager.GetString("Gost34723ErrorTable1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723ErrorTable1_1 {
            get {
                return ResourceManager.GetString("Gost34723ErrorTable1_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723EvaluateOmrChroms {
            get {
                return ResourceManager.GetString("Gost34723EvaluateOmrChroms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723EvaluateSignalNoiseOperatingMeasurementRange {
            get {
                return ResourceManager.GetString("Gost34723EvaluateSignalNoiseOperatingMeasurementRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723FewTablesError1 {
            get {
                return ResourceManager.GetString("Gost34723FewTablesError1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723FewTablesError2 {
            get {
                return ResourceManager.GetString("Gost34723FewTablesError2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723GradCheckHeader {
            get {
                return ResourceManager.GetString("Gost34723GradCheckHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723GradControlNormNan {
            get {
                return ResourceManager.GetString("Gost34723GradControlNormNan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723HydrogenSulfide {
            get {
                return ResourceManager.GetString("Gost34723HydrogenSulfide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723InputData {
            get {
                return ResourceManager.GetString("Gost34723InputData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723Interval {
            get {
                return ResourceManager.GetString("Gost34723Interval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723IsNeedCalcLimit {
            get {
                return ResourceManager.GetString("Gost34723IsNeedCalcLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723IsNeedCalcResolution {
            get {
                return ResourceManager.GetString("Gost34723IsNeedCalcResolution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723IsNeedCalcSeraInRange {
            get {
                return ResourceManager.GetString("Gost34723IsNeedCalcSeraInRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723IsNeedCalcTry {
            get {
                return ResourceManager.GetString("Gost34723IsNeedCalcTry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723Less3Conc1 {
            get {
                return ResourceManager.GetString("Gost34723Less3Conc1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723Less3Conc2 {
            get {
                return ResourceManager.GetString("Gost34723Less3Conc2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723LessThan1ConcMessage_1 {
            get {
                return ResourceManager.GetString("Gost34723LessThan1ConcMessage_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723LessThan1ConcMessage1 {
            get {
                return ResourceManager.GetString("Gost34723LessThan1ConcMessage1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723LessThan1ConcMessage2 {
            get {
                return ResourceManager.GetString("Gost34723LessThan1ConcMessage2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723MakeAveragingResponses {
            get {
                return ResourceManager.GetString("Gost34723MakeAveragingResponses", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723MercAndTotalSulfurNotCorrect {
            get {
                return ResourceManager.GetString("Gost34723MercAndTotalSulfurNotCorrect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723MercaptaneSulfur {
            get {
                return ResourceManager.GetString("Gost34723MercaptaneSulfur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723MolarPerc {
            get {
                return ResourceManager.GetString("Gost34723MolarPerc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723MoreThan50ConcMessage1 {
            get {
                return ResourceManager.GetString("Gost34723MoreThan50ConcMessage1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723MoreThan50ConcMessage1_1 {
            get {
                return ResourceManager.GetString("Gost34723MoreThan50ConcMessage1_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723MoreThan50ConcMessage2 {
            get {
                return ResourceManager.GetString("Gost34723MoreThan50ConcMessage2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723NeedLogEquation {
            get {
                return ResourceManager.GetString("Gost34723NeedLogEquation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723NoConcForSN {
            get {
                return ResourceManager.GetString("Gost34723NoConcForSN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723NoGradComponents {
            get {
                return ResourceManager.GetString("Gost34723NoGradComponents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723NoHaChromNoDetectlimit {
            get {
                return ResourceManager.GetString("Gost34723NoHaChromNoDetectlimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723noInNot4060Range1 {
            get {
                return ResourceManager.GetString("Gost34723noInNot4060Range1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723noInNot4060Range2 {
            get {
                return ResourceManager.GetString("Gost34723noInNot4060Range2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723NoiseMv {
            get {
                return ResourceManager.GetString("Gost34723NoiseMv", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723NoMolarLastTable1 {
            get {
                return ResourceManager.GetString("Gost34723NoMolarLastTable1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723NoMolarLastTable2 {
            get {
                return ResourceManager.GetString("Gost34723NoMolarLastTable2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723NonControled {
            get {
                return ResourceManager.GetString("Gost34723NonControled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723NonNormalized {
            get {
                return ResourceManager.GetString("Gost34723NonNormalized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723NoNoise {
            get {
                return ResourceManager.GetString("Gost34723NoNoise", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723NoOghChroms {
            get {
                return ResourceManager.GetString("Gost34723NoOghChroms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723NormValue {
            get {
                return ResourceManager.GetString("Gost34723NormValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723NotEqual3Measures {
            get {
                return ResourceManager.GetString("Gost34723NotEqual3Measures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723NotEqualDetectors1 {
            get {
                return ResourceManager.GetString("Gost34723NotEqualDetectors1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723NotEqualDetectors2 {
            get {
                return ResourceManager.GetString("Gost34723NotEqualDetectors2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723NoUncertainty {
            get {
                return ResourceManager.GetString("Gost34723NoUncertainty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723NoZeroChrom {
            get {
                return ResourceManager.GetString("Gost34723NoZeroChrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Gost34723NoZeroChrom_1 {
            get {
                return ResourceManager.GetString("Gost34723NoZeroChrom_1", resourceCulture);
            }
        }
    }
}
