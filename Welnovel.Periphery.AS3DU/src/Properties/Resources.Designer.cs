namespace Welnovel.Periphery.AS3DU.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Periphery.AS3DU.Properties.Resources", typeof(Resources).Assembly);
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
        
        public static byte[] _3D_TMC2130_11_3_2_15 {
            get {
                object obj = ResourceManager.GetObject("_3D_TMC2130_11_3_2_15", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] _3D_TMC2130_12_2_2_29 {
            get {
                object obj = ResourceManager.GetObject("_3D_TMC2130_12_2_2_29", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string AS3DUAirSyringeSampling_Speed {
            get {
                return ResourceManager.GetString("AS3DUAirSyringeSampling_Speed", resourceCulture);
            }
        }
        
        public static string AS3DUAirWashing_Speed {
            get {
                return ResourceManager.GetString("AS3DUAirWashing_Speed", resourceCulture);
            }
        }
        
        public static string AS3DUDevice_Execute_Ожидание_готовности___ {
            get {
                return ResourceManager.GetString("AS3DUDevice_Execute_Ожидание_готовности___", resourceCulture);
            }
        }
        
        public static string AS3DUDevice_SetupState_ввод_пробы {
            get {
                return ResourceManager.GetString("AS3DUDevice_SetupState_ввод_пробы", resourceCulture);
            }
        }
        
        public static string AS3DUDevice_SetupState_выполнение {
            get {
                return ResourceManager.GetString("AS3DUDevice_SetupState_выполнение", resourceCulture);
            }
        }
        
        public static string AS3DUDevice_SetupState_готовность {
            get {
                return ResourceManager.GetString("AS3DUDevice_SetupState_готовность", resourceCulture);
            }
        }
        
        public static string AS3DUDevice_SetupState_двойной_ввод_пробы {
            get {
                return ResourceManager.GetString("AS3DUDevice_SetupState_двойной_ввод_пробы", resourceCulture);
            }
        }
        
        public static string AS3DUDevice_SetupState_набор_пробы {
            get {
                return ResourceManager.GetString("AS3DUDevice_SetupState_набор_пробы", resourceCulture);
            }
        }
        
        public static string AS3DUDevice_SetupState_Неизвестный_этап___0__ {
            get {
                return ResourceManager.GetString("AS3DUDevice_SetupState_Неизвестный_этап___0__", resourceCulture);
            }
        }
        
        public static string AS3DUDevice_SetupState_нет_метода {
            get {
                return ResourceManager.GetString("AS3DUDevice_SetupState_нет_метода", resourceCulture);
            }
        }
        
        public static string AS3DUDevice_SetupState_Ошибка_программы {
            get {
                return ResourceManager.GetString("AS3DUDevice_SetupState_Ошибка_программы", resourceCulture);
            }
        }
        
        public static string AS3DUDevice_SetupState_промывка_пробой {
            get {
                return ResourceManager.GetString("AS3DUDevice_SetupState_промывка_пробой", resourceCulture);
            }
        }
        
        public static string AS3DUDevice_SetupState_промывка_растровором {
            get {
                return ResourceManager.GetString("AS3DUDevice_SetupState_промывка_растровором", resourceCulture);
            }
        }
        
        public static string AS3DUDevice_SetupState_старт_анализа {
            get {
                return ResourceManager.GetString("AS3DUDevice_SetupState_старт_анализа", resourceCulture);
            }
        }
        
        public static string AS3DUDevice_SetupState_стоп_дозатора {
            get {
                return ResourceManager.GetString("AS3DUDevice_SetupState_стоп_дозатора", resourceCulture);
            }
        }
        
        public static string AS3DUDevice_SetupState_цикл_выполнен {
            get {
                return ResourceManager.GetString("AS3DUDevice_SetupState_цикл_выполнен", resourceCulture);
            }
        }
        
        public static string AS3DUDevice_UpdateConfig_Обновите_прошивку_дозатора {
            get {
                return ResourceManager.GetString("AS3DUDevice_UpdateConfig_Обновите_прошивку_дозатора", resourceCulture);
            }
        }
        
        public static string AS3DUDevice_UpdateDeviceError__фатальная {
            get {
                return ResourceManager.GetString("AS3DUDevice_UpdateDeviceError__фатальная", resourceCulture);
            }
        }
        
        public static string AS3DUDevice_UpdateDeviceError_Виала {
            get {
                return ResourceManager.GetString("AS3DUDevice_UpdateDeviceError_Виала", resourceCulture);
            }
        }
        
        public static string AS3DUDevice_UpdateDeviceError_Неопознанная_ошибка__0_ {
            get {
                return ResourceManager.GetString("AS3DUDevice_UpdateDeviceError_Неопознанная_ошибка__0_", resourceCulture);
            }
        }
        
        public static string AS3DUDevice_UpdateDeviceError_Ошибка__0_ {
            get {
                return ResourceManager.GetString("AS3DUDevice_UpdateDeviceError_Ошибка__0_", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrArmDown {
            get {
                return ResourceManager.GetString("AS3DUError_ErrArmDown", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrArmUp {
            get {
                return ResourceManager.GetString("AS3DUError_ErrArmUp", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrASIDown {
            get {
                return ResourceManager.GetString("AS3DUError_ErrASIDown", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrASIUp {
            get {
                return ResourceManager.GetString("AS3DUError_ErrASIUp", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrASPos {
            get {
                return ResourceManager.GetString("AS3DUError_ErrASPos", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrClosureSyr {
            get {
                return ResourceManager.GetString("AS3DUError_ErrClosureSyr", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrClosureTerm {
            get {
                return ResourceManager.GetString("AS3DUError_ErrClosureTerm", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrFallSyr {
            get {
                return ResourceManager.GetString("AS3DUError_ErrFallSyr", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrFallTerm {
            get {
                return ResourceManager.GetString("AS3DUError_ErrFallTerm", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrGHNotReady {
            get {
                return ResourceManager.GetString("AS3DUError_ErrGHNotReady", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrOverHeatSyr {
            get {
                return ResourceManager.GetString("AS3DUError_ErrOverHeatSyr", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrOverHeatTerm {
            get {
                return ResourceManager.GetString("AS3DUError_ErrOverHeatTerm", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrShaker {
            get {
                return ResourceManager.GetString("AS3DUError_ErrShaker", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrSPMEDown {
            get {
                return ResourceManager.GetString("AS3DUError_ErrSPMEDown", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrSPMEUp {
            get {
                return ResourceManager.GetString("AS3DUError_ErrSPMEUp", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrSyrPosDown {
            get {
                return ResourceManager.GetString("AS3DUError_ErrSyrPosDown", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrSyrPosUp {
            get {
                return ResourceManager.GetString("AS3DUError_ErrSyrPosUp", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrTermDown {
            get {
                return ResourceManager.GetString("AS3DUError_ErrTermDown", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrTermProbeDown {
            get {
                return ResourceManager.GetString("AS3DUError_ErrTermProbeDown", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrTermProbeUp {
            get {
                return ResourceManager.GetString("AS3DUError_ErrTermProbeUp", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrTermUp {
            get {
                return ResourceManager.GetString("AS3DUError_ErrTermUp", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrVialDown {
            get {
                return ResourceManager.GetString("AS3DUError_ErrVialDown", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrVialUp {
            get {
                return ResourceManager.GetString("AS3DUError_ErrVialUp", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrWashADown {
            get {
                return ResourceManager.GetString("AS3DUError_ErrWashADown", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrWashAUp {
            get {
                return ResourceManager.GetString("AS3DUError_ErrWashAUp", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrWasteDown {
            get {
                return ResourceManager.GetString("AS3DUError_ErrWasteDown", resourceCulture);
            }
        }
        
        public static string AS3DUError_ErrWasteUp {
            get {
                return ResourceManager.GetString("AS3DUError_ErrWasteUp", resourceCulture);
            }
        }
        
        public static string AS3DUError_FatalAxisX {
            get {
                return ResourceManager.GetString("AS3DUError_FatalAxisX", resourceCulture);
            }
        }
        
        public static string AS3DUError_FatalAxisY {
            get {
                return ResourceManager.GetString("AS3DUError_FatalAxisY", resourceCulture);
            }
        }
        
        public static string AS3DUError_FatalCarrTop {
            get {
                return ResourceManager.GetString("AS3DUError_FatalCarrTop", resourceCulture);
            }
        }
        
        public static string AS3DUError_FatalMetod {
            get {
                return ResourceManager.GetString("AS3DUError_FatalMetod", resourceCulture);
            }
        }
        
        public static string AS3DUError_FatalNeedle {
            get {
                return ResourceManager.GetString("AS3DUError_FatalNeedle", resourceCulture);
            }
        }
        
        public static string AS3DUError_FatalTouch {
            get {
                return ResourceManager.GetString("AS3DUError_FatalTouch", resourceCulture);
            }
        }
        
        public static string AS3DUError_NoError {
            get {
                return ResourceManager.GetString("AS3DUError_NoError", resourceCulture);
            }
        }
        
        public static string AS3DUInjection_Speed {
            get {
                return ResourceManager.GetString("AS3DUInjection_Speed", resourceCulture);
            }
        }
        
        public static string AS3DUInjectionBig_Speed {
            get {
                return ResourceManager.GetString("AS3DUInjectionBig_Speed", resourceCulture);
            }
        }
        
        public static string AS3DUInjectionDouble_MoveTime {
            get {
                return ResourceManager.GetString("AS3DUInjectionDouble_MoveTime", resourceCulture);
            }
        }
        
        public static string AS3DUInjectionDouble_MoveTime_tooltip {
            get {
                return ResourceManager.GetString("AS3DUInjectionDouble_MoveTime_tooltip", resourceCulture);
            }
        }
        
        public static string AS3DUInjectionDouble_SamplingStageTime {
            get {
                return ResourceManager.GetString("AS3DUInjectionDouble_SamplingStageTime", resourceCulture);
            }
        }
        
        public static string AS3DUInjectionDouble_Speed {
            get {
                return ResourceManager.GetString("AS3DUInjectionDouble_Speed", resourceCulture);
            }
        }
        
        public static string AS3DUMethod_AddConditionRule_Лоток_с_техническими_виалами_отсутсвует {
            get {
                return ResourceManager.GetString("AS3DUMethod_AddConditionRule_Лоток_с_техническими_виалами_отсутсвует", resourceCulture);
            }
        }
        
        public static string AS3DUMethod_AddWashVialsRules_Значения_должны_быть_одним_из___0__ {
            get {
                return ResourceManager.GetString("AS3DUMethod_AddWashVialsRules_Значения_должны_быть_одним_из___0__", resourceCulture);
            }
        }
        
        public static string AS3DUSampleWashing_SamplingSpeed {
            get {
                return ResourceManager.GetString("AS3DUSampleWashing_SamplingSpeed", resourceCulture);
            }
        }
        
        public static string AS3DUSampleWashing_Speed {
            get {
                return ResourceManager.GetString("AS3DUSampleWashing_Speed", resourceCulture);
            }
        }
        
        public static string AS3DUSampling_SinkSpeed {
            get {
                return ResourceManager.GetString("AS3DUSampling_SinkSpeed", resourceCulture);
            }
        }
        
        public static string AS3DUSampling_Speed {
            get {
                return ResourceManager.GetString("AS3DUSampling_Speed", resourceCulture);
            }
        }
        
        public static string AS3DUSampling_StrokeVolume {
            get {
                return ResourceManager.GetString("AS3DUSampling_StrokeVolume", resourceCulture);
            }
        }
        
        public static string AS3DUSampling_Volume {
            get {
                return ResourceManager.GetString("AS3DUSampling_Volume", resourceCulture);
            }
        }
        
        public static string AS3DUSamplingSandwich_Speed {
            get {
                return ResourceManager.GetString("AS3DUSamplingSandwich_Speed", resourceCulture);
            }
        }
        
        public static string AS3DUSamplingSandwichWithSolvent_Speed {
            get {
                return ResourceManager.GetString("AS3DUSamplingSandwichWithSolvent_Speed", resourceCulture);
            }
        }
        
        public static string AS3DUSamplingSandwichWithStandart_Speed {
            get {
                return ResourceManager.GetString("AS3DUSamplingSandwichWithStandart_Speed", resourceCulture);
            }
        }
        
        public static string AS3DUSolventWashing_SamplingSpeed {
            get {
                return ResourceManager.GetString("AS3DUSolventWashing_SamplingSpeed", resourceCulture);
            }
        }
        
        public static string AS3DUSolventWashing_Speed {
            get {
                return ResourceManager.GetString("AS3DUSolventWashing_Speed", resourceCulture);
            }
        }
        
        public static string Plugin_Icon {
            get {
                return ResourceManager.GetString("Plugin_Icon", resourceCulture);
            }
        }
        
        public static string Plugin_Name_Даж_3Д___У {
            get {
                return ResourceManager.GetString("Plugin_Name_Даж_3Д___У", resourceCulture);
            }
        }
        
        public static string TimerStarted {
            get {
                return ResourceManager.GetString("TimerStarted", resourceCulture);
            }
        }
        
        public static string TimeToSecondInjection {
            get {
                return ResourceManager.GetString("TimeToSecondInjection", resourceCulture);
            }
        }
        
        public static string TimeToSecondInjection_sec {
            get {
                return ResourceManager.GetString("TimeToSecondInjection_sec", resourceCulture);
            }
        }
    }
}
