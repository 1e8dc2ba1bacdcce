namespace Welnovel.AnalogTransmitter.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.AnalogTransmitter.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Поиск локализованной строки, похожей на Канал.
        /// </summary>
        public static string Channel {
            get {
                return ResourceManager.GetString("Channel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на 0-20 mA.
        /// </summary>
        public static string ChannelRange_mA0_20 {
            get {
                return ResourceManager.GetString("ChannelRange_mA0_20", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на 4-20 mA.
        /// </summary>
        public static string ChannelRange_mA4_20 {
            get {
                return ResourceManager.GetString("ChannelRange_mA4_20", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на 0-20 V.
        /// </summary>
        public static string ChannelRange_V0_20 {
            get {
                return ResourceManager.GetString("ChannelRange_V0_20", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Концентрация.
        /// </summary>
        public static string Concentration {
            get {
                return ResourceManager.GetString("Concentration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Концентрация вне диапазона.
        /// </summary>
        public static string ConcentrationOutOfRange {
            get {
                return ResourceManager.GetString("ConcentrationOutOfRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Неисправность.
        /// </summary>
        public static string Crash {
            get {
                return ResourceManager.GetString("Crash", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Дата.
        /// </summary>
        public static string Date {
            get {
                return ResourceManager.GetString("Date", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Периодичность анализа.
        /// </summary>
        public static string DigitalChannelCommandType_AnalysisPeriodicity {
            get {
                return ResourceManager.GetString("DigitalChannelCommandType_AnalysisPeriodicity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Загазованность.
        /// </summary>
        public static string DigitalChannelCommandType_GasContamination {
            get {
                return ResourceManager.GetString("DigitalChannelCommandType_GasContamination", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Локальная команда пожаротушения.
        /// </summary>
        public static string DigitalChannelCommandType_LocalFire {
            get {
                return ResourceManager.GetString("DigitalChannelCommandType_LocalFire", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Отсутствует.
        /// </summary>
        public static string DigitalChannelCommandType_None {
            get {
                return ResourceManager.GetString("DigitalChannelCommandType_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Удаленная команда пожаротушения.
        /// </summary>
        public static string DigitalChannelCommandType_RemoteFire {
            get {
                return ResourceManager.GetString("DigitalChannelCommandType_RemoteFire", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Сброс выводов.
        /// </summary>
        public static string DigitalChannelCommandType_ResetOutput {
            get {
                return ResourceManager.GetString("DigitalChannelCommandType_ResetOutput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Расходомер 1.
        /// </summary>
        public static string DigitalChannelCommandType_Rotameter1 {
            get {
                return ResourceManager.GetString("DigitalChannelCommandType_Rotameter1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Расходомер 2.
        /// </summary>
        public static string DigitalChannelCommandType_Rotameter2 {
            get {
                return ResourceManager.GetString("DigitalChannelCommandType_Rotameter2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Расходомер 3.
        /// </summary>
        public static string DigitalChannelCommandType_Rotameter3 {
            get {
                return ResourceManager.GetString("DigitalChannelCommandType_Rotameter3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Расходомер 4.
        /// </summary>
        public static string DigitalChannelCommandType_Rotameter4 {
            get {
                return ResourceManager.GetString("DigitalChannelCommandType_Rotameter4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Расходомер 5.
        /// </summary>
        public static string DigitalChannelCommandType_Rotameter5 {
            get {
                return ResourceManager.GetString("DigitalChannelCommandType_Rotameter5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Расходомер 6.
        /// </summary>
        public static string DigitalChannelCommandType_Rotameter6 {
            get {
                return ResourceManager.GetString("DigitalChannelCommandType_Rotameter6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Расходомер 7.
        /// </summary>
        public static string DigitalChannelCommandType_Rotameter7 {
            get {
                return ResourceManager.GetString("DigitalChannelCommandType_Rotameter7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Температура вне диапазона.
        /// </summary>
        public static string DigitalChannelCommandType_TemperatureOutOfTolerance {
            get {
                return ResourceManager.GetString("DigitalChannelCommandType_TemperatureOutOfTolerance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на 0-20mA.
        /// </summary>
        public static string InputAnalogRange_mA020 {
            get {
                return ResourceManager.GetString("InputAnalogRange_mA020", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на 4-20mA.
        /// </summary>
        public static string InputAnalogRange_mA420 {
            get {
                return ResourceManager.GetString("InputAnalogRange_mA420", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на 4-20mA(burn out).
        /// </summary>
        public static string InputAnalogRange_mA420BurnOut {
            get {
                return ResourceManager.GetString("InputAnalogRange_mA420BurnOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Протокол.
        /// </summary>
        public static string Log {
            get {
                return ResourceManager.GetString("Log", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Нет соединения.
        /// </summary>
        public static string NoConnection {
            get {
                return ResourceManager.GetString("NoConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Выходной сигнал.
        /// </summary>
        public static string OutputSignal {
            get {
                return ResourceManager.GetString("OutputSignal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Ед. изм..
        /// </summary>
        public static string Unit {
            get {
                return ResourceManager.GetString("Unit", resourceCulture);
            }
        }
    }
}
