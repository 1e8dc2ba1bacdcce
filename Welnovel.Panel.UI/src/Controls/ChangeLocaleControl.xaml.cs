/*
 * Hosted content for choosing the interface culture. Each button's Tag string is handed to the
 * culture helper, which writes it as the registry culture. Then the Exited event is raised, and
 * last the restart helper is called. Dispose does nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.UI.Common;
using Welnovel.Panel.UI.Helpers;

namespace Welnovel.Panel.UI.Controls
{
    public partial class ChangeLocaleControl : IHostedContent
    {
        public ChangeLocaleControl()
        {
            InitializeComponent();
        }

        #region IHostedContent Members
        public void Dispose()
        {
            
        }

        public event Action Exited;
        protected virtual void RaiseExited()
        {
            Action handler = Exited;
            if (handler != null) handler();
        }

        #endregion
        
        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            Button element = sender as Button;
            if (element == null) return;

            // A button whose Tag is not a string passes null here.
            CultureHelper.SetRegistryCulture(element.Tag as string);

            // Exited is raised before the restart call, so the host's handlers run first.
            RaiseExited();

            EmergencyRestartHelper.Restart(null);
        }
    }
}
