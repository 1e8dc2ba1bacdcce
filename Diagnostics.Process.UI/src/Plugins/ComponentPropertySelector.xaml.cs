/*
 * Lets the user pick a peak property from a DataPanel shown in a popup. The choice is exposed
 * through three bindable properties that are kept in step: the wrapper, its path and its visible
 * name. On load, the panel is given a wrapper around an empty Peak. A path bound in beforehand is
 * then looked up there to restore the wrapper and name. A selection made in the panel updates all
 * three properties and closes the popup.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic.ModBus.ModBusParams.PropertyParam.Wrappers;
using Welnovel.Analytic.ModBus.UI.UserControls;
using Welnovel.Chromatogram.Model;

namespace Diagnostics.Process.UI.Plugins
{
    public partial class ComponentPropertySelector : UserControl
    {
        /// <summary>
        /// Each of the three properties defaults to null, which means nothing is selected yet.
        /// </summary>
        public static readonly DependencyProperty SelectedPropertyProperty = DependencyProperty.Register("SelectedProperty", typeof(PropertyWrapper), typeof(ComponentPropertySelector), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectedPathProperty = DependencyProperty.Register("SelectedPath", typeof(string), typeof(ComponentPropertySelector), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectedPropertyNameProperty = DependencyProperty.Register("SelectedPropertyName", typeof(string), typeof(ComponentPropertySelector), new PropertyMetadata(null));


        public PropertyWrapper SelectedProperty
        {
            get => (PropertyWrapper)GetValue(SelectedPropertyProperty);
            set => SetValue(SelectedPropertyProperty, value);
        }
        public string SelectedPath
        {
            get => (string)GetValue(SelectedPathProperty);
            set => SetValue(SelectedPathProperty, value);
        }

        public string SelectedPropertyName
        {
            get => (string)GetValue(SelectedPropertyNameProperty);
            set => SetValue(SelectedPropertyNameProperty, value);
        }

        public ComponentPropertySelector()
        {
            InitializeComponent();
        }

        private void DataPanelLoaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is DataPanel dataPanel)) return;

            // The panel always browses a blank Peak, so it lists the peak's properties but none of
            // any real peak's values.
            dataPanel.ChromatogramWrapper =
                 new PeakWrapper(null, "Пик", new Peak());

            // A missing or unknown path leaves all three properties as they are.
            if (SelectedPath == null ||
                !dataPanel.ChromatogramWrapper.Properties.TryGetValue(SelectedPath, out WrapperBase property)) return;
            
            // The lookup may return a wrapper that is not a PropertyWrapper. In that case
            // SelectedProperty becomes null, but the path and name still come from the returned
            // wrapper.
            SelectedProperty = property as PropertyWrapper;
            SelectedPath = property.Path;
            SelectedPropertyName = property.FullVisualName;
        }

        /// <summary>
        /// Assumes the panel never reports a null property; a null propertyWrapper would throw here.
        /// </summary>
        private void SelectionChanged(DataPanel panel, PropertyWrapper propertyWrapper)
        {
            SelectedProperty = propertyWrapper;
            SelectedPath = propertyWrapper.Path;
            SelectedPropertyName = propertyWrapper.FullVisualName;

            // Closing the popup after a pick means one click both selects a property and dismisses
            // the panel.
            PopSelect.IsOpen = false;
        }
    }
}
