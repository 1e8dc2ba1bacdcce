/*
 * Code-behind for a clickable sync point that toggles IsChecked on mouse down. It reports checking
 * both through the CLR Checked event and through the bubbling SyncPointCheckedEvent, while a
 * middle-button press raises SyncPointClearEvent instead of toggling. Mouse input is ignored
 * unless GlobalFlagsManager reports GodMode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    /// <summary>
    /// SyncPointControl.xaml 的交互逻辑
    /// </summary>
    public partial class SyncPointControl
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            "IsChecked", typeof (bool), typeof (SyncPointControl), new PropertyMetadata(default(bool)));

        public bool IsChecked
        {
            get { return (bool) GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public SyncPointControl()
        {
            InitializeComponent();
        }

        private void PointMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Without GodMode the event is left unhandled, so it keeps routing to other elements.
            if (!GlobalFlagsManager.Instance.GodMode)
                return;
            e.Handled = true;
            if (e.MiddleButton == MouseButtonState.Pressed)
            {
                RaiseEvent(new RoutedEventArgs(SyncPointBehavior.SyncPointClearEvent));
                return;
            }
            // Unchecking raises nothing, and only a change to true notifies listeners.
            IsChecked = !IsChecked;
            if (IsChecked)
                RaiseChecked();
        }

        public event Action<SyncPointControl> Checked;

        /// <summary>
        /// CLR subscribers run before the routed event starts bubbling.
        /// </summary>
        protected virtual void RaiseChecked()
        {
            var handler = Checked;
            if (handler != null) handler(this);

            RaiseEvent(new RoutedEventArgs(SyncPointBehavior.SyncPointCheckedEvent));
        }
    }
}
