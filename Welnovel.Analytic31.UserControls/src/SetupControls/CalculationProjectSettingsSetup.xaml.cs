/*
 * Hosts a calculation settings editor whose XAML binds against a CalculationSettings object held
 * in a dependency property; the owner assigns or binds that object and the markup edits it.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.SetupControls
{
    /// <summary>
    /// Interaction logic for CalculationProjectSettingsSetup.xaml
    /// </summary>
    public partial class CalculationProjectSettingsSetup : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the value starts as null; WPF bindings call SetValue
        /// directly, so logic placed in the CLR wrapper would be skipped.
        /// </summary>
        public static readonly DependencyProperty CalculationSettingsProperty =
            DependencyProperty.Register("CalculationSettings", typeof (CalculationSettings), typeof (CalculationProjectSettingsSetup));

        
        public CalculationProjectSettingsSetup()
        {
            InitializeComponent();
        }

        public CalculationSettings CalculationSettings
        {
            get { return (CalculationSettings)GetValue(CalculationSettingsProperty); }
            set { SetValue(CalculationSettingsProperty, value); }
        }
    }
}
