/*
 * Setup panel for quality-analysis settings. Assigning Settings stores it and at once hands its
 * integration part and triangle part to two child setup controls declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.SearchResult.Settings;

namespace Welnovel.Analytic31.UserControls.SetupControls
{
	/// <summary>
	/// Логика взаимодействия для QualityAnalyseSetup.xaml
	/// </summary>
	public partial class QualityAnalyseSetup : UserControl
	{
		private QualityAnalyseSettings _settings;

		public QualityAnalyseSetup()
		{
			InitializeComponent();
		}

		public QualityAnalyseSettings Settings
		{
			get
			{
				return _settings;
			}
			set
			{
				_settings = value;
				ApplySettingsToChildControl();
			}
		}

		private void ApplySettingsToChildControl()
		{
			QualityAnalyseSettings settings = _settings;

			// Settings must not be null, because the setter reads it straight away here.
			peakSearchSetup.Settings = settings.IntegrationSettings;
			impruvedTriangle.Settings = settings.TriangleSettings;
		}
	}
}
