/*
 * Code-behind for the MSD report settings control. It exposes a ReportSettings dependency
 * property, default null, that holds the view-model settings object for XAML bindings.
 */
using System.ComponentModel;
using System.Windows;

namespace Welnovel.Analytic31.ViewModel.UserControls.SmartReport
{
  /// <summary>
  /// Логика взаимодействия для MSDReportSettings.xaml
  /// </summary>
  public partial class MSDReportSettings
  {
    /// <summary>
    /// The CLR wrapper below reads and writes only through GetValue and SetValue, so bindings and
    /// code see the same value.
    /// </summary>
    [Localizable(false)]
    public static readonly DependencyProperty ReportSettingsProperty = DependencyProperty.Register("ReportSettings", typeof(Classes.MSDReportSettings), typeof(MSDReportSettings), new PropertyMetadata(null)); 

    public MSDReportSettings()
    {
      InitializeComponent();
    }

    public Classes.MSDReportSettings ReportSettings
    {
      get { return (Classes.MSDReportSettings)GetValue(ReportSettingsProperty); }
      set { SetValue(ReportSettingsProperty, value); }
    }
  }
}
