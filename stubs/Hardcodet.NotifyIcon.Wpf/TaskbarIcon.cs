// Stand-in for Hardcodet.NotifyIcon.Wpf's TaskbarIcon (not served as a package): a tray icon declared in
// XAML, shown through System.Windows.Forms.NotifyIcon; a double click runs DoubleClickCommand, a right click opens
// the ContextMenu.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon
    {
        None,
        Info,
        Warning,
        Error
    }

    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        /// <summary>
        /// Only stored in this stub and never shown, unlike the real TaskbarIcon, which shows it as
        /// the tray tooltip.
        /// </summary>
        public static readonly DependencyProperty TrayToolTipProperty =
            DependencyProperty.Register("TrayToolTip", typeof(UIElement), typeof(TaskbarIcon));
        public static readonly DependencyProperty DoubleClickCommandProperty =
            DependencyProperty.Register("DoubleClickCommand", typeof(ICommand), typeof(TaskbarIcon));

        /// <summary>
        /// The icon is fixed here. The real TaskbarIcon takes its icon from IconSource.
        /// </summary>
        private readonly System.Windows.Forms.NotifyIcon _notifyIcon = new System.Windows.Forms.NotifyIcon
        {
            Icon = System.Drawing.SystemIcons.Application,
            Visible = true
        };

        public TaskbarIcon()
        {
            _notifyIcon.DoubleClick += (sender, e) =>
            {
                var command = DoubleClickCommand;
                if (command != null && command.CanExecute(null))
                    command.Execute(null);
            };
            _notifyIcon.MouseUp += (sender, e) =>
            {
                if (e.Button != System.Windows.Forms.MouseButtons.Right || ContextMenu == null)
                    return;
                ContextMenu.DataContext = DataContext;
                ContextMenu.IsOpen = true;
            };
        }

        public ICommand DoubleClickCommand
        {
            get { return (ICommand)GetValue(DoubleClickCommandProperty); }
            set { SetValue(DoubleClickCommandProperty, value); }
        }

        /// <summary>
        /// Shown when the mouse rests on the tray icon.
        /// </summary>
        public UIElement TrayToolTip
        {
            get { return (UIElement)GetValue(TrayToolTipProperty); }
            set { SetValue(TrayToolTipProperty, value); }
        }

        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            var icon = symbol == BalloonIcon.Info ? System.Windows.Forms.ToolTipIcon.Info
                : symbol == BalloonIcon.Warning ? System.Windows.Forms.ToolTipIcon.Warning
                : symbol == BalloonIcon.Error ? System.Windows.Forms.ToolTipIcon.Error
                : System.Windows.Forms.ToolTipIcon.None;
            _notifyIcon.ShowBalloonTip(5000, title, message, icon);
        }

        public void Dispose()
        {
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
        }
    }
}
