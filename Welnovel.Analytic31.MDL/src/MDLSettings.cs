/*
 * Settings object for this calculation. It is tied to the extension's id, applies per project
 * group, and offers two report templates built from embedded resources.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Welnovel.Analytic31.Calculation;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.MDL
{
    public class MDLSettings : BaseSettings, ISmartReportExtensionSettings
    {
        private IEnumerable<ReportTemplate> _reportTemplates;

        public MDLSettings()
        {
            // Hands the base Init a converter built on Enums.ConvertToString together with the
            // values of MDLChromatogramType.
            Init(a => Enums.ConvertToString((Enum)a), new object[] { Enum.GetValues(typeof(MDLChromatogramType)) });
        }

        public override SettingsType SettingsType
        {
            get { return SettingsType.ForProjectGroups; }
        }
        public override string IdCalculation
        {
            get { return MDLExtension.MDLExtensionId; }
        }

        [Browsable(false)]
        public IEnumerable<ReportTemplate> ReportTemplates
        {
            get
            {
                // The array is built on first read and then cached; Browsable(false) keeps the
                // property out of property grids.
                return _reportTemplates ?? (_reportTemplates = new[]
                    {
                        new ReportTemplate(Properties.Resources.MDLSettings_ReportTemplates_Отчёт_по_MDL, Properties.Resources.Default),
                        new ReportTemplate(Properties.Resources.MDLSettings_ReportTemplates_MDL, Properties.Resources.SlaveTablePeakMDL),
                    });
            }
        }

    }
}
