namespace Welnovel.Panel.Maintenance.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {}

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Panel.Maintenance.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string MaintenanceOperations_CheckupDescription {
            get {
                return ResourceManager.GetString("MaintenanceOperations_CheckupDescription", resourceCulture);
            }
        }

        public static string MaintenanceOperations_CheckupInstruction {
            get {
                return ResourceManager.GetString("MaintenanceOperations_CheckupInstruction", resourceCulture);
            }
        }

        public static string MaintenanceOperations_ColumnConditioningDescription {
            get {
                return ResourceManager.GetString("MaintenanceOperations_ColumnConditioningDescription", resourceCulture);
            }
        }

        public static string MaintenanceOperations_ColumnConditioningInstruction {
            get {
                return ResourceManager.GetString("MaintenanceOperations_ColumnConditioningInstruction", resourceCulture);
            }
        }

        public static string MaintenanceOperations_DetectorCleaningDescription {
            get {
                return ResourceManager.GetString("MaintenanceOperations_DetectorCleaningDescription", resourceCulture);
            }
        }

        public static string MaintenanceOperations_DetectorCleaningInstruction {
            get {
                return ResourceManager.GetString("MaintenanceOperations_DetectorCleaningInstruction", resourceCulture);
            }
        }

        public static string MaintenanceOperations_DetectorOperationDescription {
            get {
                return ResourceManager.GetString("MaintenanceOperations_DetectorOperationDescription", resourceCulture);
            }
        }

        public static string MaintenanceOperations_DetectorOperationInstruction {
            get {
                return ResourceManager.GetString("MaintenanceOperations_DetectorOperationInstruction", resourceCulture);
            }
        }

        public static string MaintenanceOperations_FiltersRegenirationDescription {
            get {
                return ResourceManager.GetString("MaintenanceOperations_FiltersRegenirationDescription", resourceCulture);
            }
        }

        public static string MaintenanceOperations_FiltersRegenirationInstruction {
            get {
                return ResourceManager.GetString("MaintenanceOperations_FiltersRegenirationInstruction", resourceCulture);
            }
        }

        public static string MaintenanceOperations_GasLinesImpermeabilityDescription {
            get {
                return ResourceManager.GetString("MaintenanceOperations_GasLinesImpermeabilityDescription", resourceCulture);
            }
        }

        public static string MaintenanceOperations_GasLinesImpermeabilityInstruction {
            get {
                return ResourceManager.GetString("MaintenanceOperations_GasLinesImpermeabilityInstruction", resourceCulture);
            }
        }

        public static string MaintenanceOperations_HplcSyringeOperationDescription {
            get {
                return ResourceManager.GetString("MaintenanceOperations_HplcSyringeOperationDescription", resourceCulture);
            }
        }

        public static string MaintenanceOperations_HplcSyringeOperationInstruction__ {
            get {
                return ResourceManager.GetString("MaintenanceOperations_HplcSyringeOperationInstruction__", resourceCulture);
            }
        }

        public static string MaintenanceOperations_InletDescription {
            get {
                return ResourceManager.GetString("MaintenanceOperations_InletDescription", resourceCulture);
            }
        }

        public static string MaintenanceOperations_InletInstruction {
            get {
                return ResourceManager.GetString("MaintenanceOperations_InletInstruction", resourceCulture);
            }
        }

        public static string MaintenanceOperations_InputPressureDescription {
            get {
                return ResourceManager.GetString("MaintenanceOperations_InputPressureDescription", resourceCulture);
            }
        }

        public static string MaintenanceOperations_InputPressureInstruction {
            get {
                return ResourceManager.GetString("MaintenanceOperations_InputPressureInstruction", resourceCulture);
            }
        }

        public static string MaintenanceOperations_LinerCleaningDescription {
            get {
                return ResourceManager.GetString("MaintenanceOperations_LinerCleaningDescription", resourceCulture);
            }
        }

        public static string MaintenanceOperations_LinerCleaningInstruction {
            get {
                return ResourceManager.GetString("MaintenanceOperations_LinerCleaningInstruction", resourceCulture);
            }
        }

        public static string MaintenanceOperations_LinerPackingReplacementDescription {
            get {
                return ResourceManager.GetString("MaintenanceOperations_LinerPackingReplacementDescription", resourceCulture);
            }
        }

        public static string MaintenanceOperations_LinerPackingReplacementInstruction {
            get {
                return ResourceManager.GetString("MaintenanceOperations_LinerPackingReplacementInstruction", resourceCulture);
            }
        }

        public static string MaintenanceOperations_MsdDiagnosticOperationDescription {
            get {
                return ResourceManager.GetString("MaintenanceOperations_MsdDiagnosticOperationDescription", resourceCulture);
            }
        }

        public static string MaintenanceOperations_MsdDiagnosticOperationInstruction {
            get {
                return ResourceManager.GetString("MaintenanceOperations_MsdDiagnosticOperationInstruction", resourceCulture);
            }
        }

        public static string MaintenanceOperations_MsdQuickSetupOperationDescription {
            get {
                return ResourceManager.GetString("MaintenanceOperations_MsdQuickSetupOperationDescription", resourceCulture);
            }
        }

        public static string MaintenanceOperations_MsdQuickSetupOperationInstruction {
            get {
                return ResourceManager.GetString("MaintenanceOperations_MsdQuickSetupOperationInstruction", resourceCulture);
            }
        }

        public static string ParameterOperation__units {
            get {
                return ResourceManager.GetString("ParameterOperation__units", resourceCulture);
            }
        }

        public static string PeripheryPageExternalControl_ReSendMethod {
            get {
                return ResourceManager.GetString("PeripheryPageExternalControl_ReSendMethod", resourceCulture);
            }
        }

        public static string PeripheryPageExternalControl_ReSendMethodOn {
            get {
                return ResourceManager.GetString("PeripheryPageExternalControl_ReSendMethodOn", resourceCulture);
            }
        }

        public static string PeripheryPageExternalControl_Settings {
            get {
                return ResourceManager.GetString("PeripheryPageExternalControl_Settings", resourceCulture);
            }
        }

        public static string PeripheryPageExternalControl_WaitReadyTime {
            get {
                return ResourceManager.GetString("PeripheryPageExternalControl_WaitReadyTime", resourceCulture);
            }
        }

        public static string TimeMaintenanceOperation__units {
            get {
                return ResourceManager.GetString("TimeMaintenanceOperation__units", resourceCulture);
            }
        }
    }
}
