namespace Welnovel.Chromatogram.Air.Process.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX и снова запустите ResGen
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
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Chromatogram.Air.Process.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на µg/m3.
        /// </summary>
        public static string Concentration_microGramMeter3 {
            get {
                return ResourceManager.GetString("Concentration_microGramMeter3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на mg/m3.
        /// </summary>
        public static string Concentration_milliGramMeter3 {
            get {
                return ResourceManager.GetString("Concentration_milliGramMeter3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Единица измерения концентрации.
        /// </summary>
        public static string Extra_CalculationConcentrationUnit {
            get {
                return ResourceManager.GetString("Extra_CalculationConcentrationUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Единица измерения массы базового вещества для калибровки.
        /// </summary>
        public static string Extra_CalibrationMassUnit {
            get {
                return ResourceManager.GetString("Extra_CalibrationMassUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Объем концентрата.
        /// </summary>
        public static string Extra_ExtractVolume {
            get {
                return ResourceManager.GetString("Extra_ExtractVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Единица измерения объема концентрата.
        /// </summary>
        public static string Extra_ExtractVolumeUnit {
            get {
                return ResourceManager.GetString("Extra_ExtractVolumeUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Давление.
        /// </summary>
        public static string Extra_Pressure {
            get {
                return ResourceManager.GetString("Extra_Pressure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Объем пробы.
        /// </summary>
        public static string Extra_SampleVolume {
            get {
                return ResourceManager.GetString("Extra_SampleVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Единица измерения объема пробы.
        /// </summary>
        public static string Extra_SampleVolumeUnit {
            get {
                return ResourceManager.GetString("Extra_SampleVolumeUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Давление при отборе пробы.
        /// </summary>
        public static string Extra_SamplingPressure {
            get {
                return ResourceManager.GetString("Extra_SamplingPressure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура при отборе пробы.
        /// </summary>
        public static string Extra_SamplingTemperature {
            get {
                return ResourceManager.GetString("Extra_SamplingTemperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура.
        /// </summary>
        public static string Extra_Temperature {
            get {
                return ResourceManager.GetString("Extra_Temperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Привести к нормальным условиям.
        /// </summary>
        public static string Extra_ToNormalConditions {
            get {
                return ResourceManager.GetString("Extra_ToNormalConditions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на µg.
        /// </summary>
        public static string Mass_microGram {
            get {
                return ResourceManager.GetString("Mass_microGram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на mg.
        /// </summary>
        public static string Mass_milliGram {
            get {
                return ResourceManager.GetString("Mass_milliGram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ng.
        /// </summary>
        public static string Mass_nanoGram {
            get {
                return ResourceManager.GetString("Mass_nanoGram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вычисляет и устанавливает значение разбавления с учетом объемов и соотв. значений температуры и давления..
        /// </summary>
        public static string Plugin_Description {
            get {
                return ResourceManager.GetString("Plugin_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчеты.
        /// </summary>
        public static string Plugin_Group {
            get {
                return ResourceManager.GetString("Plugin_Group", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на /Welnovel.Chromatogram.Air.Process;component/Icons/IconAir.png.
        /// </summary>
        public static string Plugin_Icon {
            get {
                return ResourceManager.GetString("Plugin_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Воздух.
        /// </summary>
        public static string Plugin_Name {
            get {
                return ResourceManager.GetString("Plugin_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на kPa.
        /// </summary>
        public static string Pressure_kiloPascal {
            get {
                return ResourceManager.GetString("Pressure_kiloPascal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на mmHg.
        /// </summary>
        public static string Pressure_millimeterOfMercury {
            get {
                return ResourceManager.GetString("Pressure_millimeterOfMercury", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на °C.
        /// </summary>
        public static string Temperature_Celsius {
            get {
                return ResourceManager.GetString("Temperature_Celsius", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на K.
        /// </summary>
        public static string Temperature_Kelvin {
            get {
                return ResourceManager.GetString("Temperature_Kelvin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на l.
        /// </summary>
        public static string Volume_Liter {
            get {
                return ResourceManager.GetString("Volume_Liter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на m3.
        /// </summary>
        public static string Volume_Meter3 {
            get {
                return ResourceManager.GetString("Volume_Meter3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на µl.
        /// </summary>
        public static string Volume_microLiter {
            get {
                return ResourceManager.GetString("Volume_microLiter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ml.
        /// </summary>
        public static string Volume_milliLiter {
            get {
                return ResourceManager.GetString("Volume_milliLiter", resourceCulture);
            }
        }
    }
}
