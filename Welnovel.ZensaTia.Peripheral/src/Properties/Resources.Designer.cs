namespace ZensaTia.Peripheral.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZensaTia.Peripheral.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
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
        ///   Looks up a localized string similar to Injection depth.
        /// </summary>
        internal static string Device_FillConfig_Injection_depth {
            get {
                return ResourceManager.GetString("Device_FillConfig_Injection_depth", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sampling depth.
        /// </summary>
        internal static string Device_FillConfig_Sampling_depth {
            get {
                return ResourceManager.GetString("Device_FillConfig_Sampling_depth", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Solvent depth.
        /// </summary>
        internal static string Device_FillConfig_Solvent_depth {
            get {
                return ResourceManager.GetString("Device_FillConfig_Solvent_depth", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Syringe size.
        /// </summary>
        internal static string Device_FillConfig_Syringe_size {
            get {
                return ResourceManager.GetString("Device_FillConfig_Syringe_size", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Waste depth.
        /// </summary>
        internal static string Device_FillConfig_Waste_depth {
            get {
                return ResourceManager.GetString("Device_FillConfig_Waste_depth", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error: {0}.
        /// </summary>
        internal static string Device_PacketReaded_Error {
            get {
                return ResourceManager.GetString("Device_PacketReaded_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sample preparing.
        /// </summary>
        internal static string Engine_Engine_SamplePreparing {
            get {
                return ResourceManager.GetString("Engine_Engine_SamplePreparing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Interrupted by user.
        /// </summary>
        internal static string Engine_WaitingInterruptedResult_UserInterrupted {
            get {
                return ResourceManager.GetString("Engine_WaitingInterruptedResult_UserInterrupted", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Vial {0} not found.
        /// </summary>
        internal static string Engine_WaitingInterruptedResult_VialNotFound {
            get {
                return ResourceManager.GetString("Engine_WaitingInterruptedResult_VialNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to &lt;SolidColorBrush xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation" Color="Transparent" /&gt;.
        /// </summary>
        internal static string Icon {
            get {
                return ResourceManager.GetString("Icon", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No method selected for vial {0}.
        /// </summary>
        internal static string NotMethodSelected {
            get {
                return ResourceManager.GetString("NotMethodSelected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ZensaTia.
        /// </summary>
        internal static string Plugin_Name {
            get {
                return ResourceManager.GetString("Plugin_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Air volume 1.
        /// </summary>
        internal static string SamplerMode_SamplerMode_AirVolume1 {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_AirVolume1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Air volume 2.
        /// </summary>
        internal static string SamplerMode_SamplerMode_AirVolume2 {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_AirVolume2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Air volume 3.
        /// </summary>
        internal static string SamplerMode_SamplerMode_AirVolume3 {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_AirVolume3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Heat Temperature.
        /// </summary>
        internal static string SamplerMode_SamplerMode_Heat_Temperature {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_Heat_Temperature", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Heat Time.
        /// </summary>
        internal static string SamplerMode_SamplerMode_Heat_Time {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_Heat_Time", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Infix Speed.
        /// </summary>
        internal static string SamplerMode_SamplerMode_Infix_Speed {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_Infix_Speed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Injection Mode.
        /// </summary>
        internal static string SamplerMode_SamplerMode_Injection_Mode {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_Injection_Mode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Injection Speed.
        /// </summary>
        internal static string SamplerMode_SamplerMode_Injection_Speed {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_Injection_Speed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to L2 Volume.
        /// </summary>
        internal static string SamplerMode_SamplerMode_L2_Volume {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_L2_Volume", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to L3 Volume.
        /// </summary>
        internal static string SamplerMode_SamplerMode_L3_Volume {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_L3_Volume", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Post Dwell Time.
        /// </summary>
        internal static string SamplerMode_SamplerMode_Post_Dwell_Time {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_Post_Dwell_Time", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pre Dwell Time.
        /// </summary>
        internal static string SamplerMode_SamplerMode_Pre_Dwell_Time {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_Pre_Dwell_Time", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pump Volume.
        /// </summary>
        internal static string SamplerMode_SamplerMode_Pump_Volume {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_Pump_Volume", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Push Rod Air Volume.
        /// </summary>
        internal static string SamplerMode_SamplerMode_Push_Rod_Air_Volume {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_Push_Rod_Air_Volume", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sample Pumps.
        /// </summary>
        internal static string SamplerMode_SamplerMode_Sample_Pumps {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_Sample_Pumps", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sample Speed.
        /// </summary>
        internal static string SamplerMode_SamplerMode_Sample_Speed {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_Sample_Speed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sample Wash.
        /// </summary>
        internal static string SamplerMode_SamplerMode_Sample_Wash {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_Sample_Wash", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sample Wash Volume.
        /// </summary>
        internal static string SamplerMode_SamplerMode_Sample_Wash_Volume {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_Sample_Wash_Volume", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SolA Post Wash.
        /// </summary>
        internal static string SamplerMode_SamplerMode_SolA_Post_Wash {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_SolA_Post_Wash", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SolA Prev Wash.
        /// </summary>
        internal static string SamplerMode_SamplerMode_SolA_Prev_Wash {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_SolA_Prev_Wash", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SolA Wash Volume.
        /// </summary>
        internal static string SamplerMode_SamplerMode_SolA_Wash_Volume {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_SolA_Wash_Volume", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SolB Post Wash.
        /// </summary>
        internal static string SamplerMode_SamplerMode_SolB_Post_Wash {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_SolB_Post_Wash", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SolB Prev Wash.
        /// </summary>
        internal static string SamplerMode_SamplerMode_SolB_Prev_Wash {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_SolB_Prev_Wash", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SolB Wash Volume.
        /// </summary>
        internal static string SamplerMode_SamplerMode_SolB_Wash_Volume {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_SolB_Wash_Volume", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stir Time.
        /// </summary>
        internal static string SamplerMode_SamplerMode_Stir_Time {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_Stir_Time", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Viscosity Delay.
        /// </summary>
        internal static string SamplerMode_SamplerMode_Viscosity_Delay {
            get {
                return ResourceManager.GetString("SamplerMode_SamplerMode_Viscosity_Delay", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New method.
        /// </summary>
        internal static string SamplerMode__NewMethod {
            get {
                return ResourceManager.GetString("SamplerMode__NewMethod", resourceCulture);
            }
        }
    }
}
