#pragma warning disable 1591

namespace Welnovel.Analytic31.ExportMiddleToEnergy.SettingsEdit.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс был автоматически создан средством "StronglyTypedResourceBuilder"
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
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Analytic31.ExportMiddleToEnergy.SettingsEdit.Properties.Resources", typeof(Resources).Assembly);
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
        
        public static string Energy_Run_NoSelectedEquipment {
            get {
                return ResourceManager.GetString("Energy_Run_NoSelectedEquipment", resourceCulture);
            }
        }
        
        public static string EnergyProcess_DatabaseNotFound {
            get {
                return ResourceManager.GetString("EnergyProcess_DatabaseNotFound", resourceCulture);
            }
        }
        
        public static string EnergyProcess_Description_Добавление_анализа_в_Taldavel_Энергетик {
            get {
                return ResourceManager.GetString("EnergyProcess_Description_Добавление_анализа_в_Taldavel_Энергетик", resourceCulture);
            }
        }
        
        public static string EnergyProcess_Group_Экспорт {
            get {
                return ResourceManager.GetString("EnergyProcess_Group_Экспорт", resourceCulture);
            }
        }
        
        public static string EnergyProcess_Name_Экспорт_в_Энергетик {
            get {
                return ResourceManager.GetString("EnergyProcess_Name_Экспорт_в_Энергетик", resourceCulture);
            }
        }
        
        public static string EnergySettings_AmountGasBubleExtra_Объем_газового_пузырька {
            get {
                return ResourceManager.GetString("EnergySettings_AmountGasBubleExtra_Объем_газового_пузырька", resourceCulture);
            }
        }
        
        public static string EnergySettings_AmountOilExtra_Объем_масла_в_шприце {
            get {
                return ResourceManager.GetString("EnergySettings_AmountOilExtra_Объем_масла_в_шприце", resourceCulture);
            }
        }
        
        public static string EnergySettings_AnalyseDateExtra_Дата_анализа {
            get {
                return ResourceManager.GetString("EnergySettings_AnalyseDateExtra_Дата_анализа", resourceCulture);
            }
        }
        
        public static string EnergySettings_BiggerSizeBubleExtra_Больший___продольный_размер_газового_пузырька {
            get {
                return ResourceManager.GetString("EnergySettings_BiggerSizeBubleExtra_Больший___продольный_размер_газового_пузырька", resourceCulture);
            }
        }
        
        public static string EnergySettings_ChargeInSamplingExtra_Нагрузка {
            get {
                return ResourceManager.GetString("EnergySettings_ChargeInSamplingExtra_Нагрузка", resourceCulture);
            }
        }
        
        public static string EnergySettings_EvolvedGasExtra_Учет_выделившегося_газа {
            get {
                return ResourceManager.GetString("EnergySettings_EvolvedGasExtra_Учет_выделившегося_газа", resourceCulture);
            }
        }
        
        public static string EnergySettings_FactorDecreaseExtra_Факторы_вызывающие_уменьшение_газов {
            get {
                return ResourceManager.GetString("EnergySettings_FactorDecreaseExtra_Факторы_вызывающие_уменьшение_газов", resourceCulture);
            }
        }
        
        public static string EnergySettings_FactorIncreaseExtra_Факторы_вызывающие_увеличение_газов {
            get {
                return ResourceManager.GetString("EnergySettings_FactorIncreaseExtra_Факторы_вызывающие_увеличение_газов", resourceCulture);
            }
        }
        
        public static string EnergySettings_FreeGasExtra_Свободный_газ {
            get {
                return ResourceManager.GetString("EnergySettings_FreeGasExtra_Свободный_газ", resourceCulture);
            }
        }
        
        public static string EnergySettings_LesserSizeBubleExtra_Меньший___поперечный_размер_газового_пузырька {
            get {
                return ResourceManager.GetString("EnergySettings_LesserSizeBubleExtra_Меньший___поперечный_размер_газового_пузырька", resourceCulture);
            }
        }
        
        public static string EnergySettings_ObservationalError_Погрешность_измерений {
            get {
                return ResourceManager.GetString("EnergySettings_ObservationalError_Погрешность_измерений", resourceCulture);
            }
        }
        
        public static string EnergySettings_OilTemperatureExtra_Температура_масла {
            get {
                return ResourceManager.GetString("EnergySettings_OilTemperatureExtra_Температура_масла", resourceCulture);
            }
        }
        
        public static string EnergySettings_OperatorAnalysisExtra_Оператор_анализа {
            get {
                return ResourceManager.GetString("EnergySettings_OperatorAnalysisExtra_Оператор_анализа", resourceCulture);
            }
        }
        
        public static string EnergySettings_PlaceExtra_Подстанция {
            get {
                return ResourceManager.GetString("EnergySettings_PlaceExtra_Подстанция", resourceCulture);
            }
        }
        
        public static string EnergySettings_SamplingDateExtra_Дата_отбора_пробы {
            get {
                return ResourceManager.GetString("EnergySettings_SamplingDateExtra_Дата_отбора_пробы", resourceCulture);
            }
        }
        
        public static string EnergySettings_SamplingOperatorExtra_Оператор {
            get {
                return ResourceManager.GetString("EnergySettings_SamplingOperatorExtra_Оператор", resourceCulture);
            }
        }
        
        public static string EnergySettings_SamplingPlaceExtra_Место_отбора_пробы {
            get {
                return ResourceManager.GetString("EnergySettings_SamplingPlaceExtra_Место_отбора_пробы", resourceCulture);
            }
        }
        
        public static string EnergySettings_SamplingReasonExtra_Причина_отбора_пробы {
            get {
                return ResourceManager.GetString("EnergySettings_SamplingReasonExtra_Причина_отбора_пробы", resourceCulture);
            }
        }
        
        public static string EnergySettings_StationExtra_Предприятие {
            get {
                return ResourceManager.GetString("EnergySettings_StationExtra_Предприятие", resourceCulture);
            }
        }
        
        public static string EnergySettings_TransformerExtra_Трансформатор {
            get {
                return ResourceManager.GetString("EnergySettings_TransformerExtra_Трансформатор", resourceCulture);
            }
        }
        
        public static string EnergySettings_UnitIsPpmExtra_Концентрации_в_ppm_ {
            get {
                return ResourceManager.GetString("EnergySettings_UnitIsPpmExtra_Концентрации_в_ppm_", resourceCulture);
            }
        }
        
        public static string Ui_AccountingReleasedGas {
            get {
                return ResourceManager.GetString("Ui_AccountingReleasedGas", resourceCulture);
            }
        }
        
        public static string Ui_Chromatograms {
            get {
                return ResourceManager.GetString("Ui_Chromatograms", resourceCulture);
            }
        }
        
        public static string Ui_ConcentrationUnit {
            get {
                return ResourceManager.GetString("Ui_ConcentrationUnit", resourceCulture);
            }
        }
        
        public static string Ui_DecreaseFactors {
            get {
                return ResourceManager.GetString("Ui_DecreaseFactors", resourceCulture);
            }
        }
        
        public static string Ui_Equipment {
            get {
                return ResourceManager.GetString("Ui_Equipment", resourceCulture);
            }
        }
        
        public static string Ui_IncreaseFactors {
            get {
                return ResourceManager.GetString("Ui_IncreaseFactors", resourceCulture);
            }
        }
        
        public static string Ui_Settings {
            get {
                return ResourceManager.GetString("Ui_Settings", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
