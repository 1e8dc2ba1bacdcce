/*
 * Picks the UI and number-formatting culture when the WPF application starts, then connects
 * ThreadHelper to the dispatcher and the error log. ApplicationStartup tries a language from a
 * machine registry value first, and falls back to the current culture with a dot decimal separator
 * only when that returns false. Both paths end in SetCulture. Run wraps the message loop so that
 * an unhandled exception is reported and ends the process.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using Welnovel.Converter.CommonTypes.Helpers;
using Welnovel.Converter.Logger;
using Microsoft.Win32;

namespace Welnovel.Converter.Converter2
{
    public partial class App : Application
    {
        private void ApplicationStartup(object sender, StartupEventArgs e)
        {
            // A true result means a culture is already applied, so SetCulture runs once on either
            // path.
            if (!SetupRegLanguage())
            {
                var uiCulture = CultureInfo.CurrentCulture;
                var name = uiCulture.Name;
                // Keeps the culture name but replaces its NumberFormatInfo with invariant-style
                // defaults that use a dot, so under ru-RU the value 1.5 formats as "1.5" rather
                // than "1,5".
                var culture = new CultureInfo(name)
                {
                    NumberFormat = new NumberFormatInfo
                    {
                        NumberDecimalSeparator = "."
                    }
                };
                SetCulture(culture);
            }
            ThreadHelper.ErrorLogger = exception => EventsLogger.Error("ThreadHelper", exception, "{82CBDDFC-74A1-477F-812A-3527563A61FD}");
            // The first delegate runs work synchronously on the UI thread, and the second queues
            // it asynchronously.
            ThreadHelper.InitDispatcher(
                action => Dispatcher.Invoke(action),
                action => Dispatcher.BeginInvoke(action));
        }

        public new void Run()
        {
            try
            {
                base.Run();
            }
            catch (Exception ex)
            {
                // The full exception text is copied to the clipboard, logged and shown, and the
                // app then exits with code 1.
                string msg = ex.ToString();
                Clipboard.SetText(msg);
                EventsLogger.Error(this, ex, msg);
                MessageBox.Show(msg, "", MessageBoxButton.OK, MessageBoxImage.Hand);
                Shutdown(1);
            }
        }

        public bool SetupRegLanguage()
        {
            try
            {
                // A missing key makes GetValue return null, so ToString throws and the catch
                // returns false. A missing value yields "unknown", which matches neither branch.
                var langValue = 
                    Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Welnovel\Panels", "Language", "unknown")
                        .ToString()
                        .ToLower();
                if (langValue == "eng")
                {
                    EventsLogger.Info(this, "Установка английского языка по ключу в реестре");
                    SetCulture(CultureInfo.GetCultureInfo("en-US"));
                    ThreadHelper.SetCulture(CultureInfo.GetCultureInfo("en-US"));
                    return true;
                }
                if (langValue == "rus")
                {
                    EventsLogger.Info(this, "Установка русского языка по ключу в реестре");
                    SetCulture(CultureInfo.GetCultureInfo("ru-RU"));
                    ThreadHelper.SetCulture(CultureInfo.GetCultureInfo("ru-RU"));
                    return true;
                }
            }
            catch (Exception)
            {
                EventsLogger.Info(this, "Ошибка установки языка по ключу в реестре");
            }

            return false;
        }

        private static void SetField(object instance, string field, object value)
        {
            // With ExactBinding and the private instance flags, an absent field name gives null
            // and the field is skipped.
            FieldInfo fieldInfo = instance.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.SetField | BindingFlags.ExactBinding);
            if (fieldInfo == null)
                return;
            fieldInfo.SetValue(instance, value);
        }

        private static void SetCulture(CultureInfo culture = null)
        {
            if (culture == null)
            {
                culture = Thread.CurrentThread.CurrentCulture;
            }
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = culture;

            XmlLanguage lang = XmlLanguage.GetLanguage(culture.Name);
            SetField(lang, "_specificCulture", culture);
            SetField(lang, "_equivalentCulture", culture);
            SetField(lang, "_compatibleCulture", culture);

            // Makes this language the default Language of every FrameworkElement, so WPF bindings
            // format with the chosen culture.
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                new FrameworkPropertyMetadata(lang));
        }
    }
}
