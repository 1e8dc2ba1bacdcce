/*
 * Sets the culture the application formats and displays values with. SetByRegistry reads a
 * language code from the machine registry and picks a culture from it, falling back to the current
 * thread culture. SetCulture copies that culture if it is read-only, then changes its infinity and
 * NaN symbols. It assigns the culture to the thread and writes it into the private fields of the
 * matching WPF XmlLanguage. It then makes that language the default Language of every
 * FrameworkElement, so bindings format numbers with the changed symbols.
 */
#region using

using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using Microsoft.Win32;

#endregion

namespace Welnovel.Msd.Tuner.Helpers
{
  internal static class AnalyticCulture
  {
    /// <summary>
    /// Writes a private instance field by reflection and silently does nothing when the runtime
    /// type has no such field.
    /// </summary>
    private static void SetField(object instance, string field, object value)
    {
      var info = instance.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.SetField | BindingFlags.ExactBinding);
      if (info == null) {
        return;
      }
      info.SetValue(instance, value);
    }

    private static void SetCulture(CultureInfo culture = null)
    {
      if (culture == null) {
        culture = Thread.CurrentThread.CurrentCulture;
      }
      // Cultures from CultureInfo.GetCultureInfo are read-only, so their NumberFormat can only be
      // changed on a clone.
      if (culture.IsReadOnly) {
        culture = (CultureInfo)culture.Clone();
      }

      culture.NumberFormat.NegativeInfinitySymbol = "-\u221E";
      culture.NumberFormat.PositiveInfinitySymbol = "\u221E";
      culture.NumberFormat.NaNSymbol = "?";

      Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = culture;

      var xmlLanguage = XmlLanguage.GetLanguage(culture.Name);
      SetField(xmlLanguage, "_specificCulture", culture);
      SetField(xmlLanguage, "_equivalentCulture", culture);
      SetField(xmlLanguage, "_compatibleCulture", culture);

      // WPF throws if metadata for the same type is overridden twice, so this may run only once
      // per process.
      FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(xmlLanguage));
    }

    public static void SetByRegistry()
    {
      object language = null;
      using (var hklm = Registry.LocalMachine) {
        using (var key = hklm.OpenSubKey(@"Software\Welnovel\Panels")) {
          if (key != null) {
            language = key.GetValue("Language");
          }
        }
      }

      // The match ignores case, so "ENG" and "eng" both select en-US. A missing key, a missing
      // value or an unknown code falls to the default case.
      switch ((language ?? string.Empty).ToString().ToLower()) {
        case "eng":
          SetCulture(CultureInfo.GetCultureInfo("en-US"));
          break;
        case "rus":
          SetCulture(CultureInfo.GetCultureInfo("ru-RU"));
          break;
        case "chn":
          SetCulture(CultureInfo.GetCultureInfo("zh"));
          break;
        default:
          SetCulture(null);
          break;
      }
    }

  }
}
