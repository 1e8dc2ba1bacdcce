namespace Welnovel.Periphery.AS3DU2.Properties {
    /// <summary>
    ///   Класс ресурса со типизированными методами для перевода строк
    /// </summary>
    // Этот класс был автоматически создан StronglyTypedResourceBuilder,
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить элемент, измените файл ResX и перезапустите ResGen,
    // либо перестройте файл VSResGen.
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Periphery.AS3DU2.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгимly типом.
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
        ///   Ищет локализованную строку, похожую на Система видит объем иголки и отбирает именно это количество + 2 мкл..
        /// </summary>
        public static string AS3DU2AirSyringeSampling_Speed {
            get {
                return ResourceManager.GetString("AS3DU2AirSyringeSampling_Speed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скорость впрыска для промывки воздухом.
        /// </summary>
        public static string AS3DU2AirWashing_Speed {
            get {
                return ResourceManager.GetString("AS3DU2AirWashing_Speed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скорость впрыска..
        /// </summary>
        public static string AS3DU2Injection_Speed {
            get {
                return ResourceManager.GetString("AS3DU2Injection_Speed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скорость впрыска для большого отбора.
        /// </summary>
        public static string AS3DU2InjectionBig_Speed {
            get {
                return ResourceManager.GetString("AS3DU2InjectionBig_Speed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скорость впрыска (bigInjection).
        /// </summary>
        public static string AS3DU2InjectionDouble_Speed {
            get {
                return ResourceManager.GetString("AS3DU2InjectionDouble_Speed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скорость отбора для промывания иголки пробой.
        /// </summary>
        public static string AS3DU2SampleWashing_Speed {
            get {
                return ResourceManager.GetString("AS3DU2SampleWashing_Speed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Объем отбора (дозируется: 1/2 + 2022.5 + 1/2).
        /// </summary>
        public static string AS3DU2Sampling_FillVolume {
            get {
                return ResourceManager.GetString("AS3DU2Sampling_FillVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скорость отбора..
        /// </summary>
        public static string AS3DU2Sampling_Speed {
            get {
                return ResourceManager.GetString("AS3DU2Sampling_Speed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скорость "сэндвичного" отбора..
        /// </summary>
        public static string AS3DU2SamplingSandwich_Speed {
            get {
                return ResourceManager.GetString("AS3DU2SamplingSandwich_Speed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скорость "сэндвичного" отбора с растворителем..
        /// </summary>
        public static string AS3DU2SamplingSandwichWithSolvent_Speed {
            get {
                return ResourceManager.GetString("AS3DU2SamplingSandwichWithSolvent_Speed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скорость "сэндвичного" отбора со стандартом..
        /// </summary>
        public static string AS3DU2SamplingSandwichWithStandart_Speed {
            get {
                return ResourceManager.GetString("AS3DU2SamplingSandwichWithStandart_Speed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скорость отбора для промывания иголки растворителем.
        /// </summary>
        public static string AS3DU2SolventWashing_Speed {
            get {
                return ResourceManager.GetString("AS3DU2SolventWashing_Speed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ожидание оператора...
        /// </summary>
        public static string AS3DUDevice_Execute_WaitingForAS {
            get {
                return ResourceManager.GetString("AS3DUDevice_Execute_WaitingForAS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Канал 0: значение не валидно..
        /// </summary>
        public static string Channel_0_not_ready {
            get {
                return ResourceManager.GetString("Channel_0_not_ready", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Впрыск отменен с остановкой всех механизмов AS....
        /// </summary>
        public static string Message_Injection_cancelled {
            get {
                return ResourceManager.GetString("Message_Injection_cancelled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пробоподготовка 3Du 2.
        /// </summary>
        public static string Plugin_Name {
            get {
                return ResourceManager.GetString("Plugin_Name", resourceCulture);
            }
        }
    }
}
