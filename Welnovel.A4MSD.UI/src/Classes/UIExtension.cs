/*
 * Attached properties that add behaviour to WPF controls from XAML. TwoControls gives a Grid a
 * fixed three-column layout, and EnterApply makes Return push a TextBox's bound text to its
 * source. ChangeSelected turns a RepeatButton inside a ListBox into a step control that moves the
 * selection by the property's value; on first use it also wires the ListBox itself for scrolling
 * and the mouse wheel. IsSubscribed is a per-ListBox flag recording that this wiring is done, so
 * the ListBox handlers are attached once however many buttons it holds.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.A4MSD.UI.Classes;

namespace Welnovel.A4MSD.UI.Classes
{
    public static class UIExtension
    {
        #region TwoControls

        public static readonly DependencyProperty TwoControlsProperty =
            DependencyProperty.RegisterAttached("TwoControls", typeof(bool), typeof(UIExtension),
                                                new UIPropertyMetadata(false, OnTwoValuesChanged));

        private static void OnTwoValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Targets other than a Grid are ignored.
            var grid = d as Grid;
            if (grid != null)
            {
                // Only a change to true adds columns; setting the value back to false leaves the
                // columns in place.
                if ((true.Equals(e.NewValue)))
                {
                    // The three columns are 50 px, a 5 px gap, and the rest of the width.
                    grid.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(50)});
                    grid.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(5)});
                    grid.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)});
                }
            }
        }

        public static void SetTwoControls(Grid element, bool value)
        {
            element.SetValue(TwoControlsProperty, value);
        }

        public static bool GetTwoControls(Grid element)
        {
            return (bool) element.GetValue(TwoControlsProperty);
        }

        #endregion

        #region IsSubscribed

        /// <summary>
        /// Marks a ListBox whose selection, item, size and wheel handlers are already attached; in
        /// this code it is set only by OnSelectedChanged and never cleared.
        /// </summary>
        public static readonly DependencyProperty IsSubscribedProperty =
            DependencyProperty.RegisterAttached("IsSubscribed", typeof(bool), typeof(UIExtension),
                                                new PropertyMetadata(false));

        public static void SetIsSubscribed(ListBox element, bool value)
        {
            element.SetValue(IsSubscribedProperty, value);
        }

        public static bool GetIsSubscribed(ListBox element)
        {
            return (bool) element.GetValue(IsSubscribedProperty);
        }

        #endregion

        #region ChangeSelected

        /// <summary>
        /// The value is the step added to the owning ListBox's SelectedIndex on each click; a
        /// negative value moves toward the first item.
        /// </summary>
        public static readonly DependencyProperty ChangeSelectedProperty =
            DependencyProperty.RegisterAttached("ChangeSelected", typeof(int),
                                                typeof(UIExtension), new UIPropertyMetadata(0, OnSelectedChanged));

        private static void OnSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = d as RepeatButton;

            if (button != null)
            {
                // Removing before adding keeps exactly one Click handler when the value changes
                // more than once.
                button.Click -= button_Click;
                button.Click += button_Click;

                // If the button is not yet inside a ListBox's visual tree, no ListBox wiring
                // happens here, though clicks still find the ListBox later.
                var listBox = VisualHelper.FindVisualParent<ListBox>(button);
                if (listBox != null && !GetIsSubscribed(listBox))
                {
                    SetIsSubscribed(listBox, true);

                    // Selection changes, item collection changes and resizes all re-scroll to the
                    // selected item.
                    listBox.SelectionChanged += (a, ea) => ScrollIntoView(listBox);
                    ((INotifyCollectionChanged)listBox.Items).CollectionChanged += (o, ea) => ScrollIntoView(listBox);
                    listBox.PreviewMouseWheel += listBox_PreviewMouseWheel;
                    listBox.SizeChanged += (o, ea) => ScrollIntoView(listBox);
                }
            }
        }

        private static void listBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A positive wheel delta adds 10 to the index and a negative one subtracts 10; marking
            // the event handled stops the ListBox's own wheel scrolling.
            ChangeSelected(sender as ListBox, e.Delta > 0 ? 10 : -10);
            e.Handled = true;
        }

        private static void ScrollIntoView(ListBox listBox)
        {
            var item = listBox.SelectedItem;
            if (item != null)
            {
                // Queued on the dispatcher, so the scroll runs after the current event handling
                // finishes rather than inside it.
                listBox.Dispatcher.BeginInvoke(new Action(() => listBox.ScrollIntoView(item)));
            }
        }

        private static void button_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as RepeatButton;
            if (button != null)
            {
                var listBox = VisualHelper.FindVisualParent<ListBox>(button);
                if (listBox != null)
                {
                    // The step is read from the clicked button each time, so several buttons with
                    // different values can share one ListBox.
                    ChangeSelected(listBox, GetChangeSelected(button));
                }
            }
        }

        private static void ChangeSelected(ListBox listBox, int delta)
        {
            // Clamped to 0..Count-1: index 3 with delta -10 gives 0; with 20 items, index 15 with
            // +10 gives 19. With no items the upper bound is -1, so the index becomes -1.
            listBox.SelectedIndex = Math.Min(Math.Max(0, listBox.SelectedIndex + delta), listBox.Items.Count - 1);
            ScrollIntoView(listBox);
        }

        public static void SetChangeSelected(UIElement element, int value)
        {
            element.SetValue(ChangeSelectedProperty, value);
        }

        public static int GetChangeSelected(UIElement element)
        {
            return (int) element.GetValue(ChangeSelectedProperty);
        }

        #endregion

        #region EnterApply

        public static readonly DependencyProperty EnterApplyProperty =
           DependencyProperty.RegisterAttached("EnterApply", typeof(bool),
                                               typeof(UIExtension), new UIPropertyMetadata(false, OnEnterApplyChanged));

        private static void OnEnterApplyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tb = d as TextBox;
            if (tb != null)
            {
                // unsubscribe
                tb.PreviewKeyDown -= tb_PreviewKeyDown;

                // Detaching first means setting true twice leaves one handler, and setting false
                // leaves none.
                if ((true.Equals(e.NewValue)))
                {
                    tb.PreviewKeyDown += tb_PreviewKeyDown;
                }
            }
        }

        private static void tb_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var tb = sender as TextBox;
            if (tb != null)
            {
                // On Return the Text binding pushes the current text to its source at once instead
                // of waiting for its own update trigger; other keys pass through.
                if(e.Key == Key.Return)
                {
                    var val = BindingOperations.GetBindingExpression(tb, TextBox.TextProperty);
                    // Without a Text binding nothing is updated, but Return is still marked
                    // handled.
                    if (val != null)
                        val.UpdateSource();
                    e.Handled = true;
                }
            }
        }

        public static void SetEnterApply(UIElement element, bool value)
        {
            element.SetValue(EnterApplyProperty, value);
        }

        public static bool GetEnterApply(UIElement element)
        {
            return (bool) element.GetValue(EnterApplyProperty);
        }

        #endregion
    }
}
