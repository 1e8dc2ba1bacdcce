/*
 * Builds the WPF grid layout that MethodViewer shows for each stage of a method. Every grid gets
 * three auto-width columns whose SharedSizeGroup names keep labels and values aligned across all
 * nested grids, because the viewer marks its outer grid as a shared size scope. InitStage fills a
 * stage's title grid and ties the value grid's visibility to the stage. CreateParameters reflects
 * over the stage's public properties and adds one row per parameter, holding a label and a bound
 * editor. Rows are appended in two steps: AddRow creates the row and SetupRow puts an element into
 * the last row, so the order of these calls decides where elements land.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using ComboBox = System.Windows.Controls.ComboBox;
using TextBox = System.Windows.Controls.TextBox;

namespace Welnovel.PeripheryPlugin.Common.UI
{
    public static class MVHelper
    {
        /// <summary>
        /// Shared size group names. Every grid set up by InitColumns uses both, so column 0 and
        /// column 2 keep one width across all grids under the same shared size scope.
        /// </summary>
        private const string Column1 = "ColumnTitle";
        private const string Column2 = "ColumnCheckBox";

        /// <summary>
        /// Appends an auto-height row. With a brush, a borderless Border filling the new row serves
        /// as its background; it is added before the row's other content, so it is drawn beneath
        /// it.
        /// </summary>
        public static void AddRow(this Grid grid, Brush brush = null)
        {
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            if (brush != null)
            {
                var border = new Border { BorderThickness = new Thickness(0), Background = brush };
                // A span of 100 is larger than the three columns InitColumns makes; the grid
                // clamps the span, so the border covers the whole row.
                Grid.SetColumnSpan(border, 100);
                grid.SetupRow(border);
            }
        }

        /// <summary>
        /// Column indices are 0 for the label (min 200), 1 for a spacer of at least 5 with no size
        /// group, and 2 for the value (min 200).
        /// </summary>
        public static void InitColumns(this Grid grid)
        {
            grid.AddColumn(Column1, 200);
            grid.AddColumn(null, 5);
            grid.AddColumn(Column2, 200);
        }
        public static void AddColumn(this Grid grid, string columnName, double minWidth = 0)
        {
            grid.ColumnDefinitions.Add(new ColumnDefinition { MinWidth = minWidth, Width = GridLength.Auto, SharedSizeGroup = columnName });
        }

        /// <summary>
        /// Places the element in the last existing row, so AddRow must run first. The column is
        /// left as the caller set it, defaulting to 0.
        /// </summary>
        public static void SetupRow(this Grid grid, UIElement element)
        {
            Grid.SetRow(element, grid.RowDefinitions.Count - 1);
            grid.Children.Add(element);   
        }

        /// <summary>
        /// Index of the value column created by InitColumns.
        /// </summary>
        internal const int C2 = 2;

        /// <summary>
        /// Builds the stage header in gridTitle and makes gridValues follow the stage. The title
        /// and the check box share one row: the title adds that row, or the check box adds it when
        /// there is no title. A permanent stage with an empty title adds no row at all. All
        /// bindings read from the stage object, so later changes show without a rebuild.
        /// </summary>
        public static void InitStage(this Grid gridTitle, Stage stage, Grid gridValues, Brush brush)
        {
            gridTitle.InitColumns();
            var title = stage.Title;
            bool hasTitle = false;
            // The whole header hides when the stage's IsVisible turns false.
            gridTitle.SetBinding(UIElement.VisibilityProperty, new Binding("IsVisible") { Source = stage, Converter = Welnovel.Controls.Common.Converters.BoolToVisibility });            
            if (!(string.IsNullOrEmpty(title)))
            {
                hasTitle = true;
                gridTitle.AddRow(brush);
                var border = new Border { Height = 22 };
                var textBlock = new TextBlock() { Text = title, VerticalAlignment = VerticalAlignment.Center, FontWeight = FontWeights.Normal, Margin = new Thickness(10, 3, 5, 3) };
                border.Child = textBlock;
                gridTitle.SetupRow(border);
            }

            if (!(stage.IsPermanent))
            {
                var checkBox = new CheckBox { Margin = new Thickness(5), VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
                // IsChecked binds two-way by default, so ticking the box writes back to the stage.
                checkBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsChecked") { Source = stage });
                if (!hasTitle)
                    gridTitle.AddRow(brush);
                Grid.SetColumn(checkBox, C2);
                gridTitle.SetupRow(checkBox);
            }

            // The value grid depends on both IsVisible and IsChecked. How the two values are
            // combined is left to the BoolToVisibility converter.
            var convertMulti = new MultiBinding { Converter = Welnovel.Controls.Common.Converters.BoolToVisibility };
            convertMulti.Bindings.Add(new Binding("IsVisible") { Source = stage });
            convertMulti.Bindings.Add(new Binding("IsChecked") { Source = stage });
            gridValues.SetBinding(UIElement.VisibilityProperty, convertMulti);
        }

        /// <summary>
        /// Reflects over the stage's public properties in the order given by MethodHelper.GetOrder.
        /// For each shown property it returns two ControlInfo entries, the label and the editor,
        /// both carrying the property name and the stage Id. Each shown property gets its own row,
        /// with the label in column 0 and the editor in column 2.
        /// </summary>
        public static List<ControlInfo> CreateParameters(this Grid gridValues, Stage stage)
        {
            var result = new List<ControlInfo>();
            gridValues.InitColumns();
            var type = stage.GetType();
            var pi = type.GetProperties().OrderBy(a => MethodHelper.GetOrder(a));
            foreach (var p in pi)
            {
                var valueDescriptions = p.GetCustomAttributes(typeof(Hide), true);
                var readOnly = p.GetCustomAttributes(typeof(ReadOnlyAttribute), true);
                // A property is shown only if it has ReadOnlyAttribute or is both readable and
                // writable, is browsable per MethodHelper.GetBrowsable, and has no Hide attribute.
                // A get-only property carrying ReadOnlyAttribute is therefore still shown.
                if (!(readOnly.Any() || (p.CanRead && p.CanWrite)) || !MethodHelper.GetBrowsable(p) || valueDescriptions.Any())
                    continue;
                var valueType = MethodHelper.GetValueType(p);
                if (valueType == ValueType.vNone)
                    continue;
                var bind = new Binding(p.Name) { Source = stage };
                FrameworkElement control;
                bool hasInnerCombo = false;
                // Any property with ReadOnlyAttribute becomes a plain TextBlock whatever its value
                // type.
                if (readOnly.Any())
                {
                    control = new TextBlock();
                    control.SetBinding(TextBlock.TextProperty, bind);
                }
                else
                    switch (valueType)
                    {
                        case ValueType.vBool:
                            control = new CheckBox { HorizontalAlignment = HorizontalAlignment.Center };
                            control.SetBinding(ToggleButton.IsCheckedProperty, bind);
                            break;

                        case ValueType.vEnum:
                            control = new Welnovel.Controls.Common.EnumComboBox();
                            // The application's "baseCombo" style, if found, becomes the base of a
                            // style targeting EnumComboBox. If it is not found, BasedOn is null.
                            var style = new Style(typeof(ComboBox));
                            style.BasedOn = Application.Current.TryFindResource("baseCombo") as Style;
                            control.Style = new Style(typeof(Welnovel.Controls.Common.EnumComboBox), style);
                            // Items come from an optional sibling property with the "Values"
                            // suffix; for example, property Mode reads ModeValues. Without that
                            // sibling, no ItemsSource binding is set here.
                            var enumValuesName = p.Name + "Values";
                            if ((pi.FirstOrDefault(a => a.Name == enumValuesName) != null))
                                control.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(enumValuesName) { Source = stage });
                            control.SetBinding(Selector.SelectedValueProperty, bind);
                            break;

                        case ValueType.vInt:
                            control = new Welnovel.Controls.Common.IntTextBox();
                            var intBaseStyle = new Style(typeof(TextBox));
                            intBaseStyle.BasedOn = Application.Current.TryFindResource("baseTextBoxStyle") as Style;
                            control.Style = new Style(typeof(Welnovel.Controls.Common.IntTextBox), intBaseStyle);
                            control.SetBinding(Welnovel.Controls.Common.DigitTextBox<int>.ValueProperty, bind);
                            break;

                        case ValueType.vArray:
                            // An array property needs a "Values" sibling as its list of choices.
                            // Without one, the property is skipped before any row is added.
                            var valuesPropName = p.Name + "Values";
                            if ((pi.FirstOrDefault(a => a.Name == valuesPropName) == null))
                                continue;
                            control = new Welnovel.Controls.Common.UserControls.MultiSelectComboBox();
                            hasInnerCombo = true;
                            control.SetBinding(Welnovel.Controls.Common.UserControls.MultiSelectComboBox.ItemsSourceProperty, new Binding(valuesPropName) { Source = stage });
                            // The binding is two-way: MultiComboBoxConverter passes the property
                            // value through and turns the selection list back into the property's
                            // type.
                            var selectionBinding = new Binding(p.Name) { Source = stage, Mode = BindingMode.TwoWay, Converter = MultiComboBoxConverter.Instance };
                            control.SetBinding(Welnovel.Controls.Common.UserControls.MultiSelectComboBox.SelectedValueProperty, selectionBinding);
                            break;

                        case ValueType.vDouble:
                            control = new Welnovel.Controls.Common.DoubleTextBox();
                            var doubleBaseStyle = new Style(typeof(TextBox));
                            doubleBaseStyle.BasedOn = Application.Current.TryFindResource("baseTextBoxStyle") as Style;
                            control.Style = new Style(typeof(Welnovel.Controls.Common.DoubleTextBox), doubleBaseStyle);
                            control.SetBinding(Welnovel.Controls.Common.DigitTextBox<double>.ValueProperty, bind);
                            break;

                        // Value types not listed here fall back to a check box bound like a bool.
                        default:
                            control = new CheckBox { HorizontalAlignment = HorizontalAlignment.Center };
                            control.SetBinding(ToggleButton.IsCheckedProperty, bind);
                            break;
                    }
                // The row is added only after a control is chosen, so skipped properties leave no
                // empty rows.
                gridValues.AddRow();
                var tb = CreateTextBlock(Welnovel.Controls.Common.Enums.ConvertToString(type, p.Name));
                gridValues.SetupRow(tb);
                Grid.SetColumn(control, 2);
                gridValues.SetupRow(SetupMargin(control));
                result.Add(new ControlInfo { Control = tb, ParamName = p.Name, StageId = stage.Id });
                result.Add(new ControlInfo { Control = control, ParamName = p.Name, StageId = stage.Id });
                if (hasInnerCombo)
                {
                    // The hidden ComboBox goes into the same row in column 0. Hidden elements
                    // still take layout space, so the row is at least as tall as a standard
                    // ComboBox.
                    var innerCombo = new ComboBox() { Visibility = Visibility.Hidden };
                    gridValues.SetupRow(SetupMargin(innerCombo));
                }
            }
            return result; 
        }

        /// <summary>
        /// Label used for parameters and for the method title. A double click (ClickCount above 1)
        /// copies its text to the clipboard.
        /// </summary>
        internal static TextBlock CreateTextBlock(string text)
        {
            var tb = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0),
                Text = text,
            };
            tb.MouseDown += (sender, args) =>
            {
                if (args.ClickCount > 1)
                    Clipboard.SetText(((TextBlock)sender).Text);
            };
            return tb;
        }

        /// <summary>
        /// Check boxes get 5 on every side; other elements only get a 2-pixel top gap. Returns the
        /// same element so the call can be used inline.
        /// </summary>
        private static T SetupMargin<T>(T element) where T: FrameworkElement
        {
            if (element is CheckBox)
                element.Margin = new Thickness(5);
            else
                element.Margin = new Thickness(0, 2, 0, 0);
            return element;
        }
    }
}
