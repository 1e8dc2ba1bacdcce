namespace Welnovel.Periphery.TDS2.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Periphery.TDS2.Properties.Resources", typeof(Resources).Assembly);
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
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Калибровка.
        /// </summary>
        internal static string ArmOper_Calibration {
            get {
                return ResourceManager.GetString("ArmOper_Calibration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перемещение пробирки в зону установки в газовую линию....
        /// </summary>
        internal static string ArmOper_ClampingTubeInGasLine {
            get {
                return ResourceManager.GetString("ArmOper_ClampingTubeInGasLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перемещение пробирки в зону изъятия из газовой линии....
        /// </summary>
        internal static string ArmOper_DeClampingTubeFromGasLine {
            get {
                return ResourceManager.GetString("ArmOper_DeClampingTubeFromGasLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установка заглушек....
        /// </summary>
        internal static string ArmOper_InstallingCaps {
            get {
                return ResourceManager.GetString("ArmOper_InstallingCaps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установка нагревательного элемента на пробирку....
        /// </summary>
        internal static string ArmOper_InstallingHeaterOnTube {
            get {
                return ResourceManager.GetString("ArmOper_InstallingHeaterOnTube", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установка пробирки в газовую линию....
        /// </summary>
        internal static string ArmOper_InstallTubeIntoGasLine {
            get {
                return ResourceManager.GetString("ArmOper_InstallTubeIntoGasLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перемещение пробирки из резервной позиции....
        /// </summary>
        internal static string ArmOper_MoveTubeFromReservePosition {
            get {
                return ResourceManager.GetString("ArmOper_MoveTubeFromReservePosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пробирка была перемещена в газовую линию. Установка пробирки в газовую линию....
        /// </summary>
        internal static string ArmOper_MoveTubeToGasLine {
            get {
                return ResourceManager.GetString("ArmOper_MoveTubeToGasLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перемещение пробирки в резервное положение....
        /// </summary>
        internal static string ArmOper_MoveTubeToRexservePosition {
            get {
                return ResourceManager.GetString("ArmOper_MoveTubeToRexservePosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перемещение пробирки в газовую линию....
        /// </summary>
        internal static string ArmOper_MovingTubeToSampling {
            get {
                return ResourceManager.GetString("ArmOper_MovingTubeToSampling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Захват пробирки в термостате....
        /// </summary>
        internal static string ArmOper_MovingTubeToSampling1 {
            get {
                return ResourceManager.GetString("ArmOper_MovingTubeToSampling1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Снятие заглушек....
        /// </summary>
        internal static string ArmOper_RemovingCaps {
            get {
                return ResourceManager.GetString("ArmOper_RemovingCaps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Снятие нагревательного колпака с пробирки....
        /// </summary>
        internal static string ArmOper_RemovingHeater {
            get {
                return ResourceManager.GetString("ArmOper_RemovingHeater", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возвращение пробирки на транспортный лоток....
        /// </summary>
        internal static string ArmOper_ReturnTubeToOriginalPosition {
            get {
                return ResourceManager.GetString("ArmOper_ReturnTubeToOriginalPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ожидание.
        /// </summary>
        internal static string ArmOper_Waiting {
            get {
                return ResourceManager.GetString("ArmOper_Waiting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TDS.
        /// </summary>
        internal static string DefaultMethodName {
            get {
                return ResourceManager.GetString("DefaultMethodName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на smallMeasures_16.
        /// </summary>
        internal static string Icon {
            get {
                return ResourceManager.GetString("Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В цикле измерений обнаружен запрос оператора – остановка анализа на пробе....
        /// </summary>
        internal static string InterruptedByUser {
            get {
                return ResourceManager.GetString("InterruptedByUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при передаче метода в прибор, невозможно продолжить анализ.
        /// </summary>
        internal static string MethodTransferError {
            get {
                return ResourceManager.GetString("MethodTransferError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Идет пробоподготовка.
        /// </summary>
        internal static string SamplePreparation1 {
            get {
                return ResourceManager.GetString("SamplePreparation1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполняется пробоподготовка. Ожидаем, когда она будет завершена....
        /// </summary>
        internal static string SamplePreparation2 {
            get {
                return ResourceManager.GetString("SamplePreparation2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ПТД.
        /// </summary>
        internal static string TDA {
            get {
                return ResourceManager.GetString("TDA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В приборе не хватает режима с кодом &quot;{0}&quot;....
        /// </summary>
        internal static string TdsModeMissing {
            get {
                return ResourceManager.GetString("TdsModeMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пробирка.
        /// </summary>
        internal static string Tube {
            get {
                return ResourceManager.GetString("Tube", resourceCulture);
            }
        }
    }
}
