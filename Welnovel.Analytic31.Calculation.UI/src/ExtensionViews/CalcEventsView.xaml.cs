/*
 * Shows the events of the calculation set as this control's data context, in an observable list
 * the view binds to. When the data context changes, the handler detaches the control from the
 * previous calculation, subscribes to the new one through a weak event manager, and reloads the
 * list from GetEvents. Later events arrive in ReceiveWeakEvent, are marshalled onto the UI
 * dispatcher, and are appended without duplicates. A shared lock guards both the reload and each
 * append. HaveEvents is raised after a reload or an append so bindings read it again.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;
using WeakEventManager = System.Windows.WeakEventManager;
using Welnovel.Analytic31.Calculation.Classes;

namespace Welnovel.Analytic31.Calculation.UI.ExtensionViews
{
    /// <summary>
    /// Interaction logic for CalcEventsView.xaml
    /// </summary>
    public partial class CalcEventsView : UserControl, IWeakEventListener, INotifyPropertyChanged
    {
        private string _text;
        /// <summary>
        /// Keeps a reload in the data context handler from interleaving with an append from a
        /// dispatched event.
        /// </summary>
        private readonly object _lockObject = new object();
        public CalcEventsView()
        {
            // Created before InitializeComponent, so the collection exists while the XAML loads.
            // Events is never reassigned or announced, so bindings keep this one instance.
            Events = new ObservableCollection<CalculationEvent>();
            InitializeComponent();
        }

        private void UserControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var calculation = DataContext as ICalculation;

            // A null or non-calculation context returns early and leaves the old subscription and
            // list in place.
            if (calculation == null)
                return;

            lock (_lockObject)
            {
                var oldCalculation = e.OldValue as ICalculation;
                if (oldCalculation != null)
                    CalculationEventManager.RemoveListener(oldCalculation, this);
                // Removing first means that assigning the same calculation again does not register
                // this listener twice.
                CalculationEventManager.RemoveListener(calculation, this);
                CalculationEventManager.AddListener(calculation, this);

                // Rebuilds the list from the new calculation's current events, so items from the
                // previous one do not remain.
                Events.Clear();
                foreach (var calculationEvent in calculation.GetEvents())
                {
                    Events.Add(calculationEvent);
                }

                OnPropertyChanged("HaveEvents");
            }
        }

        /// <summary>
        /// Наличие событий расчета
        /// </summary>
        public bool HaveEvents
        {
            // Computed from Events rather than stored, so each change to the list must raise this
            // name explicitly.
            get { return Events.Any(); }
        }

        /// <summary>
        /// Событие
        /// </summary>
        public string Text
        {
            get { return _text; }
            set { _text = value; OnPropertyChanged("Text"); }
        }

        /// <summary>
        /// События вычислений
        /// </summary>
        public ObservableCollection<CalculationEvent> Events { get;private set; }

        private void SafeAddEvent(CalculationEvent calculationEvent)
        {
            // A null event clears the list instead of adding to it.
            if (calculationEvent == null) { Events.Clear();return; }

            // Drops an event the list already contains, as judged by Contains, so an event
            // delivered more than once appears once.
            if (Events.Contains(calculationEvent)) 
                return;

            Events.Add(calculationEvent);
            OnPropertyChanged("HaveEvents");
        }

        #region IWeakEventListener implementation

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType != typeof(CalculationEventManager))
            {
                // The listener does not know what to do with this type of event manager. 
                return false;
            }

            var args = e as CalculationEventArgs;
            if (args == null)
            {
                return false;
            }
            
            // The lock is taken on the UI thread inside the dispatched action; ObservableCollection
            // must only change on the UI thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                lock (_lockObject)
                {
                    SafeAddEvent(args.CalculationEvent);
                }
            }));

            // Reports to the manager that the event was handled.
            return true;
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames"),
            System.ComponentModel.Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler ev = PropertyChanged;
            // Copying the delegate first means a handler that unsubscribes between the null check
            // and the call cannot leave a null to invoke.
            if (ev != null) ev(this, new PropertyChangedEventArgs(propertyName));
        }


        #endregion
    }

    /// <summary>
    /// Weak event manager for ICalculation.OnCalculationEvent. Only the manager's handler is
    /// attached to the source, and WPF holds listeners weakly, so a view that is never detached can
    /// still be collected.
    /// </summary>
    public class CalculationEventManager : WeakEventManager
    {
        #region Public methods

        public static void AddListener(ICalculation source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }
        
        public static void RemoveListener(ICalculation source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }
        
        #endregion

        #region Override methods

        /// <summary>
        /// The base class calls this when the first listener for a source is added, so each source
        /// gets a single subscription.
        /// </summary>
        protected override void StartListening(Object source)
        {
            ((ICalculation)source).OnCalculationEvent += CalculationEventManager_OnCalculationEvent;
        }

        void CalculationEventManager_OnCalculationEvent(object sender, CalculationEventArgs args)
        {
            // Forwards the event to each listener still alive for this sender through its
            // ReceiveWeakEvent, with this manager's type.
            DeliverEvent(sender, args);
        }
        
        /// <summary>
        /// The base class calls this when the last listener for a source is removed.
        /// </summary>
        protected override void StopListening(Object source)
        {
            ((ICalculation)source).OnCalculationEvent -= CalculationEventManager_OnCalculationEvent;
        }
        #endregion


        #region Private methods

        /// <summary>
        /// Returns the manager registered for this type, and creates and registers one on first
        /// use, so AddListener and RemoveListener share one instance.
        /// </summary>
        private static CalculationEventManager CurrentManager
        {
            get
            {
                Type managerType = typeof(CalculationEventManager);
                var manager = (CalculationEventManager)GetCurrentManager(managerType);

                // at first use, create and register a new manager
                if (manager == null)
                {
                    manager = new CalculationEventManager();
                    SetCurrentManager(managerType, manager);
                }

                return manager;

            }
        }

        #endregion

    }
}
