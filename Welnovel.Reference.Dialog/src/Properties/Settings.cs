/*
 * Stores the reference editor's per-user choices of which tables, columns and parameter fields are
 * shown, using the ApplicationSettingsBase settings store. Each property reads and writes one
 * named entry in the base class's indexer and casts it to bool or the WPF Visibility enum. Initial
 * values come from the DefaultSettingValue attributes: every Visibility entry starts as Visible
 * and IsUpgradeRequired starts as True. A single synchronized instance is published through
 * Default, so every caller reads and changes the same values.
 */
using System.Configuration;
using System.Windows;

namespace Welnovel.Reference.Dialog.Properties
{
    /// <summary>
    /// User settings of the reference editor: which tables and columns are shown.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the new instance so the base class serializes access to it from
        /// several threads; the static readonly initializer builds it once per application domain.
        /// </summary>
        private static readonly Settings DefaultInstance = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Always returns the same instance, so a change made through one caller is seen by all;
        /// values stay in memory until the base class's Save writes them to the user configuration.
        /// </summary>
        public static Settings Default
        {
            get { return DefaultInstance; }
        }

        /// <summary>
        /// UserScopedSetting makes the value writable at run time and stores it per user; the
        /// default text "True" is converted to bool the first time the value is read.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool IsUpgradeRequired
        {
            // The indexer key must match the property name exactly, because the base class finds
            // the setting by that name; a mismatched key throws SettingsPropertyNotFoundException
            // instead of returning a default.
            get { return (bool)this["IsUpgradeRequired"]; }
            set { this["IsUpgradeRequired"] = value; }
        }

