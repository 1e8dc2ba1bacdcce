/*
 * A message box with a single OK button. Pressing OK or calling Dispose raises Exited, which is
 * its only way to report that it is done.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Panel.UI.Common.Controls
{
    /// <summary>
    /// Interaction logic for MessageBoxControl.xaml
    /// </summary>
    public partial class MessageBoxControl : IHostedContent
    {
        public MessageBoxControl()
        {
            InitializeComponent();
        }

        #region TextProperty

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(MessageBoxControl),
            new PropertyMetadata(null));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        #endregion TextProperty

        public event Action Exited;

        private void RaiseExited()
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot cause a null invocation.
            Action t = Exited;
            if (t != null)
                t();
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            RaiseExited();
        }

        #region Implementation of IDisposable

        /// <summary>
        /// Disposing does nothing except tell listeners the content has finished.
        /// </summary>
        public void Dispose()
        {
            RaiseExited();
        }

        #endregion Implementation of IDisposable
    }
}
