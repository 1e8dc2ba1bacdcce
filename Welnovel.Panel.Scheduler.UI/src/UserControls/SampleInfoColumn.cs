/*
 * A data grid text column that shows an analysis task's sample infos in one cell: red placeholder
 * text when there are none, one templated ContentControl for a single sample, and a nested
 * headerless grid with one row per sample for several. The editing element is built from
 * EditorTemplate and the display element from ViewTemplate, and only the single-sample case falls
 * back to the other template. The nested display grid isn't hit-testable, while the editing grid
 * is.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.Panel.Scheduler.Tasks.Analysis;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class SampleInfoColumn : DataGridTextColumn, IAutoFillColumn
    {
        public DataTemplate EditorTemplate { get; set; }

        public DataTemplate ViewTemplate { get; set; }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            // Rows that aren't an AnalysisTask get an empty element, so the cell shows nothing.
            var task = dataItem as AnalysisTask; 
            if (task == null)
            {
                return new FrameworkElement();
            }

            // A task without samples shows a red marker text instead of an editor.
            if (task.SampleInfos.Count < 1)
            {
                return new TextBlock { Text = "EMPTY!", Foreground = Brushes.Red };
            }

            if (task.SampleInfos.Count == 1)
            {
                // A single sample is edited in place; EditorTemplate falls back to ViewTemplate
                // when it is null.
                return new ContentControl{ContentTemplate = EditorTemplate??ViewTemplate,Content = task.SampleInfos[0]};
            }

            // For several samples the inner grid is bound straight to the task's collection, so
            // its rows follow that collection; adding and deleting rows is turned off and both
            // scrollbars are disabled.
            DataGrid grid = new DataGrid
            {
                CanUserAddRows = false,
                CanUserDeleteRows = false,
                ItemsSource = task.SampleInfos,
                AutoGenerateColumns = false,
                HeadersVisibility = DataGridHeadersVisibility.None,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
                BorderThickness = new Thickness(0),
                BorderBrush = Brushes.Transparent,
                RowHeight = 27,
                GridLinesVisibility = DataGridGridLinesVisibility.None,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                RowStyle = new Style(typeof(DataGridRow))
            };
            // Each inner row's IsSelected is two-way bound to the sample's own IsSelected, so row
            // selection and the sample's flag stay in step.
            grid.RowStyle.Setters.Add(new Setter(DataGridRow.IsSelectedProperty, new Binding("IsSelected") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay }));
            // Unlike the single-sample branch this has no fallback: both cell templates are
            // EditorTemplate, and the star width fills the cell.
            var column = new DataGridTemplateColumn
                {
                    CellTemplate = EditorTemplate,
                    CellEditingTemplate = EditorTemplate,
                    Width = new DataGridLength(1, DataGridLengthUnitType.Star)
                };
            // The inner column's header follows this column's Header through a binding, although
            // the inner grid hides its headers.
            BindingOperations.SetBinding(column, HeaderProperty, new Binding("Header") { Source = this });
            grid.Columns.Add(column);
            return grid;

        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var task = dataItem as AnalysisTask;
            if (task == null)
            {
                return new FrameworkElement();
            }

            // Same cases as the editing element, but ViewTemplate is preferred over EditorTemplate
            // for a single sample.
            if (task.SampleInfos.Count == 0)
            {
                return new TextBlock { Text = "EMPTY Element!", Foreground = Brushes.Red };
            }

            if (task.SampleInfos.Count == 1)
            {
                return new ContentControl { ContentTemplate = ViewTemplate ?? EditorTemplate, Content = task.SampleInfos[0] };
            }
            // This grid is not hit-testable, so clicks reach the outer cell and its inner rows
            // can't be selected in display mode.
            var grid = new DataGrid
            {
                CanUserAddRows = false,
                CanUserDeleteRows = false,
                ItemsSource = task.SampleInfos,
                AutoGenerateColumns = false,
                HeadersVisibility = DataGridHeadersVisibility.None,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
                BorderThickness = new Thickness(0),
                BorderBrush = Brushes.Transparent,
                RowHeight = 27,
                GridLinesVisibility = DataGridGridLinesVisibility.None,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                IsHitTestVisible = false,
                RowStyle = new Style(typeof(DataGridRow))
            };
            grid.RowStyle.Setters.Add(new Setter(DataGridRow.IsSelectedProperty, new Binding("IsSelected") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay }));
            var column = new DataGridTemplateColumn
            {
                CellTemplate = ViewTemplate,
                CellEditingTemplate = ViewTemplate,
                Width = new DataGridLength(1, DataGridLengthUnitType.Star)
            };
            BindingOperations.SetBinding(column, HeaderProperty, new Binding("Header") { Source = this });
            grid.Columns.Add(column);
            return grid;
        }


        /// <summary>
        /// Binding supplied through IAutoFillColumn; this class only stores it.
        /// </summary>
        public BindingBase AutoFillBinding { get; set; }
    }
}
