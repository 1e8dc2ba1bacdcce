/*
 * Supplies display text for settings values and the host-facing editor. ParameterValueToString
 * rewrites values only for the SelectReportSections action, turning enums, booleans and
 * newline-separated section keys into text from the Combine resources. CombineSettingsEditor
 * creates one CombineSettingsEditControl on first use and forwards View, RegisterIn and
 * DataValidChanged to it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Calculations;
using Welnovel.Analytic31.Combine.SettingsEdit.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.UserControls.Classes;
using System.Linq;
using CombineResources = Welnovel.Analytic31.Combine.Properties.Resources;

namespace Welnovel.Analytic31.Combine.SettingsEdit
{
    public class ParameterValueToString : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) 
        {
            // Bindings must supply exactly two values, the value and its action name; any other
            // count shows an empty string.
            if (values == null || values.Length != 2)
            {
                return string.Empty;    
            }
            var value = values[0];
            var action = values[1].ToString();
            // Values for other actions pass through unchanged.
            if (action != "SelectReportSections")
            {
                return value;
            }
            return ConvertParameter(value, action);
        }

        private static string ConvertParameter(object value, string action)
        {
            if (value == null)
            {
                return string.Empty;
            }
            var type = value.GetType();
            // Enums map to the resource keyed TypeName_Value, e.g. a Mode enum set to Fast looks
            // up Mode_Fast, which gives null if the key is absent. These checks come before the
            // section branch, so enum and bool values are never split.
            if (value is Enum)
            {
                return CombineResources.ResourceManager.GetString(type.Name + "_" + value);
            }
            if (value is bool && ((bool)value))
            {
                return CombineResources.CommonYes;
            }
            if (value is bool && !((bool)value))
            {
                return CombineResources.CommonNo;
            }
            if (action == "SelectReportSections")
            {
                // Each line is a resource key; lines without non-empty text are dropped and the
                // rest rejoined with newlines, e.g. "A\nB" with only A defined gives A's text. If
                // none survive, the raw value is shown.
                var sar = value.ToString().Split(new[] { '\n' }).Select(CombineResources.ResourceManager.GetString).Where(v => !string.IsNullOrEmpty(v));
                var sarStr = string.Join('\n'.ToString(), sar);
                if (!string.IsNullOrEmpty(sarStr.Replace("\n", "")))
                {
                    return sarStr;
                }
            }
            return value.ToString();
        }

        /// <summary>
        /// The edited value comes back alone in a one-element array, whatever the number of target
        /// types.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => new[] { value };
    }

    /// <summary>
    /// Редактор установок расчета c использованием визуальных элементов - контроллов
    /// </summary>
    public class CombineSettingsEditor : IExtensionSettingsEditor, IExtensionPlannerSettingsEditor
    {
        private CombineSettingsEditControl _settingsEditControl;

        public void Refresh() { }

        /// <summary>
        /// Элемент контроля, используемый для редактирования установок.
        /// </summary>
        public CombineSettingsEditControl SettingsEditControl => _settingsEditControl ?? (_settingsEditControl = CreateSettingsEdit());

        private CombineSettingsEditControl CreateSettingsEdit()
        {
            var control = new CombineSettingsEditControl();
            // The control's validity event is re-raised here, so hosts subscribe on the editor.
            control.DataValidChanged += valid => DataValidChanged?.Invoke(valid);
            return control;
        }

        /// <summary>
        /// Идентификатор расчета. 
        /// </summary>
        public string IdCalculation => "Welnovel.Analytic31.Combine";

        /// <summary>
        /// Интерфейс хост приложения для работы с проектами.
        /// Используется для определения каких хроматограм принадлежат настрйоки расчетов
        /// </summary>
        public IAnalytic31View View
        {
            // Reading or setting View creates the control if needed.
            get { return SettingsEditControl.View; }
            set { SettingsEditControl.View = value; }
        }

        /// <summary>
        /// Получение элемента управления для редакции установок.
        /// </summary>
        public object GetSettingsEditControl() => SettingsEditControl;

        public event Action<bool> DataValidChanged;

        /// <summary>
        /// Регистрация оперативных данных в хранилище. В этом методе проводятся
        /// операции по сохранению/извлечению неявных данных.
        /// </summary>
        public void RegisterIn(UniversalStorage storage)
        {
            SettingsEditControl.RegisterIn(storage);
        }

        /// <summary>
        /// Получение элемента управления для реадктирования установок планировщика
        /// </summary>
        public object GetPlannerSettingsEditControl()
        {
            // Each call returns a new planner control; nothing is cached.
            return new CombineSettingsUc();
        }
    }
}
