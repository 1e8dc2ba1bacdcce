/*
 * Main window code-behind: its constructor starts the power monitor held by the PowerStatus
 * resource, and a close request hides the window instead of destroying it, so the same window can
 * be shown again.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using Hardcodet.Wpf.TaskbarNotification;
using UPSMonitor.ViewModels;

namespace UPSMonitor
{
    public partial class MainWindow
    {
        private PowerStatusViewModel _powerStatus;

        public MainWindow()
        {
            InitializeComponent();

            _powerStatus = (PowerStatusViewModel)FindResource("PowerStatus");

            // FindResource throws when the key is missing, so this check only skips a resource
            // whose value is null.
            if (_powerStatus != null)
                if (_powerStatus.StartPowerMonitor.CanExecute(this))
                    _powerStatus.StartPowerMonitor.Execute(this);

        }


        private void Window_Closed(object sender, EventArgs e)
        {
            if (_powerStatus.StopPowerMonitor.CanExecute(this))
                _powerStatus.StopPowerMonitor.Execute(this);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var assembly = Assembly.GetExecutingAssembly().GetName().Version;
            App.Logger.Info($"Version: {assembly}");
            // Appends the executing assembly's version to the title set in markup.
            Title += $" {assembly}";

        }

        private void Window_Unloaded(object sender, RoutedEventArgs e) {}


        private void MainWindow_OnClosing(object sender, CancelEventArgs e)
        {
            // Cancelling keeps the window object alive for the next Show.
            e.Cancel = true;
            Hide();
        }

        private void FrameworkElement_OnLoaded(object sender, RoutedEventArgs e)
        {                       
        }

        private void Window_Activated(object sender, EventArgs e)
        {
        }

        private void CloseMenu_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
