/*
 * Sets the WPF default element language to the current culture when the application starts, and
 * turns unhandled exceptions on the UI dispatcher into an error message box instead of a crash.
 */
using System.Windows;
using System.Windows.Markup;
using System.Globalization;
using System.Reflection;
using Welnovel.Logger;
using Welnovel.LogViewer.Models;
using System.Windows.Threading;

namespace Welnovel.LogViewer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Looks up a non-public instance field by its exact name on the runtime type and assigns
        /// the value; if no such field exists, the call silently does nothing.
        /// </summary>
        private static void SetField(object instance, string field, object value)
        {
            FieldInfo fieldInfo = instance.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.SetField | BindingFlags.ExactBinding);
            if (fieldInfo == null) return;

            fieldInfo.SetValue(instance, value);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            CultureInfo currentCultureInfo = CultureInfo.CurrentCulture;
            XmlLanguage xmlLanguage = XmlLanguage.GetLanguage(currentCultureInfo.Name);

            // Puts the current CultureInfo instance into the language object's private culture
            // fields, so conversions that take their culture from this language use that instance.
            SetField(xmlLanguage, "_specificCulture", currentCultureInfo);
            SetField(xmlLanguage, "_equivalentCulture", currentCultureInfo);
            SetField(xmlLanguage, "_compatibleCulture", currentCultureInfo);

            // Makes this language the default Language of every FrameworkElement that does not set
            // its own, which bindings use for culture-aware formatting.
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                new FrameworkPropertyMetadata(xmlLanguage));

        }

        void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps the dispatcher running instead of ending the
            // application.
            e.Handled = true;

            MessageBox.Show(MainWindow, e.Exception.ToString(), MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
