namespace Welnovel.Periphery.ASHS.Properties {
    using System;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Periphery.ASHS.Properties.Resources", typeof(Resources).Assembly);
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

        /// <summary>
        ///   Looks up a localized string similar to Продувка шприца перед отбором.
        /// </summary>
        public static string BlowdownBefore_BlowdownBefore_Продувка_шприца_перед_отбором {
            get {
                return ResourceManager.GetString("BlowdownBefore_BlowdownBefore_Продувка_шприца_перед_отбором", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Продувка шприца после ввода.
        /// </summary>
        public static string BlowdownAfter_BlowdownAfter_Продувка_шприца_после_ввода {
            get {
                return ResourceManager.GetString("BlowdownAfter_BlowdownAfter_Продувка_шприца_после_ввода", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Общие параметры.
        /// </summary>
        public static string CommonStage_CommonStage_Общие_параметры {
            get {
                return ResourceManager.GetString("CommonStage_CommonStage_Общие_параметры", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ввод пробы в испаритель.
        /// </summary>
        public static string Injection_Injection_Ввод_пробы_в_испаритель {
            get {
                return ResourceManager.GetString("Injection_Injection_Ввод_пробы_в_испаритель", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Отбор пробы.
        /// </summary>
        public static string Sampling_Sampling_Отбор_пробы {
            get {
                return ResourceManager.GetString("Sampling_Sampling_Отбор_пробы", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Шэйкер.
        /// </summary>
        public static string ShakerParam_ShakerParam_Шэйкер {
            get {
                return ResourceManager.GetString("ShakerParam_ShakerParam_Шэйкер", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Плохой номер испрителя: {0}.
        /// </summary>
        public static string HSDevice_Check_Плохой_номер_испрителя__0_ {
            get {
                return ResourceManager.GetString("HSDevice_Check_Плохой_номер_испрителя__0_", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Неверная позиция термостата.
        /// </summary>
        public static string HSDevice_Check_WrongThermoPos {
            get {
                return ResourceManager.GetString("HSDevice_Check_WrongThermoPos", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Даж парофазный.
        /// </summary>
        public static string Plugin_Name_Даж_парофазный {
            get {
                return ResourceManager.GetString("Plugin_Name_Даж_парофазный", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ASHS.png.
        /// </summary>
        public static string Plugin_Icon {
            get {
                return ResourceManager.GetString("Plugin_Icon", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Пробоподготовка.
        /// </summary>
        public static string Stage_Sample_preparation {
            get {
                return ResourceManager.GetString("Stage_Sample_preparation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ввод пробы.
        /// </summary>
        public static string Stage_Sample_injection {
            get {
                return ResourceManager.GetString("Stage_Sample_injection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Температура лотка.
        /// </summary>
        public static string HSState_TrayTemp {
            get {
                return ResourceManager.GetString("HSState_TrayTemp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка компиляции.
        /// </summary>
        public static string HSState_CompilationFailed {
            get {
                return ResourceManager.GetString("HSState_CompilationFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Сброс.
        /// </summary>
        public static string HSState_Reset {
            get {
                return ResourceManager.GetString("HSState_Reset", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Состояние.
        /// </summary>
        public static string State {
            get {
                return ResourceManager.GetString("State", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Связь восстановлена.
        /// </summary>
        public static string Error_RestoredConnection {
            get {
                return ResourceManager.GetString("Error_RestoredConnection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Потеря связи во время выполнения.
        /// </summary>
        public static string Error_LostConnection {
            get {
                return ResourceManager.GetString("Error_LostConnection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to После старта анализ по каналу {0} не был запущен.
        /// </summary>
        public static string ControlAnalysisState_Analysis_Failed {
            get {
                return ResourceManager.GetString("ControlAnalysisState_Analysis_Failed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Канал старта {0} не готов, виала {1} пропущена.
        /// </summary>
        public static string Error_ChannelNotReady {
            get {
                return ResourceManager.GetString("Error_ChannelNotReady", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Отбор пробы из виалы {0} не выполнен.
        /// </summary>
        public static string Error_SamplingFailed {
            get {
                return ResourceManager.GetString("Error_SamplingFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Виала {0} осталась в термостате, позиция {1}.
        /// </summary>
        public static string Error_Locked_Vial {
            get {
                return ResourceManager.GetString("Error_Locked_Vial", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Виалы в серии, не должны повторяться.
        /// </summary>
        public static string Error_SameVialsInSequence {
            get {
                return ResourceManager.GetString("Error_SameVialsInSequence", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Серия не скомпилирована.
        /// </summary>
        public static string Error_Uncompiled_Series {
            get {
                return ResourceManager.GetString("Error_Uncompiled_Series", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Фатальная ошибка: {0}.
        /// </summary>
        public static string FatalErrorLog {
            get {
                return ResourceManager.GetString("FatalErrorLog", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to 1 мл.
        /// </summary>
        public static string BaseHSConfig_CreateSyringes__1_мл {
            get {
                return ResourceManager.GetString("BaseHSConfig_CreateSyringes__1_мл", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to 2,5 мл.
        /// </summary>
        public static string BaseHSConfig_CreateSyringes__2_5_мл {
            get {
                return ResourceManager.GetString("BaseHSConfig_CreateSyringes__2_5_мл", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Нет возможности запустить процесс, т.к. в серии {0} есть виалы с одинаковыми номерами.
        /// </summary>
        public static string IsCompilableSeries_Identical_Vials {
            get {
                return ResourceManager.GetString("IsCompilableSeries_Identical_Vials", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Нет возможности запустить процесс, т.к. в серии {0} есть разные методы.
        /// </summary>
        public static string IsCompilableSeries_Different_Methods {
            get {
                return ResourceManager.GetString("IsCompilableSeries_Different_Methods", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0}:Виал{1} загружен..
        /// </summary>
        public static string Execute_PreStage_Result_Loaded {
            get {
                return ResourceManager.GetString("Execute_PreStage_Result_Loaded", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0}:Виала {1} пропущена.
        /// </summary>
        public static string Execute_PreStage_Result_Missed {
            get {
                return ResourceManager.GetString("Execute_PreStage_Result_Missed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0}:Виала {1} не загружен.
        /// </summary>
        public static string Execute_PreStage_Result_Failure {
            get {
                return ResourceManager.GetString("Execute_PreStage_Result_Failure", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0}:Виала {1} создана для запуска..
        /// </summary>
        public static string Execute_Stage_Result_Success {
            get {
                return ResourceManager.GetString("Execute_Stage_Result_Success", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0}:Виала {1} пропущена. ГХ не готов..
        /// </summary>
        public static string Execute_Stage_Result_DeviceNotReady {
            get {
                return ResourceManager.GetString("Execute_Stage_Result_DeviceNotReady", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0}:Виала {1} создана вне плана анализа..
        /// </summary>
        public static string Execute_Stage_Result_AnalysisMissing {
            get {
                return ResourceManager.GetString("Execute_Stage_Result_AnalysisMissing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Температура шприца.
        /// </summary>
        public static string CommonParam_SyringeTemp {
            get {
                return ResourceManager.GetString("CommonParam_SyringeTemp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Температура термостата.
        /// </summary>
        public static string CommonParam_ThermostatTemp {
            get {
                return ResourceManager.GetString("CommonParam_ThermostatTemp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Частота встряхивания.
        /// </summary>
        public static string ShakerParam_ShakerFrequency {
            get {
                return ResourceManager.GetString("ShakerParam_ShakerFrequency", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Позиция термостата.
        /// </summary>
        public static string IncubatorPosition {
            get {
                return ResourceManager.GetString("IncubatorPosition", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 29 - Ошибка механизма привода руки дозатора.
        /// </summary>
        public static string HSError_ErrArmDown {
            get {
                return ResourceManager.GetString("HSError_ErrArmDown", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 30 - Ошибка механизма подъема руки дозатора.
        /// </summary>
        public static string HSError_ErrArmUp {
            get {
                return ResourceManager.GetString("HSError_ErrArmUp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 17 - Ошибка механизма спуска СПМЕ.
        /// </summary>
        public static string HSError_ErrASIDown {
            get {
                return ResourceManager.GetString("HSError_ErrASIDown", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 16 - Ошибка механизма подъема СПВТ.
        /// </summary>
        public static string HSError_ErrASIUp {
            get {
                return ResourceManager.GetString("HSError_ErrASIUp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 20 - Ошибка выбора позиции устройства подачи образцов.
        /// </summary>
        public static string HSError_ErrASPos {
            get {
                return ResourceManager.GetString("HSError_ErrASPos", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 7 - Отказ обратной связи термостата шприца..
        /// </summary>
        public static string HSError_ErrClosureSyr {
            get {
                return ResourceManager.GetString("HSError_ErrClosureSyr", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 10 - Отказ обратной связи термостата термостатирующего блока.
        /// </summary>
        public static string HSError_ErrClosureTerm {
            get {
                return ResourceManager.GetString("HSError_ErrClosureTerm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 5 - Перегрев термостата шприца..
        /// </summary>
        public static string HSError_ErrFallSyr {
            get {
                return ResourceManager.GetString("HSError_ErrFallSyr", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 8 - Перегрев термостата термостатирующего блока.
        /// </summary>
        public static string HSError_ErrFallTerm {
            get {
                return ResourceManager.GetString("HSError_ErrFallTerm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 48 - Зажим не готов к закрытию.
        /// </summary>
        public static string HSError_ErrGHNotReady {
            get {
                return ResourceManager.GetString("HSError_ErrGHNotReady", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 6 - Не достигнута заданная температура термостата шприца.
        /// </summary>
        public static string HSError_ErrOverHeatSyr {
            get {
                return ResourceManager.GetString("HSError_ErrOverHeatSyr", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 9 - Не достигнута заданная температура термостата термостатирующего блока.
        /// </summary>
        public static string HSError_ErrOverHeatTerm {
            get {
                return ResourceManager.GetString("HSError_ErrOverHeatTerm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 11 - Ошибка механизма качателя.
        /// </summary>
        public static string HSError_ErrShaker {
            get {
                return ResourceManager.GetString("HSError_ErrShaker", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 19 - Ошибка механизма спуска плунжера СПМЕ.
        /// </summary>
        public static string HSError_ErrSPMEDown {
            get {
                return ResourceManager.GetString("HSError_ErrSPMEDown", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 18 - Ошибка механизма подъема плунжера СПМЕ.
        /// </summary>
        public static string HSError_ErrSPMEUp {
            get {
                return ResourceManager.GetString("HSError_ErrSPMEUp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 24 - Недостаточно тока для перемещения привода шприца вниз.
        /// </summary>
        public static string HSError_ErrSyrPosDown {
            get {
                return ResourceManager.GetString("HSError_ErrSyrPosDown", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 23 - Недостаточно тока для перемещения привода шприца вверх.
        /// </summary>
        public static string HSError_ErrSyrPosUp {
            get {
                return ResourceManager.GetString("HSError_ErrSyrPosUp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 13 - Ошибка механизма спуска термостатирующего блока.
        /// </summary>
        public static string HSError_ErrTermDown {
            get {
                return ResourceManager.GetString("HSError_ErrTermDown", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 15 - Ошибка механизма спуска зонда термостатирующего блока.
        /// </summary>
        public static string HSError_ErrTermProbeDown {
            get {
                return ResourceManager.GetString("HSError_ErrTermProbeDown", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 14 - Ошибка механизма подъема зонда термостатирующего блока.
        /// </summary>
        public static string HSError_ErrTermProbeUp {
            get {
                return ResourceManager.GetString("HSError_ErrTermProbeUp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 12 - Ошибка механизма подъема термостатирующего блока.
        /// </summary>
        public static string HSError_ErrTermUp {
            get {
                return ResourceManager.GetString("HSError_ErrTermUp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 38 - Ошибка механизма спуска кюветы.
        /// </summary>
        public static string HSError_ErrVialDown {
            get {
                return ResourceManager.GetString("HSError_ErrVialDown", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 37 - Ошибка механизма подъема кюветы и перемещения кюветного ящика.
        /// </summary>
        public static string HSError_ErrVialUp {
            get {
                return ResourceManager.GetString("HSError_ErrVialUp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 22 - Ошибка механизма спуска рампы раствора рабочей ячейки.
        /// </summary>
        public static string HSError_ErrWashADown {
            get {
                return ResourceManager.GetString("HSError_ErrWashADown", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 21 - Ошибка механизма подъема рампы раствора рабочей ячейки.
        /// </summary>
        public static string HSError_ErrWashAUp {
            get {
                return ResourceManager.GetString("HSError_ErrWashAUp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 26 - Ошибка механизма спуска рампы отходов.
        /// </summary>
        public static string HSError_ErrWasteDown {
            get {
                return ResourceManager.GetString("HSError_ErrWasteDown", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 25 - Ошибка механизма подъема рампы отходов.
        /// </summary>
        public static string HSError_ErrWasteUp {
            get {
                return ResourceManager.GetString("HSError_ErrWasteUp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 4 - Фатальная ошибка механизма по оси X.
        /// </summary>
        public static string HSError_FatalAxisX {
            get {
                return ResourceManager.GetString("HSError_FatalAxisX", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 5 - Фатальная ошибка механизма по оси Y.
        /// </summary>
        public static string HSError_FatalAxisY {
            get {
                return ResourceManager.GetString("HSError_FatalAxisY", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 2 - Фатальная ошибка фиксирования верха каретки.
        /// </summary>
        public static string HSError_FatalCarrTop {
            get {
                return ResourceManager.GetString("HSError_FatalCarrTop", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 1 - Фатальная ошибка датчика нуля иглы.
        /// </summary>
        public static string HSError_FatalNeedle {
            get {
                return ResourceManager.GetString("HSError_FatalNeedle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка 3 - Фатальная ошибка механизма датчика касания.
        /// </summary>
        public static string HSError_FatalTouch {
            get {
                return ResourceManager.GetString("HSError_FatalTouch", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибок нет.
        /// </summary>
        public static string HSError_NoError {
            get {
                return ResourceManager.GetString("HSError_NoError", resourceCulture);
            }
        }
    }
}
