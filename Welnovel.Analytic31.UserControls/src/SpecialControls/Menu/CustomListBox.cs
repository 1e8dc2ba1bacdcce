/*
 * A ListBox-based menu that wraps each item carrying a menu id in a MenuItemWrapper, restyles its
 * buttons for the current view style, and saves and restores item order and visibility through a
 * UniversalStorage. Registration runs from the Initialized or Loaded event, or from RegisterForce
 * when ManualRegister is set. In that step items are styled and wrapped, their positions are
 * recorded, and the list is registered with StorePlace. The storage later assigns a Base64 string
 * to CurrentValue, which applies the saved visibility and rebuilds Items ordered by wrapper
 * Position. A right click opens a context menu built by MenuHelper whose checkable entries toggle
 * item visibility and whose last entry opens the setup UI.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Analytic31.UserControls.SetupControls;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;
using Welnovel.Analytic31.UserControls.Windows;
using Welnovel.Chromatogram.Model.Helpers;
namespace Welnovel.Analytic31.UserControls.SpecialControls.Menu
{
    [ContentProperty("Items")]
    public class CustomListBox : ListBox, IUniversalStorageElement
    {
        #region Styles

        /// <summary>
        /// Resolved on first use and cached for all instances; a failed lookup leaves the field
        /// null, so the lookup is retried on the next access.
        /// </summary>
        private static Style _normalButtonStyle;
        private static Style _upButtonStyle;

        private static Style NormalButtonStyle
        {
            get { return _normalButtonStyle ?? (_normalButtonStyle = GuiUtils.TryFindResource("Analytic31ContextButtonStyle") as Style); }
        }

        private static Style UpButtonStyle
        {
            get { return _upButtonStyle ?? (_upButtonStyle = GuiUtils.TryFindResource("Analytic31UpButtonStyle") as Style); }
        }

        /// <summary>
        /// Vertical lists get the context button style; Horizontal and Wrap lists get the up-button
        /// style.
        /// </summary>
        private Style ButtonStyle
        {
            get { return ViewStyle != ViewStyle.Vertical ? UpButtonStyle : NormalButtonStyle; }
        }

        #endregion Styles

        #region Variables

        /// <summary>
        /// Set by RegisterForce so item registration and the storage registration it does happen at
        /// most once per instance.
        /// </summary>
        private bool _isRegistered;

        /// <summary>
        /// Created on first use by IsShortViewBinding and shared by every ButtonMenu item.
        /// </summary>
        private Binding _isShortViewBinding;

        /// <summary>
        /// One wrapper per registered item id; this collection, not Items, is what gets serialized
        /// and what ReOrderItems rebuilds Items from.
        /// </summary>
        private readonly ObservableCollection<MenuItemWrapper> _menuItemWrappers = new ObservableCollection<MenuItemWrapper>();
        /// <summary>
        /// Maps an item id to the order in which it was first registered; entries are never
        /// removed, so ResetToDefault can restore the original order even after an item was removed
        /// and added back.
        /// </summary>
        private readonly Dictionary<string, int> _defaultPositionDic = new Dictionary<string, int>();
        /// <summary>
        /// Set once Register finds a menu id; until then Register can run again from the Loaded
        /// event.
        /// </summary>
        private bool _isInit;
        /// <summary>
        /// Next default position to hand out; incremented only for ids not yet in
        /// _defaultPositionDic.
        /// </summary>
        private int _registeredItemsCount;
        #endregion

        public CustomListBox()
        {
            // Later changes to ViewStyle or to any of the three style properties call this again.
            InitOrientation();

            _registeredItemsCount = 0;
            ListItemsSmooth.SetIsSmooth(this, true);
            // Both events call Register; each handler detaches itself after one call, and the
            // first call that finds a menu id completes registration.
            Initialized += CustomListBoxInitialized;
            Loaded += CustomListBoxLoaded;
            // Items added from XAML content arrive through CollectionChanged, which registers them
            // unless ManualRegister is set.
            SubscribeItems(true);
            // The context menu is rebuilt on every right-button release, so it reflects the
            // current items and their visibility.
            PreviewMouseUp += OnPreviewMouseUpEventHandler;
        }

       

        #region Properties

        [Localizable(false)]
        public static readonly DependencyProperty IsShortViewProperty =
            DependencyProperty.Register("IsShortView", typeof(bool), typeof(CustomListBox),
                                        new PropertyMetadata(false, IsShortViewChanged));

        /// <summary>
        /// Re-applies ButtonStyle to every wrapped element that is a Button; non-button elements
        /// reach ApplyStyle as null and are ignored.
        /// </summary>
        private static void IsShortViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (((CustomListBox)d)).OnShortViewChanged();
        }

        public bool IsShortView
        {
            get { return (bool)GetValue(IsShortViewProperty); }
            set { SetValue(IsShortViewProperty, value); }
        }

        private void OnShortViewChanged()
        {
            foreach (MenuItemWrapper wrapper in MenuItemWrappers)
            {
                ApplyStyle(wrapper.GetUIElement() as Button);
            }
        }


        /// <summary>
        /// When true, registering items and the list with StorePlace is left to an explicit
        /// RegisterForce call, and CollectionChanged neither registers new items nor removes
        /// wrappers of old ones.
        /// </summary>
        public bool ManualRegister { get; set; }

        /// <summary>
        /// Registers every current item, then registers this list with StorePlace; a second call
        /// does nothing. If StorePlace is null, items still get their style, binding and tooltip,
        /// but RegisterInStorage skips them, so no wrappers are made.
        /// </summary>
        public void RegisterForce(bool fake = false)
        {
            if (_isRegistered)
            {
                return;
            }
            _isRegistered = true;
            foreach (var o in Items)
            {
                Register(o);
            }
            var usStore = StorePlace;
            if (usStore == null)
            {
                return;
            }
            usStore.Register(this, false);

        }

        public Binding IsShortViewBinding
        {
            get
            {
                return _isShortViewBinding ??
                       (_isShortViewBinding = new Binding("IsShortView") { Source = this });
            }
        }

        /// <summary>
        /// Styles buttons and wraps the element for storage. For ButtonMenu items it binds their
        /// IsShortView to this list's IsShortView and uses the menu name as the tooltip when none
        /// is set.
        /// </summary>
        private void Register(object item)
        {
            ApplyStyle(item as Button);
            RegisterInStorage(item as UIElement);
            var button = item as ButtonMenu;
            if (button != null)
            {
                BindingOperations.SetBinding(button, ButtonMenu.IsShortViewProperty, IsShortViewBinding);
                if (button.ToolTip == null)
                {
                    button.ToolTip = MenuAttr.GetName(button);
                }
            }
        }

        public UniversalStorage StorePlace { get; set; }

        #endregion Properties

        #region OnLoaded

        private void CustomListBoxLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= CustomListBoxLoaded;
            Register();
        }

        private void CustomListBoxInitialized(object sender, EventArgs e)
        {
            Initialized -= CustomListBoxInitialized;
            Register();
        }

        /// <summary>
        /// Needs the MenuId attached value to build Key. Without one, it only registers items when
        /// there is no StorePlace, and it returns without setting _isInit so the later Loaded call
        /// retries. With one, Key becomes Prefixs.Menu plus the id. Items are then registered
        /// unless ManualRegister is set, and their current indexes become wrapper positions before
        /// the list is handed to StorePlace.
        /// </summary>
        public void Register()
        {
            if (_isInit)
            {
                return;
            }
            var categoryId = MenuAttr.GetMenuId(this);
            if (string.IsNullOrEmpty(categoryId))
            {
                if (StorePlace == null)
                {
                    RegisterForce();
                }
                return;
            }
            Key = Prefixs.Menu + categoryId;
            _isInit = true;
            if (!ManualRegister)
            {
                RegisterForce();
            }
            // Runs after the items are wrapped, since it only updates wrappers that already exist.
            StoreAllPosition();
            if (!ManualRegister)
            {
                if (StorePlace != null)
                {
                    StorePlace.Register(this, false);
                }
            }
        }
        #endregion

        #region RegisterInStorage

        /// <summary>
        /// Puts every wrapper back to its first-registration position and its initial visibility,
        /// then rebuilds Items in that order.
        /// </summary>
        private void ResetToDefault()
        {
            foreach (var wrapper in _menuItemWrappers)
            {
                int defPosition;
                if (_defaultPositionDic.TryGetValue(wrapper.ElementId, out defPosition))
                {
                    wrapper.Position = defPosition;
                    wrapper.ResetToDefault();
                }
            }
            ReOrderItems();
        }

        /// <summary>
        /// Sets each wrapper's Position to its item's index in Items; the index also counts items
        /// without an id, so for items [A, separator, B] A gets 0 and B gets 2.
        /// </summary>
        private void StoreAllPosition()
        {
            var pos = -1;
            foreach (var item in Items)
            {
                pos++;
                var uiElement = item as UIElement;
                var elldeId = MenuAttr.GetId(uiElement);
                if (string.IsNullOrEmpty(elldeId))
                {
                    continue;
                }
                var itemWr = _menuItemWrappers.FirstOrDefault(a => a.ElementId == elldeId);
                if (itemWr == null)
                {
                    continue;
                }
                itemWr.Position = pos;
            }
        }

        /// <summary>
        /// Always detaches first, so calling with true never attaches the handler twice.
        /// </summary>
        private void SubscribeItems(bool flg)
        {
            INotifyCollectionChanged notifyCollectionChanged = Items;
            notifyCollectionChanged.CollectionChanged -= ColChangedCollectionChanged;
            if (flg)
            {
                notifyCollectionChanged.CollectionChanged += ColChangedCollectionChanged;
            }
        }

        /// <summary>
        /// New items are registered before positions are recomputed, so their wrappers exist to
        /// receive a position. Removed items lose their wrappers, but their default positions stay
        /// in _defaultPositionDic.
        /// </summary>
        private void ColChangedCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var newItems = e.NewItems;
            if (newItems != null)
            {
                if (!ManualRegister)
                {
                    foreach (var o in newItems)
                    {
                        Register(o);
                    }
                }
                StoreAllPosition();
            }
            if (ManualRegister)
            {
                return;
            }
            var oldItems = e.OldItems;
            if (oldItems != null)
            {
                foreach (var oldItem in oldItems)
                {
                    RemoveFromCollection(oldItem as UIElement);
                }
            }
        }

        public ObservableCollection<MenuItemWrapper> MenuItemWrappers
        {
            get { return _menuItemWrappers; }
        }

        /// <summary>
        /// Only runs when StorePlace is set. An item without an id, or with an id that is already
        /// wrapped, throws and the catch logs it. That item stays in Items without a wrapper and is
        /// left out of saving and reordering.
        /// </summary>
        private void RegisterInStorage(UIElement uiElement)
        {
            try
            {
                if (uiElement == null || StorePlace == null)
                {
                    return;
                }
                var id = MenuAttr.GetId(uiElement);
                if (string.IsNullOrEmpty(id))
                {
                    throw new Analytic31Exception(Properties.Resources.CustomListBox_RegisterInStorage_У_каждого_элемента_меню_должен_быть_идентификатор);
                }
                if (_menuItemWrappers.Any(a => a.ElementId == id))
                {
                    throw new Analytic31Exception(Properties.Resources.CustomListBox_RegisterInStorage_Элемент_меню_с_таким_идентификатором_уже_есть_ + id);
                }
                var menuItemWrapper = new MenuItemWrapper { ElementId = id};
                if (!_defaultPositionDic.ContainsKey(id))
                {
                    // The first new id gets 0, the next 1, and so on; an id registered earlier
                    // keeps its old value.
                    _defaultPositionDic[id] = _registeredItemsCount++;
                }
                menuItemWrapper.ConnectTo(uiElement);
                _menuItemWrappers.Add(menuItemWrapper);
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
            }
        }

        private void RemoveFromCollection(UIElement uiElement)
        {
            if (uiElement == null)
            {
                return;
            }
            var id = MenuAttr.GetId(uiElement);
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            var menuItemWrapper = _menuItemWrappers.FirstOrDefault(a => a.ElementId == id);
            if (menuItemWrapper == null)
            {
                return;
            }
            _menuItemWrappers.Remove(menuItemWrapper);
        }

        /// <summary>
        /// Matches saved entries to current wrappers by ElementId. Current wrappers with no saved
        /// entry keep their state, and saved entries with no current wrapper are ignored. Items is
        /// then rebuilt in the restored order.
        /// </summary>
        private void ApplySavedInfo(List<MenuItemWrapper> loadedWrappers)
        {
            try
            {
                if (loadedWrappers == null)
                {
                    return;
                }
                foreach (var wrapper in _menuItemWrappers)
                {
                    wrapper.ApplySavedInfo(loadedWrappers.FirstOrDefault(a => a.ElementId == wrapper.ElementId));
                }
                ReOrderItems();
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
            }
        }

        /// <summary>
        /// Replaces Items with the wrapped elements sorted by Position, so items without a wrapper
        /// are not re-added; wrappers with equal positions keep their collection order because
        /// OrderBy is stable.
        /// </summary>
        private void ReOrderItems()
        {
            try
            {
                // The handler is detached while rebuilding so the re-added elements are not
                // registered again, which would hit the duplicate-id check; finally reattaches it
                // even when rebuilding fails.
                SubscribeItems(false);
                var items = _menuItemWrappers;
                Items.Clear();
                foreach (var wrapper in items.OrderBy(a => a.Position))
                {
                    Items.Add(wrapper.GetUIElement());
                }
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
            }
            finally
            {
                SubscribeItems(true);
            }

        }
        #endregion


        /// <summary>
        /// Leaves alone buttons marked KeepStyle and buttons with no style set; only buttons that
        /// already have a style are switched to ButtonStyle.
        /// </summary>
        public void ApplyStyle(Button button)
        {
            if (button == null)
            {
                return;
            }
            if (MenuAttr.GetKeepStyle(button))
            {
                return;
            }
            if (button.Style == null)
            {
                return;
            }
            button.Style = ButtonStyle;
        }
        /// <summary>
        /// Only the right button opens the menu. The item entries come from MenuHelper, which
        /// passes each clicked entry and its element id to MenuItemClick.
        /// </summary>
        private void OnPreviewMouseUpEventHandler(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Right)
            {
                return;
            }
            var contextMenu = MenuHelper.CreateContextMenu(Items, MenuItemClick);
            contextMenu.Items.Add(new Separator());
            var setupItem = new MenuItem { Header = Properties.Resources.CustomListBox_OnPreviewMouseUpEventHandler_Настройка };
            // A named menu is configured through the MenuSetup command with its menu id. Otherwise
            // a modal tool window shows the local setup control, and its window state is kept in
            // storage under Key plus windowSetup.
            setupItem.Click += (o, args) =>
            {
                if (!string.IsNullOrEmpty(MenuAttr.GetMenuName(this)))
                {
                    Analytic31Commands.GetCommand(Analytic31CommandType.MenuSetup).Execute(MenuAttr.GetMenuId(this));
                    return;
                }
                var window = new ContentToolWindow { Title = Properties.Resources.CustomListBox_OnPreviewMouseUpEventHandler_Настройка, ContentToShow = CreateSetupControl() };
                GuiUtils.RegisterInStorage(window, Storage.UniversalStorage, Key +"windowSetup");
                GuiUtils.ShowDialog(window, true);
            };
            contextMenu.Items.Add(setupItem);
            ContextMenu = contextMenu;
            contextMenu.IsOpen = true;
        }
        /// <summary>
        /// Passes the live wrapper collection and the IsMainMenu flag; the view comes from
        /// DataContext and is null when that is not an IAnalytic31View.
        /// </summary>
        public UserControl CreateSetupControl()
        {
            var setupControl = new MenuItemsSetup { View = DataContext as IAnalytic31View };
            setupControl.Create(_menuItemWrappers, MenuAttr.GetIsMainMenu(this));
            return setupControl;
        }

        /// <summary>
        /// Toggles the wrapper's visibility, which the wrapper pushes to the element; an unknown id
        /// does nothing.
        /// </summary>
        public void MenuItemClick(MenuItem menuItem, string elementId)
        {
            var wrapper = _menuItemWrappers.FirstOrDefault(a => a.ElementId == elementId);
            if (wrapper == null)
            {
                return;
            }
            wrapper.Visible = !wrapper.Visible;

        }

        /// <summary>
        /// Changing any of the three style properties re-runs InitOrientation, which reapplies the
        /// style for the current ViewStyle, not necessarily the one that changed.
        /// </summary>
        [Localizable(false)]
        public static readonly DependencyProperty HorizontalStyleProperty =
            DependencyProperty.Register("HorizontalStyle", typeof (Style), typeof (CustomListBox),
                                        new PropertyMetadata(null, StyleCahnged));
        [Localizable(false)]
        public static readonly DependencyProperty VerticalStyleProperty =
            DependencyProperty.Register("VerticalStyle", typeof(Style), typeof(CustomListBox),
                                        new PropertyMetadata(null, StyleCahnged));
       [Localizable(false)]
       public static readonly DependencyProperty WrapStyleProperty =
            DependencyProperty.Register("WrapStyle", typeof(Style), typeof(CustomListBox),
                                        new PropertyMetadata(null, StyleCahnged));

       public Style HorizontalStyle
        {
            get { return (Style)GetValue(HorizontalStyleProperty); }
            set { SetValue(HorizontalStyleProperty, value); }
        }

       public Style VerticalStyle
       {
           get { return (Style)GetValue(VerticalStyleProperty); }
           set { SetValue(VerticalStyleProperty, value); }
       }

       public Style WrapStyle
       {
           get { return (Style)GetValue(WrapStyleProperty); }
           set { SetValue(WrapStyleProperty, value); }
       }

        private ViewStyle _viewStyle;


        /// <summary>
        /// Plain CLR property; setting it applies the matching style property to Style.
        /// </summary>
        public ViewStyle ViewStyle
        {
            get
            {
                return _viewStyle;
            }
            set
            {
                _viewStyle = value;
                InitOrientation();
            }
        }
        static private void StyleCahnged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CustomListBox)d).InitOrientation();
        }

        /// <summary>
        /// Style is only set for the three listed view styles; for any other value it is left as it
        /// is.
        /// </summary>
        private void InitOrientation()
        {
            switch (_viewStyle)
            {
                case ViewStyle.Horizontal:
                    Style = HorizontalStyle;
                    break;
                case ViewStyle.Vertical:
                    Style = VerticalStyle;
                    break;
                case ViewStyle.Wrap:
                    Style = WrapStyle;
                    break;
            }

        }
        /// <summary>
        /// Storage key, set by Register from the menu id; it stays null until a menu id is found.
        /// </summary>
        public string Key { get; private set; }

        public object DefaultValue
        {
            get
            {
                return string.Empty;
            }
            
        }

        /// <summary>
        /// The getter serializes the wrappers to a Base64 string. The setter resets to defaults on
        /// null or empty input; otherwise it deserializes a wrapper list, applies it and logs any
        /// failure.
        /// </summary>
        public object CurrentValue
        {
            get
            {
                return Serializer.SerializeToBase64String(_menuItemWrappers);
            }
            set
            {
                var loadedObj = value as string;
                if (string.IsNullOrEmpty(loadedObj))
                {
                    ResetToDefault();
                    return;
                }
                try
                {
                    ApplySavedInfo(Serializer.DeserializeFromBase64String<List<MenuItemWrapper>>(loadedObj));
                }
                catch (Exception ex)
                {
                    StaticLog.Log(ex);
                }
            }
        }

        public Func<IUniversalStorageElement, object> ValueFunc { get; set; }

        /// <summary>
        /// Asks ValueFunc for the value to load and assigns it to CurrentValue; without ValueFunc
        /// the empty DefaultValue is assigned, which resets the menu to defaults.
        /// </summary>
        public void Refresh()
        {
            var vFunc = ValueFunc;
            object resultValue = DefaultValue;
            if (vFunc != null)
            {
                resultValue = vFunc(this);
            }
            CurrentValue = resultValue;
            
        }
    }
}
