/*
 * Wraps a combo box whose drop-down holds a multi-selection ListBox, and keeps that ListBox's
 * selection in step with the two-way bindable SelectedValue property. Changes to SelectedValue
 * from outside go through SelectedValueChanged and OnSelectedValueChanged into FillListBox, which
 * copies the items into the ListBox selection while its SelectionChanged handler is detached.
 * Selections the user makes while the drop-down is open are written back into SelectedValue under
 * the internalChange flag, so the property callback does not refill the list from itself.
 * ComboBoxText joins the selected values for display and is re-announced through PropertyChanged
 * after each sync. Nothing is synced until lstBox_Initialized has stored the ListBox.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welnovel.Controls.Common.UserControls
{
    public partial class MultiSelectComboBox : INotifyPropertyChanged
    {
        #region Private constants

        /// <summary>
        /// Name raised through PropertyChanged after each sync; it must match the ComboBoxText
        /// property name exactly, or bindings on that property will not refresh.
        /// </summary>
        private const string ComboBoxTextStr = "ComboBoxText";

        #endregion

        #region Private fields

        /// <summary>
        /// ListBox from the drop-down, stored when its Initialized event fires. Until then it is
        /// null, and both FillListBox and ComboBoxText return without doing anything.
        /// </summary>
        private ListBox _listBox;

        #endregion

        #region States

        /// <summary>Флаг "внутреннего изменения". Предназначено для предотвращения каскадных срабатываний.</summary>
        private bool internalChange;

        #endregion

        #region Dependency properties

        /// <summary>Зависимое свойство "Выбранные значения". Запрещено использование CLR-свойства для ComboBox.SelectedValue, так как WPF вызывает его в обход привязанного CLR-свойства.</summary>
        [Localizable(false)]
        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register("SelectedValue", typeof(IEnumerable), typeof(MultiSelectComboBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SelectedValueChanged));

        /// <summary>Зависимое свойство "Источник значений".</summary>
        [Localizable(false)]
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(MultiSelectComboBox), new PropertyMetadata(null));

        #endregion

        #region Constructors

        /// <summary>Конструктор.</summary>
        public MultiSelectComboBox()
        {
            // Must run before the binding below, because it creates cmbBox.
            InitializeComponent();
            // доступ к внутреннему свойству, чтобы перестроить связь с внешним свойством
            BindingOperations.SetBinding(cmbBox, ItemsControl.ItemsSourceProperty, new Binding("ItemsSource") { Source = this });
        }

        #endregion

        #region Dependency properties

        /// <summary>Статический метод-обработчик для свойства зависимости.</summary>
        /// <param name="d">свойство зависимости.</param>
        /// <param name="e">параметры изменения.</param>
        private static void SelectedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MultiSelectComboBox)d).OnSelectedValueChanged();
        }

        #endregion

        #region Values

        /// <summary>Выбранные значения.</summary>
        public IEnumerable SelectedValue
        {
            get { return (IEnumerable)GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        /// <summary>Источник значений.</summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>Текст, отображающийся в комбобоксе.</summary>
        public string ComboBoxText
        {
            get
            {
                // Stays empty until the ListBox exists, in line with FillListBox, which also waits
                // for it.
                if (_listBox == null) { return string.Empty; }

                var source = SelectedValue;
                if (source == null) { return string.Empty; }
                var si = new StringBuilder();
                foreach (var item in source)
                {
                    // Each item is followed by ", ". For items A and B the builder holds "A, B, ",
                    // and the last two characters are cut off to give "A, B".
                    si.Append(item);
                    si.Append(", ");
                }
                // A length of 2 or less means no items, or a single item whose text is empty; in
                // both cases empty text is returned.
                if (si.Length <= 2) { return string.Empty; }

                return si.ToString(0, si.Length - 2);
            }
        }

        #endregion
        
        #region Private members

        /// <summary>Выполняет синхронизацию с набором, указанным в свойстве источника ItemsSource, и ListBox.</summary>
        private void OnSelectedValueChanged()
        {
            // Set while this control assigns the ListBox's own SelectedItems to SelectedValue.
            // Refilling at that point would clear the very collection being assigned and then
            // iterate the now-empty result.
            if (internalChange) { return; }
            FillListBox();
        }

        /// <summary>Заполняет ListBox выбранными элементами из привязки.</summary>
        private void FillListBox()
        {
            var listBox = _listBox;
            if (listBox == null) { return; }
            // Detaches the handler while the selection is rebuilt. Otherwise Clear and each Add
            // would run it, and while the drop-down is open it would write the partial selection
            // back into SelectedValue.
            Subscribe(listBox, false);

            // Clearing first deselects items that are no longer in SelectedValue. A null
            // SelectedValue leaves the selection empty.
            _listBox.SelectedItems.Clear();
            var items = SelectedValue;
            if (items != null)
            {
                foreach (var item in items) { listBox.SelectedItems.Add(item); }
            }

            // Subscribe removes the handler before adding it, so reattaching never doubles it.
            Subscribe(listBox, true);
            OnPropertyChanged(ComboBoxTextStr);
        }
        #endregion
        
        #region INotifyPropertyChanged Members

        /// <summary>Событие, возникающее при изменении значения какого-нибудь свойства.</summary>
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>Вызывает событие PropertyChanged.</summary>
        /// <param name="propertyName"></param>
        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Events

        /// <summary>Обработчик инициализации списка.</summary>
        /// <param name="sender">источник.</param>
        /// <param name="e">параметры события.</param>
        private void lstBox_Initialized(object sender, EventArgs e)
        {
            // The ListBox lives in the drop-down and is captured here. The first fill then applies
            // any SelectedValue that was set before the ListBox existed.
            _listBox = (ListBox)sender;
            FillListBox();
        }

        #endregion

        #region Support methods

        /// <summary>Подписывает или отписывает подборку на события.</summary>
        /// <param name="listBox">подборка.</param>
        /// <param name="subscribe">true/false.</param>
        private void Subscribe(ListBox listBox, bool subscribe)
        {
            // Removing first means the handler is attached at most once, however many times this
            // runs with true.
            listBox.SelectionChanged -= listBox_SelectionChanged;
            if (subscribe) { listBox.SelectionChanged += listBox_SelectionChanged; }
        }

        #endregion

        #region Handlers

        #region Combobox

        /// <summary>Обработчик изменений в списке.</summary>
        /// <param name="sender">источник.</param>
        /// <param name="e">параметры события.</param>
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only changes made while the drop-down is open are treated as user input and written
            // back; other changes just refresh the text.
            if (cmbBox.IsDropDownOpen)
            {
                var listBox = (ListBox)sender;

                internalChange = true;
                // SelectedValue receives the ListBox's SelectedItems collection itself, not a
                // copy, so later selection changes show up in it directly.
                SelectedValue = listBox.SelectedItems;
                internalChange = false;
            }
            OnPropertyChanged(ComboBoxTextStr);
        }

        /// <summary>При открытии списка синхронизирует выделение с источником.</summary>
        /// <param name="sender">источник.</param>
        /// <param name="e">параметры обработчика.</param>
        private void cmbBox_DropDownOpened(object sender, EventArgs e)
        {
            internalChange = true;
            // On opening, the current ListBox selection is pushed into SelectedValue. _listBox
            // must already have been set by lstBox_Initialized.
            SelectedValue = _listBox.SelectedItems;
            internalChange = false;
            OnPropertyChanged(ComboBoxTextStr);
        }

        #endregion

        #endregion
    }
}
