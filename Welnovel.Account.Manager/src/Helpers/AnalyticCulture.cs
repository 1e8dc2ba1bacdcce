/*
 * Reads a language code from a registry value under the local machine hive and applies the
 * matching culture to the current thread and as the default WPF Language of every
 * FrameworkElement. SetByRegistry maps the code to a culture. SetCulture sets both thread cultures
 * and gets the XmlLanguage for that culture name. SetField then uses reflection to overwrite the
 * XmlLanguage's private culture fields, so the language resolves to exactly that culture.
 */
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using Microsoft.Win32;

namespace Welnovel.Account.Manager.Helpers
{
  public static class AnalyticCulture
  {
    private static void SetField(object instance, string field, object value)
    {
      var f = instance.GetType().GetField(
          field, BindingFlags.Instance | BindingFlags.ExactBinding | BindingFlags.NonPublic | BindingFlags.SetField);

      // A field that does not exist on the instance is skipped without error.
      f?.SetValue(instance, value);
    }

    private static void SetCulture(CultureInfo culture = null)
    {
      culture = culture ?? Thread.CurrentThread.CurrentCulture;

      Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = culture;
      var lang = XmlLanguage.GetLanguage(culture.Name);

      SetField(lang, "_specificCulture", culture);
      SetField(lang, "_equivalentCulture", culture);
      SetField(lang, "_compatibleCulture", culture);

      // OverrideMetadata throws if metadata for FrameworkElement has already been overridden, so
      // SetCulture can succeed only once per process.
      FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(lang));
    }

    public static void SetByRegistry()
    {
      object lang;

      using (var key = Registry.LocalMachine)
        using (var subKey = key.OpenSubKey(@"Software\Welnovel\Panels"))
          lang = subKey?.GetValue(@"Language") ?? string.Empty;

      // A missing key or value becomes the empty string and falls to the default case, which keeps
      // the thread's current culture.
      switch (lang.ToString().ToLower())
      {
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
          SetCulture();
          break;
      }
    }
  }
}
