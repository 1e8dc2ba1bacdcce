/*
 * Code-behind for the chromatogram property settings view. It exposes the owning provider as a
 * bindable Provider dependency property, through which the XAML reaches the provider's settings
 * and values.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties
{
    /// <summary>
    /// Interaction logic for ChromatogramPropertyDataProviderSettingsControl.xaml
    /// </summary>
    public partial class ChromatogramPropertyDataProviderSettingsControl
    {
        #region Dependency Properties

        /// <summary>
        /// Has a null default and no change callback, so the control only stores the provider.
        /// </summary>
        public static readonly DependencyProperty ProviderProperty = DependencyProperty.Register("Provider",
            typeof(ChromatogramPropertyDataProvider), typeof(ChromatogramPropertyDataProviderSettingsControl), new PropertyMetadata(null));

        #endregion

        #region Public Properties

        public ChromatogramPropertyDataProvider Provider
        {
            get { return (ChromatogramPropertyDataProvider)GetValue(ProviderProperty); }
            set { SetValue(ProviderProperty, value); }
        }

        #endregion

        #region Constructors

        public ChromatogramPropertyDataProviderSettingsControl()
        {
            InitializeComponent();
        }

        #endregion
    }
}
