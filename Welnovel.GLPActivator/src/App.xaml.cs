/*
 * Sets the thread culture and the default WPF element language from a language value stored in the
 * local machine registry. The startup handler calls SetupRegLanguage, which maps the stored value
 * to a culture and passes it to SetCulture. SetCulture applies the culture to the current thread,
 * writes it into private fields of the matching XmlLanguage through SetField, and overrides the
 * default Language of every FrameworkElement. Unrecognised values or any exception leave the
 * culture unchanged and make SetupRegLanguage return false.
 */
using System;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using Microsoft.Win32;

namespace Welnovel.GLPActivator
{
    /// <summary>
    /// App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            SetupRegLanguage();
        }

        private static void SetField(object instance, string field, object value)
        {
            // If no private instance field has this exact name, GetField returns null and the
            // method does nothing instead of throwing.
            FieldInfo fieldInfo = instance.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.ExactBinding | BindingFlags.SetField);

            if (fieldInfo == null)
                return;

            fieldInfo.SetValue(instance, value);
        }

        private static void SetCulture(CultureInfo culture = null)
        {            
            if (culture == null)
                culture = Thread.CurrentThread.CurrentCulture;

            // The chained assignment gives UI culture and formatting culture the same value; with
            // a null argument this only aligns the UI culture with the current culture.
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = culture;

            var language = XmlLanguage.GetLanguage(culture.Name);
            SetField(language, "_specificCulture", culture);
            SetField(language, "_equivalentCulture", culture);
            SetField(language, "_compatibleCulture", culture);
            // WPF allows this metadata override only once per type, so a second call in the same
            // process throws; SetupRegLanguage's catch then turns that into a false result.
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(language));
        }

        public bool SetupRegLanguage()
        {
            try
            {
                // A missing value yields the default "unknown", but a missing key makes GetValue
                // return null, so ToString throws and the method returns false. Lowercasing makes
                // "ENG" and "eng" equivalent.
                var lang = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Welnovel\\Panels", "Language", "unknown").ToString().ToLower();
                if (lang == "eng")
                {
                    SetCulture(CultureInfo.GetCultureInfo("en-US"));
                    return true;
                }

                if (lang == "rus")
                {
                    SetCulture(CultureInfo.GetCultureInfo("ru-RU"));
                    return true;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }
    }
}
