/*
 * Sets the analytic culture from the registry at startup, then installs a UI-thread exception
 * handler. Any exception reaching the dispatcher is logged and shown in an error box.
 */
using System.Windows;
using Welnovel.UI.Chart;

namespace Welnovel.Msd.Tuner
{
    using System.CodeDom.Compiler;
    using System.Windows;
    using System;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            Helpers.AnalyticCulture.SetByRegistry();

            DispatcherUnhandledException += (sender, args) =>
            {
                // Marking the exception handled keeps the application running after the error box
                // closes.
                args.Handled = true;

                var ex = args.Exception;
                Log.Instance.Error(ex);
                Helpers.Wpf.ShowMessageBox(ex.Message, MessageBoxImage.Error, MessageBoxButton.OK);
            };
        }
    }
}
