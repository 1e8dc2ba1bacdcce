namespace Welnovel.Chromatogram.Checkup.Process.UI.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    public sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Visible")]
        public global::System.Windows.Visibility ColumnCalculateVisibility {
            get {
                return ((global::System.Windows.Visibility)(this["ColumnCalculateVisibility"]));
            }
            set {
                this["ColumnCalculateVisibility"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Visible")]
        public global::System.Windows.Visibility ColumnDateVisibility {
            get {
                return ((global::System.Windows.Visibility)(this["ColumnDateVisibility"]));
            }
            set {
                this["ColumnDateVisibility"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Visible")]
        public global::System.Windows.Visibility ColumnCommentVisibility {
            get {
                return ((global::System.Windows.Visibility)(this["ColumnCommentVisibility"]));
            }
            set {
                this["ColumnCommentVisibility"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Visible")]
        public global::System.Windows.Visibility ColumnColumnVisibility {
            get {
                return ((global::System.Windows.Visibility)(this["ColumnColumnVisibility"]));
            }
            set {
                this["ColumnColumnVisibility"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Visible")]
        public global::System.Windows.Visibility ColumnPurposeVisibility {
            get {
                return ((global::System.Windows.Visibility)(this["ColumnPurposeVisibility"]));
            }
            set {
                this["ColumnPurposeVisibility"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Visible")]
        public global::System.Windows.Visibility ColumnNumberVisibility {
            get {
                return ((global::System.Windows.Visibility)(this["ColumnNumberVisibility"]));
            }
            set {
                this["ColumnNumberVisibility"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Visible")]
        public global::System.Windows.Visibility ColumnUserVisibility {
            get {
                return ((global::System.Windows.Visibility)(this["ColumnUserVisibility"]));
            }
            set {
                this["ColumnUserVisibility"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Visible")]
        public global::System.Windows.Visibility ColumnVolumeVisibility {
            get {
                return ((global::System.Windows.Visibility)(this["ColumnVolumeVisibility"]));
            }
            set {
                this["ColumnVolumeVisibility"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Visible")]
        public global::System.Windows.Visibility ColumnDilutionVisibility {
            get {
                return ((global::System.Windows.Visibility)(this["ColumnDilutionVisibility"]));
            }
            set {
                this["ColumnDilutionVisibility"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Visible")]
        public global::System.Windows.Visibility ColumnSampleNameVisibility {
            get {
                return ((global::System.Windows.Visibility)(this["ColumnSampleNameVisibility"]));
            }
            set {
                this["ColumnSampleNameVisibility"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int TabControlSelectedIndex {
            get {
                return ((int)(this["TabControlSelectedIndex"]));
            }
            set {
                this["TabControlSelectedIndex"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ChromatogramsForCalcStorage {
            get {
                return ((string)(this["ChromatogramsForCalcStorage"]));
            }
            set {
                this["ChromatogramsForCalcStorage"] = value;
            }
        }
    }
}
