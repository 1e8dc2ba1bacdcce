namespace Welnovel.PeripheryPlugin.Common.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и тому подобного.
    /// </summary>
    // Этот класс был автоматически создан средством StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX и снова запустите ResGen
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.PeripheryPlugin.Common.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Значение должно быть от {0} до {1} .
        /// </summary>
        public static string BasePeripheryMethod_AddMinMaxRule_Значение_должно_быть_от__0__до__1_ {
            get {
                return ResourceManager.GetString("BasePeripheryMethod_AddMinMaxRule_Значение_должно_быть_от__0__до__1_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Incorrect sampler method.
        /// </summary>
        public static string Method_CheckRules_Incorrect_sampler_method {
            get {
                return ResourceManager.GetString("Method_CheckRules_Incorrect_sampler_method", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на неизвестно.
        /// </summary>
        public static string PeripheryDeviceBase_GetVersion_неизвестно {
            get {
                return ResourceManager.GetString("PeripheryDeviceBase_GetVersion_неизвестно", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на [{0}] Виал № {1}.
        /// </summary>
        public static string PeripheryDeviceBase_Log__виала__0_ {
            get {
                return ResourceManager.GetString("PeripheryDeviceBase_Log__виала__0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер виалы.
        /// </summary>
        public static string PeripherySettingsBase_ToString_Номер_виалы {
            get {
                return ResourceManager.GetString("PeripherySettingsBase_ToString_Номер_виалы", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Объём.
        /// </summary>
        public static string PeripherySettingsBase_ToString_Объём {
            get {
                return ResourceManager.GetString("PeripherySettingsBase_ToString_Объём", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} с иглой {1} мм.
        /// </summary>
        public static string Syringes_Init__0__c_иглой__1__мм_ {
            get {
                return ResourceManager.GetString("Syringes_Init__0__c_иглой__1__мм_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 0.5 мкл, шприц.
        /// </summary>
        public static string Syringes_Init__0_5_мкл__шприц {
            get {
                return ResourceManager.GetString("Syringes_Init__0_5_мкл__шприц", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 1.0 мкл, шприц.
        /// </summary>
        public static string Syringes_Init__1_0_мкл__шприц {
            get {
                return ResourceManager.GetString("Syringes_Init__1_0_мкл__шприц", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 10 мкл, узел дозирования.
        /// </summary>
        public static string Syringes_Init__10_мкл__узел_дозирования {
            get {
                return ResourceManager.GetString("Syringes_Init__10_мкл__узел_дозирования", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 10 мкл, шприц.
        /// </summary>
        public static string Syringes_Init__10_мкл__шприц {
            get {
                return ResourceManager.GetString("Syringes_Init__10_мкл__шприц", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 100 мкл, шприц.
        /// </summary>
        public static string Syringes_Init__100_мкл__шприц {
            get {
                return ResourceManager.GetString("Syringes_Init__100_мкл__шприц", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 250 мкл, шприц.
        /// </summary>
        public static string Syringes_Init__250_мкл__шприц {
            get {
                return ResourceManager.GetString("Syringes_Init__250_мкл__шприц", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 5.0 мкл, шприц.
        /// </summary>
        public static string Syringes_Init__5_0_мкл__шприц {
            get {
                return ResourceManager.GetString("Syringes_Init__5_0_мкл__шприц", resourceCulture);
            }
        }
    }
}
