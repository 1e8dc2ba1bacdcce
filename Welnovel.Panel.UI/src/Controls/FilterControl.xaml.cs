/*
 * Builds a radio-style filter strip of device elements. It holds one DeviceFilterElement per
 * DeviceCategory value, created in enum order, followed by any elements supplied through
 * ExternalElements. Checking an element raises its FilterAction, and the control answers by
 * unchecking every other item. CheckVisibility shows a category only when Params holds a
 * device-status parameter for a device of that category. When nothing is checked, it checks the
 * visible Gas element, or else the first visible one. Changes to an observable Params collection
 * restart a one-shot timer, so CheckVisibility runs again only after they settle.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// Visibility is a dependency property, while Id, Name, Icon and IsChecked are plain fields
    /// that announce changes through PropertyChanged.
    /// </summary>
    public class DeviceElement : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// The default is Collapsed, so every element stays hidden until CheckVisibility or other
        /// code sets it.
        /// </summary>
        public static readonly DependencyProperty VisibilityProperty =
            DependencyProperty.Register("Visibility", typeof (Visibility), typeof (DeviceElement),
                new PropertyMetadata(Visibility.Collapsed));

        private string _name;
        private Brush _icon;
        private bool _isChecked;
        private string _id;

        public Visibility Visibility
        {
            get { return (Visibility) GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }

        public string Id
        {
            get { return _id; }
            set { this.SetProperty(ref _id, value, "Id"); }
        }

        public string Name
        {
            get { return _name; }
            set { this.SetProperty(ref _name, value, "Name"); }
        }

        public Brush Icon
        {
            get { return _icon; }
            set { this.SetProperty(ref _icon, value, "Icon"); }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // FilterAction is raised whenever true is assigned, even if the element was
                // already checked, because the raise does not depend on SetProperty's result.
                // Assigning false never raises it, so the unchecking done in ItemChecked does not
                // cascade.
                this.SetProperty(ref _isChecked, value, "IsChecked");
                if (value)
                {
                    RaiseFilterAction(this);
                }
            }
        }

        public event Action<DeviceElement> FilterAction;

        protected virtual void RaiseFilterAction(DeviceElement element)
        {
            Action<DeviceElement> handler = FilterAction;
            if (handler != null)
            {
                handler(element);
            }
        }

        /// <summary>
        /// Uses Equals, so assigning the same or an equal value returns false and sends no
        /// notification. Otherwise it stores the value, hands the property names to the Raise
        /// helper and returns true.
        /// </summary>
        protected bool SetProperty<T>(ref T value, T newValue, params string[] properties)
        {
            if (Equals(value, newValue))
            {
                return false;
            }

            value = newValue;
            if ((properties != null) && (properties.Length > 0))
            {
                PropertyChanged.Raise(this, properties);
            }

            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public class DeviceFilterElement : DeviceElement
    {
        private DeviceCategory _category;

        /// <summary>
        /// Category is set first because Name is derived from it: Name is the string that the
        /// DeviceCategory type converter produces for the category.
        /// </summary>
        public DeviceFilterElement(DeviceCategory category)
        {
            Category = category;
            Name = TypeDescriptor.GetConverter(typeof (DeviceCategory)).ConvertToString(Category);
        }

        public DeviceCategory Category
        {
            get { return _category; }
            set { this.SetProperty(ref _category, value, "Category"); }
        }
    }

    public class DeviceElements : System.Collections.Generic.List<DeviceElement>
    {
    }

    public partial class FilterControl
    {
        /// <summary>
        /// The change callback swaps the elements of the old list out of Items and appends the new
        /// list's elements.
        /// </summary>
        public static readonly DependencyProperty ExternalElementsProperty =
            DependencyProperty.Register("ExternalElements", typeof (DeviceElements), typeof (FilterControl),
                new FrameworkPropertyMetadata(ExternalElementsChanged));

        public static readonly DependencyProperty ParamsProperty =
            DependencyProperty.Register("Params", typeof (System.Collections.Generic.IEnumerable<Param>),
                typeof (FilterControl),
                new PropertyMetadata(ParamsCanged));

        private BrushCollection _brushes;
        /// <summary>
        /// A one-shot debounce timer that ParamsCollectionChanged restarts.
        /// </summary>
        private readonly Timer _checkVisibilityTimer;

        /// <summary>
        /// The first entries follow DeviceCategory enum order, and CheckVisibility and the Brushes
        /// setter index them by position, so that order must be kept.
        /// </summary>
        private readonly ObservableCollection<DeviceElement> _items = new ObservableCollection<DeviceElement>();

        public FilterControl()
        {
            InitializeComponent();
            // Created with no due time, so the timer does not fire until Change is called. The
            // callback runs on a thread-pool thread.
            _checkVisibilityTimer = new Timer(state =>
            {
                CheckVisibility();
            });
            Loaded += SelfLoaded;
            // Subscribing before the loop means each filter element added below gets ItemChecked
            // attached through the Add branch.
            _items.CollectionChanged += ItemsCollectionChanged;

            foreach (var category in Enum.GetValues(typeof (DeviceCategory)).OfType<DeviceCategory>())
            {
                Items.Add(new DeviceFilterElement(category));
            }
        }

        /// <summary>
        /// Old external elements are removed by reference, and new ones are appended after the
        /// category elements, so the category positions never shift. Appended elements get
        /// ItemChecked through ItemsCollectionChanged.
        /// </summary>
        private static void ExternalElementsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as FilterControl;
            if (control == null)
            {
                return;
            }

            var elements = e.NewValue as DeviceElements;
            var oldElements = e.OldValue as DeviceElements;
            if (oldElements != null)
            {
                foreach (var oldElement in oldElements)
                {
                    control.Items.Remove(oldElement);
                }
            }

            if (elements != null)
            {
                foreach (var element in elements)
                {
                    control.Items.Add(element);
                }
            }
        }

        public DeviceElements ExternalElements
        {
            get { return (DeviceElements) GetValue(ExternalElementsProperty); }
            set { SetValue(ExternalElementsProperty, value); }
        }

        private void SelfLoaded(object sender, RoutedEventArgs e)
        {
            CheckVisibility();            
        }

        /// <summary>
        /// Only Add does work: each new element gets ItemChecked attached. Any action outside the
        /// listed values throws.
        /// </summary>
        private void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in e.NewItems.OfType<DeviceElement>())
                    {
                        item.FilterAction += ItemChecked;
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Runs after an element is checked and sets IsChecked to false on all the others. Because
        /// false never raises FilterAction, this does not recurse.
        /// </summary>
        private void ItemChecked(DeviceElement item)
        {
            foreach (var deviceElement in Items.Where(i => !Equals(i, item)))
            {
                deviceElement.IsChecked = false;
            }
        }

        /// <summary>
        /// Moves the CollectionChanged subscription from the old collection to the new one, so only
        /// the current Params restarts the timer. A non-null new value is evaluated at once;
        /// setting null does not re-evaluate.
        /// </summary>
        private static void ParamsCanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as FilterControl;
            if (control == null)
            {
                return;
            }

            var oldCollection = e.OldValue as System.Collections.Generic.IEnumerable<Param>;
            if (oldCollection != null)
            {
                var notifier = oldCollection as INotifyCollectionChanged;
                if (notifier != null)
                {
                    notifier.CollectionChanged -= control.ParamsCollectionChanged;
                }
            }

            var collection = e.NewValue as System.Collections.Generic.IEnumerable<Param>;
            if (collection != null)
            {
                var notifier = collection as INotifyCollectionChanged;
                if (notifier != null)
                {
                    notifier.CollectionChanged += control.ParamsCollectionChanged;
                }

                control.CheckVisibility();
            }
        }

        private void CheckVisibility()
        {
            // While the control is hidden, nothing happens; SelfLoaded calls CheckVisibility again
            // on Loaded.
            if (!IsVisible)
            {
                return;
            }
            try
            {
                PanelThreadHelper.BeginInvoke(() =>
                {
                    if (Params == null)
                    {
                        return;
                    }
                    Param[] parameters;

                    // Takes a snapshot so every per-category check scans the same fixed array.
                    parameters = Params.ToArray();
                    foreach (var category in Enum.GetValues(typeof (DeviceCategory)).OfType<DeviceCategory>())
                    {
                        // i is the category's position in enum order, which matches Items as built
                        // by the constructor; for example, the third enum value maps to Items[2].
                        int i = Enum.GetValues(typeof (DeviceCategory)).OfType<DeviceCategory>().ToList()
                            .IndexOf(category);
                        // Unknown is always hidden, whatever the parameters say.
                        if (category == DeviceCategory.Unknown)
                        {
                            Items[i].Visibility = Visibility.Collapsed;
                            continue;
                        }

                        // A category becomes visible only when some parameter has non-null Info
                        // and Device, a device category equal to it, and a ParamCategory that
                        // includes the DeviceStatus flag.
                        Items[i].Visibility = parameters.Any(
                            p =>
                                (p != null) && (p.Info != null) && (p.Info.Device != null) &&
                                (p.Info.Device.Category == category) &&
                                (p.Info.Category.HasFlag(ParamCategory.DeviceStatus)))
                            ? Visibility.Visible
                            : Visibility.Collapsed;
                    }

                    // An existing check is left alone; a default is chosen only when no item is
                    // checked.
                    if (!Items.Any() || Items.Any(i => (i != null) && i.IsChecked))
                    {
                        return;
                    }

                    // выбираем элемент, который видим и лучше остальных
                    DeviceElement selectedItem = Items.OfType<DeviceFilterElement>()
                        .FirstOrDefault(i => (i.Visibility == Visibility.Visible) &&
                                             (i.Category == DeviceCategory.Gas));
                    // The fallback is the first visible item in Items order.
                    if (selectedItem == null)
                    {
                        selectedItem = Items.FirstOrDefault(i => i.Visibility == Visibility.Visible);
                    }

                    var element = selectedItem;
                    if (element != null)
                    {
                        // Checking raises FilterAction, so ItemChecked clears the others and any
                        // handlers added through the control's FilterAction are notified.
                        element.IsChecked = true;
                    }
                });
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{03B2D683-89A3-4775-825C-D2A890F17CC6}");
            }
        }

        private void ParamsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {            
            // A due time of 2000 ms with period 0 fires the callback once. Each further change
            // restarts the wait, so changes arriving 500 ms apart produce a single CheckVisibility
            // 2 s after the last one.
            _checkVisibilityTimer.Change(2000, 0);
        }

        public System.Collections.Generic.IEnumerable<Param> Params
        {
            get { return (System.Collections.Generic.IEnumerable<Param>) GetValue(ParamsProperty); }
            set { SetValue(ParamsProperty, value); }
        }

        public BrushCollection Brushes
        {
            get { return _brushes; }
            set
            {
                _brushes = value;
                for (var i = 0; i < Items.Count; i++)
                {
                    Brush brush;
                    // value is indexed by item position, so it must hold at least Items.Count
                    // entries. A Brush entry is used directly, a BrushContainer supplies its
                    // Brush, and any other entry gets a red "Error" text brush.
                    var brushContainer = value[i];
                    brush = brushContainer as Brush;
                    var item = Items[i];
                    item.Icon = brush ?? (brushContainer is BrushContainer ? ((BrushContainer) brushContainer).Brush : new VisualBrush(new TextBlock {Text = "Error", Foreground = System.Windows.Media.Brushes.Red}));
                }
            }
        }

        public ObservableCollection<DeviceElement> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// The handler is attached to, or detached from, only the elements in Items at that moment.
        /// Elements added later, for example through ExternalElements, are not included.
        /// </summary>
        public event Action<DeviceElement> FilterAction
        {
            add
            {
                foreach (var deviceElement in Items)
                {
                    deviceElement.FilterAction += value;
                }
            }
            remove
            {
                foreach (var deviceElement in Items)
                {
                    deviceElement.FilterAction -= value;
                }
            }
        }
    }
}
