/*
 * Runs code on the WPF UI thread. Invoke calls the action directly when there is no Application or
 * the caller already owns the dispatcher; otherwise it blocks on Dispatcher.Invoke until the
 * action has run. DoEvents waits for an empty action queued at the given priority, letting pending
 * higher-priority work run first. ShowMessageBox uses Invoke to show a box captioned with the main
 * window's title and returns the user's choice.
 */
namespace Welnovel.Msd.Tuner.Helpers
{
    using System;
    using System.Windows;
    using System.Windows.Threading;

    public static class Wpf
    {
        public static void Invoke(Action action)
        {
            var application = Application.Current;
            // not in wpf
            if (application == null)
            {
                action();
                return;
            }
            // already in dispatcher
            if (application.Dispatcher.CheckAccess())
            {
                action();
                return;
            }
            // invoke in dispatcher
            application.Dispatcher.Invoke(action);
        }

        private static readonly Action Action = delegate { };

        public static void DoEvents(DispatcherPriority priority = DispatcherPriority.Background)
        {
            var application = Application.Current;
            if (application == null)
                return;
            application.Dispatcher.Invoke(priority, Action);
        }

        public static MessageBoxResult ShowMessageBox(string text, MessageBoxImage icon = MessageBoxImage.Error, MessageBoxButton button = MessageBoxButton.OK)
        {
            var result = MessageBoxResult.None;
            Invoke(() =>
            {
                var application = Application.Current;
                var mainWindow = application != null ? application.MainWindow : null;
                var caption = mainWindow != null ? mainWindow.Title : null;
                result = MessageBox.Show(text, caption, button, icon);
            });
            return result;
        }

    }
}
