/*
 * Checkbox list of chromatograph channels whose checked states are all kept in one string
 * property, ChannelsStr. When each checkbox loads, it is bound to ChannelsStr through a
 * ChannelCheckedConverter that carries its channel. Because IsChecked binds two-way by default,
 * ticking a box converts back into a new string with that channel's Id added or removed. A filter
 * keeps only initialized channels, and only integrable ones when IntegrableOnly is set. Activity
 * changes are forwarded through OnActivityChanged with the channel taken from the sender's
 * DataContext.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Panel.Analysing;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// Логика взаимодействия для ChanelsSelector.xaml
    /// </summary>
    public partial class ChanelsSelector
    {
        public static readonly DependencyProperty ChromatographChannelsProperty = DependencyProperty.Register("ChromatographChannels", typeof(IEnumerable<ChromatographChannel>), typeof(ChanelsSelector), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty IntegrableOnlyProperty = DependencyProperty.Register("IntegrableOnly", typeof(bool), typeof(ChanelsSelector), new FrameworkPropertyMetadata(false, IntegrableOnlyChanged));
        public static readonly DependencyProperty ChannelsStrProperty = DependencyProperty.Register("ChannelsStr", typeof(string), typeof(ChanelsSelector), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ChannelsStrChanged));
        private BindingBase _binding = new Binding();

        public ChanelsSelector()
        {
            InitializeComponent();
        }

        public BindingBase Binding
        {
            get { return _binding; }
            set { _binding = value; }
        }

        public IEnumerable<ChromatographChannel> ChromatographChannels
        {
            get { return (IEnumerable<ChromatographChannel>)GetValue(ChromatographChannelsProperty); }
            set { SetValue(ChromatographChannelsProperty, value); }
        }

        private static void IntegrableOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var client = d as ChanelsSelector;
            if (client == null)
            {
                return;
            }
            // SignalsFilter reads this field, so it must be updated before the refresh below.
            client._integrableOnly = client.IntegrableOnly;
            // Refresh re-runs the view's filter over the existing items; without it the grid would
            // keep the old set until its source changed. A grid with no items source yields no
            // view, and nothing is refreshed.
            var view = CollectionViewSource.GetDefaultView(client.GrdChannels.ItemsSource);
            if (view == null)
            {
                return;
            }
            view.Refresh();
        }

        private bool _integrableOnly;
        public bool IntegrableOnly
        {
            get { return (bool)GetValue(IntegrableOnlyProperty); }
            set { SetValue(IntegrableOnlyProperty, value); }
        }

        private static void ChannelsStrChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        public string ChannelsStr
        {
            get { return (string)GetValue(ChannelsStrProperty); }
            set { SetValue(ChannelsStrProperty, value); }
        }

        /// <summary>
        /// Objects that are not channels, and channels not yet initialized, are always rejected.
        /// Otherwise, with IntegrableOnly false every channel passes; with it true only integrable
        /// ones pass.
        /// </summary>
        private bool SignalsFilter(object obj)
        {
            var ch = obj as ChromatographChannel;
            return ch != null && ch.IsInitialized && ((_integrableOnly && ch.Integrable) || !_integrableOnly);
        }

        /// <summary>
        /// Each box needs its own converter parameter, the channel in its DataContext, so the
        /// binding is built here per box. Loaded can fire again when a box re-enters the tree,
        /// which simply replaces the binding.
        /// </summary>
        private void CheckBoxLoaded(object sender, RoutedEventArgs e)
        {
            var box = sender as CheckBox;
            if (box == null)
            {
                return;
            }
            var binding = new Binding("ChannelsStr")
            {
                Source = this,
                ConverterParameter = box.DataContext as ChromatographChannel,
                Converter = new ChannelCheckedConverter(this),
            };
            box.SetBinding(CheckBox.IsCheckedProperty, binding);
        }

        private void ActivityChanged(object sender, RoutedEventArgs e)
        {
            var box = sender as FrameworkElement;
            if (box == null)
            {
                return;
            }
            RaiseOnActivityChanged(box.DataContext as ChromatographChannel);
        }
        ///<summary>Событие изменения активности канала</summary>
        public event Action<ChanelsSelector, ChromatographChannel> OnActivityChanged;
        protected virtual void RaiseOnActivityChanged(ChromatographChannel obj)
        {
            Action<ChanelsSelector, ChromatographChannel> eh = OnActivityChanged;
            if (eh != null)
                eh(this, obj);
        }
    }

    /// <summary>
    /// Converts ChannelsStr into the checked state of one channel, and a new checked state back
    /// into an updated ChannelsStr.
    /// </summary>
    class ChannelCheckedConverter : IValueConverter
    {
        private readonly ChanelsSelector _selector;

        public ChannelCheckedConverter(ChanelsSelector selector)
        {
            _selector = selector;
        }
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var ch = parameter as ChromatographChannel;
            if (ch == null)
            {
                return false;
            }
            var chStr = value as string;
            if (string.IsNullOrEmpty(chStr))
            {
                return false;
            }
            // The string is parsed into channel ids, and the box is checked when its channel's Id
            // is among them; a null or empty string leaves every box unchecked.
            return ChromatographChannel.GetChannelsStr(chStr).Contains(ch.Id);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var ch = parameter as ChromatographChannel;
            if (ch == null)
            {
                // Without a channel, the current string is handed back unchanged.
                return _selector.ChannelsStr;
            }
            // A null (indeterminate) or non-bool value counts as unchecked.
            var add = (value is bool) && (bool) value;
            // Starts from the selector's current string rather than the incoming value, so the
            // states of other channels are kept.
            var chList = ChromatographChannel.GetChannelsStr(_selector.ChannelsStr).ToList();
            if (add && !chList.Contains(ch.Id))
            {
                chList.Add(ch.Id);
            }
            else
            {
                chList.Remove(ch.Id);
            }
            // Ids are joined with "; ", so ids 1 and 3 give "1; 3".
            return string.Join("; ", chList);
        }
        #endregion
    }
}
