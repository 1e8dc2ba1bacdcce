/*
 * Shows a combo box listing every value of the enum type of its current selection. On the first
 * SelectedValue change the handler unsubscribes, and ReloadValues takes the selected value's type
 * and builds the full list, in descending order when ReverseOrder is set. It then lets
 * ItemsSourceLoaded subscribers replace the list before assigning ItemsSource. Changing
 * ReverseOrder later re-sorts the existing items. All instances share one static item template
 * bound through Enums.Converter.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Welnovel.Controls.Common
{
    /// <summary>
    /// Контрол выпадающего списка c перечисляемыми типами.
    /// </summary>
    public class EnumComboBox : ComboBox
    {
        /// <summary>
        /// Static, so one template is shared by every EnumComboBox.
        /// </summary>
        private static DataTemplate _dataTemplate;

        /// <summary>
        /// Свойство ReverseOrder
        /// </summary>
        public static readonly DependencyProperty ReverseOrderProperty =
            DependencyProperty.Register("ReverseOrder", typeof(bool), typeof(EnumComboBox),
                                        new FrameworkPropertyMetadata(false,
                                                                      FrameworkPropertyMetadataOptions.
                                                                          BindsTwoWayByDefault,
                                                                      ReverseOrderChanged));

        /// <summary>
        /// A ReverseOrder change re-sorts the current items instead of rebuilding them.
        /// </summary>
        private static void ReverseOrderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EnumComboBox)d).ReloadValues(true);
        }

        public bool ReverseOrder
        {
            get { return (bool)GetValue(ReverseOrderProperty); }
            set { SetValue(ReverseOrderProperty, value); }
        }

        public static DataTemplate DataTemplate
        {
            get
            {
                if (_dataTemplate != null)
                {
                    return _dataTemplate;
                }

                var factory = new FrameworkElementFactory(typeof(TextBlock));
                factory.SetValue(TextBlock.TextProperty, new Binding
                {
                    Converter = Enums.Converter
                });
                _dataTemplate = new DataTemplate
                {
                    VisualTree = factory
                };

                return _dataTemplate;
            }
        }

        /// <summary>
        /// Raised before ItemsSource is assigned; subscribers may replace the list in the event
        /// args.
        /// </summary>
        public event Action<EnumComboBox, ItemsSourceEventArgs> ItemsSourceLoaded;

        /// <summary>
        /// Конструктор EnumComboBox
        /// </summary>
        public EnumComboBox()
        {
            System.ComponentModel.DependencyPropertyDescriptor.FromProperty(Selector.SelectedValueProperty, typeof(ComboBox))
                    .AddValueChanged(this, SelectedItemChanged);
            ItemTemplate = DataTemplate;
            // The control takes focus as soon as it is loaded.
            Loaded += (sender, args) => Focus();
        }

        /// <summary>
        /// ItemTemplateEx
        /// </summary>
        public DataTemplate ItemTemplateEx
        {
            get { return ItemTemplate; }
            set { ItemTemplate = value; }
        }

        //события нет, так что подписываемся через DependencyPropertyDescriptor
        void SelectedItemChanged(object sender, EventArgs e)
        {
            // Unsubscribing first means the list is built only once. If that first selection is
            // null or not an enum, no list is ever built.
            System.ComponentModel.DependencyPropertyDescriptor.FromProperty(Selector.SelectedValueProperty, typeof(ComboBox))
                .RemoveValueChanged(this, SelectedItemChanged);
            ((EnumComboBox)sender).ReloadValues(false);
        }

        private void ReloadValues(bool isReverseChanged)
        {
            if (isReverseChanged && ItemsSource != null)
            {
                // OfType<Enum> drops any non-enum items, and the order follows the enum comparison
                // by underlying value.
                ItemsSource = ReverseOrder ? ItemsSource.OfType<Enum>().OrderByDescending(a => a).ToArray() : ItemsSource.OfType<Enum>().OrderBy(a => a).ToArray();
                return;
            }
            // An ItemsSource set from outside is kept as it is.
            if (ItemsSource != null)
            {
                return;
            }
            var selected = SelectedValue as Enum;
            if (selected == null)
            {
                return;
            }
            // Enum.GetValues returns every member of the type, ordered by value.
            var values = Enum.GetValues(selected.GetType());
            if (ReverseOrder)
            {
                values = values.OfType<Enum>().OrderByDescending(a => a).ToArray();
            }
            var events = ItemsSourceLoaded;
            if (events != null)
            {
                var ev = new ItemsSourceEventArgs(values);
                events(this, ev);
                // Whatever the handlers leave in ev.ItemsSource is used, including null.
                ItemsSource = ev.ItemsSource;
            }
            else
            {
                ItemsSource = values;
            }
        }
    }
}
