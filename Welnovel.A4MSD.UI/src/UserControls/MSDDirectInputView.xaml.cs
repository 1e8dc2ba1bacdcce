/*
 * Code-behind for a grid-based input control that takes a DirectInputViewModel and an MSConfig
 * through dependency properties. When DirectInput changes, a callback rebinds the speed and value
 * column headers to that view model's SpeedTitle and ValueTitle, or clears those bindings when it
 * becomes null. Button handlers pass the isotherm add, remove and default actions to whichever
 * view model is current.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.A4MSD.UI.Classes.ViewModel;
using Welnovel.A4MSD.Model.Classes;

namespace Welnovel.A4MSD.UI.UserControls
{
    /// <summary>
    /// Interaction logic for MSDDirectInputView.xaml
    /// </summary>
    public partial class MSDDirectInputView : UserControl
    {
        public static readonly DependencyProperty DirectInputProperty =
            DependencyProperty.Register("DirectInput", typeof(DirectInputViewModel), typeof(MSDDirectInputView), new UIPropertyMetadata(null, DirectInputChanged));

        /// <summary>
        /// Static change callback required by the property metadata; it routes to the instance that
        /// changed.
        /// </summary>
        private static void DirectInputChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MSDDirectInputView)d).OnDirectInputChanged();
        }

        /// <summary>
        /// Config has no change callback, so nothing in this code-behind reacts when it is set.
        /// </summary>
        public static readonly DependencyProperty ConfigProperty =
            DependencyProperty.Register("Config", typeof(MSConfig), typeof(MSDDirectInputView), new PropertyMetadata(null));

        public MSDDirectInputView()
        {
            InitializeComponent();
        }

        public DirectInputViewModel DirectInput
        {
            get { return (DirectInputViewModel)GetValue(DirectInputProperty); }
            set { SetValue(DirectInputProperty, value); }
        }

        private void OnDirectInputChanged()
        {
            var directInput = DirectInput; 
            if (directInput == null)
            {
                BindingOperations.ClearBinding(speedColumn, DataGridColumn.HeaderProperty);
                BindingOperations.ClearBinding(valueColumn, DataGridColumn.HeaderProperty);
                return;
            }

            // Source is set explicitly so each header tracks this exact view model instance, and
            // replacing DirectInput rebinds the headers to the new one.
            BindingOperations.SetBinding(speedColumn, DataGridColumn.HeaderProperty, new Binding("SpeedTitle") { Source = directInput });
            BindingOperations.SetBinding(valueColumn, DataGridColumn.HeaderProperty, new Binding("ValueTitle") { Source = directInput });
        }

        public MSConfig Config
        {
            get { return (MSConfig)GetValue(ConfigProperty); }
            set { SetValue(ConfigProperty, value); }
        }

        private void AddIsotherm(object sender, RoutedEventArgs e)
        {
            // Uses DirectInput without a null check, so it must be set before the button is
            // clicked.
            DirectInput.AddIsoterm();
        }

        private void RemoveIsotherm(object sender, RoutedEventArgs e)
        {
            DirectInput.RemoveIsoterm();
        }

        private void Default(object sender, RoutedEventArgs e)
        {
            DirectInput.Default(); 
        }
    }
}
