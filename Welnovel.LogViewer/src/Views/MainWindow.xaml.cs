using System.Windows;
using System.Windows.Controls;
using Welnovel.LogViewer.ViewModels;
using Welnovel.Logger;

namespace Welnovel.LogViewer.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Constructor with initialization
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handler to automatically scroll selected item into view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnDataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (dataGrid == null) return;

            if (dataGrid.SelectedItem == null) return;

            dataGrid.ScrollIntoView(dataGrid.SelectedItem);
        }

        /// <summary>
        /// Handler to import dropped files and refresh 'Log Sources'
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnDrop(object sender, DragEventArgs e)
        {
            // Only file drops are handled; any other dragged data yields null and is ignored.
            var filesPath = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (filesPath == null) return;

            // Only the first dropped file is imported with reset set, so earlier imports are
            // cleared once and later files add to that first one.
            bool reset = true;
            foreach (var filePath in filesPath)
            {
                LogManager.Import(filePath, reset, "Import");
                reset = false;
            }

            var viewModel = TryFindResource("ViewModel") as MainWindowViewModel;
            // Assigning null makes the setter reload sources from LogManager while keeping
            // existing selections.
            if (viewModel != null) viewModel.LogSourceNames = null;
        }
    }
}
