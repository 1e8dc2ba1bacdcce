/*
 * A waiting screen that closes itself once a caller-supplied condition holds. Setting
 * CloseCondition starts a background thread that polls it each second and then, on the UI thread,
 * raises Exited and runs ExitAction. Setting it to null raises Exited at once, and Dispose raises
 * Exited directly.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Panel.UI.Common.Controls
{
    /// <summary>
    /// Interaction logic for WaitingControl.xaml
    /// </summary>
    public partial class WaitingControl : IHostedContent
    {
        public WaitingControl()
        {
            InitializeComponent();
        }

        #region TextProperty

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(WaitingControl), new PropertyMetadata(null));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        #endregion TextProperty

        #region CloseConditionProperty

        /// <summary>
        /// Each change goes to CloseConditionChanged; assigning a new non-null condition starts
        /// another polling thread while earlier ones keep running.
        /// </summary>
        public static readonly DependencyProperty CloseConditionProperty = DependencyProperty.Register("CloseCondition", typeof(Func<bool>), typeof(WaitingControl),
            new FrameworkPropertyMetadata(null, CloseConditionChanged));

        private static void CloseConditionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is WaitingControl control))
                return;

            var condition = e.NewValue as Func<bool>;
            // Null means there is nothing to wait for, so the screen exits right away and
            // ExitAction is not run.
            if (condition == null)
                control.RaiseExited();
            else
                new Thread(() =>
                {
                    // The condition is called on the background thread, not the UI thread, and is
                    // checked before the first sleep, so a condition that is already true exits
                    // with no delay.
                    while (!condition())
                        Thread.Sleep(1000);

                    // Invoke blocks the polling thread until listeners have run; Exited is raised
                    // before ExitAction.
                    control.Dispatcher.Invoke((Action)(() =>
                    {
                        control.RaiseExited();
                        if (control.ExitAction != null) control.ExitAction();
                    }));
                })
                { IsBackground = true }.Start();
        }

        public Func<bool> CloseCondition
        {
            get => (Func<bool>)GetValue(CloseConditionProperty);
            set => SetValue(CloseConditionProperty, value);
        }

        #endregion CloseConditionProperty

        #region ExitActionProperty

        public static readonly DependencyProperty ExitActionProperty = DependencyProperty.Register("ExitAction", typeof(Action), typeof(WaitingControl), new PropertyMetadata(null));

        public Action ExitAction
        {
            get => (Action)GetValue(ExitActionProperty);
            set => SetValue(ExitActionProperty, value);
        }

        #endregion ExitActionProperty

        #region Exited

        public event Action Exited;

        private void RaiseExited()
        {
            Action t = Exited;

            if (t != null)
                t();
        }

        #endregion Exited

        #region Implementation of IDisposable

        public void Dispose()
        {
            RaiseExited();
        }

        #endregion Implementation of IDisposable
    }
}
