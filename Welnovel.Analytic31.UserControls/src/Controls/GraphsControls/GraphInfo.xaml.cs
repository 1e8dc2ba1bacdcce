/*
 * Shows a menu together with range and mouse-position text, and hides the whole control when every
 * menu item is collapsed. On first load it binds its own Visibility to each menu item's Visibility
 * through a multi-binding whose converter yields Collapsed only when all inputs are Collapsed.
 * SetId gives the menu an identifier derived from the caller's id and registers it.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Analytic31.UserControls.SpecialControls.Menu;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
    /// <summary>
    /// Interaction logic for GraphInfo.xaml
    /// </summary>
    public partial class GraphInfo : UserControl
    {
        public static readonly DependencyProperty RangeProperty = DependencyProperty.Register("Range", typeof(string), typeof(GraphInfo), new PropertyMetadata((string)null));
        public static readonly DependencyProperty MousePositionProperty = DependencyProperty.Register("MousePosition", typeof(string), typeof(GraphInfo), new PropertyMetadata((string)null));

        public GraphInfo()
        {
            InitializeComponent();
            Loaded += GraphInfo_Loaded;
        }

        void GraphInfo_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first so the multi-binding is built only once, even if the control is
            // loaded again.
            Loaded -= GraphInfo_Loaded;

            var multiBinding = new MultiBinding() { Converter = MultiVisibilityConverter.Instance };
            // The bindings cover the items present at load time; items added later are not part of
            // the visibility calculation.
            foreach (var item in menu.Items)
            {
                var binding = new Binding("Visibility") { Source = item };
                multiBinding.Bindings.Add(binding);
            }
            BindingOperations.SetBinding(this, VisibilityProperty, multiBinding);
        }

        public ItemCollection Items
        {
            get { return menu.Items; }
        }

        public void MenuItemClick(MenuItem menuItem, string elementId)
        {
            menu.MenuItemClick(menuItem, elementId);
        }

        public string Range
        {
            get { return (string)GetValue(RangeProperty); }
            set { SetValue(RangeProperty, value); }
        }

        public string MousePosition
        {
            get { return (string)GetValue(MousePositionProperty); }
            set { SetValue(MousePositionProperty, value); }
        }

        public void SetId(string id)
        {
            // The suffix keeps this menu's id distinct from other menus registered under the same
            // base id.
            MenuAttr.SetMenuId(menu, id + "GraphInfo");
            menu.Register();
        }
    }

    internal class MultiVisibilityConverter : MultiValueConverter
    {
        static MultiVisibilityConverter _instance;
        /// <summary>
        /// Created on first access and then reused by every binding.
        /// </summary>
        public static MultiValueConverter Instance => _instance ?? (_instance = new MultiVisibilityConverter());

        public override object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // When the base class check on the values fails, the binding leaves the target
            // unchanged.
            if (!MakeStandartCheck(values))
                return Binding.DoNothing;

            // Hidden counts as visible here: items that are Collapsed and Hidden give Visible, and
            // only an all-Collapsed set gives Collapsed.
            return values.All(a => (Visibility)a == Visibility.Collapsed) ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
