/*
 * Code-behind for the chromatogram purpose settings view. It exposes the owning provider as a
 * bindable Provider dependency property, through which the XAML reaches the provider's settings.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramPurpose
{
    /// <summary>
    /// Interaction logic for ChromatogramPurposeDataProviderSettingsControl.xaml
    /// </summary>
    public partial class ChromatogramPurposeDataProviderSettingsControl
    {
        #region Dependency Properties

        /// <summary>
        /// Has a null default and no change callback, so the control only stores the provider.
        /// </summary>
        public static readonly DependencyProperty ProviderProperty = DependencyProperty.Register("Provider",
            typeof(ChromatogramPurposeDataProvider), typeof(ChromatogramPurposeDataProviderSettingsControl), new PropertyMetadata(null));

        #endregion

        #region Public Properties

        public ChromatogramPurposeDataProvider Provider
        {
            get { return (ChromatogramPurposeDataProvider)GetValue(ProviderProperty); }
            set { SetValue(ProviderProperty, value); }
        }

        #endregion

        #region Constructors

        public ChromatogramPurposeDataProviderSettingsControl()
        {
            InitializeComponent();
        }

        #endregion
    }
}
