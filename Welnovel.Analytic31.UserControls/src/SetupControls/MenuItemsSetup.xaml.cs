/*
 * Builds a setup view where the user switches menu items on or off, optionally split into tabs.
 * Create asks GetMenuDic to group the wrappers by the first segment of each element's group path,
 * skipping elements that are missing or permanent. With more than one group, or for the main menu,
 * each group becomes a tab; the main menu also gets an info-panel setup tab, and UnSubscribe is
 * forwarded to it. Each group is shown as a scrollable list of rows sorted by name. A row holds a
 * 16 by 16 colour swatch and a checkbox bound to the wrapper's Visible property.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Analytic31.UserControls.SpecialControls.Menu;

namespace Welnovel.Analytic31.UserControls.SetupControls
{
    /// <summary>
    /// Логика взаимодействия для MenuItemsSetup.xaml
    /// </summary>
    public partial class MenuItemsSetup : IAnalytic31UnSubscribe, IAnalytic31ViewControl
    {
        /// <summary>
        /// Set only when Create builds a main menu, and then to its InfoPanelSetup; otherwise null.
        /// </summary>
        private IAnalytic31UnSubscribe _unSubscribe;
        /// <summary>
        /// Width of the spacer column between the swatch and the checkbox.
        /// </summary>
        private readonly GridLength _defGridLength = new GridLength(5);
        private readonly Thickness _defThickness = new Thickness(2);

        public MenuItemsSetup()
        {
            InitializeComponent();
        }

        #region Implementation of IAnalytic31View

        /// <summary>
        /// Passed to GetName when each row's caption is worked out.
        /// </summary>
        public IAnalytic31View View { get; set; }

        #endregion

        public void Create(IEnumerable<MenuItemWrapper> collection, bool isMainMenu)
        {
            var dic = GetMenuDic(collection);
            // The dictionary always holds the default group, so a Count above 1 means at least one
            // named group exists. In that case the default tab is shown even when it is empty.
            if (dic.Count > 1 | isMainMenu)
            {
                var tabControl = new TabControl();
                Content = tabControl;
                foreach (var pair in dic)
                {
                    var list = pair.Value;
                    var tabItem = new TabItem
                                      {
                                          Header = pair.Key,
                                          Content = CreateSelector(list)
                                      };
                    tabControl.Items.Add(tabItem);
                }
                if (isMainMenu)
                {
                    var tabItem = new TabItem
                                      {
                                          Header = Properties.Resources.InfoPanel_Rebuild_Информационная_панель,
                                      };
                    var infoSetup = new InfoPanelSetup
                                        {
                                            ProjectSettings = Storage.ProjectSettings
                                        };
                    // Only the info-panel setup from the latest main-menu Create is kept for
                    // UnSubscribe.
                    _unSubscribe = infoSetup;
                    tabItem.Content = infoSetup;
                    tabControl.Items.Add(tabItem);
                }
            }
            else
            {
                // A Count of 1 means only the default group exists, so it holds every listed
                // element.
                Content = CreateSelector(dic.First().Value);
            }
        }

        private UIElement CreateSelector(IEnumerable<MenuItemWrapper> elements)
        {
            var scroll = new ScrollViewer
                             {
                                 VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                                 HorizontalScrollBarVisibility = ScrollBarVisibility.Auto
                             };
            var stackPanel = new StackPanel();
            ScrollViewer.SetVerticalScrollBarVisibility(stackPanel, ScrollBarVisibility.Auto);
            var l = elements.Select(CreateElement).ToList();
            // The rows are sorted by the name stored on each row grid in CreateElement.
            foreach (var element in l.OrderBy(MenuAttr.GetName))
            {
                stackPanel.Children.Add(element);
            }
            scroll.Content = stackPanel;
            return scroll;
        }

        private UIElement CreateElement(MenuItemWrapper menuItemWrapper)
        {
            var grid = new Grid
                           {
                               ColumnDefinitions =
                                   {
                                       new ColumnDefinition {Width = GridLength.Auto},
                                       new ColumnDefinition {Width = _defGridLength},
                                       new ColumnDefinition {Width = GridLength.Auto},
                                   }
                           };
            var uiElement = menuItemWrapper.GetUIElement();
            var name = uiElement.GetName(View);
            MenuAttr.SetName(uiElement, name);
            // The grid carries the name too, because CreateSelector sorts the grids, not the inner
            // elements.
            MenuAttr.SetName(grid, name);
            if (name != "Unknown element")
            {
                MenuAttr.SetName(uiElement, name);
            }
            var rect =
                new Rectangle
                    {
                        Width = 16,
                        Height = 16,
                        Fill = uiElement.GetBrush(),
                        Margin = _defThickness
                    }.ApplyBinding16();
            grid.Children.Add(rect);
            // Column 2 puts the checkbox after the spacer; the swatch stays in column 0 by
            // default.
            var e = ApplyBinding(new CheckBox() { Content = name, VerticalAlignment = VerticalAlignment.Center }, menuItemWrapper);
            Grid.SetColumn(e, 2);
            grid.Children.Add(e);
            return grid;
        }

        private UIElement ApplyBinding(CheckBox checkBox, MenuItemWrapper menuItemWrapper)
        {
            // The PropertyChanged trigger writes each tick straight to Visible instead of waiting
            // for focus loss.
            var binding = new Binding("Visible")
                              {
                                  Source = menuItemWrapper,
                                  UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                              };
            BindingOperations.SetBinding(checkBox, CheckBox.IsCheckedProperty, binding);
            return checkBox;
        }

        /// <summary>
        /// Returns the default group plus one list per top-level group. For example, a group of
        /// "Reports\Daily" files under the key "Reports", while a null group files under the
        /// default key. Elements with no UI element, or marked permanent, are left out.
        /// </summary>
        public Dictionary<string, List<MenuItemWrapper>> GetMenuDic(IEnumerable<MenuItemWrapper> collection)
        {
            var dic = new Dictionary<string, List<MenuItemWrapper>>();
            var menu = new List<MenuItemWrapper>();
            var elem = Properties.Resources.MenuItemsSetup_GetMenuDic_Элементы;
            dic[elem] = menu;
            foreach (var wrapper in collection)
            {
                var uiElement = wrapper.GetUIElement();
                if (uiElement == null) continue;
                if (MenuAttr.GetIsPermanent(uiElement)) continue;
                var group = MenuAttr.GetGroup(uiElement);
                group = group == null ? elem : group.Split('\\').First();
                // The default list is already registered, so reusing the variable here does not
                // lose it.
                if (!dic.TryGetValue(group, out menu))
                {
                    menu = new List<MenuItemWrapper>();
                    dic[group] = menu;
                }
                menu.Add(wrapper);
            }
            return dic;
        }

        #region Implementation of IAnalytic31UnSubscribe

        /// <summary>
        /// Does nothing unless Create built a main menu with its info-panel tab.
        /// </summary>
        public void UnSubscribe()
        {
            var unSubscribe = _unSubscribe;
            if (unSubscribe == null) return;
            unSubscribe.UnSubscribe();
        }

        #endregion
    }
}
