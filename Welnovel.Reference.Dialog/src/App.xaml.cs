/*
 * Sets the default language of all WPF elements from the user's current culture at startup and
 * keeps the command-line arguments as the references to open.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace Welnovel.Reference.Dialog {
    /// <summary>
    ///     Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {
        private void ApplicationStartup(object sender, StartupEventArgs e) {
            // Overriding the default LanguageProperty metadata makes bindings and formatting use
            // the current culture instead of WPF's en-US default, for elements created after this
            // call.
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                new FrameworkPropertyMetadata(
                    XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
            OpenReferences = e.Args;
        }

        public IEnumerable<string> OpenReferences { get; private set; }
    }
}
