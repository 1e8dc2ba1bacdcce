/*
 * Builds an editable, ordered list of info-panel field setups from ProjectSettings and keeps it
 * sorted and numbered as the user changes it. Init runs on the first Loaded after construction or
 * after UnSubscribe: it wraps each field of ProjectSettings.InfoFields, in Order sequence, in a
 * PassportFieldSetup and listens to each wrapper's PropertyChanged and to the collection's
 * CollectionChanged. Changing a field's Order rebuilds FieldSetups sorted by Order. Adding an item
 * renumbers every field in steps of ten. UnSubscribe detaches all handlers, empties the list and
 * re-arms Loaded so the list is rebuilt on the next load.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;

namespace Welnovel.Analytic31.UserControls.SetupControls
{
    /// <summary>
    /// Логика взаимодействия для InfoPanelSetup.xaml
    /// </summary>
    public partial class InfoPanelSetup : UserControl, INotifyPropertyChanged, IAnalytic31UnSubscribe, IAnalytic31ViewControl
    {
        /// <summary>
        /// Null until Init runs, and replaced by a new collection on every reorder.
        /// </summary>
        private ObservableCollection<PassportFieldSetup> _fieldSetups;

        public InfoPanelSetup()
        {
            InitializeComponent();
            // Building is deferred to Loaded so that ProjectSettings can be assigned after
            // construction, as MenuItemsSetup does, before Init reads it.
            SubscribeToLoaded(true);
        }

        private void SubscribeToLoaded(bool flg)
        {
            // Removing before adding keeps repeated calls from attaching the handler twice; the
            // collection and field helpers below follow the same pattern.
            Loaded -= InfoPanelSetupLoaded;
            if (!flg) return;
            Loaded += InfoPanelSetupLoaded;
        }

        private void InfoPanelSetupLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The handler detaches itself, so later Loaded events do not rebuild the list until
            // UnSubscribe re-arms it.
            SubscribeToLoaded(false);
            Init();
        }

        #region Свойства
        public ProjectSettings ProjectSettings { get; set; }

        public ObservableCollection<PassportFieldSetup> FieldSetups
        {
            get { return _fieldSetups; }
            private set
            {
                _fieldSetups = value;
                OnPropertyChanged("FieldSetups");
            }
        }
        #endregion
        private void Init()
        {
            // ProjectSettings must be set by now, or this line throws.
            var fields = ProjectSettings.InfoFields.Fields.OrderBy(a => a.Order).ToArray();
            var getColl = new ObservableCollection<PassportFieldSetup>();
            foreach (PassportField field in fields)
            {
                var newField = new PassportFieldSetup(field);
                getColl.Add(newField);
                Subscribe(newField, true);
            }
            SubscribeCollection(getColl, true);
            FieldSetups = getColl;
        }

        private void SubscribeCollection(INotifyCollectionChanged collection, bool flg)
        {
            collection.CollectionChanged -= fields_CollectionChanged;
            if (!flg) return;
            collection.CollectionChanged += fields_CollectionChanged;
        }

        private void Subscribe(INotifyPropertyChanged source, bool flg)
        {
            source.PropertyChanged -= FieldPropertyChanged;
            if (!flg) return;
            source.PropertyChanged += FieldPropertyChanged;
        }

        private void FieldPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Order changes matter here; every other property change is ignored.
            if (e.PropertyName != "Order") return;
            ReOrder();
        }

        private void fields_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions trigger renumbering, so removals and moves keep their existing Order
            // values.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                ReSetOrder();
            }
        }

        private void ReSetOrder()
        {
            ObservableCollection<PassportFieldSetup> getColl = FieldSetups;
            int i = 0;
            foreach (PassportFieldSetup field in getColl)
            {
                // The field's handler is detached while it is renumbered, so setting Order here
                // does not start ReOrder for each field.
                Subscribe(field, false);
                // Numbers run 10, 20, 30 and so on, leaving gaps between neighbours; with three
                // fields the last gets 30.
                field.Order = i = i + 10;
                Subscribe(field, true);
            }
        }

        private void ReOrder()
        {
            SubscribeCollection(FieldSetups, false);
            // The setter raises PropertyChanged for FieldSetups, so bindings switch to the new
            // sorted collection. The old collection was detached just above.
            FieldSetups = new ObservableCollection<PassportFieldSetup>(FieldSetups.OrderBy(a => a.Order));
            SubscribeCollection(FieldSetups, true);
        }

        private void CheckAllowDrag(object sender, DragDropListEventArgs e)
        {
            // Every drag source is accepted, as is every drop target below.
            e.CanDo = true;
        }

        private void CheckAllowDrop(object sender, DragDropListEventArgs e)
        {
            e.CanDo = true;
        }

        #region INotifyPropertyChanged

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local keeps a concurrent unsubscribe between the null
            // check and the call from leaving a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
        public void UnSubscribe()
        {
            var coll = FieldSetups;
            // Nothing to undo if Init never ran.
            if (coll == null) return;
            SubscribeCollection(coll, false);
            foreach (PassportFieldSetup field in coll)
            {
                Subscribe(field, false);
                field.UnSubscribe();
            }
            coll.Clear();
            // Re-arms Loaded so that showing the control again runs Init and rebuilds the list.
            SubscribeToLoaded(true);
        }
    }
}
