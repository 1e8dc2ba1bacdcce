/*
 * Holds the user-editable inputs of the ASTM D2425 calculation: time windows and masses for the
 * aromatic and saturate fractions, plus the report templates. Each setter stores its value and
 * raises OnPropertyChanged with the property name. PlannerCalc reads the times as scan window
 * bounds and the masses as the totals each fraction's Omega values are scaled to.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Welnovel.Analytic31.ASTMD2425.Properties;
using Welnovel.Analytic31.Calculation;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.ASTMD2425
{
    public class ASTMD2425Settings : BaseSettings, ISmartReportExtensionSettings
    {
        private double _aromaticStartTime;
        private double _aromaticEndTime;
        private double _aromaticMass;
        private double _saturationStartTime;
        private double _saturationEndTime;
        private double _saturationMass;
        public ASTMD2425Settings()
        {
            // Init receives every value of ASTMD2425ChromatogramType, each converted to a string
            // by ConvertToString; PlannerCalc reads GroupsInfo[0] as the aromatic and
            // GroupsInfo[1] as the saturate chromatogram.
            Init(a=> ((Enum) a).ConvertToString(), Enum.GetValues(typeof(ASTMD2425ChromatogramType)));
        }

        /// <summary>
        /// Start of the aromatic scan window, narrowed to float when passed to GetMidScan.
        /// </summary>
        public double AromaticStartTime
        {
            get
            {
                return _aromaticStartTime;
            }
            set
            {
                _aromaticStartTime = value;
                OnPropertyChanged("AromaticStartTime");
            }
        }
        public double AromaticEndTime
        {
            get
            {
                return _aromaticEndTime;
            }
            set
            {
                _aromaticEndTime = value;
                OnPropertyChanged("AromaticEndTime");
            }
        }

        /// <summary>
        /// Passed as mult to CalcComponents, so the Omega values of the aromatic components add up
        /// to this number.
        /// </summary>
        public double AromaticMass
        {
            get
            {
                return _aromaticMass;
            }
            set
            {
                _aromaticMass = value;
                OnPropertyChanged("AromaticMass");
            }
        }

        public double SaturationStartTime
        {
            get
            {
                return _saturationStartTime;
            }
            set
            {
                _saturationStartTime = value;
                OnPropertyChanged("SaturationStartTime");
            }
        }
        public double SaturationEndTime
        {
            get
            {
                return _saturationEndTime;
            }
            set
            {
                _saturationEndTime = value;
                OnPropertyChanged("SaturationEndTime");
            }
        }
        /// <summary>
        /// Plays the same role as AromaticMass for the saturate components.
        /// </summary>
        public double SaturationMass
        {
            get
            {
                return _saturationMass;
            }
            set
            {
                _saturationMass = value;
                OnPropertyChanged("SaturationMass");
            }
        }

        public override SettingsType SettingsType
        {
            get { return SettingsType.Plainer; }
        }
        /// <summary>
        /// Matches ASTMD2425Extension.Id, linking these settings to that calculation.
        /// </summary>
        public override string IdCalculation
        {
            get { return ASTMD2425Extension.ASTMD2425ExtensionId; }
        }

        private IEnumerable<ReportTemplate> _reportTemplates;
        /// <summary>
        /// Built on first read and cached in _reportTemplates, so every later read returns the same
        /// two templates; Browsable(false) hides it from property browsers.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<ReportTemplate> ReportTemplates
        {
            get
            {
                return _reportTemplates ??
                       (_reportTemplates =
                        new[]
							{
								new ReportTemplate (Resources.ASTMD2425Settings_ReportTemplates_Отчёт_по_ASTM_D2425, Resources.Default) {DefaultSettings = Resources.DefaultSettings},
								new ReportTemplate (@"ASTM D2425", Resources.SlaveASTMD2425)
                            });
            }
        }
    }
}
