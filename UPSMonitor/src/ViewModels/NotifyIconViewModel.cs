using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

using UPSMonitor.Commands;
using UPSMonitor.Properties;

namespace UPSMonitor.ViewModels
{
    /// <summary>
    /// Provides bindable properties and commands for the NotifyIcon.
    /// </summary>
    public class NotifyIconViewModel
    {
        public NotifyIconViewModel()
        {
        }

        /// <summary>
        /// Program title and version.
        /// </summary>
        public string Info
        {
            get
            {
                // Version comes from the entry assembly, so it reflects the launched executable
                // rather than this library's own version.
                return string.Format("{0} {1}", Resources.Title, Assembly.GetEntryAssembly().GetName().Version);
            }
        }

        /// <summary>
        /// Shows a window, if none is already open.
        /// </summary>
        public ICommand ShowWindowCommand
        {
            get
            {
                // A new command object is built on every property read, so bindings never share
                // state between reads.
                return new SimpleDelegateCommand
                {
                    CanExecuteFunc = () =>     // SimpleDelegateCommand: Func<bool>
                    {
                        // The window is created lazily inside CanExecute, so merely querying the
                        // command guarantees MainWindow exists before Show runs.
                        if (null == Application.Current.MainWindow)
                        {
                            Application.Current.MainWindow = new MainWindow();
                        }
                        return true;
                    },
                    CommandAction = () => Application.Current.MainWindow.Show()
                };
            }
        }

        /// <summary>
        /// Hides the main window. This command is only enabled if a window is open.
        /// </summary>
        public ICommand HideWindowCommand
        {
            get
            {
                // Hide is only offered once a main window exists; otherwise CommandAction would
                // dereference null.
                return new SimpleDelegateCommand
                {
                    CommandAction = () => Application.Current.MainWindow.Hide(),
                    CanExecuteFunc = () => Application.Current.MainWindow != null
                };
            }
        }

        /// <summary>
        /// Shuts down the application.
        /// </summary>
        public ICommand ExitApplicationCommand
        {
            get
            {
                return new SimpleDelegateCommand
                {
                    CommandAction = () => Application.Current.Shutdown()
                };
            }
        }
    }
}
