/*
 * Editable combo box that narrows its items to those starting with the typed text and
 * autocompletes the first match. A Text change reaches OnTextChanged, which raises TextChanged and
 * refreshes the items' default view, whose filter is FilterPredicate, attached when ItemsSource is
 * set. It then opens the drop-down and writes the matched item into the text box with the
 * completed tail selected. That write happens while _silenceEvents is raised, which is the only
 * time the selection is recorded for the filter. Up and Down detach the Text listener so moving
 * through items does not refilter; other keys and closing the drop-down attach it again.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Reference.Helpers;

namespace Welnovel.Reference.Dialog
{
    public class FilteredComboBox : ComboBox
    {
        #region Dependency Properties

        public static readonly DependencyProperty IsCaseSensitiveProperty =
           DependencyProperty.Register("IsCaseSensitive", typeof(bool), typeof(FilteredComboBox),
               new UIPropertyMetadata(false));

        public bool IsCaseSensitive
        {
            get { return (bool)GetValue(IsCaseSensitiveProperty); }
            set { SetValue(IsCaseSensitiveProperty, value); }
        }

        /// <summary>
        /// Text changes are processed only while text search is off, so case-sensitive mode turns
        /// it off before refiltering.
        /// </summary>
        protected virtual void OnIsCaseSensitiveChanged(object sender, EventArgs e)
        {
            if (IsCaseSensitive)
            {
                IsTextSearchEnabled = false;
            }

            RefreshFilter();
        }

        private void RegisterIsCaseSensitiveChangeNotification()
        {
            DependencyPropertyDescriptor.FromProperty(IsCaseSensitiveProperty, typeof(FilteredComboBox))
                .AddValueChanged(this, OnIsCaseSensitiveChanged);
        }

        public static readonly DependencyProperty DropDownOnFocusProperty =
        DependencyProperty.Register("DropDownOnFocus", typeof(bool), typeof(FilteredComboBox),
              new UIPropertyMetadata(true));

        public bool DropDownOnFocus
        {
            get { return (bool)GetValue(DropDownOnFocusProperty); }
            set { SetValue(DropDownOnFocusProperty, value); }
        }
        #endregion

        #region Construction

        public FilteredComboBox()
            : base()
        {
            // Listens to every change of Text, whether typed or set by selection; the key and
            // drop-down handlers below detach and reattach this listener.
            DependencyPropertyDescriptor.FromProperty(TextProperty, typeof(FilteredComboBox))
                .AddValueChanged(this, OnTextChanged);

            RegisterIsCaseSensitiveChangeNotification();
        }
        #endregion

        #region Event Handling Overrides

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            DependencyPropertyDescriptor propDescriptor = DependencyPropertyDescriptor.FromProperty(TextProperty, typeof(FilteredComboBox));

            if (e.Source is ComboBox)
            {
                // Only arrow keys pressed on the combo box itself are handled here; the listener
                // stays detached afterwards, so the text set by the new selection is neither
                // filtered nor autocompleted.
                if (e.Key == Key.Down || e.Key == Key.Up)
                {
                    propDescriptor.RemoveValueChanged(this, OnTextChanged);

                    if (e.Key == Key.Down)
                        if (SelectedIndex < Items.Count - 1)
                            SelectedIndex++;

                    if (e.Key == Key.Up)
                        if (SelectedIndex > 0)
                            SelectedIndex--;

                    // Marking the event handled stops the default arrow navigation from running
                    // a second time.
                    e.Handled = true;
                    return;
                }
            }

            // Removing before adding keeps exactly one Text listener attached, whether or not an
            // arrow key detached it.
            propDescriptor.RemoveValueChanged(this, OnTextChanged);
            propDescriptor.AddValueChanged(this, OnTextChanged);

            base.OnPreviewKeyDown(e);
        }


        protected override void OnDropDownClosed(EventArgs e)
        {
            DependencyPropertyDescriptor propDescriptor = DependencyPropertyDescriptor.FromProperty(TextProperty, typeof(FilteredComboBox));

            propDescriptor.RemoveValueChanged(this, OnTextChanged);
            propDescriptor.AddValueChanged(this, OnTextChanged);

            // TextChanged is raised here as well, so subscribers also see text chosen from the
            // list.
            InvokeTextChanged(new EventArgs());

            base.OnDropDownClosed(e);
        }
        #endregion

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            EditableTextBox.SelectionChanged += EditableTextBoxSelectionChanged;
        }
        #endregion

        #region Event Handling

        protected TextBox EditableTextBox
        {
            // Null until the control template has been applied.
            get { return (TextBox)GetTemplateChild("PART_EditableTextBox"); }
        }

        private int _silenceEvents = 0;
        private int _start;
        private int _length;

        private void EditableTextBoxSelectionChanged(object sender, RoutedEventArgs e)
        {
            // Runs only while OnTextChanged writes an autocompleted item, capturing the selected
            // tail for FilterPredicate.
            if (_silenceEvents == 0) return;

            _start = ((TextBox)e.OriginalSource).SelectionStart;
            _length = ((TextBox)e.OriginalSource).SelectionLength;
            RefreshFilter();
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            // DropDownOnFocus defaults to true, so focus opens the list whenever items exist.
            if (ItemsSource != null && DropDownOnFocus)
            {
                IsDropDownOpen = true;
            }
        }
        #endregion

        #region Filtering

        private void RefreshFilter()
        {
            if (ItemsSource == null)
            {
                return;
            }

            CollectionViewSource.GetDefaultView(ItemsSource).Refresh();
        }
        #endregion

        #region Overrides

        private bool FilterPredicate(object value)
        {
            if (Filter != null)
            {
                // A Filter handler replaces the built-in test entirely and receives the full Text,
                // including any autocompleted tail.
                return Filter(value == null ? null : value.ToString(), Text);
            }

            if (value == null)
            {
                return false;
            }

            if (Text.Length == 0)
            {
                return true;
            }

            var text = Text;
            // A selection reaching the end of the text is the autocompleted tail, so only the
            // typed part filters: eth completed to ethane has start 3 and length 3, and 3 + 3
            // equals 6, so the prefix is eth.
            if (_length > 0 && (_start + _length == Text.Length))
            {
                text = text.Substring(0, _start);
            }
            if (Filter == null)
            {
                // Prefix match in the current culture, ignoring case unless IsCaseSensitive is
                // set.
                return value.ToString().StartsWith(text, !IsCaseSensitive, CultureInfo.CurrentCulture);
            }
            return Filter(value.ToString(), text);
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // The filter is put on the new source's default view and taken off the old one, so the
            // old source stops being filtered by this box.
            if (newValue != null)
            {
                var view = CollectionViewSource.GetDefaultView(newValue);
                view.Filter += FilterPredicate;
            }

            if (oldValue != null)
            {
                var view = CollectionViewSource.GetDefaultView(oldValue);
                if ((view != null) && (view.Filter != null))
                {
                    view.Filter -= FilterPredicate;
                }
            }

            base.OnItemsSourceChanged(oldValue, newValue);
        }

        #endregion

        #region Notifications

        private void OnTextChanged(object sender, EventArgs e)
        {
            InvokeTextChanged(new EventArgs());

            if (IsTextSearchEnabled) return;

            if (_silenceEvents != 0) return;

            RefreshFilter();

            // With empty text every item stays visible and nothing is autocompleted.
            if (Text.Length <= 0)
            {
                return;
            }

            IsDropDownOpen = true;
            Focus();

            if (ItemsSource == null)
            {
                return;
            }

            var view = CollectionViewSource.GetDefaultView(ItemsSource);
            if (view == null)
            {
                return;
            }

            var items = view.OfType<string>().ToArray();

            // An item equal to the text after ToSynonym on both sides is preferred; otherwise the
            // first item whose ToSynonym form starts with it is used.
            var item = items.FirstOrDefault(it => it.ToSynonym() == Text.ToSynonym());
            if (item == null)
            {
                item = items.FirstOrDefault(it => it.ToSynonym().StartsWith(Text.ToSynonym()));
            }

            if (item == null)
            {
                // With no match, the typed text is left unselected and the caret sits at its end.
                EditableTextBox.SelectionLength = 0;
                EditableTextBox.CaretIndex = Text.Length;
            }
            else
            {
                var prev = item.Length;
                var orig = Text.Length;

                SelectedItem = item;

                // Raising the counter makes the nested Text change skip refiltering and lets the
                // selection handler record the tail.
                _silenceEvents++;
                EditableTextBox.Text = item;
                // For the text eth and the item ethane this selects characters 3 to 6, so the next
                // keystroke types over ane; the length is clamped at zero when the item is shorter
                // than the text.
                EditableTextBox.Select(orig, prev - orig < 0 ? 0 : prev - orig);
                _silenceEvents--;
            }
        }
        #endregion

        #region Public events

        public event EventHandler TextChanged;
        private void InvokeTextChanged(EventArgs e)
        {
            var handler = TextChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        #region Public Events

        public event FilterPredicate Filter;

        #endregion
    }
}
