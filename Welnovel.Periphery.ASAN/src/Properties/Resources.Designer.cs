namespace Welnovel.Periphery.ASAN.Properties {
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Periphery.ASAN.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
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
        ///   Ищет локализованную строку, похожую на Плохой номер испрителя: {0}.
        /// </summary>
        public static string ANDevice_Check_Плохой_номер_испрителя__0_ {
            get {
                return ResourceManager.GetString("ANDevice_Check_Плохой_номер_испрителя__0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнение режима.
        /// </summary>
        public static string ANDevice_Execute_Выполнение_режима {
            get {
                return ResourceManager.GetString("ANDevice_Execute_Выполнение_режима", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Старт периферии...
        /// </summary>
        public static string ANDevice_Execute_Старт_периферии___ {
            get {
                return ResourceManager.GetString("ANDevice_Execute_Старт_периферии___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отбор пробы.
        /// </summary>
        public static string ANPanelStage_Name_Отбор_пробы {
            get {
                return ResourceManager.GetString("ANPanelStage_Name_Отбор_пробы", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Промывочный воздух после реакции.
        /// </summary>
        public static string ANRunStage_BlowdownAfter {
            get {
                return ResourceManager.GetString("ANRunStage_BlowdownAfter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Промывочный воздух перед реакцией.
        /// </summary>
        public static string ANRunStage_BlowdownBefore {
            get {
                return ResourceManager.GetString("ANRunStage_BlowdownBefore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нагрев.
        /// </summary>
        public static string ANRunStage_Heat {
            get {
                return ResourceManager.GetString("ANRunStage_Heat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ввод пробы в частотный испаритель.
        /// </summary>
        public static string ANRunStage_Injection {
            get {
                return ResourceManager.GetString("ANRunStage_Injection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перемешивание жидкостей.
        /// </summary>
        public static string ANRunStage_LiquidMix {
            get {
                return ResourceManager.GetString("ANRunStage_LiquidMix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перемещение кюветы из термостата.
        /// </summary>
        public static string ANRunStage_MoveIncubatorToVial {
            get {
                return ResourceManager.GetString("ANRunStage_MoveIncubatorToVial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перемещение кюветы в термостат.
        /// </summary>
        public static string ANRunStage_MoveVialToIncubator {
            get {
                return ResourceManager.GetString("ANRunStage_MoveVialToIncubator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отбор пробы.
        /// </summary>
        public static string ANRunStage_Sampling {
            get {
                return ResourceManager.GetString("ANRunStage_Sampling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Промывка шприца водой.
        /// </summary>
        public static string ANRunStage_WaterWash {
            get {
                return ResourceManager.GetString("ANRunStage_WaterWash", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 29 - Ошибка механизма привода руки дозатора.
        /// </summary>
        public static string AS3DUError_ErrArmDown {
            get {
                return ResourceManager.GetString("AS3DUError_ErrArmDown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 30 - Ошибка механизма подъема руки дозатора.
        /// </summary>
        public static string AS3DUError_ErrArmUp {
            get {
                return ResourceManager.GetString("AS3DUError_ErrArmUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 17 - Ошибка механизма спуска СПМЕ.
        /// </summary>
        public static string AS3DUError_ErrASIDown {
            get {
                return ResourceManager.GetString("AS3DUError_ErrASIDown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 16 - Ошибка механизма подъема СПВТ.
        /// </summary>
        public static string AS3DUError_ErrASIUp {
            get {
                return ResourceManager.GetString("AS3DUError_ErrASIUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 20 - Ошибка выбора позиции устройства подачи образцов.
        /// </summary>
        public static string AS3DUError_ErrASPos {
            get {
                return ResourceManager.GetString("AS3DUError_ErrASPos", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 7 - Отказ обратной связи термостата шприца..
        /// </summary>
        public static string AS3DUError_ErrClosureSyr {
            get {
                return ResourceManager.GetString("AS3DUError_ErrClosureSyr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 10 - Отказ обратной связи термостата термостатирующего блока.
        /// </summary>
        public static string AS3DUError_ErrClosureTerm {
            get {
                return ResourceManager.GetString("AS3DUError_ErrClosureTerm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 5 - Перегрев термостата шприца..
        /// </summary>
        public static string AS3DUError_ErrFallSyr {
            get {
                return ResourceManager.GetString("AS3DUError_ErrFallSyr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 8 - Перегрев термостата термостатирующего блока.
        /// </summary>
        public static string AS3DUError_ErrFallTerm {
            get {
                return ResourceManager.GetString("AS3DUError_ErrFallTerm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 48 - Зажим не готов к закрытию.
        /// </summary>
        public static string AS3DUError_ErrGHNotReady {
            get {
                return ResourceManager.GetString("AS3DUError_ErrGHNotReady", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 6 - Не достигнута заданная температура термостата шприца.
        /// </summary>
        public static string AS3DUError_ErrOverHeatSyr {
            get {
                return ResourceManager.GetString("AS3DUError_ErrOverHeatSyr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 9 - Не достигнута заданная температура термостата термостатирующего блока.
        /// </summary>
        public static string AS3DUError_ErrOverHeatTerm {
            get {
                return ResourceManager.GetString("AS3DUError_ErrOverHeatTerm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 11 - Ошибка механизма качателя.
        /// </summary>
        public static string AS3DUError_ErrShaker {
            get {
                return ResourceManager.GetString("AS3DUError_ErrShaker", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 19 - Ошибка механизма спуска плунжера СПМЕ.
        /// </summary>
        public static string AS3DUError_ErrSPMEDown {
            get {
                return ResourceManager.GetString("AS3DUError_ErrSPMEDown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 18 - Ошибка механизма подъема плунжера СПМЕ.
        /// </summary>
        public static string AS3DUError_ErrSPMEUp {
            get {
                return ResourceManager.GetString("AS3DUError_ErrSPMEUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 24 - Недостаточно тока для перемещения привода шприца вниз.
        /// </summary>
        public static string AS3DUError_ErrSyrPosDown {
            get {
                return ResourceManager.GetString("AS3DUError_ErrSyrPosDown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 23 - Недостаточно тока для перемещения привода шприца вверх.
        /// </summary>
        public static string AS3DUError_ErrSyrPosUp {
            get {
                return ResourceManager.GetString("AS3DUError_ErrSyrPosUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 13 - Ошибка механизма спуска термостатирующего блока.
        /// </summary>
        public static string AS3DUError_ErrTermDown {
            get {
                return ResourceManager.GetString("AS3DUError_ErrTermDown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 15 - Ошибка механизма спуска зонда термостатирующего блока.
        /// </summary>
        public static string AS3DUError_ErrTermProbeDown {
            get {
                return ResourceManager.GetString("AS3DUError_ErrTermProbeDown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 14 - Ошибка механизма подъема зонда термостатирующего блока.
        /// </summary>
        public static string AS3DUError_ErrTermProbeUp {
            get {
                return ResourceManager.GetString("AS3DUError_ErrTermProbeUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 12 - Ошибка механизма подъема термостатирующего блока.
        /// </summary>
        public static string AS3DUError_ErrTermUp {
            get {
                return ResourceManager.GetString("AS3DUError_ErrTermUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 38 - Ошибка механизма спуска кюветы.
        /// </summary>
        public static string AS3DUError_ErrVialDown {
            get {
                return ResourceManager.GetString("AS3DUError_ErrVialDown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 37 - Ошибка механизма подъема кюветы и перемещения кюветного ящика.
        /// </summary>
        public static string AS3DUError_ErrVialUp {
            get {
                return ResourceManager.GetString("AS3DUError_ErrVialUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 22 - Ошибка механизма спуска рампы раствора рабочей ячейки.
        /// </summary>
        public static string AS3DUError_ErrWashADown {
            get {
                return ResourceManager.GetString("AS3DUError_ErrWashADown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 21 - Ошибка механизма подъема рампы раствора рабочей ячейки.
        /// </summary>
        public static string AS3DUError_ErrWashAUp {
            get {
                return ResourceManager.GetString("AS3DUError_ErrWashAUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 26 - Ошибка механизма спуска рампы отходов.
        /// </summary>
        public static string AS3DUError_ErrWasteDown {
            get {
                return ResourceManager.GetString("AS3DUError_ErrWasteDown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 25 - Ошибка механизма подъема рампы отходов.
        /// </summary>
        public static string AS3DUError_ErrWasteUp {
            get {
                return ResourceManager.GetString("AS3DUError_ErrWasteUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 4 - Фатальная ошибка механизма по оси X.
        /// </summary>
        public static string AS3DUError_FatalAxisX {
            get {
                return ResourceManager.GetString("AS3DUError_FatalAxisX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 5 - Фатальная ошибка механизма по оси Y.
        /// </summary>
        public static string AS3DUError_FatalAxisY {
            get {
                return ResourceManager.GetString("AS3DUError_FatalAxisY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 2 - Фатальная ошибка фиксирования верха каретки.
        /// </summary>
        public static string AS3DUError_FatalCarrTop {
            get {
                return ResourceManager.GetString("AS3DUError_FatalCarrTop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 1 - Фатальная ошибка датчика нуля иглы.
        /// </summary>
        public static string AS3DUError_FatalNeedle {
            get {
                return ResourceManager.GetString("AS3DUError_FatalNeedle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка 3 - Фатальная ошибка механизма датчика касания.
        /// </summary>
        public static string AS3DUError_FatalTouch {
            get {
                return ResourceManager.GetString("AS3DUError_FatalTouch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибок нет.
        /// </summary>
        public static string AS3DUError_NoError {
            get {
                return ResourceManager.GetString("AS3DUError_NoError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка {0} - {1}.
        /// </summary>
        public static string ASAN_AS3DU_UpdateDeviceError__фатальная {
            get {
                return ResourceManager.GetString("ASAN_AS3DU_UpdateDeviceError__фатальная", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неопознанная ошибка: {0}.
        /// </summary>
        public static string ASAN_AS3DU_UpdateDeviceError_Неопознанная_ошибка__0_ {
            get {
                return ResourceManager.GetString("ASAN_AS3DU_UpdateDeviceError_Неопознанная_ошибка__0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка: {0}.
        /// </summary>
        public static string ASAN_AS3DU_UpdateDeviceError_Ошибка__0_ {
            get {
                return ResourceManager.GetString("ASAN_AS3DU_UpdateDeviceError_Ошибка__0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Продолжительность.
        /// </summary>
        public static string BlowdownAfterAN_Duration {
            get {
                return ResourceManager.GetString("BlowdownAfterAN_Duration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Продолжительность.
        /// </summary>
        public static string BlowdownBeforeAN_Duration {
            get {
                return ResourceManager.GetString("BlowdownBeforeAN_Duration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Объем воздуха.
        /// </summary>
        public static string BlowdownBeforeAN_Volume {
            get {
                return ResourceManager.GetString("BlowdownBeforeAN_Volume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура шприца.
        /// </summary>
        public static string CommonParam_SyringeTemp {
            get {
                return ResourceManager.GetString("CommonParam_SyringeTemp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура термостата.
        /// </summary>
        public static string CommonParam_ThermostatTemp {
            get {
                return ResourceManager.GetString("CommonParam_ThermostatTemp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Общие параметры.
        /// </summary>
        public static string CommonStage_CommonStage_Общие_параметры {
            get {
                return ResourceManager.GetString("CommonStage_CommonStage_Общие_параметры", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Глубина опускания в испаритель.
        /// </summary>
        public static string InjectionAN_EvaporatorDepth {
            get {
                return ResourceManager.GetString("InjectionAN_EvaporatorDepth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скорость.
        /// </summary>
        public static string InjectionAN_Speed {
            get {
                return ResourceManager.GetString("InjectionAN_Speed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Время прогрева после.
        /// </summary>
        public static string InjectionAN_WarmTimeAfter {
            get {
                return ResourceManager.GetString("InjectionAN_WarmTimeAfter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Время прогрева до.
        /// </summary>
        public static string InjectionAN_WarmTimeBefore {
            get {
                return ResourceManager.GetString("InjectionAN_WarmTimeBefore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перемешивать в кювете.
        /// </summary>
        public static string LiquidMix_MixVial {
            get {
                return ResourceManager.GetString("LiquidMix_MixVial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Задержка.
        /// </summary>
        public static string LiquidMix_PistonLatency {
            get {
                return ResourceManager.GetString("LiquidMix_PistonLatency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скорость.
        /// </summary>
        public static string LiquidMix_Speed {
            get {
                return ResourceManager.GetString("LiquidMix_Speed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Количество циклов.
        /// </summary>
        public static string LiquidMix_SyringeCount {
            get {
                return ResourceManager.GetString("LiquidMix_SyringeCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перемешивание жидкостей.
        /// </summary>
        public static string LiquidMix_Title {
            get {
                return ResourceManager.GetString("LiquidMix_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Объем жидкости.
        /// </summary>
        public static string LiquidMix_Volume {
            get {
                return ResourceManager.GetString("LiquidMix_Volume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Автоматически.
        /// </summary>
        public static string LiquidMixVials_Auto {
            get {
                return ResourceManager.GetString("LiquidMixVials_Auto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кювета 4.
        /// </summary>
        public static string LiquidMixVials_Vial4 {
            get {
                return ResourceManager.GetString("LiquidMixVials_Vial4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кювета 5.
        /// </summary>
        public static string LiquidMixVials_Vial5 {
            get {
                return ResourceManager.GetString("LiquidMixVials_Vial5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Plugin.Icon AS3DU Alkilnitrit.png.
        /// </summary>
        public static string Plugin_Icon {
            get {
                return ResourceManager.GetString("Plugin_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ДАЖ Алкилнитритный.
        /// </summary>
        public static string Plugin_Name_ДАЖ_Алкилнитритный {
            get {
                return ResourceManager.GetString("Plugin_Name_ДАЖ_Алкилнитритный", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Задержка.
        /// </summary>
        public static string SamplingAN_PistonLatency {
            get {
                return ResourceManager.GetString("SamplingAN_PistonLatency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скорость.
        /// </summary>
        public static string SamplingAN_Speed {
            get {
                return ResourceManager.GetString("SamplingAN_Speed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Количество циклов.
        /// </summary>
        public static string SamplingAN_SyringeCount {
            get {
                return ResourceManager.GetString("SamplingAN_SyringeCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Глубина опускания в кювету.
        /// </summary>
        public static string SamplingAN_VialDepth {
            get {
                return ResourceManager.GetString("SamplingAN_VialDepth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Объем пробы.
        /// </summary>
        public static string SamplingAN_Volume {
            get {
                return ResourceManager.GetString("SamplingAN_Volume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скорость вращения.
        /// </summary>
        public static string ShakerParam_ShakerFrequency {
            get {
                return ResourceManager.GetString("ShakerParam_ShakerFrequency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Шэйкер.
        /// </summary>
        public static string ShakerParam_ShakerParam_Шэйкер {
            get {
                return ResourceManager.GetString("ShakerParam_ShakerParam_Шэйкер", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Длительность выключения.
        /// </summary>
        public static string ShakerParam_ShakerTimeOff {
            get {
                return ResourceManager.GetString("ShakerParam_ShakerTimeOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Длительность включения.
        /// </summary>
        public static string ShakerParam_ShakerTimeOn {
            get {
                return ResourceManager.GetString("ShakerParam_ShakerTimeOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Количество циклов.
        /// </summary>
        public static string WaterWash_CountWash {
            get {
                return ResourceManager.GetString("WaterWash_CountWash", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Задержка.
        /// </summary>
        public static string WaterWash_PistonLatency {
            get {
                return ResourceManager.GetString("WaterWash_PistonLatency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скорость.
        /// </summary>
        public static string WaterWash_Speed {
            get {
                return ResourceManager.GetString("WaterWash_Speed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Количество циклов.
        /// </summary>
        public static string WaterWash_SyringeCount {
            get {
                return ResourceManager.GetString("WaterWash_SyringeCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Объем воды.
        /// </summary>
        public static string WaterWash_Volume {
            get {
                return ResourceManager.GetString("WaterWash_Volume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Промываемые кюветы.
        /// </summary>
        public static string WaterWash_WashVials {
            get {
                return ResourceManager.GetString("WaterWash_WashVials", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Промывка шприца (водой).
        /// </summary>
        public static string WaterWash_WaterWash_Промывка_шприца__водой_ {
            get {
                return ResourceManager.GetString("WaterWash_WaterWash_Промывка_шприца__водой_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кювета 2.
        /// </summary>
        public static string WaterWashVials_Vial2 {
            get {
                return ResourceManager.GetString("WaterWashVials_Vial2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кюветы 2 и 3.
        /// </summary>
        public static string WaterWashVials_Vial23 {
            get {
                return ResourceManager.GetString("WaterWashVials_Vial23", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кювета 3.
        /// </summary>
        public static string WaterWashVials_Vial3 {
            get {
                return ResourceManager.GetString("WaterWashVials_Vial3", resourceCulture);
            }
        }
    }
}
