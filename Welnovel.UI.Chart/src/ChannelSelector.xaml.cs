/*
 * A user control for choosing one channel from ItemsSource. It has a SelectedOnly flag that a
 * double-click toggles and that any new selection sets back to false.
 */
namespace Welnovel.UI.Chart
{
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    /// <summary>
    ///   ChannelSelector.xaml 的交互逻辑
    /// </summary>
    public partial class ChannelSelector : UserControl
    {
        /// <summary>
        /// Reuses the ItemsControl.ItemsSource property through AddOwner, so bindings use it under
        /// the same name.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            ItemsControl.ItemsSourceProperty.AddOwner(typeof (ChannelSelector));

        /// <summary>
        /// Shares Selector.SelectedItem and binds two-way by default. Every change clears
        /// SelectedOnly, so picking another channel turns that mode off.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            Selector.SelectedItemProperty.AddOwner(typeof (ChannelSelector), new FrameworkPropertyMetadata
                                                                                 {
                                                                                     DefaultValue = null,
                                                                                     BindsTwoWayByDefault = true,
                                                                                     PropertyChangedCallback = (o, e) => ((ChannelSelector) o).SelectedOnly = false
                                                                                 });

        /// <summary>
        /// Binds two-way by default, so a toggle made here reaches the bound source.
        /// </summary>
        public static readonly DependencyProperty SelectedOnlyProperty =
            DependencyProperty.Register("SelectedOnly", typeof (bool), typeof (ChannelSelector),
                                        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public ChannelSelector()
        {
            InitializeComponent();
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable) GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public bool SelectedOnly
        {
            get { return (bool) GetValue(SelectedOnlyProperty); }
            set { SetValue(SelectedOnlyProperty, value); }
        }

        /// <summary>
        /// Marks the double-click handled before flipping SelectedOnly, so routed handlers further
        /// up see it as already processed.
        /// </summary>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            SelectedOnly = !SelectedOnly;
        }
    }
}
