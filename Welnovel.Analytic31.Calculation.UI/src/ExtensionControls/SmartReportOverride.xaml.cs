/*
 * Provides a user control holding smart report settings, a planner flag and content to show, each
 * raising PropertyChanged so bindings refresh, plus a collection filter that hides slave report
 * templates unless the settings ask for them.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Chromatogram.SmartReport.Process;
using Welnovel.Chromatogram.SmartReport.Process.UI;

namespace Welnovel.Analytic31.Calculation.UI.ExtensionControls
{
	public partial class SmartReportOverride : UserControl, INotifyPropertyChanged
	{
		#region Fileds
		  
        private SmartReportSettings _settings;
        private bool _forPlanner;
        private object _contentToShow;
        #endregion


        public SmartReportOverride()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Accepts every item when there are no settings, when SlaveVisible is set, or when the
		/// item is not a ReportTemplate; otherwise rejects templates whose IsSlave is true.
		/// </summary>
		private void TemplateFilter(object sender, FilterEventArgs e)
		{
			e.Accepted = true;
			SmartReportSettings report = Settings;
			if (report == null)
				return;
			if (report.SlaveVisible) //-- показываем подчененные шаблоны
				return;
			var template = e.Item as ReportTemplate;
			if (template == null)
				return;
			e.Accepted = !template.IsSlave;
		}
		#region propertys
		public SmartReportSettings Settings  
		{
			get { return _settings; }
			set
			{
				// Setters notify on every assignment, even when the value is unchanged.
				_settings = value;
				OnPropertyChanged("Settings");
			}
		}

		public bool ForPlanner
		{
			get { return _forPlanner; }
			set
			{
				_forPlanner = value;
				OnPropertyChanged("ForPlanner");
			}
		}

        public object ContentToShow
        {
            get { return _contentToShow; }
            set
            {
                _contentToShow = value;
                OnPropertyChanged("ContentToShow");
            }
        }
        #endregion


		#region INotifyPropertyChanged Members
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Marks the property name argument as not to be localized.
		/// </summary>
		[Localizable(false)]
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
    }

	public enum HistoryType
	{
		Month,
		Month3,
		Year,
		All
	}
}
