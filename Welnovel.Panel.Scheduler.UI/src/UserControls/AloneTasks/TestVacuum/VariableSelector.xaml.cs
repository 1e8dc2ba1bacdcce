/*
 * Lets the user pick a variable id from the DataContext, which must implement
 * IVariableDependentProcessingItem to supply Variables. The ComboBox and the menu are filled from
 * those Variables when loaded or opened, so they show the list as it is at that moment. Clicking a
 * menu entry writes that variable's Id into SelectedItem.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Scheduler.Tasks.Events.Model;
using Welnovel.Panel.Scheduler.UI.Interfaces;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.TestVacuum
{
    /// <summary>
    /// Interaction logic for VariableSelector.xaml
    /// </summary>
    public partial class VariableSelector : UserControl
    {
        /// <summary>
        /// Holds the chosen variable id as a string, starting as null.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(string), typeof(VariableSelector), new PropertyMetadata(null));

        public string SelectedItem
        {
            get { return (string)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public VariableSelector()
        {
            InitializeComponent();
        }

        private void DropDownOpened(object sender, EventArgs e)
        {
            if (!(sender is ComboBox cb))
                return;
            var context = DataContext as IVariableDependentProcessingItem;
            if (context == null)
                return;
            // Variables are read again on every open, so items added since the last open appear.
            cb.ItemsSource = context.Variables;
        }

        private void ComboBoxLoaded(object sender, RoutedEventArgs e)
        {
            DropDownOpened(sender, EventArgs.Empty);
        }

        private void VariableMenuOpened(object sender, RoutedEventArgs e)
        {
            if (!(sender is Menu))
                return;
            var context = DataContext as IVariableDependentProcessingItem;
            if (context == null)
                return;
            if (!(e.OriginalSource is MenuItem mi))
                return;
            // WPF rejects setting ItemsSource while Items holds directly added entries, so those
            // are cleared first. Once ItemsSource is set, later opens skip the clear.
            if (mi.Items.Count > 0 && mi.ItemsSource == null)
                mi.Items.Clear();
            mi.ItemsSource = context.Variables;
        }

        private void VariableClick(object sender, RoutedEventArgs e)
        {
            if (!(e.OriginalSource is MenuItem mi))
                return;
            // Clicking an item whose DataContext is not a ProcessingVariable sets SelectedItem to
            // null.
            SelectedItem = (mi.DataContext as ProcessingVariable)?.Id;
        }
    }

    internal class SelectedItemToVisibilityConverter : ConverterBase<SelectedItemToVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Visible only while no variable is chosen, meaning the value is null or empty.
            return string.IsNullOrEmpty(value as string) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
