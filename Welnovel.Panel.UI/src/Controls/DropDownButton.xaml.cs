/*
 * Button whose context menu lists the MenuItem objects held in Items. The menu is attached to the
 * button and bound to Items when the menu loads.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;


namespace Welnovel.Panel.UI.Controls
{
    public partial class DropDownButton
    {
        /// <summary>
        /// A reference default in metadata is one object shared by every instance. The constructor
        /// therefore gives each button its own list.
        /// </summary>
        public static DependencyProperty ItemsProperty =
            DependencyProperty.Register("Items", typeof(List<MenuItem>), typeof(DropDownButton), new PropertyMetadata(new List<MenuItem>()));
        public static DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(DropDownButton));
       



        public DropDownButton()
        {
            SetValue(ItemsProperty, new List<MenuItem>());
            InitializeComponent();
        }

        /// <summary>
        /// A ContextMenu lives outside the button's visual tree. So its placement target and its
        /// ItemsSource binding, with this control as the explicit Source, are set here on load.
        /// </summary>
        private void MenuLoaded(object sender, RoutedEventArgs e)
        {
            ContextMenu sndr = sender as ContextMenu;
            if (sndr == null) return;
            sndr.PlacementTarget = btnMenu;
            Binding binding = new Binding("Items") { Source = this };
            sndr.SetBinding(ContextMenu.ItemsSourceProperty, binding);
        }

        public List<MenuItem> Items
        {
            get { return (List<MenuItem>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
    }
}
