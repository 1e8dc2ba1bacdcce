/*
 * A confirmation prompt that runs ConfirmAction on OK or NotConfirmAction on cancel, and raises
 * Exited either way, even if the action throws. Setting AutomaticAnswerTime to a positive number
 * starts a one-second countdown shown through CountDown, and the prompt confirms itself when it
 * reaches zero. The countdown timer is held in a static field shared by all instances, and each
 * instance also keeps its own reference for Dispose. Confirm and Cancel let code answer without a
 * button press.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Panel.UI.Common.Controls
{
    /// <summary>
    /// Interaction logic for ConfirmControl.xaml
    /// </summary>
    public partial class ConfirmControl : IHostedContent
    {
        public ConfirmControl()
        {
            InitializeComponent();
        }

        #region AutomaticAnswerTimeProperty

        /// <summary>
        /// Changes go through AutomaticAnswerTimeChanged, so each new positive value restarts the
        /// countdown.
        /// </summary>
        public static readonly DependencyProperty AutomaticAnswerTimeProperty = DependencyProperty.Register("AutomaticAnswerTime", typeof(int), typeof(ConfirmControl), new FrameworkPropertyMetadata(0, AutomaticAnswerTimeChanged));

        /// <summary>
        /// Serialises restarts of the shared timer when several instances change the property at
        /// once.
        /// </summary>
        private static readonly object _sync = new object();

        /// <summary>
        /// Static, so it holds the timer most recently started by any instance; a restart on one
        /// control disposes another control's running countdown.
        /// </summary>
        private static Timer _timer;
        private int _countDown;
        // This instance's own countdown timer, the one Dispose stops.
        private Timer _ownTimer;

        private static void AutomaticAnswerTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ConfirmControl confirm))
                return;
            lock (_sync)
            {
                var time = (int)e.NewValue;
                // Zero or a negative value returns without touching any timer already running.
                if (time <= 0)
                    return;
                confirm._countDown = time;
                if (_timer != null)
                {
                    try
                    {
                        _timer.Dispose();
                    }
                    catch
                    {
                    }
                }
            // The timer starts at once (due time 0) and then ticks every 1000 ms on a thread-pool
            // thread.
            _timer = confirm._ownTimer = new Timer(confirm.AutoAnswer);
            _timer.Change(0, 1000);
            }
        }

        /// <summary>
        /// Timer callbacks arrive off the UI thread, so the work is marshalled through
        /// Dispatcher.Invoke before the dependency property is set. For a time of 3, the ticks show
        /// "3", "2", "1", "0", and confirmation fires on the fourth tick, about three seconds after
        /// the start.
        /// </summary>
        private void AutoAnswer(object state)
        {
            Dispatcher.Invoke((Action)(() =>
            {
                CountDown = _countDown.ToString();
                // The post-decrement compares the value just shown, so "0" is displayed before the
                // automatic confirm.
                if (_countDown-- <= 0)
                    OkButtonClick(this, null);
            }));
        }

        #endregion AutomaticAnswerTimeProperty

        #region CountDownProperty

        public static readonly DependencyProperty CountDownProperty = DependencyProperty.Register("CountDown", typeof(string), typeof(ConfirmControl),
            new PropertyMetadata(null));

        public string CountDown
        {
            get => (string)GetValue(CountDownProperty);
            set => SetValue(CountDownProperty, value);
        }

        #endregion CountDownProperty

        #region AutomaticAnswerTimeProperty

        public int AutomaticAnswerTime
        {
            get => (int)GetValue(AutomaticAnswerTimeProperty);
            set => SetValue(AutomaticAnswerTimeProperty, value);
        }

        #endregion AutomaticAnswerTimeProperty

        #region TextProperty

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ConfirmControl),
            new PropertyMetadata("Здесь будет текст сообщения"));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        #endregion TextProperty

        #region EditorControlProperty

        public static readonly DependencyProperty EditorControlProperty = DependencyProperty.Register("EditorControl", typeof(FrameworkElement), typeof(ConfirmControl),
            new PropertyMetadata(null));

        public FrameworkElement EditorControl
        {
            get => (FrameworkElement)GetValue(EditorControlProperty);
            set => SetValue(EditorControlProperty, value);
        }

        #endregion EditorControlProperty

        public Action ConfirmAction { get; set; }

        public Action NotConfirmAction { get; set; }

        /// <summary>
        /// DisposeTimer runs first so a later tick cannot confirm a second time; the finally clause
        /// makes sure Exited is raised even when ConfirmAction throws.
        /// </summary>
        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                DisposeTimer();
                if (ConfirmAction != null)
                    ConfirmAction();
            }
            finally
            {
                RaiseExited();
            }
        }

        /// <summary>
        /// Passes null sender and args, which OkButtonClick does not read.
        /// </summary>
        public void Confirm()
        {
            OkButtonClick(null, null);
        }

        public void Cancel()
        {
            CancelButtonClick(null, null);
        }

        /// <summary>
        /// Stops the shared static timer, not necessarily the one this instance started.
        /// </summary>
        private void DisposeTimer()
        {
            if (_timer != null)
                _timer.Dispose();
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                DisposeTimer();
                if (NotConfirmAction != null)
                    NotConfirmAction();
            }
            finally
            {
                RaiseExited();
            }
        }

        public event Action Exited;

        private void RaiseExited()
        {
            if (Exited != null)
                Exited();
        }

        #region Implementation of IDisposable

        /// <summary>
        /// Stops only this instance's timer and then raises Exited, as the button handlers also do.
        /// </summary>
        public void Dispose()
        {
            _ownTimer?.Dispose();
            RaiseExited();
        }

        #endregion Implementation of IDisposable
    }
}
