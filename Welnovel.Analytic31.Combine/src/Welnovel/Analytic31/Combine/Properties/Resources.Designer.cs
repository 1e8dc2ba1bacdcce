namespace Welnovel.Analytic31.Combine.Properties { 
     
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public partial class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Analytic31.Combine.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Astm2421_2021 {
            get {
                return ResourceManager.GetString("Astm2421_2021", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm2421_2021Ref {
            get {
                object obj = ResourceManager.GetObject("Astm2421_2021Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm2598_16 {
            get {
                return ResourceManager.GetString("Astm2598_16", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm2598_16Ref {
            get {
                object obj = ResourceManager.GetObject("Astm2598_16Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm2598ConcentrationType_Mass {
            get {
                return ResourceManager.GetString("Astm2598ConcentrationType_Mass", resourceCulture);
            }
        }
        
        public static string Astm2598ConcentrationType_Molar {
            get {
                return ResourceManager.GetString("Astm2598ConcentrationType_Molar", resourceCulture);
            }
        }
        
        public static string Astm2598ConcentrationType_VolumeInGasPhase {
            get {
                return ResourceManager.GetString("Astm2598ConcentrationType_VolumeInGasPhase", resourceCulture);
            }
        }
        
        public static string Astm2598ConcentrationType_VolumeInLiquidPhase {
            get {
                return ResourceManager.GetString("Astm2598ConcentrationType_VolumeInLiquidPhase", resourceCulture);
            }
        }
        
        public static string Astm2598ConcMass {
            get {
                return ResourceManager.GetString("Astm2598ConcMass", resourceCulture);
            }
        }
        
        public static string Astm2598ConcMolar {
            get {
                return ResourceManager.GetString("Astm2598ConcMolar", resourceCulture);
            }
        }
        
        public static string Astm2598ConcVolumeGas {
            get {
                return ResourceManager.GetString("Astm2598ConcVolumeGas", resourceCulture);
            }
        }
        
        public static string Astm2598ConcVolumeLq {
            get {
                return ResourceManager.GetString("Astm2598ConcVolumeLq", resourceCulture);
            }
        }
        
        public static string Astm2598CtPkAstm {
            get {
                return ResourceManager.GetString("Astm2598CtPkAstm", resourceCulture);
            }
        }
        
        public static string Astm2598ErrorDenIgnore {
            get {
                return ResourceManager.GetString("Astm2598ErrorDenIgnore", resourceCulture);
            }
        }
        
        public static string Astm2598ErrorDenNoCalc {
            get {
                return ResourceManager.GetString("Astm2598ErrorDenNoCalc", resourceCulture);
            }
        }
        
        public static string Astm2598ErrorOctNumIgnore {
            get {
                return ResourceManager.GetString("Astm2598ErrorOctNumIgnore", resourceCulture);
            }
        }
        
        public static string Astm2598ErrorOctNumNoCalc {
            get {
                return ResourceManager.GetString("Astm2598ErrorOctNumNoCalc", resourceCulture);
            }
        }
        
        public static string Astm2598ErrorPressIgnore {
            get {
                return ResourceManager.GetString("Astm2598ErrorPressIgnore", resourceCulture);
            }
        }
        
        public static string Astm2598ErrorPressNoCalc {
            get {
                return ResourceManager.GetString("Astm2598ErrorPressNoCalc", resourceCulture);
            }
        }
        
        public static string Astm2598IgnoreComps {
            get {
                return ResourceManager.GetString("Astm2598IgnoreComps", resourceCulture);
            }
        }
        
        public static string Astm2598MaxConcCorrection {
            get {
                return ResourceManager.GetString("Astm2598MaxConcCorrection", resourceCulture);
            }
        }
        
        public static string Astm2598NoFurtherCalculation {
            get {
                return ResourceManager.GetString("Astm2598NoFurtherCalculation", resourceCulture);
            }
        }
        
        public static string Astm2598NoMolarMass {
            get {
                return ResourceManager.GetString("Astm2598NoMolarMass", resourceCulture);
            }
        }
        
        public static string Astm2598OctaneNumber {
            get {
                return ResourceManager.GetString("Astm2598OctaneNumber", resourceCulture);
            }
        }
        
        public static string Astm2598RelativeDensity {
            get {
                return ResourceManager.GetString("Astm2598RelativeDensity", resourceCulture);
            }
        }
        
        public static string Astm2598Round {
            get {
                return ResourceManager.GetString("Astm2598Round", resourceCulture);
            }
        }
        
        public static string Astm2598RoundInput {
            get {
                return ResourceManager.GetString("Astm2598RoundInput", resourceCulture);
            }
        }
        
        public static string Astm2598RoundPartialValues {
            get {
                return ResourceManager.GetString("Astm2598RoundPartialValues", resourceCulture);
            }
        }
        
        public static string Astm2598ShowUnsaturated {
            get {
                return ResourceManager.GetString("Astm2598ShowUnsaturated", resourceCulture);
            }
        }
        
        public static string Astm2598StandartAtmsPress {
            get {
                return ResourceManager.GetString("Astm2598StandartAtmsPress", resourceCulture);
            }
        }
        
        public static string Astm2598Unsaturated {
            get {
                return ResourceManager.GetString("Astm2598Unsaturated", resourceCulture);
            }
        }
        
        public static string Astm2598UnsaturatedComposition {
            get {
                return ResourceManager.GetString("Astm2598UnsaturatedComposition", resourceCulture);
            }
        }
        
        public static string Astm2598UnsaturatedCompositionComponents {
            get {
                return ResourceManager.GetString("Astm2598UnsaturatedCompositionComponents", resourceCulture);
            }
        }
        
        public static string Astm2598UseRoundValues {
            get {
                return ResourceManager.GetString("Astm2598UseRoundValues", resourceCulture);
            }
        }
        
        public static string Astm2598VaporPressureOver {
            get {
                return ResourceManager.GetString("Astm2598VaporPressureOver", resourceCulture);
            }
        }
        
        public static string Astm2887_22 {
            get {
                return ResourceManager.GetString("Astm2887_22", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm2887_22Ref {
            get {
                object obj = ResourceManager.GetObject("Astm2887_22Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm2887_24 {
            get {
                return ResourceManager.GetString("Astm2887_24", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm2887_24Ref {
            get {
                object obj = ResourceManager.GetObject("Astm2887_24Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm3588_98 {
            get {
                return ResourceManager.GetString("Astm3588_98", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm3588_98Ref {
            get {
                object obj = ResourceManager.GetObject("Astm3588_98Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm3588CombustionHigh {
            get {
                return ResourceManager.GetString("Astm3588CombustionHigh", resourceCulture);
            }
        }
        
        public static string Astm3588CombustionLow {
            get {
                return ResourceManager.GetString("Astm3588CombustionLow", resourceCulture);
            }
        }
        
        public static string Astm3588CompressFactor {
            get {
                return ResourceManager.GetString("Astm3588CompressFactor", resourceCulture);
            }
        }
        
        public static string Astm3588DensityAbsIdeal {
            get {
                return ResourceManager.GetString("Astm3588DensityAbsIdeal", resourceCulture);
            }
        }
        
        public static string Astm3588DensityAbsReal {
            get {
                return ResourceManager.GetString("Astm3588DensityAbsReal", resourceCulture);
            }
        }
        
        public static string Astm3588DensityRelDryReal {
            get {
                return ResourceManager.GetString("Astm3588DensityRelDryReal", resourceCulture);
            }
        }
        
        public static string Astm3588DensityRelIdeal {
            get {
                return ResourceManager.GetString("Astm3588DensityRelIdeal", resourceCulture);
            }
        }
        
        public static string Astm3588DensityRelSatReal {
            get {
                return ResourceManager.GetString("Astm3588DensityRelSatReal", resourceCulture);
            }
        }
        
        public static string Astm3588HidZ {
            get {
                return ResourceManager.GetString("Astm3588HidZ", resourceCulture);
            }
        }
        
        public static string Astm3588InputData {
            get {
                return ResourceManager.GetString("Astm3588InputData", resourceCulture);
            }
        }
        
        public static string Astm3588MolarMass {
            get {
                return ResourceManager.GetString("Astm3588MolarMass", resourceCulture);
            }
        }
        
        public static string Astm3588Result {
            get {
                return ResourceManager.GetString("Astm3588Result", resourceCulture);
            }
        }
        
        public static string Astm3588StandardPressure {
            get {
                return ResourceManager.GetString("Astm3588StandardPressure", resourceCulture);
            }
        }
        
        public static string Astm3588StandardTemperature {
            get {
                return ResourceManager.GetString("Astm3588StandardTemperature", resourceCulture);
            }
        }
        
        public static string Astm3588VolumeCombustionHigh {
            get {
                return ResourceManager.GetString("Astm3588VolumeCombustionHigh", resourceCulture);
            }
        }
        
        public static string Astm3588VolumeCombustionHighDry {
            get {
                return ResourceManager.GetString("Astm3588VolumeCombustionHighDry", resourceCulture);
            }
        }
        
        public static string Astm3588VolumeCombustionLow {
            get {
                return ResourceManager.GetString("Astm3588VolumeCombustionLow", resourceCulture);
            }
        }
        
        public static string Astm5134_13 {
            get {
                return ResourceManager.GetString("Astm5134_13", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm5134_13Ref {
            get {
                object obj = ResourceManager.GetObject("Astm5134_13Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm5307_07 {
            get {
                return ResourceManager.GetString("Astm5307_07", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm5307_07Ref {
            get {
                object obj = ResourceManager.GetObject("Astm5307_07Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm5307Area {
            get {
                return ResourceManager.GetString("Astm5307Area", resourceCulture);
            }
        }
        
        public static string Astm5307CalculationData {
            get {
                return ResourceManager.GetString("Astm5307CalculationData", resourceCulture);
            }
        }
        
        public static string Astm5307ErrorComponentTimePosition {
            get {
                return ResourceManager.GetString("Astm5307ErrorComponentTimePosition", resourceCulture);
            }
        }
        
        public static string Astm5307ErrorMoreThanOneIstd {
            get {
                return ResourceManager.GetString("Astm5307ErrorMoreThanOneIstd", resourceCulture);
            }
        }
        
        public static string Astm5307ErrorNotExistC14 {
            get {
                return ResourceManager.GetString("Astm5307ErrorNotExistC14", resourceCulture);
            }
        }
        
        public static string Astm5307ErrorNotExistC17 {
            get {
                return ResourceManager.GetString("Astm5307ErrorNotExistC17", resourceCulture);
            }
        }
        
        public static string Astm5307ErrorNotSelectIstdChromatogram {
            get {
                return ResourceManager.GetString("Astm5307ErrorNotSelectIstdChromatogram", resourceCulture);
            }
        }
        
        public static string Astm5307ErrorNotSelectOilChromatogram {
            get {
                return ResourceManager.GetString("Astm5307ErrorNotSelectOilChromatogram", resourceCulture);
            }
        }
        
        public static string Astm5307ErrorWeightNotSetted {
            get {
                return ResourceManager.GetString("Astm5307ErrorWeightNotSetted", resourceCulture);
            }
        }
        
        public static string Astm5307ErrorWeightTotalNotSetted {
            get {
                return ResourceManager.GetString("Astm5307ErrorWeightTotalNotSetted", resourceCulture);
            }
        }
        
        public static string Astm5307Keys {
            get {
                return ResourceManager.GetString("Astm5307Keys", resourceCulture);
            }
        }
        
        public static string Astm5307Keys_Empty {
            get {
                return ResourceManager.GetString("Astm5307Keys_Empty", resourceCulture);
            }
        }
        
        public static string Astm5307Keys_Info {
            get {
                return ResourceManager.GetString("Astm5307Keys_Info", resourceCulture);
            }
        }
        
        public static string Astm5307OilMass {
            get {
                return ResourceManager.GetString("Astm5307OilMass", resourceCulture);
            }
        }
        
        public static string Astm5307Recovery {
            get {
                return ResourceManager.GetString("Astm5307Recovery", resourceCulture);
            }
        }
        
        public static string Astm5307RecoveryMessage {
            get {
                return ResourceManager.GetString("Astm5307RecoveryMessage", resourceCulture);
            }
        }
        
        public static string Astm5307Residue {
            get {
                return ResourceManager.GetString("Astm5307Residue", resourceCulture);
            }
        }
        
        public static string Astm5307SpecialBoundLower {
            get {
                return ResourceManager.GetString("Astm5307SpecialBoundLower", resourceCulture);
            }
        }
        
        public static string Astm5307SpecialBoundUpper {
            get {
                return ResourceManager.GetString("Astm5307SpecialBoundUpper", resourceCulture);
            }
        }
        
        public static string Astm5307StandardMass {
            get {
                return ResourceManager.GetString("Astm5307StandardMass", resourceCulture);
            }
        }
        
        public static string Astm5307SumMass {
            get {
                return ResourceManager.GetString("Astm5307SumMass", resourceCulture);
            }
        }
        
        public static string Astm5307UseSpecialBounds {
            get {
                return ResourceManager.GetString("Astm5307UseSpecialBounds", resourceCulture);
            }
        }
        
        public static string Astm5442_17 {
            get {
                return ResourceManager.GetString("Astm5442_17", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm5442_17Ref {
            get {
                object obj = ResourceManager.GetObject("Astm5442_17Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm5442ErrorInternalStdConcNotSetted {
            get {
                return ResourceManager.GetString("Astm5442ErrorInternalStdConcNotSetted", resourceCulture);
            }
        }
        
        public static string Astm5442ErrorInternalStdNotIdentified {
            get {
                return ResourceManager.GetString("Astm5442ErrorInternalStdNotIdentified", resourceCulture);
            }
        }
        
        public static string Astm5442ErrorInternalStdNotSetted {
            get {
                return ResourceManager.GetString("Astm5442ErrorInternalStdNotSetted", resourceCulture);
            }
        }
        
        public static string Astm5442ErrorStandardWeightNotSetted {
            get {
                return ResourceManager.GetString("Astm5442ErrorStandardWeightNotSetted", resourceCulture);
            }
        }
        
        public static string Astm5442ErrorWeightNotSetted {
            get {
                return ResourceManager.GetString("Astm5442ErrorWeightNotSetted", resourceCulture);
            }
        }
        
        public static string Astm5442Keys {
            get {
                return ResourceManager.GetString("Astm5442Keys", resourceCulture);
            }
        }
        
        public static string Astm5442Keys_Empty {
            get {
                return ResourceManager.GetString("Astm5442Keys_Empty", resourceCulture);
            }
        }
        
        public static string Astm5442Keys_Info {
            get {
                return ResourceManager.GetString("Astm5442Keys_Info", resourceCulture);
            }
        }
        
        public static string Astm5442NonParaffinSum {
            get {
                return ResourceManager.GetString("Astm5442NonParaffinSum", resourceCulture);
            }
        }
        
        public static string Astm5442NParaffinSum {
            get {
                return ResourceManager.GetString("Astm5442NParaffinSum", resourceCulture);
            }
        }
        
        public static string Astm5442Residue {
            get {
                return ResourceManager.GetString("Astm5442Residue", resourceCulture);
            }
        }
        
        public static string Astm5442SampleArea {
            get {
                return ResourceManager.GetString("Astm5442SampleArea", resourceCulture);
            }
        }
        
        public static string Astm5442SampleWeight {
            get {
                return ResourceManager.GetString("Astm5442SampleWeight", resourceCulture);
            }
        }
        
        public static string Astm5442StandardArea {
            get {
                return ResourceManager.GetString("Astm5442StandardArea", resourceCulture);
            }
        }
        
        public static string Astm5442StandardConc {
            get {
                return ResourceManager.GetString("Astm5442StandardConc", resourceCulture);
            }
        }
        
        public static string Astm5442StandardWeight {
            get {
                return ResourceManager.GetString("Astm5442StandardWeight", resourceCulture);
            }
        }
        
        public static string Astm5442Total {
            get {
                return ResourceManager.GetString("Astm5442Total", resourceCulture);
            }
        }
        
        public static string Astm6352_19 {
            get {
                return ResourceManager.GetString("Astm6352_19", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm6352_19Ref {
            get {
                object obj = ResourceManager.GetObject("Astm6352_19Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm6352_24 {
            get {
                return ResourceManager.GetString("Astm6352_24", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm6352_24Ref {
            get {
                object obj = ResourceManager.GetObject("Astm6352_24Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm6729_20 {
            get {
                return ResourceManager.GetString("Astm6729_20", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm6729_20Ref {
            get {
                object obj = ResourceManager.GetObject("Astm6729_20Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm6730_19 {
            get {
                return ResourceManager.GetString("Astm6730_19", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm6730_19Ref {
            get {
                object obj = ResourceManager.GetObject("Astm6730_19Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm6733_01 {
            get {
                return ResourceManager.GetString("Astm6733_01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm6733_01Ref {
            get {
                object obj = ResourceManager.GetObject("Astm6733_01Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm7096_19 {
            get {
                return ResourceManager.GetString("Astm7096_19", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm7096_19Ref {
            get {
                object obj = ResourceManager.GetObject("Astm7096_19Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm7096_25 {
            get {
                return ResourceManager.GetString("Astm7096_25", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm7096_25Ref {
            get {
                object obj = ResourceManager.GetObject("Astm7096_25Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm7169_11 {
            get {
                return ResourceManager.GetString("Astm7169_11", resourceCulture);
            }
        }
        
        public static string Astm7169_18 {
            get {
                return ResourceManager.GetString("Astm7169_18", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm7169_18Ref {
            get {
                object obj = ResourceManager.GetObject("Astm7169_18Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm7169_23 {
            get {
                return ResourceManager.GetString("Astm7169_23", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm7169_23Ref {
            get {
                object obj = ResourceManager.GetObject("Astm7169_23Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm7169AbsoluteMassDifference {
            get {
                return ResourceManager.GetString("Astm7169AbsoluteMassDifference", resourceCulture);
            }
        }
        
        public static string Astm7169ConnectWithDha {
            get {
                return ResourceManager.GetString("Astm7169ConnectWithDha", resourceCulture);
            }
        }
        
        public static string Astm7169ConnectWithDhaTemperature {
            get {
                return ResourceManager.GetString("Astm7169ConnectWithDhaTemperature", resourceCulture);
            }
        }
        
        public static string Astm7169ErrorTotalWeightWithOilNotSetted {
            get {
                return ResourceManager.GetString("Astm7169ErrorTotalWeightWithOilNotSetted", resourceCulture);
            }
        }
        
        public static string Astm7169ErrorTotalWeightWithStandardNotSetted {
            get {
                return ResourceManager.GetString("Astm7169ErrorTotalWeightWithStandardNotSetted", resourceCulture);
            }
        }
        
        public static string Astm7169ErrorWeightNotSetted {
            get {
                return ResourceManager.GetString("Astm7169ErrorWeightNotSetted", resourceCulture);
            }
        }
        
        public static string Astm7169Keys {
            get {
                return ResourceManager.GetString("Astm7169Keys", resourceCulture);
            }
        }
        
        public static string Astm7169Keys_Empty {
            get {
                return ResourceManager.GetString("Astm7169Keys_Empty", resourceCulture);
            }
        }
        
        public static string Astm7169Keys_Info {
            get {
                return ResourceManager.GetString("Astm7169Keys_Info", resourceCulture);
            }
        }
        
        public static string Astm7169LightPart {
            get {
                return ResourceManager.GetString("Astm7169LightPart", resourceCulture);
            }
        }
        
        public static string Astm7169OilConcentrationInSample {
            get {
                return ResourceManager.GetString("Astm7169OilConcentrationInSample", resourceCulture);
            }
        }
        
        public static string Astm7169OilMass {
            get {
                return ResourceManager.GetString("Astm7169OilMass", resourceCulture);
            }
        }
        
        public static string Astm7169Recovery {
            get {
                return ResourceManager.GetString("Astm7169Recovery", resourceCulture);
            }
        }
        
        public static string Astm7169RecoveryWithDHA {
            get {
                return ResourceManager.GetString("Astm7169RecoveryWithDHA", resourceCulture);
            }
        }
        
        public static string Astm7169ResponseFactor {
            get {
                return ResourceManager.GetString("Astm7169ResponseFactor", resourceCulture);
            }
        }
        
        public static string Astm7169SolventMass {
            get {
                return ResourceManager.GetString("Astm7169SolventMass", resourceCulture);
            }
        }
        
        public static string Astm7169StandardCromatogramsNotSelected {
            get {
                return ResourceManager.GetString("Astm7169StandardCromatogramsNotSelected", resourceCulture);
            }
        }
        
        public static string Astm7169StandardTemperature {
            get {
                return ResourceManager.GetString("Astm7169StandardTemperature", resourceCulture);
            }
        }
        
        public static string Astm7213_15 {
            get {
                return ResourceManager.GetString("Astm7213_15", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm7213_15Ref {
            get {
                object obj = ResourceManager.GetObject("Astm7213_15Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm7213_23 {
            get {
                return ResourceManager.GetString("Astm7213_23", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm7213_23Ref {
            get {
                object obj = ResourceManager.GetObject("Astm7213_23Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm7500_15 {
            get {
                return ResourceManager.GetString("Astm7500_15", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm7500_15Ref {
            get {
                object obj = ResourceManager.GetObject("Astm7500_15Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm7500_24 {
            get {
                return ResourceManager.GetString("Astm7500_24", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm7500_24Ref {
            get {
                object obj = ResourceManager.GetObject("Astm7500_24Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm7900_0_2018 {
            get {
                return ResourceManager.GetString("Astm7900_0_2018", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm7900_0_2018Ref {
            get {
                object obj = ResourceManager.GetObject("Astm7900_0_2018Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm7900_0_2025 {
            get {
                return ResourceManager.GetString("Astm7900_0_2025", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm7900_0_2025Ref {
            get {
                object obj = ResourceManager.GetObject("Astm7900_0_2025Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm7900_35_2018 {
            get {
                return ResourceManager.GetString("Astm7900_35_2018", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm7900_35_2018Ref {
            get {
                object obj = ResourceManager.GetObject("Astm7900_35_2018Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Astm7900_35_2025 {
            get {
                return ResourceManager.GetString("Astm7900_35_2025", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Astm7900_35_2025Ref {
            get {
                object obj = ResourceManager.GetObject("Astm7900_35_2025Ref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string AstmD2421BadInputData {
            get {
                return ResourceManager.GetString("AstmD2421BadInputData", resourceCulture);
            }
        }
        
        public static string AstmD2421NoInputData {
            get {
                return ResourceManager.GetString("AstmD2421NoInputData", resourceCulture);
            }
        }
        
        public static string AstmD2421NoRefData {
            get {
                return ResourceManager.GetString("AstmD2421NoRefData", resourceCulture);
            }
        }
        
        public static string AstmD2421PercGas {
            get {
                return ResourceManager.GetString("AstmD2421PercGas", resourceCulture);
            }
        }
        
        public static string AstmD2421PercLiq {
            get {
                return ResourceManager.GetString("AstmD2421PercLiq", resourceCulture);
            }
        }
        
        public static string AstmD2421PercMass {
            get {
                return ResourceManager.GetString("AstmD2421PercMass", resourceCulture);
            }
        }
        
        public static string AstmD2421PercMolar {
            get {
                return ResourceManager.GetString("AstmD2421PercMolar", resourceCulture);
            }
        }
        
        public static string AstmD2421UnitGas {
            get {
                return ResourceManager.GetString("AstmD2421UnitGas", resourceCulture);
            }
        }
        
        public static string AstmD2421UnitLiq {
            get {
                return ResourceManager.GetString("AstmD2421UnitLiq", resourceCulture);
            }
        }
        
        public static string AstmD2421UnitMass {
            get {
                return ResourceManager.GetString("AstmD2421UnitMass", resourceCulture);
            }
        }
        
        public static string AstmD2421UnitMolar {
            get {
                return ResourceManager.GetString("AstmD2421UnitMolar", resourceCulture);
            }
        }
        
        public static string Attention {
            get {
                return ResourceManager.GetString("Attention", resourceCulture);
            }
        }
        
        public static string CalibrationControlType_Accuracy {
            get {
                return ResourceManager.GetString("CalibrationControlType_Accuracy", resourceCulture);
            }
        }
        
        public static string CalibrationControlType_R2 {
            get {
                return ResourceManager.GetString("CalibrationControlType_R2", resourceCulture);
            }
        }
        
        public static string CalibrationControlType_Rsd {
            get {
                return ResourceManager.GetString("CalibrationControlType_Rsd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon similar to (Icon).
        /// </summary>
        public static System.Drawing.Icon Welnovel_Analytic31_Combine {
            get {
                object obj = ResourceManager.GetObject("Welnovel_Analytic31_Combine", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string ChromatogramCaptionUnnamed {
            get {
                return ResourceManager.GetString("ChromatogramCaptionUnnamed", resourceCulture);
            }
        }
        
        public static string ChromatogramChart {
            get {
                return ResourceManager.GetString("ChromatogramChart", resourceCulture);
            }
        }
        
        public static string ChromatogramChartHeight {
            get {
                return ResourceManager.GetString("ChromatogramChartHeight", resourceCulture);
            }
        }
        
        public static string ChromatogramChartSplitForTime {
            get {
                return ResourceManager.GetString("ChromatogramChartSplitForTime", resourceCulture);
            }
        }
        
        public static string ChromatogramRenderMode {
            get {
                return ResourceManager.GetString("ChromatogramRenderMode", resourceCulture);
            }
        }
        
        public static string ChromatogramRenderMode_All {
            get {
                return ResourceManager.GetString("ChromatogramRenderMode_All", resourceCulture);
            }
        }
        
        public static string ChromatogramRenderMode_All3D {
            get {
                return ResourceManager.GetString("ChromatogramRenderMode_All3D", resourceCulture);
            }
        }
        
        public static string ChromatogramRenderMode_One {
            get {
                return ResourceManager.GetString("ChromatogramRenderMode_One", resourceCulture);
            }
        }
        
        public static string ChromatogramRenderMode_One2 {
            get {
                return ResourceManager.GetString("ChromatogramRenderMode_One2", resourceCulture);
            }
        }
        
        public static string ChromatogramRenderMode_Peaks {
            get {
                return ResourceManager.GetString("ChromatogramRenderMode_Peaks", resourceCulture);
            }
        }
        
        public static string ChromatogramSkipMaxY {
            get {
                return ResourceManager.GetString("ChromatogramSkipMaxY", resourceCulture);
            }
        }
        
        public static string ChromatogramXMax {
            get {
                return ResourceManager.GetString("ChromatogramXMax", resourceCulture);
            }
        }
        
        public static string ChromatogramXMin {
            get {
                return ResourceManager.GetString("ChromatogramXMin", resourceCulture);
            }
        }
        
        public static string ChromatogramYMax {
            get {
                return ResourceManager.GetString("ChromatogramYMax", resourceCulture);
            }
        }
        
        public static string ChromatogramYMin {
            get {
                return ResourceManager.GetString("ChromatogramYMin", resourceCulture);
            }
        }
        
        public static string ComboReportTemplate {
            get {
                return ResourceManager.GetString("ComboReportTemplate", resourceCulture);
            }
        }
        
        public static string CommonAcceptability {
            get {
                return ResourceManager.GetString("CommonAcceptability", resourceCulture);
            }
        }
        
        public static string CommonAcceptable {
            get {
                return ResourceManager.GetString("CommonAcceptable", resourceCulture);
            }
        }
        
        public static string CommonAccuracyСontrol {
            get {
                return ResourceManager.GetString("CommonAccuracyСontrol", resourceCulture);
            }
        }
        
        public static string CommonAdd2Reference {
            get {
                return ResourceManager.GetString("CommonAdd2Reference", resourceCulture);
            }
        }
        
        public static string CommonAnalyst {
            get {
                return ResourceManager.GetString("CommonAnalyst", resourceCulture);
            }
        }
        
        public static string CommonAnalytic {
            get {
                return ResourceManager.GetString("CommonAnalytic", resourceCulture);
            }
        }
        
        public static string CommonApp {
            get {
                return ResourceManager.GetString("CommonApp", resourceCulture);
            }
        }
        
        public static string CommonArea {
            get {
                return ResourceManager.GetString("CommonArea", resourceCulture);
            }
        }
        
        public static string CommonAtLeast {
            get {
                return ResourceManager.GetString("CommonAtLeast", resourceCulture);
            }
        }
        
        public static string CommonAtMost {
            get {
                return ResourceManager.GetString("CommonAtMost", resourceCulture);
            }
        }
        
        public static string CommonAverage {
            get {
                return ResourceManager.GetString("CommonAverage", resourceCulture);
            }
        }
        
        public static string CommonAverage2 {
            get {
                return ResourceManager.GetString("CommonAverage2", resourceCulture);
            }
        }
        
        public static string CommonBoilingTemperature {
            get {
                return ResourceManager.GetString("CommonBoilingTemperature", resourceCulture);
            }
        }
        
        public static string CommonBuild {
            get {
                return ResourceManager.GetString("CommonBuild", resourceCulture);
            }
        }
        
        public static string CommonByDifferenсe {
            get {
                return ResourceManager.GetString("CommonByDifferenсe", resourceCulture);
            }
        }
        
        public static string CommonCalculation {
            get {
                return ResourceManager.GetString("CommonCalculation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[] (gzip-packed SQL script creating the natural-gas history database).
        /// </summary>
        public static byte[] StreamBaseScript {
            get {
                object obj = ResourceManager.GetObject("StreamBaseScript", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StoRaldeza56DGStabilityControl.
        /// </summary>
        public static string StoRaldeza56DGStabilityControl {
            get {
                return ResourceManager.GetString("StoRaldeza56DGStabilityControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StoRaldeza56DGCalibration.
        /// </summary>
        public static string StoRaldeza56DGCalibration {
            get {
                return ResourceManager.GetString("StoRaldeza56DGCalibration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StoRaldeza56DCStabilityControl.
        /// </summary>
        public static string StoRaldeza56DCStabilityControl {
            get {
                return ResourceManager.GetString("StoRaldeza56DCStabilityControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StoRaldeza56DCCalibration.
        /// </summary>
        public static string StoRaldeza56DCCalibration {
            get {
                return ResourceManager.GetString("StoRaldeza56DCCalibration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StoRaldeza56CalibrationFunctionNotFound.
        /// </summary>
        public static string StoRaldeza56CalibrationFunctionNotFound {
            get {
                return ResourceManager.GetString("StoRaldeza56CalibrationFunctionNotFound", resourceCulture);
            }
        }
    }
}
