namespace Welnovel.Panel.Common.Properties {
    /// <summary>
    ///   Класс ресурса со строгим типом для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически created StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Panel.Common.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгим типом.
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
        
        internal static string ConnectionType_Com {
            get {
                return ResourceManager.GetString("ConnectionType_Com", resourceCulture);
            }
        }
        
        internal static string ConnectionType_Tcp {
            get {
                return ResourceManager.GetString("ConnectionType_Tcp", resourceCulture);
            }
        }
        
        internal static string DeviceCategory_AuxGas {
            get {
                return ResourceManager.GetString("DeviceCategory_AuxGas", resourceCulture);
            }
        }
        
        internal static string DeviceCategory_Auxiliary {
            get {
                return ResourceManager.GetString("DeviceCategory_Auxiliary", resourceCulture);
            }
        }
        
        internal static string DeviceCategory_Board {
            get {
                return ResourceManager.GetString("DeviceCategory_Board", resourceCulture);
            }
        }
        
        internal static string DeviceCategory_Channel {
            get {
                return ResourceManager.GetString("DeviceCategory_Channel", resourceCulture);
            }
        }
        
        internal static string DeviceCategory_Chromatograph {
            get {
                return ResourceManager.GetString("DeviceCategory_Chromatograph", resourceCulture);
            }
        }
        
        internal static string DeviceCategory_Column {
            get {
                return ResourceManager.GetString("DeviceCategory_Column", resourceCulture);
            }
        }
        
        internal static string DeviceCategory_Detector {
            get {
                return ResourceManager.GetString("DeviceCategory_Detector", resourceCulture);
            }
        }
        
        internal static string DeviceCategory_ExternalDetector {
            get {
                return ResourceManager.GetString("DeviceCategory_ExternalDetector", resourceCulture);
            }
        }
        
        internal static string DeviceCategory_Gas {
            get {
                return ResourceManager.GetString("DeviceCategory_Gas", resourceCulture);
            }
        }
        
        internal static string DeviceCategory_Inlet {
            get {
                return ResourceManager.GetString("DeviceCategory_Inlet", resourceCulture);
            }
        }
        
        internal static string DeviceCategory_Methanizer {
            get {
                return ResourceManager.GetString("DeviceCategory_Methanizer", resourceCulture);
            }
        }
        
        internal static string DeviceCategory_New {
            get {
                return ResourceManager.GetString("DeviceCategory_New", resourceCulture);
            }
        }
        
        internal static string DeviceCategory_Oven {
            get {
                return ResourceManager.GetString("DeviceCategory_Oven", resourceCulture);
            }
        }
        
        internal static string DeviceCategory_Pump {
            get {
                return ResourceManager.GetString("DeviceCategory_Pump", resourceCulture);
            }
        }
        
        internal static string DeviceCategory_Sampler {
            get {
                return ResourceManager.GetString("DeviceCategory_Sampler", resourceCulture);
            }
        }
        
        internal static string DeviceCategory_SValve {
            get {
                return ResourceManager.GetString("DeviceCategory_SValve", resourceCulture);
            }
        }
        
        internal static string DeviceCategory_Thermostat {
            get {
                return ResourceManager.GetString("DeviceCategory_Thermostat", resourceCulture);
            }
        }
        
        internal static string DeviceCategory_TransferLine {
            get {
                return ResourceManager.GetString("DeviceCategory_TransferLine", resourceCulture);
            }
        }
        
        internal static string DeviceCategory_Valve {
            get {
                return ResourceManager.GetString("DeviceCategory_Valve", resourceCulture);
            }
        }
        
        internal static string DeviceType_Gc {
            get {
                return ResourceManager.GetString("DeviceType_Gc", resourceCulture);
            }
        }
        
        internal static string DeviceType_Lc {
            get {
                return ResourceManager.GetString("DeviceType_Lc", resourceCulture);
            }
        }
        
        internal static string DeviceType_Msd {
            get {
                return ResourceManager.GetString("DeviceType_Msd", resourceCulture);
            }
        }
        
        internal static string DeviceType_Vc {
            get {
                return ResourceManager.GetString("DeviceType_Vc", resourceCulture);
            }
        }
        
        internal static string ModeHelper_Cooling {
            get {
                return ResourceManager.GetString("ModeHelper_Cooling", resourceCulture);
            }
        }
        
        internal static string ModeHelper_Ignition {
            get {
                return ResourceManager.GetString("ModeHelper_Ignition", resourceCulture);
            }
        }
        
        internal static string ModeHelper_MSD {
            get {
                return ResourceManager.GetString("ModeHelper_MSD", resourceCulture);
            }
        }
        
        internal static string ModeHelper_SetModeXml_MethodTransefering {
            get {
                return ResourceManager.GetString("ModeHelper_SetModeXml_MethodTransefering", resourceCulture);
            }
        }
        
        internal static string Off {
            get {
                return ResourceManager.GetString("Off", resourceCulture);
            }
        }
        
        internal static string On {
            get {
                return ResourceManager.GetString("On", resourceCulture);
            }
        }
        
        internal static string Param_Assigned_Validation {
            get {
                return ResourceManager.GetString("Param_Assigned_Validation", resourceCulture);
            }
        }
        
        internal static string ParamId__deviceName {
            get {
                return ResourceManager.GetString("ParamId__deviceName", resourceCulture);
            }
        }
        
        internal static string ParamId__paramName {
            get {
                return ResourceManager.GetString("ParamId__paramName", resourceCulture);
            }
        }
        
        internal static string ParamId_NotSet {
            get {
                return ResourceManager.GetString("ParamId_NotSet", resourceCulture);
            }
        }
        
        internal static string SchedulerType_Auto {
            get {
                return ResourceManager.GetString("SchedulerType_Auto", resourceCulture);
            }
        }
        
        internal static string SchedulerType_New {
            get {
                return ResourceManager.GetString("SchedulerType_New", resourceCulture);
            }
        }
        
        internal static string SchedulerType_Old {
            get {
                return ResourceManager.GetString("SchedulerType_Old", resourceCulture);
            }
        }
    }
}
