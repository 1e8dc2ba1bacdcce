/*
 * Builds the main window title from a multi-binding array. When values[9] is true, the title is
 * just the name of the active view's selected extension. Otherwise it joins the project name, a
 * method or chromatogram entry, the date, the sample and a read-only note, skipping each part
 * whose value is unset. It ends with " - " and the converter parameter.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Controls.Common;
using GUI = Welnovel.Analytic31.Properties.Resources;

namespace Welnovel.Analytic31
{
  /// <summary>
  /// Формирование заголовка главного окна
  /// </summary>
  public class TitleConverter : MultiValueConverter
  {
    private static TitleConverter _instance;

    /// <summary>
    /// Put before each part after the project; the project part gets an empty string, so the title
    /// opens with the project name.
    /// </summary>
    private const string Delimiter = "       ";

    public static TitleConverter Instance
    {
      get { return _instance ?? (_instance = new TitleConverter()); }
    }

    public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      var builder = new StringBuilder();

      // true.Equals gives false for null, UnsetValue or any non-bool value, so no cast is needed.
      if (true.Equals(values[9]))
      {
        var extension = Extensions.GetExtension(Classes.Analytic31.ViewManager.ActiveView.SelectedExtensionId);
        if (extension == null)
          builder.Append(GUI.TitleConverter_Convert_Неизвестное_расширение);
        else
          builder.Append(extension.Name);
      }
      else
      {
        var provider = values[0] as IProjectProvider;
        if (provider != null)
          builder.Append(string.Format(GUI.TitleConverter_Convert__0_Проект____1__, string.Empty, provider.Name));

        if (values[1] != DependencyProperty.UnsetValue)
        {
          var name = values[5];
          var showChromatogram = true;
          // If values[5] names a method of the project, the method's short name replaces the
          // chromatogram part.
          if (provider != null && name != DependencyProperty.UnsetValue && provider.IsMethod(name as string))
          {
            builder.Append(string.Format(GUI.TitleConverter_Convert__0_Метод___1_, Delimiter, provider.GetShortName(name as string)));
            showChromatogram = false;
          }

          var changed = false;
          // When set, values[6] must be a bool; true fills the {2} slot with "*" right after the
          // chromatogram name.
          if (values[6] != DependencyProperty.UnsetValue)
            changed = (bool)values[6];

          if (showChromatogram)
            builder.Append(string.Format(GUI.TitleConverter_Convert__0_Хроматограмма, Delimiter, values[1], changed ? "*" : string.Empty));
        }

        if (values[2] != DependencyProperty.UnsetValue)
          builder.Append(string.Format(GUI.TitleConverter_Convert__0_Дата___1_, Delimiter, values[2]));

        if (values[3] != DependencyProperty.UnsetValue)
          builder.Append(string.Format(GUI.TitleConverter_Convert__0_Проба____1__, Delimiter, values[3]));

        if (true.Equals(values[8]))
          builder.AppendLine(" (Только чтение)");

        // Always appended last; a null parameter leaves just " - ".
        builder.Append(" - " + (string)parameter);
      }

      return builder.ToString();
    }
  }
}
