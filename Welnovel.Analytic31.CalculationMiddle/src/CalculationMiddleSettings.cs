/*
 * Holds the settings of the averaging calculation: the chromatogram selection set up through Init,
 * the nested CalcMiddleSettings with the averaging options, and the report templates offered for
 * the result. The averaging options are persisted through the string property
 * StoreMiddleFormulaRules, which hands saving and loading to CalcMiddleSettings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.CalculationMiddle.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.CalcMiddle;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CalculationMiddle
{
    [Serializable]
    public class CalculationMiddleSettings : BaseSettings,
                                             ISmartReportExtensionSettings
    {
        public CalculationMiddleSettings()
        {
            // Init receives a delegate returning the selection prompt and LoadOptions.Full as an
            // int, the same load option PlannerCalc requests.
            Init(v => Resources.CalculationMiddleSettings_CalculationMiddleSettings_Выберите_хроматограммы_для_расчёта, (int) LoadOptions.Full);

            // Created here so StoreMiddleFormulaRules can load into it at any time; the private
            // setter keeps it from being swapped out from outside.
            CalcMiddleSettings = new CalcMiddleSettings();
        }

        [Browsable(false)]
        public CalcMiddleSettings CalcMiddleSettings { get; private set; }

        public override string IdCalculation
        {
            get { return CalculationMiddleIDs.CalculationMiddleId; }
        }

        public override SettingsType SettingsType
        {
            get { return SettingsType.GroupsWithoutChannels; }
        }

        /// <summary>
        /// A string view of CalcMiddleSettings: reading serializes the current options, and writing
        /// parses the string into the existing instance rather than creating a new one.
        /// </summary>
        public string StoreMiddleFormulaRules
        {
            get { return SaveToString(); }
            set { LoadFromString(value); }
        }

        string SaveToString()
        {
            return CalcMiddleSettings.SaveToString();
        }

        void LoadFromString(string value)
        {
            CalcMiddleSettings.LoadFromString(value);
        }

        /// <summary>
        /// Соответствие названия всплывающего сообщения и шаблона, по которому строится этот отчёт.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<ReportTemplate> ReportTemplates
        {
            // Built on first access and cached in _reportTemplates, so later reads return the same
            // array; only the standard template carries DefaultSettings.
            get
            {
                return _reportTemplates ?? (_reportTemplates = new[]
                                                                   {
                                                                       new ReportTemplate(Resources.CalculationMiddleSettings_ReportTemplates_Стандартный,
                                                                                          Resources.DefaultMiddle)
                                                                           {
                                                                               DefaultSettings = Resources.DefaultSettings
                                                                           },
                                                                       new ReportTemplate(Resources.CalculationMiddleSettings_ReportTemplates_Результат_расчёта_средних,
                                                                                          Resources.SlaveTablePeakAverage),
                                                                       new ReportTemplate(Resources.CalculationMiddleSettings_ReportTemplates_Детали_расчёта_средних,
                                                                                          Resources.SlaveAverageDetails),
                                                                   }
                    );
            }
        }

        private IEnumerable<ReportTemplate> _reportTemplates;
    }
}
