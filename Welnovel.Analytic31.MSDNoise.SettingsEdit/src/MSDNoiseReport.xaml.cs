/*
 * Smart-report panel that takes MSDNoiseSettings from its DataContext and owns a chromatogram
 * selector created on first use. When a settings object arrives, it is stored in Settings and the
 * selector is bound again to the first group's chromatograms. On Loaded the selector is pointed at
 * the chromatogram named by View, so View must be assigned before the control loads.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using GuiUtils = Welnovel.Analytic31.CommonClasses.UI.GuiUtils;

namespace Welnovel.Analytic31.MSDNoise.SettingsEdit
{
	/// <summary>
	/// Interaction logic for MSDNoiseReport.xaml
	/// </summary>
	public partial class MSDNoiseReport : UserControl, INotifyPropertyChanged
	{
		private MSDNoiseSettings _settings;
		private ISelectorChromatogram _source;

		/// <summary>
		/// .ctor
		/// </summary>
		public MSDNoiseReport()
		{
			InitializeComponent();
			// A DataContext of any other type is ignored, and the previous Settings stays in
			// place.
			DataContextChanged += (sender, args) =>
			                      {
			                      	if (DataContext is MSDNoiseSettings)
			                      	{
	                                    // Settings is assigned first so that PropertyChanged
	                                    // listeners see the new object; the binding then reads the
	                                    // first entry of GroupsInfo, using the property names
	                                    // Chromatograms and Project.
	                                    Settings = (MSDNoiseSettings) DataContext;
			                      		// при инициализации не прошла загрузка объектов хроматограм, поэтому делаем это по-новой
			                      		Source.BindChromatograms(Settings.GroupsInfo[0], "Chromatograms", "Project");	
			                      	}
			                      };

			Loaded += MSDNoiseReport_Loaded;
		}

		public IAnalytic31View View { get; set; }

		private void MSDNoiseReport_Loaded(object sender, RoutedEventArgs e)
		{
			// Replaces the whole selection with a one-element array holding View's current
			// chromatogram name.
			Source.SelectedChromatogramsId = new[] {View.ChromatogramName};
		}

		public MSDNoiseSettings Settings
		{
			get { return _settings; }
			set
			{
				_settings = value;
				OnPropertyChanged("Settings");
			}
		}

		/// <summary>
		/// Источник хроматограмм
		/// </summary>
		public ISelectorChromatogram Source
		{
			// Created by the builder on first access and then reused, so each DataContext change
			// binds the same selector again.
			get { return _source ?? (_source = BuilderSelectorChromatogram.CreateSelectorChromatogram()); }
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}
}
