/*
 * Lets a DataGrid fill a series down one column from its first selected cells. Setting the
 * attached IsAutoFillEnabled flag hooks key and selection handlers. Holding left Ctrl switches the
 * grid to cell selection. Selection in that mode is held to a single column, and any
 * DataGridSelectionAdorner on the grid is cleared. Releasing Ctrl returns the grid to full-row
 * selection. The GetFillFunction overloads turn one or two template values into an Action that
 * writes the value for position i, and GetBinding finds the binding a cell shows so a CellWrapper
 * can be built over it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Text.RegularExpressions;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Scheduler.UI.UserControls;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Controls.Common;

namespace Welnovel.Panel.Scheduler.UI.Helpers
{
    public static class AutoFillHelper
    {
        #region 附加属性

        /// <summary>
        /// Defaults to false; only a DataGrid reacts to a change, through IsAutoFillChanged.
        /// </summary>
        public static readonly DependencyProperty IsAutoFillEnabledProperty =
            DependencyProperty.RegisterAttached("IsAutoFillEnabled", typeof(bool), typeof(AutoFillHelper), new FrameworkPropertyMetadata(false, IsAutoFillChanged));

        public static void SetIsAutoFillEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsAutoFillEnabledProperty, value);
        }

        public static bool GetIsAutoFillEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsAutoFillEnabledProperty);
        }

        private static void IsAutoFillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var datagrid = d as DataGrid;
            if (datagrid == null)
            {
                return;
            }
            // Comparing with true.Equals handles the boxed NewValue; any other value, false
            // included, detaches all three handlers.
            if (true.Equals(e.NewValue))
            {
                datagrid.SelectedCellsChanged += SelectedCellsChanged;
                datagrid.PreviewKeyDown += PreviewKeyDown;
                datagrid.PreviewKeyUp += PreviewKeyUp;
            }
            else
            {
                datagrid.SelectedCellsChanged -= SelectedCellsChanged;
                datagrid.PreviewKeyDown -= PreviewKeyDown;
                datagrid.PreviewKeyUp -= PreviewKeyUp;
            }
        }
        /// <summary>
        /// Only the left Ctrl key toggles the selection mode here, while the adorner's mouse
        /// handler accepts either Ctrl key.
        /// </summary>
        private static Key SwitchKey = Key.LeftCtrl;
        private static void PreviewKeyUp(object sender, KeyEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }

            // Releasing the key restores row selection, so cell-level selection lasts only while
            // Ctrl is held down.
            if (e.Key == SwitchKey)
            {
                dataGrid.SelectionUnit = DataGridSelectionUnit.FullRow;
            }
        }
        private static void PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }

            // Key repeat raises this again while Ctrl is held, which just sets the same
            // SelectionUnit once more.
            if (e.Key == SwitchKey)
            {
                dataGrid.SelectionUnit = DataGridSelectionUnit.Cell;
            }
        }
        private static void SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            // Ignored in FullRow mode, so ordinary row selection neither clears the frame nor
            // drops cells.
            if (dataGrid == null || dataGrid.SelectionUnit != DataGridSelectionUnit.Cell)
            {
                return;
            }
            //清除之前的adorner
            var layer = AdornerLayer.GetAdornerLayer(dataGrid);
            // GetAdorners returns null when the grid has no adorners at all; ToArray collects the
            // matches before any is removed from the layer.
            var adorners = layer.GetAdorners(dataGrid);
            if (adorners != null)
            {
                foreach (var adorner in adorners.Where(ad => ad is DataGridSelectionAdorner).ToArray())
                {
                    layer.Remove(adorner);
                }
            }
            // The first selected cell fixes the column; each other selected cell whose column
            // DisplayIndex differs is deselected, which keeps the selection to one column. Cells
            // with no generated DataGridCell are left as they are.
            var selectedCell = dataGrid.SelectedCells.FirstOrDefault();
            foreach (var cell in dataGrid.SelectedCells.Where(i => i.Column.DisplayIndex != selectedCell.Column.DisplayIndex))
            {
                var selectedCells = DataGridSelectionAdorner.GetDataGridCell(cell);
                if (selectedCells != null)
                {
                    selectedCells.IsSelected = false;
                }
            }
        }
        #endregion


        #region Internal

        /// <summary>
        /// Builds the writer for a fill run from the first one or two sources, read through getter
        /// and written through setter; sources must hold at least one item. For int or double, a
        /// second value that differs sets the step to their difference, so 2 and 5 give 2, 5, 8 for
        /// i = 0, 1, 2; otherwise the step is 1. A string steps its last run of digits. Any other
        /// type gives an Action that does nothing.
        /// </summary>
        internal static Action<int, T> GetFillFunction<T>(IList<T> sources,
            Func<T, object> getter, Action<T, object> setter)
        {
            var defaultAction = new Action<int, T>((i, t) => { });
            var value = getter(sources[0]);
            if (value is int)
            {
                if (sources.Count >= 2 && !Equals(value, getter(sources[1])))
                {
                    return (i, t) => setter(t, Convert.ToInt32(value) + (Convert.ToInt32(getter(sources[1])) - Convert.ToInt32(value)) * i);
                }
                return (i, t) => setter(t, Convert.ToInt32(value) + i);
            }
            if (value is double)
            {
                if (sources.Count >= 2 && !Equals(value, getter(sources[1])))
                {
                    return (i, t) => setter(t, (double)value + ((double)getter(sources[1]) - (double)value) * i);
                }
                return (i, t) => setter(t, (double)value + i);
            }
            if (value is string)
            {
                // Each match covers one digit run with the non-digits around it, so group 1 of the
                // last match is the last number in the text, as 7 in "Room7". Convert.ToInt32
                // throws OverflowException for a run too long for an int.
                var regex = new Regex(@"\D*(\d+)\D*");
                var firstMatches = regex.Matches(value as string);
                var secondMatches = sources.Count > 1 ? regex.Matches(getter(sources[1]) as string ?? "") : null;
                if (firstMatches.Count == 0)
                {
                    return defaultAction;
                }
                if (!firstMatches.OfType<Match>().Last().Success)
                {
                    return defaultAction;
                }
                var minStart = Convert.ToInt32(firstMatches.OfType<Match>().Last().Groups[1].Value);
                // Without a usable second string the number counts up from the first, so "Room7"
                // yields Room7, Room8, Room9.
                if (secondMatches == null || secondMatches.Count == 0 || !secondMatches.OfType<Match>().Last().Success)
                {
                    // String.Replace swaps every occurrence of that digit text, so in "7-7" both
                    // sevens change.
                    return (i, t) => setter(t, ((string)value).Replace(firstMatches.OfType<Match>().Last().Groups[1].Value,
                        (minStart + i)+""));
                }
                var maxStart = Convert.ToInt32(secondMatches.OfType<Match>().Last().Groups[1].Value);
                if (minStart == maxStart)
                {
                    return (i, t) => setter(t, ((string)value).Replace(firstMatches.OfType<Match>().Last().Groups[1].Value,
                        (minStart + i)+""));
                }
                // With two different numbers the templates alternate by i % 2 and the number grows
                // by their difference: "Room7" and "Room9" give Room7, Room9, Room11, Room13.
                return (i, t) => setter(t,
                    ((string)getter(sources[i % 2])).Replace(
                        (i%2 == 0 ? firstMatches : secondMatches).OfType<Match>()
                            .Last()
                            .Groups[1]
                            .Value,
                        (minStart + (maxStart - minStart)*i)+""));
            }
            return (i, wrapper) => { };
        }

        /// <summary>
        /// Same stepping rules as the generic overload, but reads templates and writes targets
        /// through CellWrapper.Value. Values are cast with (int) or (double) rather than converted,
        /// so the second template must hold the same type as the first. Template values are read
        /// each time the Action runs, not when it is built.
        /// </summary>
        internal static Action<int, CellWrapper> GetFillFunction(IList<CellWrapper> templateCells)
        {
            var defaultAction = new Action<int, CellWrapper>((i, c) => { });
            if (templateCells[0].Value is int)
            {
                if (templateCells.Count >= 2 && !Equals(templateCells[0].Value, templateCells[1].Value))
                {
                    return (i, wrapper) => wrapper.Value = (int)templateCells[0].Value + ((int)templateCells[1].Value - (int)templateCells[0].Value) * i;
                }
                return (i, wrapper) => wrapper.Value = (int)templateCells[0].Value + i;
            }
            if (templateCells[0].Value is double)
            {
                if (templateCells.Count >= 2 && !Equals(templateCells[0].Value, templateCells[1].Value))
                {
                    return (i, wrapper) => wrapper.Value = (double)templateCells[0].Value + ((double)templateCells[1].Value - (double)templateCells[0].Value) * i;
                }
                return (i, wrapper) => wrapper.Value = (double)templateCells[0].Value + i;
            }
            if (templateCells[0].Value is string)
            {
                var regex = new Regex(@"\D*(\d+)\D*");
                var firstMatches = regex.Matches(templateCells[0].Value as string);
                var secondMatches = templateCells.Count > 1 ? regex.Matches(templateCells[1].Value as string ?? "") : null;

                if (firstMatches.Count == 0)
                {
                    return defaultAction;
                }

                if (!firstMatches.OfType<Match>().Last().Success)
                {
                    return defaultAction;
                }
                var minStart = Convert.ToInt32(firstMatches.OfType<Match>().Last().Groups[1].Value);
                if (secondMatches == null || secondMatches.Count == 0 || !secondMatches.OfType<Match>().Last().Success)
                {
                    return (i, wrapper) => wrapper.Value = ((string)templateCells[0].Value).Replace(firstMatches.OfType<Match>().Last().Groups[1].Value,
                        (minStart + i).ToString());
                }
                var maxStart = Convert.ToInt32(secondMatches.OfType<Match>().Last().Groups[1].Value);
                if (minStart == maxStart)
                {
                    return (i, wrapper) => wrapper.Value = ((string)templateCells[0].Value).Replace(firstMatches.OfType<Match>().Last().Groups[1].Value,
                        (minStart + i).ToString());
                }
                return (i, wrapper) => wrapper.Value =
                    ((string)templateCells[i % 2].Value).Replace(
                        (i % 2 == 0 ? firstMatches : secondMatches).OfType<Match>()
                            .Last()
                            .Groups[1]
                            .Value,
                        (minStart + (maxStart - minStart) * i).ToString());
            }
            return (i, wrapper) => { };
        }
        #endregion

        #region Fill Function

        /// <summary>
        /// Picks the binding behind a cell's value. It tries, in order, the editing control's
        /// binding for a SchedulerColumn that has a control for this row, an IAutoFillColumn's
        /// AutoFillBinding, a DataGridTextColumn's Binding, and last a binding found on an element
        /// inside the cell. An IAutoFillColumn whose AutoFillBinding is null goes straight to the
        /// element search and skips the text column binding.
        /// </summary>
        public static BindingBase GetBinding(this DataGridCell cell)
        {
            var textColumn = cell.Column as DataGridTextColumn;
            var autoFillColumn = cell.Column as IAutoFillColumn;
            var columnControl = cell.Column as SchedulerColumn;
            if (columnControl != null)
            {
                var controlItem = columnControl.GetControl(cell.DataContext);
                if (controlItem != null)
                {
                    return controlItem.EditingControl.GetElementBinding();
                }
            }
            return (autoFillColumn != null ? autoFillColumn.AutoFillBinding : textColumn?.Binding) ?? GetElementBinding(cell);
        }
        /// <summary>
        /// Tries each control type and property in turn and returns the first binding found, so a
        /// bound TextBlock wins over a ComboBox further down, and SelectedValue is tried before
        /// SelectedItem.
        /// </summary>
        public static BindingBase GetElementBinding(this FrameworkElement element)
        {
            return GetElementBinding<TextBlock>(element, TextBlock.TextProperty)//可能由Text，也可能是TextTemplate
                ?? GetElementBinding<TextBox>(element, TextBox.TextProperty)
                ?? GetElementBinding<DoubleTextBlock>(element, FormatedTextBlock<double>.ValueProperty)
                ?? GetElementBinding<IntTextBlock>(element, FormatedTextBlock<int>.ValueProperty)
                ?? GetElementBinding<DoubleTextBox>(element, DigitTextBox<double>.ValueProperty)
                ?? GetElementBinding<IntTextBox>(element, DigitTextBox<int>.ValueProperty)
                ?? GetElementBinding<ComboBox>(element, Selector.SelectedValueProperty)
                ?? GetElementBinding<ComboBox>(element, Selector.SelectedItemProperty);
            
        }

        private static BindingBase GetElementBinding<T>(FrameworkElement parent, DependencyProperty property) where T : FrameworkElement
        {
            // Uses the element itself if it is a T, else a T child found through GetVisualChild.
            // GetBindingExpression yields null when the property is not set by a single Binding,
            // so that type is skipped.
            var control = parent as T ?? parent.GetVisualChild<T>();
            var expression = control?.GetBindingExpression(property);
            return expression?.ParentBinding;
        }
        #endregion
    }
}
