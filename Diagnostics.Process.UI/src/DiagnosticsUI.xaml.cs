/*
 * Edits a list of diagnostic parameters for one chromatogram and also acts as the edit-plugin
 * factory: GetUserControl builds a new control from the host's extras and the package's
 * chromatogram. Menu items clone a parameter template into Settings.Params. Selecting an item in
 * the list sends that item's time adapters to the plot channel. Only DiagnosticParam items can be
 * dropped on the list, and a dropped item becomes the selection. Handlers that touch Settings rely
 * on it having been set, as GetUserControl does.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Diagnostics.Process.Model;
using Diagnostics.Process.UI.Plugins;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Diagnostics.Process.UI
{
    /// <summary>
    /// Interaction logic for DiagnosticsUI.xaml
    /// </summary>
    public partial class DiagnosticsUI : UserControl, IEditPlugin
    {
        public DiagnosticsSettings Settings
        {
            get => (DiagnosticsSettings)GetValue(SettingsProperty);
            set => SetValue(SettingsProperty, value);
        }


        public Chromatogram Chromatogram
        {
            get => (Chromatogram)GetValue(ChromatogramProperty);
            set => SetValue(ChromatogramProperty, value);
        }

        /// <summary>
        /// Channel name passed to MessageAggregator.Publish, so only listeners on the plot channel
        /// receive the adapters.
        /// </summary>
        private const string ChromatogramPlot = "ChromatogramPlot";

        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register(nameof(Settings), typeof(DiagnosticsSettings), typeof(DiagnosticsUI), new PropertyMetadata(default(DiagnosticsSettings)));
        public static readonly DependencyProperty ChromatogramProperty = DependencyProperty.Register(nameof(Chromatogram), typeof(Chromatogram), typeof(DiagnosticsUI), new PropertyMetadata(default(Chromatogram)));

        public DiagnosticsUI()
        {
            InitializeComponent();
        }


        public string Id => "Diagnostics.Process.ID";

        /// <summary>
        /// Returns a new control rather than this instance, so each edit session gets its own
        /// Settings and Chromatogram.
        /// </summary>
        public object GetUserControl(PluginData data, Extras settings)
        {
            return new DiagnosticsUI()
            {
                Settings = new DiagnosticsSettings(settings),
                Chromatogram = data.Package.Chromatogram
            };
        }


        private void AddParamClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is MenuItem menuItem)) return;
            if (!(menuItem.DataContext is DiagnosticParam param)) return;

            // The menu item's DataContext is only a template, so a new object of its runtime type
            // is built through its parameterless constructor and the template never enters the
            // list.
            param = Activator.CreateInstance(param.GetType()) as DiagnosticParam;
            if (param == null) return;

            Settings.Params.Add(param);
        }

        private void DeleteParamClick(object sender, RoutedEventArgs e)
        {
        }

        private void OnListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is ListBox)) return;
            if (e.AddedItems == null) return;

            // Only the first SignalDiagnosticParam among the newly selected items counts, so
            // selecting any other parameter type falls through to the default branch.
            var param = e.AddedItems.OfType<SignalDiagnosticParam>().FirstOrDefault();
            if (param == null)
            {
                // With no signal parameter selected, the plot receives the adapters of a new
                // default SignalDiagnosticParam, in reverse order.
                MessageAggregator.Publish(new SignalDiagnosticParam().TimeAdapter.OfType<INumberAdapter>().Reverse()
                    , ChromatogramPlot);
                return;
            }

            MessageAggregator.Publish(param.TimeAdapter.OfType<INumberAdapter>(), ChromatogramPlot);
        }

        private void DataGridOnInitializingNewItem(object sender, InitializingNewItemEventArgs e)
        {
        }

        private void OnDeleteParam(DiagnosticParam param)
        {
            Settings.Params.Remove(param);
        }

        private void CheckAllowDrag(object sender, DragDropListEventArgs e)
        {
            e.CanDo = true;
        }

        private void CheckAllowDrop(object sender, DragDropListEventArgs e)
        {
            // Only a DiagnosticParam may be dropped, even though CheckAllowDrag lets any item
            // start a drag.
            e.CanDo = e.DragItem is DiagnosticParam;
        }

        private void DropComplited(object sender, DragDropListEventArgs e)
        {
            LbParams.SelectedItem = e.DragItem;
        }
    }
}
