/*
 * Shows a modal password prompt owned by the given window and returns the typed password, or null
 * if it is closed without confirming.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welnovel.Reference.Dialog {
    public partial class PasswordDialog : Window {
        public static string GetPassword(Window ownerWindow) {
            var dialog = new PasswordDialog { Owner = ownerWindow };
            dialog.ShowDialog();

            // DialogResult is null or false when the window is closed without the button, and both
            // cases return null.
            if (!dialog.DialogResult ?? true) return null;
            return dialog.pwbPassword.Password;
        }

        /// <summary>
        /// Private, so GetPassword is the only way to create the dialog.
        /// </summary>
        private PasswordDialog() {
            InitializeComponent();
        }

        // イベントハンドリング

        private void ButtonClick(object sender, RoutedEventArgs e) {
            // Setting DialogResult closes the modal window and lets ShowDialog return.
            DialogResult = true;
        }

        private void StackPanelKeyDown(object sender, KeyEventArgs e) {
            if (e.Key != Key.Return) return;
            // Return within the panel confirms just like the button.
            ButtonClick(null, null);
        }
    }
}
