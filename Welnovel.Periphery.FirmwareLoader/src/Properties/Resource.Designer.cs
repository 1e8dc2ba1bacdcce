namespace Welnovel.Periphery.FirmwareLoader.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Periphery.FirmwareLoader.Properties.Resource", typeof(Resource).Assembly);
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
        ///   Ищет локализованную строку, похожую на Crc прошивки корректно.
        /// </summary>
        public static string FirmwareLoader_CrcOk {
            get {
                return ResourceManager.GetString("FirmwareLoader_CrcOk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбран файл., {0}.
        /// </summary>
        public static string FirmwareLoader_ВыбранФайл {
            get {
                return ResourceManager.GetString("FirmwareLoader_ВыбранФайл", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Количество попыток отправки данных преввышено..
        /// </summary>
        public static string FirmwareLoader_КоличествоПопытокОтправкиДанных {
            get {
                return ResourceManager.GetString("FirmwareLoader_КоличествоПопытокОтправкиДанных", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установлен модуль reset.
        /// </summary>
        public static string FirmwareLoader_КомандаСброса {
            get {
                return ResourceManager.GetString("FirmwareLoader_КомандаСброса", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неизвестное сообщение ({0}).
        /// </summary>
        public static string FirmwareLoader_НеизвестноеСообщение {
            get {
                return ResourceManager.GetString("FirmwareLoader_НеизвестноеСообщение", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неизвестный ответ.
        /// </summary>
        public static string FirmwareLoader_НеизвестныйОтвет {
            get {
                return ResourceManager.GetString("FirmwareLoader_НеизвестныйОтвет", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обновление завершено успешно..
        /// </summary>
        public static string FirmwareLoader_ОбновлениеЗавершеноУспешно {
            get {
                return ResourceManager.GetString("FirmwareLoader_ОбновлениеЗавершеноУспешно", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Crc ошибочный.
        /// </summary>
        public static string FirmwareLoader_ОшибкаCRC {
            get {
                return ResourceManager.GetString("FirmwareLoader_ОшибкаCRC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка загурзки прошивки, прошивка не создана.
        /// </summary>
        public static string FirmwareLoader_ОшибкаЗагрузкиBin {
            get {
                return ResourceManager.GetString("FirmwareLoader_ОшибкаЗагрузкиBin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка обновления!.
        /// </summary>
        public static string FirmwareLoader_ОшибкаОбновления {
            get {
                return ResourceManager.GetString("FirmwareLoader_ОшибкаОбновления", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка подготовки прошивки - ({0}).
        /// </summary>
        public static string FirmwareLoader_ОшибкаПодготовкиПрошивки {
            get {
                return ResourceManager.GetString("FirmwareLoader_ОшибкаПодготовкиПрошивки", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка подключения устройства - ({0}).
        /// </summary>
        public static string FirmwareLoader_ОшибкаПодключения {
            get {
                return ResourceManager.GetString("FirmwareLoader_ОшибкаПодключения", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка приобразования прошивки: BinHex - ({0}).
        /// </summary>
        public static string FirmwareLoader_ОшибкаПриобразованияПрошивкиBinHex {
            get {
                return ResourceManager.GetString("FirmwareLoader_ОшибкаПриобразованияПрошивкиBinHex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неправильный размер файла с прошивкой ({0} sys:{1}).
        /// </summary>
        public static string FirmwareLoader_ОшибкаРазмераФайла {
            get {
                return ResourceManager.GetString("FirmwareLoader_ОшибкаРазмераФайла", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка соединения!.
        /// </summary>
        public static string FirmwareLoader_ОшибкаСоединения {
            get {
                return ResourceManager.GetString("FirmwareLoader_ОшибкаСоединения", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прошивка готова к работе.
        /// </summary>
        public static string FirmwareLoader_ПрошивкаГотова {
            get {
                return ResourceManager.GetString("FirmwareLoader_ПрошивкаГотова", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прошивка загружена.
        /// </summary>
        public static string FirmwareLoader_ПрошивкаЗагружена {
            get {
                return ResourceManager.GetString("FirmwareLoader_ПрошивкаЗагружена", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прошивка не готова к работе.
        /// </summary>
        public static string FirmwareLoader_ПрошивкаНеГотова {
            get {
                return ResourceManager.GetString("FirmwareLoader_ПрошивкаНеГотова", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прошивка сохранена: {0}.
        /// </summary>
        public static string FirmwareLoader_ПрошивкаСохранена {
            get {
                return ResourceManager.GetString("FirmwareLoader_ПрошивкаСохранена", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таймаут!.
        /// </summary>
        public static string FirmwareLoader_Таймаут {
            get {
                return ResourceManager.GetString("FirmwareLoader_Таймаут", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устройство подключено.
        /// </summary>
        public static string FirmwareLoader_УстройсвоПодключено {
            get {
                return ResourceManager.GetString("FirmwareLoader_УстройсвоПодключено", resourceCulture);
            }
        }
    }
}
