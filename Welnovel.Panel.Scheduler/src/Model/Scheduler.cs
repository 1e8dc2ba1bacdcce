/*
 * Holds one scheduler's events, settings, calibrations, peripheral storage and run-state flags,
 * and keeps every event in Events linked back to it. The constructor creates the settings and an
 * engine bound to this instance, then subscribes to changes of the event collection. Added events
 * get this scheduler as Parent and a property-change handler; removed events lose both. When an
 * event becomes active while its SchedulerManager is busy and ordered mode is on, the engine is
 * asked to re-sort the events. Setting IsBusy also updates the shared SchedulerFlags singleton.
 */
using System;
using System.Collections.ObjectModel;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Scheduler.Helpers;
using System.Collections.Specialized;
using Welnovel.Panel.Scheduler.Engines;
using fcm = Welnovel.Chromatogram.Manager;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;


namespace Welnovel.Panel.Scheduler.Model
{
	[Serializable]
	/// <summary>
	/// Планировщик.
	/// </summary>
    public class Scheduler : SchedulerElement
    {
		/// <summary>
		/// Readonly, so the CollectionChanged subscription made in the constructor covers the whole
		/// life of the object, and Events always returns this same instance.
		/// </summary>
		private readonly ObservableCollection<SchedulerEvent> _events = new ObservableCollection<SchedulerEvent>();
		private readonly SchedulerEngine _engine;

		/// <summary>
		/// Настройки планировщика.
		/// </summary>
        private SchedulerSettings _settings;

		private bool _isCycled;
		private bool _isBusy;
		private bool _isPaused;
		private SchedulerEvent _currentEvent;
		private Calibrations _calibrations = new Calibrations();

        /// <summary>
        /// Инициализация нового экземпляра класса <see cref="Scheduler"/>.
        /// </summary>
		public Scheduler()
        {
            _settings = new SchedulerSettings();
			// The engine gets a reference to this scheduler and cannot be replaced later, because
			// the field is readonly.
			_engine = new SchedulerEngine(this);

			// The collection is still empty at this point, so no event misses the parent and
			// handler wiring done in EventsCollectionChanged.
			_events.CollectionChanged += EventsCollectionChanged;
        }

		private void EventsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// A Replace action fills both lists, so the old event is detached before the new one
			// is attached.
			if (e.OldItems != null)
			{
				foreach (var item in e.OldItems.OfType<SchedulerEvent>())
				{
					item.Parent = null;
					item.PropertyChanged -= EventPropertyChanged;
				}
			}

			if (e.NewItems != null)
			{
				foreach (var item in e.NewItems.OfType<SchedulerEvent>())
				{
					item.Parent = this;
					item.PropertyChanged += EventPropertyChanged;
				}
			}
		}

		private void EventPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var evt = sender as SchedulerEvent;

			if (evt == null)
				return;

			// Events that have no SchedulerManager above them get no re-sorting.
			var manager = evt.GetParent<SchedulerManager>();

			if (manager == null)
				return;

			// A re-sort needs all four conditions: the manager is busy, the changed property is
			// IsActive, ordered mode is on, and the event is now active. Deactivating an event
			// never triggers one.
			if (manager.IsBusy && e.PropertyName == "IsActive"
				&& _settings.OrderedMode && evt.IsActive)
			{
				// The sort goes through BeginInvoke and does not run inside the change
				// notification that triggered it.
				PanelThreadHelper.BeginInvoke(() => _engine.SortEvents());
				return;
			}
		}

        public SchedulerEngine Engine
        {
            get { return _engine; }
        }

        /// <summary>
        /// Получает коллекцию событий планировщика.
        /// </summary>
        public ObservableCollection<SchedulerEvent> Events
        {
            get { return _events; }
        }

        public Calibrations Calibrations
        {
            get { return _calibrations; }
            // Unlike Settings, replacing Calibrations or Storage raises no change notification.
            set { _calibrations = value; }
        }

		public SchedulerSettings Settings
		{
			get { return _settings; }
            set { SetProperty(ref _settings, value, () => Settings); }
		}

		/// <summary>
		/// Флаг, показывающий в каком состоянии находится планировщик:
        /// Файл сохранен в режиме цикла или в обычном режиме
		/// </summary>
		public bool IsCycled
		{
			get { return _isCycled; }
			set
			{
				// SetProperty returns true only when the value actually changes, so assigning the
				// same cycle state again writes nothing to the log.
				if (SetProperty(ref _isCycled, value, () => IsCycled))
					EventsLogger.Info(this, string.Format("Изменение цикла в планировщике. Сейчас цикл = {0}", value));
			}
		}

		/// <summary>
		/// Флаг, показывающий занятость.
		/// </summary>
		[XmlIgnore]
		public bool IsBusy
		{
			get { return _isBusy; }
			set
			{
                // The shared flag is written on every assignment, before and regardless of whether
                // the property value itself changes.
                SchedulerFlags.Instance.IsBusy = value;

                SetProperty(ref _isBusy, value, () => IsBusy);
			}
		}

        /// <summary>
		/// Флаг, показывающий приостановку.
        /// </summary>
        [XmlIgnore]
		public bool IsPaused
        {
            get { return _isPaused; }
			set { SetProperty(ref _isPaused, value, () => IsPaused); }
        }

        /// <summary>
        /// Текущее событие в планировщике.
        /// </summary>
        [XmlIgnore]
        public SchedulerEvent CurrentEvent
        {
            get { return _currentEvent; }
			set { SetProperty(ref _currentEvent, value, () => CurrentEvent); }
        }

		private PeripheralStorage _storage = new PeripheralStorage();

		public PeripheralStorage Storage
		{
			get { return _storage; }
		    set { _storage = value; }
		}

        public static string NeedRestartPropertyName = "NeedRestart";
		private bool _needRestart;

        /// <summary>
        /// Флаг запуска анализа после потери связи.
        /// </summary>
	    [XmlIgnore]
	    public bool NeedRestart
        {
            get { return _needRestart; }
            set
            {
                SetProperty(ref _needRestart, value, () => NeedRestart);
            }
        }

		public const string FileNamePropertyName = "FileName";

		/// <summary>
		/// A new scheduler starts with the file name "Default" and not null.
		/// </summary>
		private string _fileName = "Default";

		public string FileName
		{
			get { return _fileName; }
			set { SetProperty(ref _fileName, value, () => FileName); }
		}
	}
}
