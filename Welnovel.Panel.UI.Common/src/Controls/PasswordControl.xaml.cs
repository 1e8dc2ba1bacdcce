/*
 * A password prompt that sends the entered password to the Check callback on OK and then raises
 * Exited. The password box gets keyboard focus when the control loads. Dispose raises Exited
 * without calling Check.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Panel.UI.Common.Controls
{
    /// <summary>
    /// Interaction logic for PasswordControl.xaml
    /// </summary>
    public partial class PasswordControl : IHostedContent
    {
        public PasswordControl()
        {
            InitializeComponent();
        }

        #region TextProperty

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(PasswordControl),
            new PropertyMetadata(null));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        #endregion TextProperty

        public string Password => PasswordBox.Password;

        public Action<string> Check { get; set; }

        public event Action Exited;

        private void RaiseExited()
        {
            Action t = Exited;
            if (t != null)
                t();
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            // Check must be set: if it is null this line throws and Exited is not raised. Exited
            // fires only after Check returns.
            Check(Password);
            RaiseExited();
        }

        /// <summary>
        /// Runs on Loaded because focus can only be given once the box is part of the visual tree.
        /// </summary>
        private void PasswordControlLoaded(object sender, RoutedEventArgs e)
        {
            PasswordBox.Focus();
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
            RaiseExited();
        }

        #endregion Implementation of IDisposable
    }
}