        /// <summary>
        /// The default text is converted to the property type by its type converter, so "Visible"
        /// becomes Visibility.Visible; any enum member name, such as Hidden or Collapsed, would be
        /// accepted here.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ColumnAcentricityCoeffVisibility
        {
            // The cast unboxes the stored value, which is a Visibility because the setting's type
            // is taken from the property's declared type.
            get { return (Visibility)this["ColumnAcentricityCoeffVisibility"]; }
            set { this["ColumnAcentricityCoeffVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ColumnBoilingTemperatureVisibility
        {
            get { return (Visibility)this["ColumnBoilingTemperatureVisibility"]; }
            set { this["ColumnBoilingTemperatureVisibility"] = value; }
        }

        /// <summary>
        /// This key repeats the property name as it stands, without the Visibility suffix the other
        /// column entries carry; renaming the property without the key string breaks the lookup.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ColumnCarbonAtomsNumber
        {
            get { return (Visibility)this["ColumnCarbonAtomsNumber"]; }
            set { this["ColumnCarbonAtomsNumber"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ColumnCriticalPressureVisibility
        {
            get { return (Visibility)this["ColumnCriticalPressureVisibility"]; }
            set { this["ColumnCriticalPressureVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ColumnCriticalTemperatureVisibility
        {
            get { return (Visibility)this["ColumnCriticalTemperatureVisibility"]; }
            set { this["ColumnCriticalTemperatureVisibility"] = value; }
        }

        /// <summary>
        /// Column entries are independent of the Param and Table groups below, so hiding a column
        /// here does not hide the matching parameter field.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ColumnFormulaVisibility
        {
            get { return (Visibility)this["ColumnFormulaVisibility"]; }
            set { this["ColumnFormulaVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ColumnIndexVisibility
        {
            get { return (Visibility)this["ColumnIndexVisibility"]; }
            set { this["ColumnIndexVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ColumnMolarMassVisibility
        {
            get { return (Visibility)this["ColumnMolarMassVisibility"]; }
            set { this["ColumnMolarMassVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ColumnNameVisibility
        {
            get { return (Visibility)this["ColumnNameVisibility"]; }
            set { this["ColumnNameVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ColumnOctaneNumberMotorVisibility
        {
            get { return (Visibility)this["ColumnOctaneNumberMotorVisibility"]; }
            set { this["ColumnOctaneNumberMotorVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ColumnOctaneNumberVisibility
        {
            get { return (Visibility)this["ColumnOctaneNumberVisibility"]; }
            set { this["ColumnOctaneNumberVisibility"] = value; }
        }

        /// <summary>
        /// Like every Visibility entry in this class, the value defaults to Visible, so a user with
        /// no saved settings sees the full layout.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ColumnVapourPressureVisibility
        {
            get { return (Visibility)this["ColumnVapourPressureVisibility"]; }
            set { this["ColumnVapourPressureVisibility"] = value; }
        }

        /// <summary>
        /// One setting for the whole extras table, separate from the per-column entries above.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ExtrasTableVisibility
        {
            get { return (Visibility)this["ExtrasTableVisibility"]; }
            set { this["ExtrasTableVisibility"] = value; }
        }

        /// <summary>
        /// The Param group runs through ParamVapourPressureVisibility; each entry holds one
        /// Visibility value on its own, with no check linking it to its Column counterpart.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ParamAcentricityFactorVisibility
        {
            get { return (Visibility)this["ParamAcentricityFactorVisibility"]; }
            set { this["ParamAcentricityFactorVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ParamBoilingTemperatureVisibility
        {
            get { return (Visibility)this["ParamBoilingTemperatureVisibility"]; }
            set { this["ParamBoilingTemperatureVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ParamCarbonAtomsNumberVisibility
        {
            get { return (Visibility)this["ParamCarbonAtomsNumberVisibility"]; }
            set { this["ParamCarbonAtomsNumberVisibility"] = value; }
        }

        /// <summary>
        /// The key string is spelled the same as the property name, and both must change together.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ParamChamicalTextVisibility
        {
            get { return (Visibility)this["ParamChamicalTextVisibility"]; }
            set { this["ParamChamicalTextVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ParamCriticalPressureVisibility
        {
            get { return (Visibility)this["ParamCriticalPressureVisibility"]; }
            set { this["ParamCriticalPressureVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ParamCriticalTemperatureVisibility
        {
            get { return (Visibility)this["ParamCriticalTemperatureVisibility"]; }
            set { this["ParamCriticalTemperatureVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ParamIndexVisibility
        {
            get { return (Visibility)this["ParamIndexVisibility"]; }
            set { this["ParamIndexVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ParamMolarMassVisibility
        {
            get { return (Visibility)this["ParamMolarMassVisibility"]; }
            set { this["ParamMolarMassVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ParamOctaneNumberMotorVisibility
        {
            get { return (Visibility)this["ParamOctaneNumberMotorVisibility"]; }
            set { this["ParamOctaneNumberMotorVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ParamOctaneNumberVisibility
        {
            get { return (Visibility)this["ParamOctaneNumberVisibility"]; }
            set { this["ParamOctaneNumberVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ParamSynonymsVisibility
        {
            get { return (Visibility)this["ParamSynonymsVisibility"]; }
            set { this["ParamSynonymsVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility ParamVapourPressureVisibility
        {
            get { return (Visibility)this["ParamVapourPressureVisibility"]; }
            set { this["ParamVapourPressureVisibility"] = value; }
        }

        /// <summary>
        /// The Table group holds one Visibility value per table; as with the other groups, nothing
        /// keeps these entries consistent with one another.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility TableAbsoluteDensityVisibility
        {
            get { return (Visibility)this["TableAbsoluteDensityVisibility"]; }
            set { this["TableAbsoluteDensityVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility TableAddFactorVisibility
        {
            get { return (Visibility)this["TableAddFactorVisibility"]; }
            set { this["TableAddFactorVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility TableCompressFactorVisibility
        {
            get { return (Visibility)this["TableCompressFactorVisibility"]; }
            set { this["TableCompressFactorVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility TableFugacityVisibility
        {
            get { return (Visibility)this["TableFugacityVisibility"]; }
            set { this["TableFugacityVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility TableHighCombastionHeatVisibility
        {
            get { return (Visibility)this["TableHighCombastionHeatVisibility"]; }
            set { this["TableHighCombastionHeatVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility TableLowCombastionHeatVisibility
        {
            get { return (Visibility)this["TableLowCombastionHeatVisibility"]; }
            set { this["TableLowCombastionHeatVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility TableSensivityVisibility
        {
            get { return (Visibility)this["TableSensivityVisibility"]; }
            set { this["TableSensivityVisibility"] = value; }
        }

        /// <summary>
        /// Last of the user-scoped entries; a new setting needs both attributes and a key equal to
        /// its property name, or it cannot be found or saved.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Visible")]
        public Visibility TemperaturesToPressuresVisibility
        {
            get { return (Visibility)this["TemperaturesToPressuresVisibility"]; }
            // Assigning through the indexer first raises the base class's SettingChanging event,
            // which can cancel the change, and then raises PropertyChanged with the setting name,
            // so bindings to these properties update.
            set { this["TemperaturesToPressuresVisibility"] = value; }
        }
    }
}
