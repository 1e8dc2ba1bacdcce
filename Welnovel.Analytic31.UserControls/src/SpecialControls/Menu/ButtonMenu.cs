/*
 * A WPF Menu whose single root MenuItem acts as an icon button, optionally with text, while the
 * caller's MenuItems become its drop-down. The constructor adds the root item and swaps header
 * icons on hover. On the first Loaded it raises BeforeInit, wraps a string tooltip and builds the
 * icon groups. It then applies the shared template, watches submenu-open and enabled state, and
 * fills the drop-down through RefreshMenuItems. Icon sizes come from bindings to
 * UserControlClasses.Gui through GuiConverter, each with a parameter derived from Size and
 * SizeScale. Clicks on child MenuItems are passed on through MenuItemClick.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;

namespace Welnovel.Analytic31.UserControls.SpecialControls.Menu {
    /// <summary>
    /// XAML child elements go into MenuItems, not into the Menu's own Items. They reach the
    /// drop-down only when RefreshMenuItems copies them under the root item.
    /// </summary>
    [ContentProperty("MenuItems")]
    public class ButtonMenu : System.Windows.Controls.Menu {
        public const double DefWidth = 35;
        public const double DefMargin = 4;

        private bool _isInit;
        private bool _isLoaded;

        private IconGroup _iconGroup;
        private IconGroup _disabledIconGroup;

        private double _sizeScale;
        
        public ButtonMenu() {
            SnapsToDevicePixels = true;
            UseLayoutRounding = true;
            ClipToBounds = true;
            // A transparent rather than null background makes the whole control hit-testable,
            // which the MouseEnter and MouseLeave icon swaps depend on.
            Background = Brushes.Transparent;

            // Created here so that XAML content can be added before Loaded.
            MenuItems = new List<object>();
            // This stores the multiplier only. The getter combines it with FullSize when the size
            // bindings are first built.
            SizeScale = 1;

            BindingOperations.SetBinding(this, FontSizeProperty, UserControlClasses.FontSizeBinding);
            // Hover shows the mouse-over icon, and leaving restores the normal or disabled one.
            // Both use icon groups that InitAllIcons fills during Loaded.
            MouseEnter += (sender, args) => {
                SetHeader(_iconGroup.IconMouseOver);
            };
            MouseLeave += (sender, args) => {
                DefaultIcon();
            };
            // The root item is the single top-level entry of this Menu. Its header is the button
            // face and its children form the drop-down.
            Items.Add(_rootItem);

            Loaded += (sender, args) => {
                // Loaded can fire again when the control is re-attached to the visual tree, so
                // this flag limits setup to the first time.
                if (_isLoaded) return;
                _isLoaded = true;
                // Raised before the icons and tooltip are built, so handlers can still set
                // IconKey, Text, ControlType or MenuItems and have them used.
                OnBeforeInit();

                // A plain string tooltip is replaced by a styled text block. Any other tooltip
                // object is left as it is.
                string text = ToolTip as string;
                if (!string.IsNullOrEmpty(text)) {
                    ToolTip = text.CreateTextBlock(ControlType.MenuItem);
                }

                InitAllIcons();
                _rootItem.Template = MenuItemTemplate;

                // Both subscriptions lead to IsButtonStateChanged. Opening the drop-down shows the
                // pressed icon, and closing it or changing the enabled state restores the default
                // one.
                var subMenuOpenChangedDescriptor = DependencyPropertyDescriptor.FromProperty(MenuItem.IsSubmenuOpenProperty, typeof (MenuItem));
                subMenuOpenChangedDescriptor.AddValueChanged(_rootItem, IsButtonStateChanged);
                var isEnabledChangedDescriptor = DependencyPropertyDescriptor.FromProperty(IsEnabledProperty, typeof(ButtonMenu));
                isEnabledChangedDescriptor.AddValueChanged(_rootItem, IsButtonStateChanged);
                DefaultIcon();

                RefreshMenuItems();
            };
        }
        /// <summary>
        /// Raised at most once per control, from the first Loaded.
        /// </summary>
        public event Action<ButtonMenu> BeforeInit;
        protected void OnBeforeInit() {
            var handler = BeforeInit;
            if (handler != null) handler(this);
        }


        /// <summary>
        /// SizeScale reads this when the size bindings are first created. Changing it afterwards
        /// does not resize existing icons.
        /// </summary>
        public bool FullSize { get; set; }
        /// <summary>
        /// Read on every header refresh. When it is null or empty, the header shows the icon alone.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// A one-shot handler: it detaches itself, and RefreshMenuItems attaches it again on the
        /// next refresh.
        /// </summary>
        void mItem_Loaded(object sender, RoutedEventArgs e) {
            var mItem = (MenuItem) sender;
            mItem.Loaded -= mItem_Loaded;
            mItem.SetupMenuItem();
        }

        private void IsButtonStateChanged(object sender, EventArgs e) {
            if (_rootItem.IsSubmenuOpen)
                SetHeader(_iconGroup.IconMouseDown);
            else
                DefaultIcon();
        }
        
        /// <summary>
        /// The StackPanel header is reused when present. Clearing it first matters because the same
        /// Rectangle instances from the icon groups are added again on every state change, and a
        /// WPF element can have only one visual parent.
        /// </summary>
        private void SetHeader(Rectangle rectangle) {
            var panel = _rootItem.Header as StackPanel;
            if (panel == null) {
                panel = new StackPanel { Orientation = Orientation.Horizontal };
                _rootItem.Header = panel;
            }
            panel.Children.Clear();
            panel.Children.Add(rectangle);

            var text = Text;
            if (string.IsNullOrEmpty(text)) return;
            // The text follows the icon with a 5-unit right margin and takes its styling from the
            // menu's ControlType.
            var textBlock = text.CreateTextBlock(ControlType);
            textBlock.VerticalAlignment = VerticalAlignment.Center;
            textBlock.Margin = new Thickness(0, 0, 5, 0);
            panel.Children.Add(textBlock);

        }
        /// <summary>
        /// The _isInit flag makes repeat calls do nothing. OnShortViewChanged clears it to force a
        /// rebuild.
        /// </summary>
        public void InitAllIcons() {
            if (_isInit) return;
            _isInit = true;

            _iconGroup = GuiUtils.GetIconGroup(IconKey, true);
            // Without DisabledIconKey the disabled state reuses the normal icon group, and that
            // shared icon is not initialised a second time.
            _disabledIconGroup = string.IsNullOrEmpty(DisabledIconKey)
                ? _iconGroup
                : GuiUtils.GetIconGroup(DisabledIconKey, false);

            InitIcon(_iconGroup.Icon);
            InitIcon(_iconGroup.IconMouseOver);
            InitIcon(_iconGroup.IconMouseDown);
            if (!string.IsNullOrEmpty(DisabledIconKey))
                InitIcon(_disabledIconGroup.Icon);
        }

        /// <summary>
        /// ButtonUp uses the MultUpFull path, ButtonContext (the default) uses MultContextFull, and
        /// every other type uses the plain Mult path.
        /// </summary>
        private Binding GetBinding() {
            switch (ControlType) {
                case ControlType.ButtonUp:
                    return SizeUpBinding;
                case ControlType.ButtonContext:
                    return SizeContextBinding;
                default:
                    return SizeBinding;
            }
        }

        /// <summary>
        /// Width and Height receive the same cached binding, which keeps the icon square.
        /// </summary>
        private void InitIcon(Rectangle rectangle) {
            rectangle.Margin = new Thickness(4);
            rectangle.SetBinding(WidthProperty, GetBinding());
            rectangle.SetBinding(HeightProperty, GetBinding());
        }

        private static void IsShortViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((ButtonMenu)d).OnShortViewChanged();
        }

        /// <summary>
        /// Ignored before Loaded, because the first Loaded builds the icons anyway. After that it
        /// fetches the icon groups again and redraws the header, while the cached size bindings are
        /// reused unchanged.
        /// </summary>
        private void OnShortViewChanged() {
            if (!_isLoaded) return;
            _isInit = false;
            InitAllIcons();
            DefaultIcon();
        }

        [Localizable(false)]
        public static readonly DependencyProperty IsShortViewProperty = DependencyProperty.Register("IsShortView", typeof(bool), typeof(ButtonMenu), new PropertyMetadata(false, IsShortViewChanged));

        public bool IsShortView {
            get { return (bool)GetValue(IsShortViewProperty); }
            set { SetValue(IsShortViewProperty, value);}
        }

        private void DefaultIcon() {
            SetHeader(IsEnabled ? _iconGroup.Icon : _disabledIconGroup.Icon);
        }

        /// <summary>
        /// Null until InitAllIcons has run.
        /// </summary>
        public IconGroup Icons {
            get { return _iconGroup; }
        }

        public double SizeScale {
            // Size times SizeScale is the converter parameter of the size bindings. With FullSize
            // it equals 31 × _sizeScale, for example 31 at the default scale of 1. Without
            // FullSize the 31 cancels out and it equals VerticalIconSizeLarge × _sizeScale.
            get { return FullSize ? _sizeScale : UserControlClasses.VerticalIconSizeLarge / Size*_sizeScale; }
            set { _sizeScale = value; }
        }

        /// <summary>
        /// Forwards clicks from child MenuItems, passing the clicked item as the argument.
        /// </summary>
        private void MItemClick(object sender, RoutedEventArgs e) {
            var handler = MenuItemClick;
            if (handler != null) handler(sender);
        }
        
        public event MenuItemClick MenuItemClick;

        /// <summary>
        /// Base icon size before scaling. SizeScale divides by it and the size bindings multiply by
        /// it.
        /// </summary>
        public static double Size {
            get { return 31; }
        }

        private static ControlTemplate _menuItemTemplate;

        public static ControlTemplate MenuItemTemplate {
            // Looked up once and cached for all instances. A failed lookup leaves null, so the
            // lookup is tried again on the next access.
            get { return _menuItemTemplate ?? (_menuItemTemplate = GuiUtils.TryFindResource("ctGlassButtonMenu") as ControlTemplate); }
        }

        private static Binding _menuItemIconSizeBinding;

        /// <summary>
        /// Shared by all instances, with a fixed converter parameter of 16.
        /// </summary>
        public static Binding MenuItemIconSizeBinding {
            get {
                return _menuItemIconSizeBinding ?? (_menuItemIconSizeBinding = new Binding("Mult")
                                                                                {
                                                                                    Source = UserControlClasses.Gui,
                                                                                    Converter = Converters.GuiConverter,
                                                                                    ConverterParameter = 16d
                                                                                });
            }
        }

        private Binding _sizeBinding;

        public Binding SizeBinding {
            // Each size binding is created on first access with the SizeScale of that moment and
            // then kept, so later changes to SizeScale or FullSize do not reach it.
            get { return _sizeBinding ?? (_sizeBinding = new Binding("Mult")
                                                         {
                                                             Source = UserControlClasses.Gui,
                                                             Converter = Converters.GuiConverter,
                                                             ConverterParameter = Size * SizeScale
                                                         }); }
        }

        private Binding _sizeUpBinding;

        public Binding SizeUpBinding {
            get { return _sizeUpBinding ?? (_sizeUpBinding = new Binding("MultUpFull")
                                                             {
                                                                 Source = UserControlClasses.Gui,
                                                                 Converter = Converters.GuiConverter,
                                                                 ConverterParameter = Size * SizeScale
                                                             }); }
        }
        private Binding _sizeContextBinding;

        public Binding SizeContextBinding {
            get { return _sizeContextBinding ?? (_sizeContextBinding = new Binding("MultContextFull")
                                                                       {
                                                                           Source = UserControlClasses.Gui,
                                                                           Converter = Converters.GuiConverter,
                                                                           ConverterParameter = Size * SizeScale
                                                                       }); }
        }

        private Binding _smallSizeBinding;

        /// <summary>
        /// Uses half the converter parameter of SizeBinding.
        /// </summary>
        public Binding SmallSizeBinding {
            get {
                return _smallSizeBinding ?? (_smallSizeBinding = new Binding("Mult")
                                                                 {
                                                                     Source = UserControlClasses.Gui,
                                                                     Converter = Converters.GuiConverter,
                                                                     ConverterParameter = Size * SizeScale / 2
                                                                 });
            }
        }

        private Binding _menuSizeBinding;

        /// <summary>
        /// Fixed converter parameter of 30, independent of SizeScale.
        /// </summary>
        public Binding MenuSizeBinding {
            get {
                return _menuSizeBinding ?? (_menuSizeBinding = new Binding("Mult")
                                                               {
                                                                   Source = UserControlClasses.Gui,
                                                                   Converter = Converters.GuiConverter,
                                                                   ConverterParameter = 30d
                                                               });
            }
        }

        /// <summary>
        /// Created in the field initializer, so it exists before the constructor body adds it to
        /// Items and subscribes to it.
        /// </summary>
        private readonly MenuItem _rootItem = new MenuItem();

        /// <summary>
        /// Once Loaded has subscribed IsButtonStateChanged, opening the submenu also switches the
        /// header to the pressed icon.
        /// </summary>
        public void Open() {
            _rootItem.IsSubmenuOpen = true;
            _rootItem.Focus();
        }

        public List<object> MenuItems { get; set; }

        /// <summary>
        /// Empties the drop-down but leaves MenuItems intact, returning that same list for the
        /// caller to edit. The items reappear only after RefreshMenuItems.
        /// </summary>
        public List<object> GetMenuItems() {
            _rootItem.Items.Clear();
            return this.MenuItems;
        }

        public string IconKey { get; set; }

        
        /// <summary>
        /// ButtonContext by default. It selects the icon size binding and the text styling.
        /// </summary>
        private ControlType _controlType = ControlType.ButtonContext;
        public ControlType ControlType {
            get { return _controlType; }
            set { _controlType = value; }
        }
        
        public string DisabledIconKey { get; set; }

        /// <summary>
        /// Before Loaded this does nothing. After Loaded it re-adds every item. Each call removes
        /// the Click and Loaded handlers before adding them, so each MenuItem keeps one of each.
        /// </summary>
        public void RefreshMenuItems() {
            if (!_isLoaded) return;
            _rootItem.Items.Clear();
            // Items that are not MenuItems, such as separators, are added without click forwarding
            // or setup.
            foreach (var item in MenuItems) {
                var menu = item as MenuItem;
                if (menu != null) {
                    menu.Click -= MItemClick;
                    menu.Click += MItemClick;
                    menu.Loaded -= mItem_Loaded;
                    menu.Loaded += mItem_Loaded;
                }
                
                _rootItem.Items.Add(item);
            }
        }
    }
}
