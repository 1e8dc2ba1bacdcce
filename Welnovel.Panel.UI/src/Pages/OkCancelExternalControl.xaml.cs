/*
 * Code-behind for a pair of OK and Cancel buttons. OkVisibility and CancelVisibility default to
 * Visible, and on each change they copy their new value onto BtnOk and BtnCancel. The routed
 * command handlers call the Ok or Cancel action when one has been assigned and do nothing
 * otherwise.
 */
namespace Welnovel.Panel.UI.Pages
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for OkCancelExternalControl.xaml
    /// </summary>
    public partial class OkCancelExternalControl
    {
        public Action Ok { get; set; }
        public Action Cancel { get; set; }
        /// <summary>
        /// The change callback runs only when the value differs from the current one, so the
        /// Visible default is never pushed to BtnOk. The button keeps its markup visibility until
        /// the property is set to something else.
        /// </summary>
        public static readonly DependencyProperty OkVisibilityProperty =
        DependencyProperty.Register("OkVisibility", typeof(Visibility), typeof(OkCancelExternalControl), new FrameworkPropertyMetadata(Visibility.Visible, OkVisibilityChanged));

        public static readonly DependencyProperty CancelVisibilityProperty =
            DependencyProperty.Register("CancelVisibility", typeof(Visibility), typeof(OkCancelExternalControl), new FrameworkPropertyMetadata(Visibility.Visible, CancelVisibilityChanged));

        public Visibility OkVisibility
        {
            get { return (Visibility)GetValue(OkVisibilityProperty); }
            set { SetValue(OkVisibilityProperty, value); }
        }

        private static void OkVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as OkCancelExternalControl;
            if (view == null)
            {
                return;
            }
            // The cast always succeeds because the property is registered with type Visibility.
            view.BtnOk.Visibility = (Visibility) e.NewValue;
        }

        public Visibility CancelVisibility
        {
            get { return (Visibility)GetValue(CancelVisibilityProperty); }
            set { SetValue(CancelVisibilityProperty, value); }
        }

        private static void CancelVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as OkCancelExternalControl;
            if (view == null)
            {
                return;
            }
            view.BtnCancel.Visibility = (Visibility)e.NewValue;
        }

        public OkCancelExternalControl()
        {
            InitializeComponent();
        }

        private void OkCommandExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Ok is an optional plain property, so a missing action turns the command into a
            // no-op.
            if (Ok != null)
            {
                Ok();
            }
        }

        private void CancelCommandExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (Cancel != null)
            {
                Cancel();
            }
        }
    }
}
