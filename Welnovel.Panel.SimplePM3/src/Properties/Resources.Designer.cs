namespace Welnovel.Panel.SimplePM3.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан средством StronglyTypedResourceBuilder
    // класс с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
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
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Panel.SimplePM3.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Определение погрешности качества детектирования анализатора.
        /// </summary>
        public static string CheckInputPressureOperation_Description {
            get {
                return ResourceManager.GetString("CheckInputPressureOperation_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройте хроматограф согласно таблице режимов после фонового набора температуры в колонке..
        /// </summary>
        public static string CheckInputPressureOperation_Instruction {
            get {
                return ResourceManager.GetString("CheckInputPressureOperation_Instruction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Режим характеризует способность системы детектирования регистрировать малые концентрации контролируемой примеси при соблюдении установленных параметров хроматографирования..
        /// </summary>
        public static string CheckupOperation_Description {
            get {
                return ResourceManager.GetString("CheckupOperation_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выведите хроматограф в режим &apos;Ready&apos;. Если необходимо, откалибруйте прибор и выполните тюнинг. Установите в кран режим набора жидкости и поместите иглу в контрольный раствор ({1}). Выполните цикл в следующих параметрах:Режим: {4}{2}, N = {3}; V ~ {0} мкл  Проанализируйте полученную хроматограмму. Если в хроматограмме присутствуют пики, отличные от контрольного вещества, увеличьте объем вводимой пробы и количество циклов. (Убедитесь, что объем пробы соответствует норме в таблице.). При повторном анализировании контрольной пробы в хроматограмме п [остаток строки не уместился]&quot;;.
        /// </summary>
        public static string CheckupOperation_Instruction {
            get {
                return ResourceManager.GetString("CheckupOperation_Instruction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Очистка испарителя 1.
        /// </summary>
        public static string ColumnConditioningOperation_Description {
            get {
                return ResourceManager.GetString("ColumnConditioningOperation_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройте хроматограф. Установите промежуточную температуру камеры главного равной  170˚C.
        ///Установите колонку в камеру термостата колонок. Замените стопорное кольцо на ферулу из ПТФЭ.  Кран ввода проб установите в положение &quot;Аналитика&quot;. Установите в кран ввода проб шприц объемом 10 мкл.  Доведите давление в колонке до значения, соответствующего набранному методу. (Необходимо учесть, что температура камеры термостата колонок равна 40˚C.)  Установите температуру колонки на значение, установленное в таблице режимов. Установите [остаток строки не уместился]&quot;;.
        /// </summary>
        public static string ColumnConditioningOperation_Instruction {
            get {
                return ResourceManager.GetString("ColumnConditioningOperation_Instruction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Очистка стопа в трубку detector.
        /// </summary>
        public static string DetectorCleaningOperation_Description {
            get {
                return ResourceManager.GetString("DetectorCleaningOperation_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Уберите колонку из камеры термостата колонок. Закрепите интерфейсный капилляр в универсальный фитинг с ферулами из ПТФЭ. Установите температуру в детекторе равной 150˚C.  Доведите давление в колонке до значения, соответствующего набранному методу. (Необходимо учесть, что температура камеры термостата колонок равна 40˚C.)  Установите температуру в камере термостата колонок равной 150˚C. Подождите до тех пор, пока холодная зона в detectore не исчезнет и его темпе [остаток строки не уместился]&quot;;.
        /// </summary>
        public static string DetectorCleaningOperation_Instruction {
            get {
                return ResourceManager.GetString("DetectorCleaningOperation_Instruction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устройства.
        /// </summary>
        public static string Devices_Column {
            get {
                return ResourceManager.GetString("Devices_Column", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устройства.
        /// </summary>
        public static string Devices_DG {
            get {
                return ResourceManager.GetString("Devices_DG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устройства.
        /// </summary>
        public static string Devices_ExternalDevice {
            get {
                return ResourceManager.GetString("Devices_ExternalDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устройства.
        /// </summary>
        public static string Devices_FlowMeter {
            get {
                return ResourceManager.GetString("Devices_FlowMeter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устройства.
        /// </summary>
        public static string Devices_GasRegulator {
            get {
                return ResourceManager.GetString("Devices_GasRegulator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устройства.
        /// </summary>
        public static string Devices_InputPort {
            get {
                return ResourceManager.GetString("Devices_InputPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устройства.
        /// </summary>
        public static string Devices_ManualValve {
            get {
                return ResourceManager.GetString("Devices_ManualValve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устройства.
        /// </summary>
        public static string Devices_Valve {
            get {
                return ResourceManager.GetString("Devices_Valve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Edi: Серийный номер (edi).
        /// </summary>
        public static string EditSerial_Name {
            get {
                return ResourceManager.GetString("EditSerial_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Регенерация фильтра на анализаторе.
        /// </summary>
        public static string FilterRegenerationOperation_Description {
            get {
                return ResourceManager.GetString("FilterRegenerationOperation_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на  Установите напуск воздуха в положение, соответствующее интенсивному потоку воздуха.  Установите на анализаторе режим &quot;Открытая камера&quot;.  Дождитесь инициализации анализатора.  Откройте камеру анализатора. Выньте фильтр из корпуса крепления и промойте его водой, пользуясь мягкой щеткой.  Затем промойте фильтр бидестиллированной водой. После этого выдержите фильтр в бидестиллированной воде в течение 15-ти минут. [остаток строки не уместился]&quot;;.
        /// </summary>
        public static string FilterRegenerationOperation_Instruction {
            get {
                return ResourceManager.GetString("FilterRegenerationOperation_Instruction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Применение масла на форвакуумном насосе.
        /// </summary>
        public static string ForelinePumpOilUse_Action {
            get {
                return ResourceManager.GetString("ForelinePumpOilUse_Action", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Масло в форвакуумном насосе.
        /// </summary>
        public static string ForelinePumpOilUse_Name {
            get {
                return ResourceManager.GetString("ForelinePumpOilUse_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проверка герметичности газовых линий масс-спектрометра.
        /// </summary>
        public static string GasLinesImpermeabilityOperation_Description {
            get {
                return ResourceManager.GetString("GasLinesImpermeabilityOperation_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на  Очистите ионный источник в масс-спектрометре.  Включите подачу чистого газа-гелия 6,0 газовый  баллон  давление 550 кПа.  Затяните тюбу с памперсом с помощью зажима.  Запустите режим откачки масс-спектрометра.  Интенсивность выхода на форвакуум установите при помощи горелки и резьбового хомутика.  Продолжайте откачку форвакуума. Перейдите фиксированным сигналом [остаток строки не уместился]&quot;;.
        /// </summary>
        public static string GasLinesImpermeabilityOperation_Instruction {
            get {
                return ResourceManager.GetString("GasLinesImpermeabilityOperation_Instruction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на (Значок).
        /// </summary>
        public static string Icon {
            get {
                return ResourceManager.GetString("Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получены значения всех параметров.
        /// </summary>
        public static string Instrument_AllParamsLoaded {
            get {
                return ResourceManager.GetString("Instrument_AllParamsLoaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Построены параметры охлаждения.
        /// </summary>
        public static string Instrument_BuildParamsCooling {
            get {
                return ResourceManager.GetString("Instrument_BuildParamsCooling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Построены параметры включения.
        /// </summary>
        public static string Instrument_BuildParamsIgnition {
            get {
                return ResourceManager.GetString("Instrument_BuildParamsIgnition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запущен хроматограф.
        /// </summary>
        public static string Instrument_ChromatographStarted {
            get {
                return ResourceManager.GetString("Instrument_ChromatographStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Остановлен хроматограф.
        /// </summary>
        public static string Instrument_ChromatographStopped {
            get {
                return ResourceManager.GetString("Instrument_ChromatographStopped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конфигурация изменилась.
        /// </summary>
        public static string Instrument_ConfigurationChanged {
            get {
                return ResourceManager.GetString("Instrument_ConfigurationChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отсутствует связь с хроматографом..
        /// </summary>
        public static string Instrument_ConnectionFailed {
            get {
                return ResourceManager.GetString("Instrument_ConnectionFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Методика передана.
        /// </summary>
        public static string Instrument_MethodicTransferred {
            get {
                return ResourceManager.GetString("Instrument_MethodicTransferred", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Методика передается.
        /// </summary>
        public static string Instrument_MethodTransfering {
            get {
                return ResourceManager.GetString("Instrument_MethodTransfering", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Передача методики не подтверждена.
        /// </summary>
        public static string Instrument_MethodTransferringNotConfirmed {
            get {
                return ResourceManager.GetString("Instrument_MethodTransferringNotConfirmed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Передача методики не подтверждена (хроматограф не ответил).
        /// </summary>
        public static string Instrument_MetodicTransferring {
            get {
                return ResourceManager.GetString("Instrument_MetodicTransferring", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Масс-спектрометр.
        /// </summary>
        public static string Instrument_MSD {
            get {
                return ResourceManager.GetString("Instrument_MSD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на MSD.
        /// </summary>
        public static string Instrument_MsdDeviceName {
            get {
                return ResourceManager.GetString("Instrument_MsdDeviceName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не прошит (не установлено ПО).
        /// </summary>
        public static string Instrument_NotFlashed {
            get {
                return ResourceManager.GetString("Instrument_NotFlashed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на SimplePM3.ParamInfo.
        /// </summary>
        public static string Instrument_ParamInfosFileName {
            get {
                return ResourceManager.GetString("Instrument_ParamInfosFileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Модуль периферии.
        /// </summary>
        public static string Instrument_Periphery {
            get {
                return ResourceManager.GetString("Instrument_Periphery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Связь с моудлем перифирии установлена..
        /// </summary>
        public static string Instrument_PeripheryConnected {
            get {
                return ResourceManager.GetString("Instrument_PeripheryConnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Версия микропрограммы модуля периферии:.
        /// </summary>
        public static string Instrument_PeripheryFirmwareVersion {
            get {
                return ResourceManager.GetString("Instrument_PeripheryFirmwareVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Time out получения данных по net.tcp.
        /// </summary>
        public static string Instrument_ReceiveTimeOut {
            get {
                return ResourceManager.GetString("Instrument_ReceiveTimeOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таймер таймаута приема.
        /// </summary>
        public static string Instrument_ReceiveTimer {
            get {
                return ResourceManager.GetString("Instrument_ReceiveTimer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запуск метода не выполнен, текст исключения: {0}.
        /// </summary>
        public static string Instrument_RunMethod_Exception {
            get {
                return ResourceManager.GetString("Instrument_RunMethod_Exception", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Начало активной последовательности.
        /// </summary>
        public static string Instrument_StartActiveSequence {
            get {
                return ResourceManager.GetString("Instrument_StartActiveSequence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Старт пассивной последовательности.
        /// </summary>
        public static string Instrument_StartPassiveSequence {
            get {
                return ResourceManager.GetString("Instrument_StartPassiveSequence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Предыдущая попытка передачи методики неудачна, выполняется попытка {0}.
        /// </summary>
        public static string Instrument_TransferMethodAttempt {
            get {
                return ResourceManager.GetString("Instrument_TransferMethodAttempt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Трансфер методик завершён.
        /// </summary>
        public static string Instrument_TransferMethodCompleted {
            get {
                return ResourceManager.GetString("Instrument_TransferMethodCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Передача методики не подтверждена, статус {0}.
        /// </summary>
        public static string Instrument_TransferMethodicFailed {
            get {
                return ResourceManager.GetString("Instrument_TransferMethodicFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Недопустимая подсеть панели управления ({0} [остаток строки не уместился]&quot;;.
        /// </summary>
        public static string Instrument_UnreachableSubnet {
            get {
                return ResourceManager.GetString("Instrument_UnreachableSubnet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Автопробоотборник программируется.
        /// </summary>
        public static string Instrument_Upload_AutosamplerFlashing {
            get {
                return ResourceManager.GetString("Instrument_Upload_AutosamplerFlashing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Хроматограф не ответил по истечении таймаута.
        /// </summary>
        public static string Instrument_Upload_ChromatographNotResponding {
            get {
                return ResourceManager.GetString("Instrument_Upload_ChromatographNotResponding", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбран пустой файл для прошивки.
        /// </summary>
        public static string Instrument_Upload_FileNotSelected {
            get {
                return ResourceManager.GetString("Instrument_Upload_FileNotSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Программирование не удалось.
        /// </summary>
        public static string Instrument_Upload_FileTransferingFailed {
            get {
                return ResourceManager.GetString("Instrument_Upload_FileTransferingFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Программирование модуля ({0}) из файла {1}.
        /// </summary>
        public static string Instrument_Upload_FromFile {
            get {
                return ResourceManager.GetString("Instrument_Upload_FromFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура в термостате больше 40 ˚C. Программирование автопробоотборника невозможно.
        /// </summary>
        public static string Instrument_Upload_IndmissibleColumnTemp {
            get {
                return ResourceManager.GetString("Instrument_Upload_IndmissibleColumnTemp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Процесс завершен. Отключите и заново включите питание автопробоотборника, затем закройте данное окно..
        /// </summary>
        public static string Instrument_Upload_TurnOffAndTurnOnAutosampler {
            get {
                return ResourceManager.GetString("Instrument_Upload_TurnOffAndTurnOnAutosampler", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ожидание готовности автопробоотборника.
        /// </summary>
        public static string Instrument_Upload_WaitingForAutosamplerReady {
            get {
                return ResourceManager.GetString("Instrument_Upload_WaitingForAutosamplerReady", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка уже выполняется.
        /// </summary>
        public static string Instrument_UploadAlreadyProcessing {
            get {
                return ResourceManager.GetString("Instrument_UploadAlreadyProcessing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получен отклик от хроматографа .
        /// </summary>
        public static string Instrument_UploadChromatographResponse {
            get {
                return ResourceManager.GetString("Instrument_UploadChromatographResponse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось загрузить файл хроматографа..
        /// </summary>
        public static string Instrument_UploadImossible {
            get {
                return ResourceManager.GetString("Instrument_UploadImossible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Программирование модулей с адресами: {0}.
        /// </summary>
        public static string Instrument_UploadPm21 {
            get {
                return ResourceManager.GetString("Instrument_UploadPm21", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Программирование модулей с адресами: {0}.
        /// </summary>
        public static string Instrument_UploadPm3 {
            get {
                return ResourceManager.GetString("Instrument_UploadPm3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка началась.
        /// </summary>
        public static string Instrument_UploadStart {
            get {
                return ResourceManager.GetString("Instrument_UploadStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Программирование началось.
        /// </summary>
        public static string Instrument_UploadStarted {
            get {
                return ResourceManager.GetString("Instrument_UploadStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура не установлена.
        /// </summary>
        public static string Instrument_UploadTemperature {
            get {
                return ResourceManager.GetString("Instrument_UploadTemperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ожидание завершения обработки прошивки выполнено за {0} мс..
        /// </summary>
        public static string Instrument_WaitFirmwareFinish_Success {
            get {
                return ResourceManager.GetString("Instrument_WaitFirmwareFinish_Success", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ожидание завершения обработки прошивки не выполнено.
        /// </summary>
        public static string Instrument_WaitFirmwareFinishFailed {
            get {
                return ResourceManager.GetString("Instrument_WaitFirmwareFinishFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный файл прошивки {0}.
        /// </summary>
        public static string Instrument_WrongFirmwareFile {
            get {
                return ResourceManager.GetString("Instrument_WrongFirmwareFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невереные параметры.
        /// </summary>
        public static string Instrument_WrongParameters {
            get {
                return ResourceManager.GetString("Instrument_WrongParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Промывка цилиндра испарителя.
        /// </summary>
        public static string LinerCleaningOperation_Description {
            get {
                return ResourceManager.GetString("LinerCleaningOperation_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для того, чтобы очистить цилиндр испарителя, необходимо одновременно установить  высокую температуру в термостате колонок и высокую температуру в камере испарителя.  Возможно появление паров вещества, содержащегося в цилиндре. Пары удаляются хроматографом в соответствии с методикой выполнения работ, если Вы работаете в Вытяжном шкафу, то дополнительных мероприятий не требуется.  Внимание!!! НЕОБХОДИМО НЕЗАМЕДЛИТЕЛЬНО УДАЛИТЬ ПОПАВШИЕ НА РУКИ КАПЛИ ЖИДКОСТИ В СЛУЧАЕ ПОВРЕЖДЕНИЯ СТ [остаток строки не уместился]&quot;;.
        /// </summary>
        public static string LinerCleaningOperation_Instruction {
            get {
                return ResourceManager.GetString("LinerCleaningOperation_Instruction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Замена набивки цилиндра.
        /// </summary>
        public static string LinerPackingReplacementOperation1_Description {
            get {
                return ResourceManager.GetString("LinerPackingReplacementOperation1_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройте хроматограф. Установите температуру в камере термостата колонок в положение а) согласно таблице расхода  газа-носителя, если колонка в термостате; б) равную 200˚C, если колонка вне термостата.  Установите наружную температуру колонки равной 40˚C, если колонка в термостате. Установите температуру в камере испарителя равной 100˚C.  Установите колонку в соответствии с п.2) Операции &quot;Старт 1&quot;.  Доведите давление в колонке до значен [остаток строки не уместился]&quot;;.
        /// </summary>
        public static string LinerPackingReplacementOperation1_Instruction {
            get {
                return ResourceManager.GetString("LinerPackingReplacementOperation1_Instruction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Замена набивки цилиндра.
        /// </summary>
        public static string LinerPackingReplacementOperation2_Description {
            get {
                return ResourceManager.GetString("LinerPackingReplacementOperation2_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ч.
        /// </summary>
        public static string MsdCountersUnits_HoursUnit {
            get {
                return ResourceManager.GetString("MsdCountersUnits_HoursUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Мес.
        /// </summary>
        public static string MsdCountersUnits_MonthsUnit {
            get {
                return ResourceManager.GetString("MsdCountersUnits_MonthsUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В норме.
        /// </summary>
        public static string MsdProcessor_Norm {
            get {
                return ResourceManager.GetString("MsdProcessor_Norm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не в норме.
        /// </summary>
        public static string MsdProcessor_OutOfNorm {
            get {
                return ResourceManager.GetString("MsdProcessor_OutOfNorm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнить метод {0}.
        /// </summary>
        public static string MsdWrapper_RunMethod {
            get {
                return ResourceManager.GetString("MsdWrapper_RunMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 0040000021.
        /// </summary>
        public static string MultiplierOverheating {
            get {
                return ResourceManager.GetString("MultiplierOverheating", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на  Замена масла в форвакуумном насосе.
        /// </summary>
        public static string OilFreeForelinePumpAge_Action {
            get {
                return ResourceManager.GetString("OilFreeForelinePumpAge_Action", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на  Безмасляный роторный форвакуумный насос.
        /// </summary>
        public static string OilFreeForelinePumpAge_Name {
            get {
                return ResourceManager.GetString("OilFreeForelinePumpAge_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ярус I.
        /// </summary>
        public static string Plugin_Description {
            get {
                return ResourceManager.GetString("Plugin_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на КХМС-1.
        /// </summary>
        public static string Plugin_Name {
            get {
                return ResourceManager.GetString("Plugin_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на бар.
        /// </summary>
        public static string PressureUnits_Bar {
            get {
                return ResourceManager.GetString("PressureUnits_Bar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на кПа.
        /// </summary>
        public static string PressureUnits_KPa {
            get {
                return ResourceManager.GetString("PressureUnits_KPa", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на psi.
        /// </summary>
        public static string PressureUnits_Psi {
            get {
                return ResourceManager.GetString("PressureUnits_Psi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ацетон.
        /// </summary>
        public static string SolventType_Acetone {
            get {
                return ResourceManager.GetString("SolventType_Acetone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ацетонитрил.
        /// </summary>
        public static string SolventType_Acitonotrile {
            get {
                return ResourceManager.GetString("SolventType_Acitonotrile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сероуглерод.
        /// </summary>
        public static string SolventType_CarbonBisulfide {
            get {
                return ResourceManager.GetString("SolventType_CarbonBisulfide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Четырёххлористый углерод.
        /// </summary>
        public static string SolventType_CarbonTetrachloride {
            get {
                return ResourceManager.GetString("SolventType_CarbonTetrachloride", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Хлороформ.
        /// </summary>
        public static string SolventType_Cloroform {
            get {
                return ResourceManager.GetString("SolventType_Cloroform", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Циклогексан.
        /// </summary>
        public static string SolventType_Cyclohexane {
            get {
                return ResourceManager.GetString("SolventType_Cyclohexane", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Метиленхлорид.
        /// </summary>
        public static string SolventType_Dichloromethane {
            get {
                return ResourceManager.GetString("SolventType_Dichloromethane", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Диэтиловый эфир.
        /// </summary>
        public static string SolventType_DiethilEther {
            get {
                return ResourceManager.GetString("SolventType_DiethilEther", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Диоксан.
        /// </summary>
        public static string SolventType_Dioxane {
            get {
                return ResourceManager.GetString("SolventType_Dioxane", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Этанол.
        /// </summary>
        public static string SolventType_Ethanol {
            get {
                return ResourceManager.GetString("SolventType_Ethanol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Этилацетат.
        /// </summary>
        public static string SolventType_EthilAcetate {
            get {
                return ResourceManager.GetString("SolventType_EthilAcetate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Гептан.
        /// </summary>
        public static string SolventType_Heptane {
            get {
                return ResourceManager.GetString("SolventType_Heptane", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Гексан.
        /// </summary>
        public static string SolventType_Hexane {
            get {
                return ResourceManager.GetString("SolventType_Hexane", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изооктан.
        /// </summary>
        public static string SolventType_IsoOctane {
            get {
                return ResourceManager.GetString("SolventType_IsoOctane", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изопропиловый спирт.
        /// </summary>
        public static string SolventType_Isopropanol {
            get {
                return ResourceManager.GetString("SolventType_Isopropanol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Метанол.
        /// </summary>
        public static string SolventType_Methanol {
            get {
                return ResourceManager.GetString("SolventType_Methanol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пентан.
        /// </summary>
        public static string SolventType_Pentane {
            get {
                return ResourceManager.GetString("SolventType_Pentane", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пропанол.
        /// </summary>
        public static string SolventType_Propanol {
            get {
                return ResourceManager.GetString("SolventType_Propanol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тетрагидрофуран.
        /// </summary>
        public static string SolventType_Tetrahydrofuran {
            get {
                return ResourceManager.GetString("SolventType_Tetrahydrofuran", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Толуол.
        /// </summary>
        public static string SolventType_Toluene {
            get {
                return ResourceManager.GetString("SolventType_Toluene", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вода.
        /// </summary>
        public static string SolventType_Water {
            get {
                return ResourceManager.GetString("SolventType_Water", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пуск анализатора. Набивка хроматографической колонки.
        /// </summary>
        public static string Start1Operation_Description {
            get {
                return ResourceManager.GetString("Start1Operation_Description", resourceCulture);
            }
        }
        
        public static string Start1Operation_Instruction {
            get {
                return ResourceManager.GetString("Start1Operation_Instruction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройте хроматограф. Установите промежуточную температуру камеры главного равной  170˚C.
        ///Установите колонку в камеру термостата колонок. Замените стопорное кольцо на ферулу из ПТФЭ.  Кран ввода проб установите в положение &quot;Аналитика&quot;. Установите в кран ввода проб шприц объемом 10 мкл.  Доведите давление в колонке до значения, соответствующего набранному методу. (Необходимо учесть, что температура камеры термостата колонок равна 40˚C.)  Установите температуру колонки на значение, установленное в таблице режимов. Установите [остаток строки не уместился]&quot;;.
        /// </summary>
        public static string Start2Operation_Description {
            get {
                return ResourceManager.GetString("Start2Operation_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установка подшибников насоса.
        /// </summary>
        public static string TurboPumpBearingUse_Action {
            get {
                return ResourceManager.GetString("TurboPumpBearingUse_Action", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на  Оси в турбомолекулярном насосе масс-спектрометра.
        /// </summary>
        public static string TurboPumpBearingUse_Name {
            get {
                return ResourceManager.GetString("TurboPumpBearingUse_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Замена картриджа с маслом.
        /// </summary>
        public static string TurboPumpOilCartridgeUse_Action {
            get {
                return ResourceManager.GetString("TurboPumpOilCartridgeUse_Action", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Масляный картридж в турбомолекулярном насосе.
        /// </summary>
        public static string TurboPumpOilCartridgeUse_Name {
            get {
                return ResourceManager.GetString("TurboPumpOilCartridgeUse_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Замена рабочей жидкости диффузионного насоса.
        /// </summary>
        public static string VacuumFluidOfDiffusionPumpAge_Action {
            get {
                return ResourceManager.GetString("VacuumFluidOfDiffusionPumpAge_Action", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Рабочая жидкость диффузионного насоса.
        /// </summary>
        public static string VacuumFluidOfDiffusionPumpAge_Name {
            get {
                return ResourceManager.GetString("VacuumFluidOfDiffusionPumpAge_Name", resourceCulture);
            }
        }
    }
}
