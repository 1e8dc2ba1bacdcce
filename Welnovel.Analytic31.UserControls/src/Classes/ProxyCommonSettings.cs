/*
 * A DependencyObject holding two shared display settings, a stage-panel font size (default 20.0)
 * and a full-time flag (default false), as dependency properties so that XAML can bind to them and
 * get change notification.
 */
using System.Windows;

namespace Welnovel.Analytic31.UserControls.Classes
{
    public class ProxyCommonSettings : DependencyObject
    {
        /// <summary>
        /// Defaults come from the metadata, so a new instance already reads 20.0 and false without
        /// the constructor setting anything.
        /// </summary>
        public static readonly DependencyProperty PanelStageFontSizeProperty = DependencyProperty.Register("PanelStageFontSize", typeof(double), typeof(ProxyCommonSettings), new PropertyMetadata(20.0));
        public static readonly DependencyProperty ShowFullTimeProperty = DependencyProperty.Register("ShowFullTime", typeof(bool), typeof(ProxyCommonSettings), new PropertyMetadata(false));

        public double PanelStageFontSize
        {
            get => (double) GetValue(PanelStageFontSizeProperty);
            set => SetValue(PanelStageFontSizeProperty, value);
        }

        public bool ShowFullTime
        {
            get => (bool) GetValue(ShowFullTimeProperty);
            set => SetValue(ShowFullTimeProperty, value);
        }

        public ProxyCommonSettings()
        {
        }
    }
}
