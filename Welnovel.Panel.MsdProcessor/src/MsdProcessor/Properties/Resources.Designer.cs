namespace Welnovel.Panel.MsdProcessor.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан средством "StronglyTypedResourceBuilder"
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX и перезапустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Panel.MsdProcessor.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Перегрузка по току умножителя!.
        /// </summary>
        internal static string DynodeOvercurrent {
            get {
                return ResourceManager.GetString("DynodeOvercurrent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на насосе.
        /// </summary>
        internal static string ForelinePumpOilUse_Action {
            get {
                return ResourceManager.GetString("ForelinePumpOilUse_Action", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ресурс масла насоса.
        /// </summary>
        internal static string ForelinePumpOilUse_Name {
            get {
                return ResourceManager.GetString("ForelinePumpOilUse_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ч.
        /// </summary>
        internal static string MsdCountersUnits_HoursUnit {
            get {
                return ResourceManager.GetString("MsdCountersUnits_HoursUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на мес.
        /// </summary>
        internal static string MsdCountersUnits_MonthsUnit {
            get {
                return ResourceManager.GetString("MsdCountersUnits_MonthsUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перегрев умножителя!.
        /// </summary>
        internal static string MultiplierOverheating {
            get {
                return ResourceManager.GetString("MultiplierOverheating", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на насос.
        /// </summary>
        internal static string OilFreeForelinePumpAge_Action {
            get {
                return ResourceManager.GetString("OilFreeForelinePumpAge_Action", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ресурс форвакуумного насоса.
        /// </summary>
        internal static string OilFreeForelinePumpAge_Name {
            get {
                return ResourceManager.GetString("OilFreeForelinePumpAge_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на мотор вакуумного насоса.
        /// </summary>
        internal static string TurboPumpBearingUse_Action {
            get {
                return ResourceManager.GetString("TurboPumpBearingUse_Action", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ресурс мотора турбомолекулярного насоса.
        /// </summary>
        internal static string TurboPumpBearingUse_Name {
            get {
                return ResourceManager.GetString("TurboPumpBearingUse_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на насосе.
        /// </summary>
        internal static string TurboPumpOilCartridgeUse_Action {
            get {
                return ResourceManager.GetString("TurboPumpOilCartridgeUse_Action", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ресурс маслосъемника насоса.
        /// </summary>
        internal static string TurboPumpOilCartridgeUse_Name {
            get {
                return ResourceManager.GetString("TurboPumpOilCartridgeUse_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на в диффузионном насосе.
        /// </summary>
        internal static string VacuumFluidOfDiffusionPumpAge_Action {
            get {
                return ResourceManager.GetString("VacuumFluidOfDiffusionPumpAge_Action", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ресурс забора вакуумного масла.
        /// </summary>
        internal static string VacuumFluidOfDiffusionPumpAge_Name {
            get {
                return ResourceManager.GetString("VacuumFluidOfDiffusionPumpAge_Name", resourceCulture);
            }
        }
    }
}
