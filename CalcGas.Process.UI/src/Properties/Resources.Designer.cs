namespace CalcGas.Process.UI.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("CalcGas.Process.UI.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string SelectFolder
        {
            get { return ResourceManager.GetString("SelectFolder", resourceCulture); }
        }

        public static string SettingsBackgroundProcess
        {
            get { return ResourceManager.GetString("SettingsBackgroundProcess", resourceCulture); }
        }

        public static string SettingsCalculationType
        {
            get { return ResourceManager.GetString("SettingsCalculationType", resourceCulture); }
        }

        public static string SettingsCheck
        {
            get { return ResourceManager.GetString("SettingsCheck", resourceCulture); }
        }

        public static string SettingsChromatogramCount
        {
            get { return ResourceManager.GetString("SettingsChromatogramCount", resourceCulture); }
        }

        public static string SettingsDiagnostic
        {
            get { return ResourceManager.GetString("SettingsDiagnostic", resourceCulture); }
        }

        public static string SettingsFileNameDefault
        {
            get { return ResourceManager.GetString("SettingsFileNameDefault", resourceCulture); }
        }

        public static string SettingsName
        {
            get { return ResourceManager.GetString("SettingsName", resourceCulture); }
        }

        public static string SettingsReportFile
        {
            get { return ResourceManager.GetString("SettingsReportFile", resourceCulture); }
        }

        public static string SettingsReportFolder
        {
            get { return ResourceManager.GetString("SettingsReportFolder", resourceCulture); }
        }

        public static string VariableAnalysisDate
        {
            get { return ResourceManager.GetString("VariableAnalysisDate", resourceCulture); }
        }

        public static string VariableNumber
        {
            get { return ResourceManager.GetString("VariableNumber", resourceCulture); }
        }

        public static string VariableSampleLocation
        {
            get { return ResourceManager.GetString("VariableSampleLocation", resourceCulture); }
        }

        public static string VariableSampleName
        {
            get { return ResourceManager.GetString("VariableSampleName", resourceCulture); }
        }

        public static string VariableUser
        {
            get { return ResourceManager.GetString("VariableUser", resourceCulture); }
        }
    }
}
