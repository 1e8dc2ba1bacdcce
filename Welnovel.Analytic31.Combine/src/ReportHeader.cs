/*
 * Builds the report's header section as HTML. Either a plain heading holding the stored title, or
 * a layout read from a JSON settings string and rendered for the user of the package's
 * chromatogram.
 */
using System.Web.Script.Serialization;

using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
  public class ReportHeader
  {
    public const string Id = "ReportHeader";
    public const string ReportHeaderLayout = "ReportHeaderLayout";

    private static string _calcName;

    /// <summary>
    /// The title default is stored under a parameter named after Id, while the locked layout
    /// parameter is edited through the header designer action.
    /// </summary>
    public static CalculationSettings DefaultSettings()
    {
      return new CalculationSettings
      {
        Id = Id,
        Version = 2,
        IsActive = true,
        IsEnabled = true,
        Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>
        {
          new Parameter { Name = ReportHeader.Id, Value = Resources.ReportHeaderTitleDefault},
          new Parameter { Name = ReportHeader.ReportHeaderLayout, IsLock = true, Value = "", Action = ActionId.ReportHeaderDesigner},
        }
      };
    }
    public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
    {
      _calcName = calcName;
      string title = CombineBase.GetValue(settings.Calculations, _calcName, ReportHeader.Id, "");
      string layout = CombineBase.GetValue(settings.Calculations, _calcName, ReportHeaderLayout, "");

      JavaScriptSerializer ser = new JavaScriptSerializer();
      HeaderLayout headerLayout = ser.Deserialize<HeaderLayout>(layout);

      // When no layout object comes back, the title is wrapped in a fixed header div, so an empty
      // title still gives an empty heading.
      string html = headerLayout == null
        ? "<div class=\"header\"><h1>" + title + "</h1></div>"
        : headerLayout.GetHtmlByHeaderLayout(data.Package.Chromatogram.User);

      // Only Html is set, so this section has no Id or name.
      return new ReportSection { Html = html };
    }
  }
}
