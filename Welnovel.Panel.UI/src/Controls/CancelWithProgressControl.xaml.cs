/*
 * Cancellable progress view: the host assigns Cancel and Progress. Exited is raised either when
 * the cancel button runs the callback or when Progress is set below zero. The Progress setter goes
 * through PanelThreadHelper.Invoke, so it is meant to be called from outside the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.UI.Common;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// Логика взаимодействия для CancelWithProgressControl.xaml
    /// </summary>
    public partial class CancelWithProgressControl : IHostedContent, IDisposable
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(CancelWithProgressControl));
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(CancelWithProgressControl),
            new FrameworkPropertyMetadata(0.0, ProgressChanged));
        private static void ProgressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as CancelWithProgressControl;
            if (control == null)
            {
                return;
            }
            // Any negative value, for example -1, raises Exited from inside the property change;
            // values of zero and above only update the display.
            if (e.NewValue is double && (double)e.NewValue < 0)
            {
                control.RaiseExited();
            }
        }
        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set
            {
                PanelThreadHelper.Invoke(() => SetValue(ProgressProperty, value));
            }
        }

        /// <summary>
        /// Starts as a no-op, so the button works before a host assigns a callback.
        /// </summary>
        private Action _cancel = (() => { });

        public CancelWithProgressControl()
        {
            InitializeComponent();
        }

        public void Dispose()
        { }

        public event Action Exited;
        protected virtual void RaiseExited()
        {
            var eh = Exited;
            if (eh != null)
            {
                eh();
            }
        }

        public  Action Cancel
        {
            get { return _cancel; }
            set { _cancel = value; }
        }

        private void ButtonCancelClick(object sender, RoutedEventArgs e)
        {
            // The cancel callback runs first, and Exited follows it on the same click.
            Cancel();
            RaiseExited();
        }
    }
}
