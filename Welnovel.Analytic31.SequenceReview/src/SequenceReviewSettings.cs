/*
 * Settings of the sequence review. They tell the host that they apply to chromatograms and belong
 * to the calculation whose Id is SequenceReviewExtension.SequenceReviewExtensionId. They store the
 * last reviewed connection, the plan path and the IsShowSequenceDetail switch that Calculate
 * reads, and they supply two built-in report templates. Each setter raises a change notification
 * with its property name, even when the value is unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.SequenceReview.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.SequenceReview
{
    public class SequenceReviewSettings : BaseSettings, ISmartReportExtensionSettings
    {
        public SequenceReviewSettings()
        {
            // Passes Init every SequenceReviewChromatogramType value together with a converter
            // that renders each value through Enums.ConvertToString.
            Init(a => Enums.ConvertToString((Enum)a), Enum.GetValues(typeof(SequenceReviewChromatogramType)));
        }

        private string _lastReviewedConnection;
        public string LastReviewedConnection
        {
            get
            {
                return _lastReviewedConnection;
            }
            set
            {
                _lastReviewedConnection = value;
                OnPropertyChanged("LastReviewedConnection");
            }
        }

        private string _lastReviewedSequence;
        /// <summary>
        /// Path of the plan XML file that LoadDataForSequence reads; if no file exists there, the
        /// plan-based package list is empty.
        /// </summary>
        public string LastReviewedSequence
        {
            get
            {
                return _lastReviewedSequence;
            }
            set
            {
                _lastReviewedSequence = value;
                OnPropertyChanged("LastReviewedSequence");
            }
        }

        private bool _isShowSequenceDetail;
        /// <summary>
        /// When true, Calculate reviews the plan's chromatograms instead of those loaded for the
        /// groups.
        /// </summary>
        public bool IsShowSequenceDetail
        {
            get
            {
                return _isShowSequenceDetail;
            }
            set
            {
                _isShowSequenceDetail = value;
                OnPropertyChanged("IsShowSequenceDetail");
            }
        }

        public override SettingsType SettingsType
        {
            get { return SettingsType.Chromatogram; }
        }

        public override string IdCalculation
        {
            get { return SequenceReviewExtension.SequenceReviewExtensionId; }
        }

        private IEnumerable<ReportTemplate> _reportTemplates;
        /// <summary>
        /// Built on first read and cached, so the template names keep the culture in effect at that
        /// moment. Only the first template gets the DefaultSettings resource string, and both take
        /// byte[] resources as content.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<ReportTemplate> ReportTemplates
        {
            get
            {
                return _reportTemplates ?? (_reportTemplates = new List<ReportTemplate>
                {
                    new ReportTemplate(Resources.SequenceReviewSettings_ReportTemplates_Последовательность_анализов, Resources.Default) { DefaultSettings = Resources.DefaultSettings},
                    new ReportTemplate(Resources.SequenceReviewSettings_ReportTemplates_Отчёт_с_последовательностью_анализов, Resources.SlaveTableSequenceReview),
                });
            }
        }
    }
}
