/*
 * Code-behind for a WPF editor that works on the SmartReportWrapper in its DataContext through the
 * LbPages grid of page wrappers. Command handlers edit, clone, delete, hide and show pages, apply
 * filter presets to a page's table band, save the template to disk and reset settings through the
 * enclosing Ui view. After a band edit or preset, the whole template is serialized back into the
 * report settings under its template id. The grid's default collection view gets a filter that
 * hides rejected pages, reattached whenever ItemsSource changes, and band lists get a name-based
 * filter. MyCommand turns event handlers into an ICommand, and the converter sets a Visibility
 * from whether any table column has totals.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.SmartReport.Process.Helpers;
using Welnovel.Chromatogram.SmartReport.Process.UI.Helpers;
using Welnovel.Chromatogram.SmartReport.Process.Wrappers;
using Application = System.Windows.Application;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridCell = System.Windows.Controls.DataGridCell;
using MenuItem = System.Windows.Controls.MenuItem;
using UserControl = System.Windows.Controls.UserControl;

namespace Welnovel.Chromatogram.SmartReport.Process.UI.UserControls
{
    /// <summary>
    /// Interaction logic for TemplateEditor.xaml
    /// </summary>
    public partial class TemplateEditor : UserControl
    {
        public TemplateEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Edit and Clone are enabled only when the selected row is a table page, since both act on
        /// its TableBand.
        /// </summary>
        private bool CommandEditCanExecute(object sender)
        {
            return LbPages != null &&
                   LbPages.SelectedItem is TablePageWrapper;
        }

        /// <summary>
        /// Runs the band's editor first, then re-serializes the whole report so the settings hold
        /// the edited band; any missing link in the chain ends the method silently.
        /// </summary>
        private void ComamndEditExecuted(object sender)
        {
            var lb = LbPages;
            if (lb == null)
            {
                return;
            }

            var page = lb.SelectedItem as TablePageWrapper;
            if (page == null)
            {
                return;
            }

            var band = page.TableBand;
            if (band == null)
            {
                return;
            }

            band.InvokeEditor();

            var pages = DataContext as SmartReportWrapper;
            if (pages == null)
            {
                return;
            }

            // If DataContext is not a SmartReportWrapper the editor has still run, but its changes
            // are not written into the settings.
            pages.Report.Settings[pages.Report.Settings.TemplateId] = TemplateSerializer.Serialize( pages );
        }

        private bool CommandCloneCanExecute(object sender)
        {
            return LbPages != null && 
                LbPages.SelectedItem is TablePageWrapper;
        }

        /// <summary>
        /// The copy is inserted directly after its source, e.g. a selected page at index 2 yields a
        /// clone at index 3, and it gets a fresh id formatted as 32 hex digits with no hyphens.
        /// </summary>
        private void ComamndCloneExecuted(object sender)
        {
            var lb = LbPages;
            if (lb == null)
            {
                return;
            }

            var page = lb.SelectedItem as PageWrapper;
            if (page == null)
            {
                return;
            }

            // Cloning only works when ItemsSource is the ObservableCollection itself; with any
            // other source type nothing is added.
            var pages = lb.ItemsSource as ObservableCollection<PageWrapper>;
            if (pages == null)
            {
                return;
            }
            
            var index = pages.IndexOf( page );
            var clone = page.Clone( Guid.NewGuid().ToString( "N" ) );
            pages.Insert( index + 1, clone );
            
          }

        /// <summary>
        /// Only pages with a non-empty CloneId can be deleted, so pages without one always stay in
        /// the list.
        /// </summary>
        private bool CommandDeleteCanExecute(object sender)
        {
            var lb = LbPages;
            if (lb == null)
            {
                return false;
            }

            var page = lb.SelectedItem as PageWrapper;
            if (page == null)
            {
                return false;
            }

            return !string.IsNullOrEmpty( page.CloneId );
        }

        private void CommandDeleteExecuted(object sender)
        {
            var lb = LbPages;
            if (lb == null)
            {
                return;
            }

            var page = lb.SelectedItem as PageWrapper;
            // The CloneId check is repeated because Execute can be invoked without a prior
            // CanExecute query.
            if (page == null || string.IsNullOrEmpty(page.CloneId) )
            {
                return;
            }

            var pages = lb.ItemsSource as ObservableCollection<PageWrapper>;
            if (pages == null)
            {
                return;
            }

            pages.Remove( page );
        }

        private void AllowDrag(object sender, DragDropListEventArgs e)
        {
            // Any row may start a drag.
            e.CanDo = true;
        }

        private void AllowDrop(object sender, DragDropListEventArgs e)
        {
            // A drop is accepted only when the dragged item is a page wrapper.
            e.CanDo = e.DragItem is PageWrapper;
        }

        /// <summary>
        /// One checkbox click is applied to every selected ColumnWrapper row, so several columns
        /// can be shown or hidden at once; an indeterminate (null) state counts as unchecked.
        /// </summary>
        private void ColumnVisibilityChecked(object sender, RoutedEventArgs e)
        {
            var cell = sender as DataGridCell;
            if (cell == null )
            {
                return;
            }

            var cb = cell.GetVisualChild<CheckBox>();
            if (cb == null )
            {
                return;
            }

            var dataGrid = cb.GetVisualParent<DataGrid>();
            if (dataGrid == null )
            {
                return;
            }

            var definitions = dataGrid.SelectedItems.OfType<ColumnWrapper>().ToArray();
            foreach (var definition in definitions)
            {
                definition.IsVisible = cb.IsChecked.GetValueOrDefault();
            }
        }

        /// <summary>Executes the command "Save".</summary>
        /// <param name="sender">
        ///     The source of the command.
        /// </param>
        private void CommandSaveExecuted(object sender)
        {
            var pages = DataContext as SmartReportWrapper;
            if (pages == null)
            {
                return;
            }

            // The write runs inside the impersonation scope so file access happens under that
            // identity.
            using (SecureUser.Impersonate(false))
            {
                // FileMode.Create overwrites any existing DefaultSettings.xml, and FileShare.Read
                // lets other readers open it during the write.
                using (var file = new FileStream(Path.Combine(Analytic3DataPath.Templates, @"DefaultSettings.xml"), 
                    FileMode.Create, FileAccess.ReadWrite, FileShare.Read ) )
                {
                    // Encoding.UTF8 makes the writer emit a byte order mark before the serialized
                    // text.
                    using (var sw = new StreamWriter(file, Encoding.UTF8))
                    {
                        var content = TemplateSerializer.Serialize(pages);
                        sw.Write(content);
                    }
                }
            }
        }

        /// <summary>
        /// Same path as CommandResetExecuted but passes false to Reset; the DataContext check only
        /// gates the call and its value is not used.
        /// </summary>
        private void ResetToDefaults(object sender)
        {
            var ctrl = DataContext as SmartReportWrapper;
            if ( ctrl == null )
            {
                return;
            }


            // Looks up the nearest visual ancestor of type Ui; outside such a view nothing is
            // reset.
            var parentView = this.GetVisualParent<Ui>();
            if (parentView == null)
            {
                return;
            }

            parentView.ReportSettingsManager.Reset( false );
        }

        private bool BandFilter(object sender)
        {
            var band = sender as DataBandWrapper;

            // Only bands whose Name contains "SHOW" pass, compared case-sensitively with ordinal
            // rules.
            return band != null &&
                   ( band.Name.Contains( "SHOW" ) );
        }

        private void ItemsControlLoaded(object sender, RoutedEventArgs e)
        {
            var ctrl = sender as ItemsControl;
            if ( ctrl == null )
            {
                return;
            }

            var descriptor = DependencyPropertyDescriptor.FromProperty( ItemsControl.ItemsSourceProperty, typeof(ItemsControl) );
            // Removing before adding keeps repeated Loaded events from attaching the same handler
            // more than once.
            descriptor.RemoveValueChanged( ctrl, BandsSourceChanged );
            descriptor.AddValueChanged( ctrl, BandsSourceChanged );

            // Applied once now, because the value-changed handler fires only for later ItemsSource
            // changes.
            BandsSourceChanged( sender, null );
        }

        private void BandsSourceChanged(object sender, EventArgs e)
        {
            var ctrl = sender as ItemsControl;
            if ( ctrl == null )
            {
                return;
            }

            // Each new ItemsSource has its own default view, so the filter must be attached again
            // after every change.
            var collection = CollectionViewSource.GetDefaultView( ctrl.ItemsSource );
            if ( collection == null )
            {
                return;
            }

            collection.Filter += BandFilter;
        }

        private void CommandResetExecuted(object sender)
        {
            var ctrl = DataContext as SmartReportWrapper;
            if ( ctrl == null )
            {
                return;
            }

            var parentView = this.GetVisualParent<Ui>();
            if (parentView == null)
            {
                return;
            }

            parentView.ReportSettingsManager.Reset( true );
        }

        /// <summary>
        /// Hide needs at least one page selected; the handler then acts on every selected page.
        /// </summary>
        private bool CommandHideCanExecute(object sender)
        {
            var lb = LbPages;
            if ( lb == null )
            {
                return false;
            }

            return lb.SelectedItem is PageWrapper ;
        }

        private void CoammandHideExecuted(object sender)
        {
            var lb = LbPages;
            if ( lb == null )
            {
                return;
            }

            // Copied to an array first because hiding can change the filtered view and with it
            // SelectedItems during the loop.
            var pages = lb.SelectedItems.OfType<PageWrapper>().ToArray();
            foreach (var page in pages)
            {
                // IsRejected is what PagesFilter tests, so these pages leave the grid once the
                // view is refreshed.
                page.IsRejected = true;
                page.IsVisible = false;
            }

            // The view does not re-run its filter on property changes, so an explicit refresh is
            // needed.
            UpdateDataGrid(lb);
        }

        /// <summary>
        /// Refresh re-evaluates PagesFilter for every item; a null view, such as for a null
        /// ItemsSource, is skipped.
        /// </summary>
        private static void UpdateDataGrid(DataGrid lb)
        {
            var itemsView = CollectionViewSource.GetDefaultView( lb.ItemsSource );
            if ( itemsView == null )
            {
                return;
            }

            itemsView.Refresh();
        }

        private void CommandShowAllExecuted(object sender)
        {
            var ctrl = DataContext as SmartReportWrapper;
            if ( ctrl == null )
            {
                return;
            }

            // Only IsRejected is cleared here; IsVisible keeps whatever value hiding left on each
            // page.
            foreach (var page in ctrl.Pages )
            {
                page.IsRejected = false;
            }

            UpdateDataGrid(LbPages);
        }

        private bool PagesFilter(object sender)
        {
            var page = sender as PageWrapper;

            // Items that are not page wrappers are filtered out as well.
            return page != null &&
                   !page.IsRejected;
        }

        /// <summary>
        /// Same remove-then-add guard as ItemsControlLoaded, here for the pages grid's ItemsSource.
        /// </summary>
        private void PagesLoaded(object sender, RoutedEventArgs e)
        {
            DependencyPropertyDescriptor.FromProperty( ItemsControl.ItemsSourceProperty, typeof(DataGrid))
                .RemoveValueChanged( LbPages, ItemsSourceChanged);

            DependencyPropertyDescriptor.FromProperty( ItemsControl.ItemsSourceProperty, typeof(DataGrid))
                .AddValueChanged( LbPages, ItemsSourceChanged);

            var viewSource = CollectionViewSource.GetDefaultView( LbPages.ItemsSource );

            if ( viewSource == null )
            {
                return;
            }

            // Assigning Filter replaces any previous predicate on the view rather than adding to
            // it.
            viewSource.Filter = PagesFilter;
        }

        private void ItemsSourceChanged(object sender, EventArgs e)
        {
            var viewSource = CollectionViewSource.GetDefaultView( LbPages.ItemsSource );

            if ( viewSource == null )
            {
                return;
            }

            viewSource.Filter = PagesFilter;
        }

        private void PresetClick( object sender,RoutedEventArgs e )
        {
            var mi = sender as MenuItem;
            if ( mi == null )
            {
                return;
            }

            // Each preset menu item carries its FilterPreset as DataContext, so the clicked item
            // names the preset to use.
            var preset = mi.DataContext as FilterPreset;
            if ( preset == null )
            {
                return;
            }

            var lb = LbPages;
            if ( lb == null )
            {
                return;
            }

            var page = lb.SelectedItem as TablePageWrapper;
            if ( page == null )
            {
                return;
            }

            var band = page.TableBand;
            if ( band == null )
            {
                return;
            }

            band.Filter = preset.Filter;


            // A new unique Tag value each time ensures anything bound to or watching Tag sees a
            // change even when the same preset is chosen twice.
            LbPages.Tag = Guid.NewGuid().ToString();

            var pages = DataContext as SmartReportWrapper;
            if ( pages == null )
            {
                return;
            }

            // As in the edit command, the preset change is persisted by re-serializing the whole
            // template into the settings.
            pages.Report.Settings[pages.Report.Settings.TemplateId] = TemplateSerializer.Serialize( pages ); 
        }
    }


    /// <summary>
    /// Adapts handler delegates to ICommand so code-behind methods can be wired as commands.
    /// </summary>
    class MyCommand : ICommand 
    { 
        public string Text { get; set; } 
        void ICommand.Execute(object parameter) 
        { 
            var ev = Executed; 
            if (ev != null) ev(parameter); 
        } 

        bool ICommand.CanExecute(object parameter) 
        { 
            var ev = CanExecute; 
            // With no CanExecute handler the command is always enabled; with several attached, the
            // last handler's result decides.
            return ev == null || ev(parameter); 
        } 

        public event EventHandler CanExecuteChanged 
        { 
            // Forwarding to RequerySuggested lets WPF re-query CanExecute on its own after input
            // and focus changes.
            add { CommandManager.RequerySuggested += value; } 
            remove { CommandManager.RequerySuggested -= value; } 
        } 
        public event Predicate<object> CanExecute; 
        public event Action<object> Executed; 
    } 

    /// <summary>
    /// Returns Visible only when the bound table band has at least one column with a Total or
    /// TotalEx, otherwise Collapsed, including for a null or non-band value.
    /// </summary>
    class FormatColumnVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var wrapper = value as TableBandWrapper;

            if (wrapper == null)
            {
                return Visibility.Collapsed;
            }

            return wrapper.Columns.Any( c => c.Total != null || c.TotalEx != null ) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way converter: values coming back from the target are ignored.
            return Binding.DoNothing;
        }
    }

}
