/*
 * Code-behind for an error window that gathers numbered error messages into its Error text and
 * records which button closed it. Each AddError call appends a header with a running counter
 * starting at 1, a separator line and the message, then raises PropertyChanged so bound text
 * refreshes and scrolls txtBox to the end. The send button hands the whole collected text to
 * OnSendToDeveloper subscribers and does nothing when there are none.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Welnovel.Controls.Common.Properties;

namespace Welnovel.Controls.Common
{
    /// <summary>
    /// Логика взаимодействия для WindowError.xaml
    /// </summary>
    public partial class WindowError: INotifyPropertyChanged
    {
        public WindowError()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Numbers errors in the order they arrive; incremented once per AddError call.
        /// </summary>
        private int _errorCount = 1;

        private string _error = String.Empty;
        public string Error
        {
            get { return _error; }
            private set
            {
                _error = value;
                OnPropertyChanged(nameof(Error));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            // Copied to a local first, so a subscriber removed between the null check and the call
            // cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public void AddError(string error)
        {
            var builder = new StringBuilder(Error);
            // A blank line separates entries only once at least one error is already present.
            if (!String.IsNullOrEmpty(Error))
                builder.AppendLine();
            builder.AppendLine(String.Format(Properties.Resources.WindowError_AddError_Ошибка__0_, _errorCount++));
            builder.AppendLine("----------------------------------------");
            builder.AppendLine(error);

            Error = builder.ToString();
            txtBox.ScrollToEnd();
        }

        /// <summary>
        /// Set only by the two buttons; closing the window any other way leaves it at its default
        /// value.
        /// </summary>
        public WindowErrorAction Action
        {
            get; private set;
        }

        void ButtonContinueClick(object sender, RoutedEventArgs e)
        {
            Action = WindowErrorAction.Continue;
            Close();
        }

        void ButtonCloseProgramClick(object sender, RoutedEventArgs e)
        {
            Action = WindowErrorAction.CloseProgram;
            Close();
        }

        public event Action<string> OnSendToDeveloper;
        void SendToDeveloper(object sender, RoutedEventArgs e)
        {
            Action<string> handler = OnSendToDeveloper;
            if (handler != null)
                handler(Error);
        }
    }
}
