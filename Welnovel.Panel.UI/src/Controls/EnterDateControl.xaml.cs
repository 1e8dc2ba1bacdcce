/*
 * Hosted date-entry control. OK and Cancel set IsValid to true or false and raise Exited. The host
 * then reads DateTime and IsValid. Dispose does nothing and raises no event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.UI.Common;


namespace Welnovel.Panel.UI.Controls
{
    public partial class EnterDateControl : IHostedContent
    {
        /// <summary>
        /// DateTime.Now is read once, when the property is registered. Every instance therefore
        /// starts from that same moment, not from the time it was created.
        /// </summary>
        public static readonly DependencyProperty DateTimeProperty =
            DependencyProperty.Register("DateTime", typeof (DateTime), typeof (EnterDateControl),
                                        new PropertyMetadata(DateTime.Now));

        public DateTime DateTime
        {
            get { return (DateTime) GetValue(DateTimeProperty); }
            set { SetValue(DateTimeProperty, value); }
        }

        public static readonly DependencyProperty IsValidProperty =
            DependencyProperty.Register("IsValid", typeof (bool), typeof (EnterDateControl),
                                        new PropertyMetadata(false));

        public bool IsValid
        {
            get { return (bool) GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        public EnterDateControl()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
            
        }

        public event Action Exited;
        protected virtual void RaiseExited()
        {
            Action handler = Exited;
            if (handler != null) handler();
        }


        private void OkClick(object sender, RoutedEventArgs e)
        {
            IsValid = true;
            RaiseExited();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            IsValid = false;
            RaiseExited();
        }
    }
}
