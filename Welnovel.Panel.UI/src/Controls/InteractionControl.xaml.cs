/*
 * Shows the commands of an Interactivity and reports the one the user clicked. A click stores the
 * button's InteractivityCommand in Interactivity.SelectedCommand and then raises Exited, so a host
 * handling Exited can read the choice.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common.Services;
using Welnovel.Panel.UI.Common;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// Interaction logic for InteractionControl.xaml
    /// </summary>
    public partial class InteractionControl : UserControl, IHostedContent, IDisposable
    {
        public static readonly DependencyProperty InteractivityProperty = DependencyProperty.Register("Interactivity", typeof(Interactivity), typeof(InteractionControl), new PropertyMetadata(null));
        public Interactivity Interactivity 
        {
            get { return (Interactivity)GetValue(InteractivityProperty); }
            set { SetValue(InteractivityProperty, value); }
        }

        public InteractionControl()
        {
            InitializeComponent();
        }

        private void ButtonCommandClick(object sender, RoutedEventArgs e)
        {
            var b = sender as Button;
            if (b == null) return;
            var cmd = b.DataContext as InteractivityCommand;
            // The selection is set before Exited fires, so handlers see it; a DataContext that is
            // not an InteractivityCommand stores null.
            Interactivity.SelectedCommand = cmd;  
            Exited?.Invoke();
        }

        public void Dispose()
        {
            
        }

        public event Action Exited;
    }
}
