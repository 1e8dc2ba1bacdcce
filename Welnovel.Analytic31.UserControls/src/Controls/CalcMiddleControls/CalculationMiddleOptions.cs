/*
 * Options control that exposes a CalcMiddleSettings dependency property, so markup can bind a
 * settings object to it. The constructor only loads the markup.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses.CalcMiddle;

namespace Welnovel.Analytic31.UserControls.Controls.CalcMiddleControls {
    public partial class CalculationMiddleOptions {
        #region Constructors

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors"), SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        public CalculationMiddleOptions() {
            InitializeComponent();
        }
        #endregion
        #region Properties

        /// <summary>
        /// Registered under "CalcMiddleSettings" with a null default, and values set by bindings go
        /// through GetValue/SetValue, not the wrapper below.
        /// </summary>
        public static readonly DependencyProperty CalcMiddleSettingsProperty = DependencyProperty.Register("CalcMiddleSettings", typeof(CalcMiddleSettings), typeof(CalculationMiddleOptions), new PropertyMetadata(null));
        public CalcMiddleSettings CalcMiddleSettings {
            get { return (CalcMiddleSettings)GetValue(CalcMiddleSettingsProperty); }
            set { SetValue(CalcMiddleSettingsProperty, value); }
        }
        #endregion
    }
}
