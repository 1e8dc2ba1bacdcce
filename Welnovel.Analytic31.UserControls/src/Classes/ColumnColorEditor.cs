using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Welnovel.Analytic31.UserControls.Classes
{
    /// <summary>
    /// Editor of a column's colouring conditions (ColumnHandler's "Раскраска" window): each row is one
    /// colour with its condition on the current column; rows are added (with the next colour of
    /// CalcTupleWrapper.ColorCollection) and removed here. The window's OK keeps the edits, Cancel
    /// restores the snapshot ColumnHandler took.
    /// </summary>
    public class ColumnColorEditor : UserControl
    {
        private readonly ListBox _list = new ListBox { MinHeight = 100 };
        private ConditionCalculatorsWrapper _conditionCalculatorsWrapper;

        public ColumnColorEditor()
        {
            // Each row is drawn as a 40×16 swatch bound to the item's Color property, so every
            // item must expose Color.
            var swatch = new FrameworkElementFactory(typeof(Rectangle));
            swatch.SetValue(WidthProperty, 40.0);
            swatch.SetValue(HeightProperty, 16.0);
            swatch.SetBinding(Shape.FillProperty, new Binding("Color") { Converter = Converters.ColorToBrush });
            _list.ItemTemplate = new DataTemplate { VisualTree = swatch };

            var add = new Button { Content = "Добавить", Margin = new Thickness(0, 0, 5, 0) };
            add.Click += (sender, args) => AddTuple();
            var remove = new Button { Content = "Удалить" };
            remove.Click += (sender, args) => RemoveTuple();
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 5, 0, 0) };
            buttons.Children.Add(add);
            buttons.Children.Add(remove);

            var panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(_list);
            Content = panel;
        }

        public ConditionCalculatorsWrapper ConditionCalculatorsWrapper
        {
            get { return _conditionCalculatorsWrapper; }
            set
            {
                _conditionCalculatorsWrapper = value;
                // Setting null empties the list. Otherwise rows come straight from
                // CalcTupleWrappers, so adds and removes show only if that collection raises
                // change notifications.
                _list.ItemsSource = value == null ? null : value.CalcTupleWrappers;
            }
        }

        private void AddTuple()
        {
            var wrapper = ConditionCalculatorsWrapper;
            if (wrapper == null)
                return;
            // The current row count is passed in, so the new row follows the existing ones. For
            // example, with 3 rows it gets 3.
            var tuple = new CalcTupleWrapper(wrapper.CalcTupleWrappers.Count);
            // The condition is made for the column being edited before the row joins the list.
            tuple.AddNew(wrapper.CurrentPath);
            wrapper.CalcTupleWrappers.Add(tuple);
            // Selecting the new row means a following Remove acts on it.
            _list.SelectedItem = tuple;
        }

        private void RemoveTuple()
        {
            var tuple = _list.SelectedItem as CalcTupleWrapper;
            // Nothing happens when no row is selected or no wrapper is set.
            if (tuple != null && ConditionCalculatorsWrapper != null)
                ConditionCalculatorsWrapper.CalcTupleWrappers.Remove(tuple);
        }
    }
}
