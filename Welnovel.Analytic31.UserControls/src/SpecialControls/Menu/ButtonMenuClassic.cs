/*
 * A Button that opens a context menu below itself on every click. Each click builds a new menu
 * from MenuItems through UserControlClasses.CreateContextMenu. It then collects extra entries from
 * AdditionMenuItems handlers and adds them after the base items through CreateMenuItems, so the
 * extras can differ from click to click.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using Welnovel.Analytic31.UserControls.Classes;

namespace Welnovel.Analytic31.UserControls.SpecialControls.Menu {
    [ContentProperty("MenuItems")]
    public class ButtonMenuClassic : Button{
        public ButtonMenuClassic() {
            MenuItems = new List<object>();
            this.Click += ButtonMenuClassic_Click;
        }

        public List<object> MenuItems { get; set; }

        void ButtonMenuClassic_Click(object sender, System.Windows.RoutedEventArgs e) {
            var ctxMenu = CreateContextMenu();
            UserControlClasses.CreateMenuItems(ctxMenu.Items, OnAdditionMenuItems());
            ctxMenu.IsOpen = true;
        }

        /// <summary>
        /// Handlers append to the list they receive. With no handler the list stays empty and no
        /// extras are added.
        /// </summary>
        public event Action<List<object>> AdditionMenuItems;
        private List<object> OnAdditionMenuItems() {
            var handler = AdditionMenuItems;
            var result = new List<object>();
            if (handler != null) handler(result);
            return result;
        }

        private ContextMenu CreateContextMenu() {
            var ctxMenu = UserControlClasses.CreateContextMenu(null, MenuItems);
            ctxMenu.PlacementTarget = this;
            ctxMenu.Placement = PlacementMode.Bottom;
            return ctxMenu;
        }

    }
}
