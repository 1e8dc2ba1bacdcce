/*
 * Settings for the calibration control calculation: the check type and its normative value, plus
 * the settings type, calculation id and report template that tie these settings to the extension.
 * The normative starts at 1, and the check type defaults to Rsd, the first ControlType member.
 * ResourceEnumConverter shows ControlType values as localized text looked up by resource key, and
 * falls back to the standard enum text when no resource is found.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.CalibrationControl.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using Welnovel.Controls.Common.UserControls;
using ReportTemplate = Welnovel.Chromatogram.Model.ReportTemplate;

namespace Welnovel.Analytic31.CalibrationControl
{
    /// <summary>
    /// Настройки выборки хроматограмм для расширения "Контроль градуировочных зависимостей"
    /// </summary>
    [InfoGroup(Group1, IsExpanded = true)]
    public class CalibrationControlSettings : BaseSettings, ISmartReportExtensionSettings
    {
        /// <summary>
        /// Локализованное имя сгруппированной секции
        /// </summary>
        public const string Group1 = "Group1ResourceKey";

        /// <summary>
        /// Backing field for ControlNormative; the constructor sets it to 1, which is the value
        /// GetResult compares against unless the user changes it.
        /// </summary>
        private double _controlNormative;

        public CalibrationControlSettings()
        {
            _controlNormative = 1;
            // Init receives a converter that turns each enum value into display text, together
            // with the values of CalibrationControlChromatogramType, whose only member is Calc.
            Init(a => Enums.ConvertToString((Enum)a), Enum.GetValues(typeof(CalibrationControlChromatogramType)));
        }

        #region CalibrationControlSettings - биндинг

        /// <summary>
        /// Тип контроля
        /// </summary>
        [InfoProperty(typeof(Resources), Group1)]
        public ControlType ControlTypeEnum { get; set; }

        /// <summary>
        /// Норматив
        /// </summary>
        [InfoProperty(typeof(Resources), Group1)]
        public double ControlNormative { get { return _controlNormative; } set { _controlNormative = value; } }

        #endregion

        #region Переопределение
        /// <summary>
        /// Получить тип настройки
        /// </summary>
        public override SettingsType SettingsType
        {
            get { return SettingsType.Calibration; }
        }
        /// <summary>
        /// Получить идентификатор получения
        /// </summary>
        public override string IdCalculation
        {
            get { return CalibrationControlExtension.CalibrationControlExtensionId; }
        }

        /// <summary>
        /// Created on first read and cached, so every later read returns the same single-template
        /// array.
        /// </summary>
        private IEnumerable<ReportTemplate> _reportTemplates;
        [Browsable(false)]
        public IEnumerable<ReportTemplate> ReportTemplates
        {
            get
            {
                return _reportTemplates ?? (_reportTemplates = new[]
					{
						new ReportTemplate(Resources.CalibrationControlSettings_ReportTemplates_Отчёт_по_контролю_градуировки, Resources.Default)
					});
            }
        }
        #endregion
    }

    /// <summary>
    /// Тип хроматограммы
    /// </summary>
    public enum CalibrationControlChromatogramType
    {
        /// <summary>
        /// Расчетная
        /// </summary>
        Calc
    }

    /// <summary>Тип контроля
    /// 
    /// </summary>
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum ControlType
    {
        /// <summary>
        /// RSD
        /// </summary>
        Rsd,
        /// <summary>
        /// R2
        /// </summary>
        R2,
        /// <summary>
        /// Точность
        /// </summary>
        Accuracy
    }

    /// <summary>
    /// Looks up display text for an enum value under the resource key TypeName_Value; for example,
    /// ControlType.R2 uses the key ControlType_R2, the same naming as the ControlType resources
    /// used in GetMessage.
    /// </summary>
    internal class ResourceEnumConverter : EnumConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            string result = string.Empty;

            // Only enum-to-string conversion is localized; a missing resource (null or empty) and
            // every other conversion fall back to the standard EnumConverter.
            if (value is Enum && destinationType == typeof(string))
                result = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value), culture);

            if (!string.IsNullOrEmpty(result)) return result;

            return base.ConvertTo(context, culture, value, destinationType);
        }


        /// <summary>
        /// The enum type is passed on to EnumConverter, which the fallback conversion depends on.
        /// </summary>
        public ResourceEnumConverter(Type type) : base(type)
        {
        }
    }

}
