/*
 * Code-behind for a WPF settings view. It exposes a bindable Settings dependency property that
 * holds a ChromatogramDataProviderSettings object for the XAML to bind its fields to.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.AnalogTransmitter.DataProvider.Chromatogram
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl
    {
        #region Dependency Properties

        /// <summary>
        /// Has a null default and no change callback, so assigning Settings only stores the value
        /// for bindings to read.
        /// </summary>
        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register("Settings",
            typeof(ChromatogramDataProviderSettings), typeof(SettingsControl), new PropertyMetadata(null));

        #endregion

        #region Public Properties

        public ChromatogramDataProviderSettings Settings
        {
            get { return (ChromatogramDataProviderSettings) GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }

        #endregion

        #region Constructors

        public SettingsControl()
        {
            InitializeComponent();
        }

        #endregion
    }
}
