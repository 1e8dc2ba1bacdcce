using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using Chromatogram = Welnovel.Chromatogram.Model.Chromatogram;

namespace Welnovel.Analytic31.UserControls.SpecialControls
{
  public class ServiceInfoData
  {
    public string VersionText { get; set; }

    public string MSDText { get; set; }

    public ChromatogramPackage Package { get; set; }
  }


  /// <summary>
  /// Interaction logic for ServiceInfo.xaml
  /// </summary>
  public partial class ServiceInfo 
  {
    public ServiceInfo()
    {
      InitializeComponent();
    }

    public ServiceInfoData Data { get; set; }

    public IMSDEmulator MsdEmulator { get; set; }
    
  }


  public class CopyRightConverter : ValueConverter
  {
    /// <summary>
    /// Gives 24-hour time with ten-thousandths of a second, followed by day.month.year.
    /// </summary>
    const string dateFormat = "HH:mm:ss.ffff dd.MM.yyyy";
    private static CopyRightConverter _instance;

    public static CopyRightConverter Instance
    {
      get { return _instance ?? (_instance = new CopyRightConverter()); }
    }

    public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var serviceInfo= value as ServiceInfoData;
      if (serviceInfo == null) return string.Empty;
      var package = serviceInfo.Package;

      // Without a package the result is only a resource text, and the MSD text is not shown.
      if (serviceInfo.Package == null)
      {
        return Resources.CopyRightConverter_Convert_Нет_хроматогарммы;
      }

      var opChroma = package.Chromatogram;

      var copyRight = opChroma.Extras.GetExtraValue<string>("CopyRight", null);

      var sb = new StringBuilder();
      if (copyRight == null)
      {
        sb.AppendLine(Resources.CopyRightConverter_Convert_Данная_хроматограмма_была_записана_в_Аналитике_3_0_61_0_или_ниже);
      }
      else
      {
        sb.AppendLine(copyRight);
        var opStart = opChroma.GetStartTime();
        var opEnd = opChroma.GetEndTime();
        // The duration is the end time minus the start time, placed into the {0} placeholder of
        // the resource format.
        sb.AppendLine(string.Format(Resources.CopyRightConverter_Convert_Длительность_записи__0_, opEnd - opStart));
        sb.AppendLine(opStart.ToString(dateFormat));
        sb.AppendLine(opEnd.ToString(dateFormat));
      }

      sb.AppendLine();
      // After the count comes one line per cached chromatogram, showing its purpose and then its
      // id.
      sb.AppendLine(string.Format(Resources.CopyRightConverter_Convert_Количество_хроматограмм_в_кэше__0_, package.Chromatograms.Count));
      foreach (var chromatogram in package.Chromatograms)
      {
        sb.AppendLine(string.Format("{0} {1}", chromatogram.Purpose.ConvertToString(), chromatogram.GetId()));
      }

      sb.AppendLine();
      // The MSD text closes the report even when it is null, which adds just an empty line.
      sb.AppendLine(serviceInfo.MSDText);
      return sb.ToString();
    }
  }


  public class StringListToString: ValueConverter
  {
    private static StringListToString _instance;

    public static StringListToString Instance
    {
      get { return _instance ?? (_instance = new StringListToString()); }
    }

    public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Each element is followed by a line break, so ["a","b"] gives a, newline, b, newline.
      // Anything that is not a string sequence gives an empty string.
      var list = value as IEnumerable<string>;
      if (list == null) return string.Empty;

      var sb = new StringBuilder();
      foreach (var str in list)
      {
        sb.AppendLine(str);
      }
      return sb.ToString();
    }
  }

  public class GestureToString : ValueConverter
  {
    private static GestureToString _instance;

    public static GestureToString Instance
    {
      get { return _instance ?? (_instance = new GestureToString()); }
    }

    public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var keyGesture = value as System.Windows.Input.KeyGesture;
      if (keyGesture == null) return string.Empty;

      // Uses the installed UI culture, not the culture argument passed to the converter.
      return keyGesture.GetDisplayStringForCulture(System.Globalization.CultureInfo.InstalledUICulture);
    }


  }

  public class CommandToString : ValueConverter
  {
    private static CommandToString _instance;

    public static CommandToString Instance
    {
      get { return _instance ?? (_instance = new CommandToString()); }
    }

    /// <summary>
    /// The second command type is checked first, then the older one, and any other value gets a
    /// fixed literal. A second-type command without a Name shows "Hint1 / Hint2"; an older command
    /// without a Name shows its Hint.
    /// </summary>
    public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var commandV2 = value as Analytic31Command2;
      if (commandV2 == null)
      {
        var commandV1 = value as Analytic31Command;
        if (commandV1 == null) return "неизвестный объект";

        return !string.IsNullOrEmpty(commandV1.Name) ? ToNormal(commandV1.Name) : ToNormal(commandV1.Hint);
      }
      return !string.IsNullOrEmpty(commandV2.Name) ? ToNormal(commandV2.Name) : string.Format("{0} / {1}", ToNormal(commandV2.Hint1), ToNormal(commandV2.Hint2));
    }

    /// <summary>
    /// Drops carriage returns and turns line feeds into spaces, so "A\r\nB" becomes "A B". Null or
    /// empty input is returned as it is.
    /// </summary>
    string ToNormal(string value)
    {
      if (string.IsNullOrEmpty(value)) return value;
      return value.Replace("\r","").Replace("\n"," ");
    }
  }
}
