namespace CalcPhthalides.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CalcPhthalides.Properties.Resources", typeof(Resources).Assembly);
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
        
        public static string CalcPhthalides__components_Бензойная_кислота {
            get {
                return ResourceManager.GetString("CalcPhthalides__components_Бензойная_кислота", resourceCulture);
            }
        }
        
        public static string CalcPhthalides__components_Малеиновый_ангидрид {
            get {
                return ResourceManager.GetString("CalcPhthalides__components_Малеиновый_ангидрид", resourceCulture);
            }
        }
        
        public static string CalcPhthalides__components_Орто_ксилол {
            get {
                return ResourceManager.GetString("CalcPhthalides__components_Орто_ксилол", resourceCulture);
            }
        }
        
        public static string CalcPhthalides__components_Ортотолуиловый_альдегид {
            get {
                return ResourceManager.GetString("CalcPhthalides__components_Ортотолуиловый_альдегид", resourceCulture);
            }
        }
        
        public static string CalcPhthalides__components_Фталевый_ангидрид {
            get {
                return ResourceManager.GetString("CalcPhthalides__components_Фталевый_ангидрид", resourceCulture);
            }
        }
        
        public static string CalcPhthalides__components_Фталид {
            get {
                return ResourceManager.GetString("CalcPhthalides__components_Фталид", resourceCulture);
            }
        }
        
        public static string CalcPhthalides__components_Цитраконовый_ангидрид {
            get {
                return ResourceManager.GetString("CalcPhthalides__components_Цитраконовый_ангидрид", resourceCulture);
            }
        }
        
        public static string CalcPhthalides_Init_Количество {
            get {
                return ResourceManager.GetString("CalcPhthalides_Init_Количество", resourceCulture);
            }
        }
        
        public static string CalcPhthalides_Init_Масса {
            get {
                return ResourceManager.GetString("CalcPhthalides_Init_Масса", resourceCulture);
            }
        }
        
        public static string CalcPhthalides_Init_Массовая_концентрация_внутреннего_стандарта {
            get {
                return ResourceManager.GetString("CalcPhthalides_Init_Массовая_концентрация_внутреннего_стандарта", resourceCulture);
            }
        }
        
        public static string CalcPhthalides_Init_Мольная_доля {
            get {
                return ResourceManager.GetString("CalcPhthalides_Init_Мольная_доля", resourceCulture);
            }
        }
        
        public static string CalcPhthalides_Init_Объём_раствора_внутреннего_стандарта {
            get {
                return ResourceManager.GetString("CalcPhthalides_Init_Объём_раствора_внутреннего_стандарта", resourceCulture);
            }
        }
        
        public static string CalcPhthalides_Init_Сумма_оксидов_углерода {
            get {
                return ResourceManager.GetString("CalcPhthalides_Init_Сумма_оксидов_углерода", resourceCulture);
            }
        }
        
        public static string CalcPhthalides_Run_Не_задано_давление_окружающей_среды {
            get {
                return ResourceManager.GetString("CalcPhthalides_Run_Не_задано_давление_окружающей_среды", resourceCulture);
            }
        }
        
        public static string CalcPhthalides_Run_Не_найден_внутренний_стандарт {
            get {
                return ResourceManager.GetString("CalcPhthalides_Run_Не_найден_внутренний_стандарт", resourceCulture);
            }
        }
        
        public static string CalcPhthalides_Run_Не_найден_компонент {
            get {
                return ResourceManager.GetString("CalcPhthalides_Run_Не_найден_компонент", resourceCulture);
            }
        }
        
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        public static string Plugin_Icon {
            get {
                return ResourceManager.GetString("Plugin_Icon", resourceCulture);
            }
        }
        
        public static string ProcessGroup {
            get {
                return ResourceManager.GetString("ProcessGroup", resourceCulture);
            }
        }
        
        public static string ProcessName {
            get {
                return ResourceManager.GetString("ProcessName", resourceCulture);
            }
        }
        
        public static string ReportNameSlave {
            get {
                return ResourceManager.GetString("ReportNameSlave", resourceCulture);
            }
        }
        
        public static byte[] ReportTemplate {
            get {
                object obj = ResourceManager.GetObject("ReportTemplate", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] SlavePhthalides {
            get {
                object obj = ResourceManager.GetObject("SlavePhthalides", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
