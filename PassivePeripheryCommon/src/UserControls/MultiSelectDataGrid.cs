/*
 * A DataGrid that republishes its current selection as a bindable dependency property, since the
 * base SelectedItems is a plain read-only list. On each selection change it copies the selected
 * rows into a new list and stores it, so bindings receive a fresh list object every time.
 */
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PassivePeripheryCommon.UserControls
{
    /// <summary>
    /// DataGrid с возможностью мультивыбора строк
    /// </summary>
    public class MultiSelectDataGrid : DataGrid
    {
        /// <summary>
        /// Выбранные строки
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(
            "SelectedItems",
            typeof (IList),
            typeof (MultiSelectDataGrid),
            new PropertyMetadata(null));


        /// <summary>
        /// Список выбранных строк
        /// </summary>
        public new IList SelectedItems
        {
            get { return (IList) GetValue(SelectedItemsProperty); }
            // Throws on every call; the value is written only by OnSelectionChanged, directly
            // through SetValue.
            set { throw new System.Exception("Аяяй"); }
        }
        
        /// <summary>
        /// Вызывает событие <see cref="System.Windows.Controls.Primitives.Selector.SelectionChanged"/> .
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // The base call runs first so its SelectedItems already includes the change; the
            // snapshot replaces the old list rather than updating it.
            SetValue(SelectedItemsProperty, base.SelectedItems.OfType<object>().ToList());
        }

        
    }
}
