/*
 * Hosts the report-settings editor for the current view's chromatogram. A data-context change sets
 * View, rebuilds the content and binds the chromatogram tracker to the new context; tracker
 * changes and Refresh rebuild it again. ShowReport shows a placeholder text when there is no view
 * or package. Otherwise it builds either the smart-report control or the classic report control,
 * depending on UseSmartReport, and enables it per user rights. A converter decides whether the MSD
 * settings are visible.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.Data;
using Welnovel.Analytic31.CommonClasses;
using static Welnovel.Analytic31.CommonClasses.Utils;
using Welnovel.Analytic31.UserControls;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Chromatogram.FReport.Process;
using Welnovel.Chromatogram.FReport.Process.UI;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.SmartReport.Process.UI;

namespace Welnovel.Analytic31.ViewModel.UserControls.SmartReport
{
  /// <summary>
  /// Логика взаимодействия для SmartReport.xaml
  /// </summary>
  public partial class SmartReport : IAnalytic31ViewControl
  {
    private readonly ChromatogramBind _chromatogramBind = new ChromatogramBind();
    private readonly Chromatogram.SmartReport.Process.UI.ProcessUi _smartReport = new Chromatogram.SmartReport.Process.UI.ProcessUi();
    private readonly Chromatogram.Model.Extras _extras = new Chromatogram.Model.Extras();

    public SmartReport()
    {
      InitializeComponent();
      DataContextChanged += SmartReportDataContextChanged;
      _chromatogramBind.Changed += ChromatogramBindChanged;
      // View is still null here, so the placeholder shows until a data context arrives.
      ShowReport();
    }

    private IAnalytic31View View { get; set; }

    private void ChromatogramBindChanged(object value, string path)
    {
      ShowReport();
    }

    private void ShowReport()
    {
      IAnalytic31View view = View;
      if (view == null || view.ChromatogramPackage == null)
      {
        var tb = UserControlClasses.CreateTextBlock(Properties.Resources.SmartReport_ShowReport_Для_отображения_настроек_отчёта_сначала_откройте_хроматограмму, ControlType.MenuItem);
        tb.VerticalAlignment = System.Windows.VerticalAlignment.Top;
        contentControl.Content = tb;
        return;
      }

      var package = view.ChromatogramPackage;
      // The package and project settings are written onto the object PluginData returns before it
      // is passed to either control.
      var data = ProcessesUtils.PluginData;
      data.Package = package;
      data.ProjectSettings = Storage.ProjectSettings;

      var userView = View as IAnalytic31SpecialView;

      Extras extras = null;
      // In middle mode the extras come from the calculation. Otherwise, or when that yields null,
      // they come from the report check on the chromatogram.
      if (userView != null && userView.IsMiddleMode)
        extras = Calculation.Classes.Extensions.GetCalcMiddleReportExtras();

      if (extras == null)
        extras = package == null
        ? new Extras()
        : DataProcess.DataProcessing.CheckReport(package.Chromatogram, false).Extras;

      var control = (Control)(view.UseSmartReport
                    ? _smartReport.GetUserControl2(data, extras, _extras)
                    : ReportProcessUi.GetControl(data, new ReportSettings(extras, data)));

        // Users without the ChangeReportSettings right see the control but cannot edit it.
        contentControl.IsEnabled = ViewModel.Classes.UserRights.Instance.ChangeReportSettings;
        contentControl.Content = control;
    }

    private void SmartReportDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      View = DataContext as IAnalytic31View;
      ShowReport();
      // ShowReport runs before this check, so clearing the data context shows the placeholder;
      // only a non-null context is bound.
      if (DataContext == null) return;
      _chromatogramBind.Bind(DataContext);
    }

    public void Refresh()
    {
      ShowReport();
    }
  }

  public class MSDReportSettingsVisibilityConverter : Welnovel.Controls.Common.MultiValueConverter
  {
    private static MSDReportSettingsVisibilityConverter _instance;

    public static MSDReportSettingsVisibilityConverter Instance
    {
      // Created on first use, without locking.
      get { return _instance ?? (_instance = new MSDReportSettingsVisibilityConverter()); }
    }

    public override object Convert(object[] values,
            System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
    {
      if (!MakeStandartCheck(values, 2))
        return Visibility.Collapsed;

      // Visible only when the first value is true and the second is non-null; a non-bool first
      // value makes the cast throw.
      return (bool)values[0] && values[1] != null ? Visibility.Visible : Visibility.Collapsed;
    }
  }
}
