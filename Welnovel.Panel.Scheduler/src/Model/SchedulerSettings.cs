/*
 * Holds the scheduler's configuration values, each exposed as a property that raises change
 * notification through SetProperty. Some setters pass the property as an expression, others pass a
 * name string. DefaultPluginId falls back to the first available peripheral plugin when no id is
 * stored. RunModeInterval is clamped to a minimum. A few options start as true or with non-zero
 * defaults instead of the type defaults.
 */
using System;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using System.Linq;
using Welnovel.Panel.Peripheral.Common;

namespace Welnovel.Panel.Scheduler.Model
{
	/// <summary>
	/// Настройки планировщика.
	/// </summary>
	public class SchedulerSettings : NotifyPropertyChanged
	{
		private string _defaultPluginId;
		/// <summary>
		/// Lower bound enforced by the RunModeInterval setter.
		/// </summary>
		private const double RunModeIntervalMin = 1.0;

		/// <summary>
		/// Идентификатор плагина по умолчанию.
		/// </summary>
		public string DefaultPluginId
		{
			get
			{
				// A stored non-empty id always wins, so a plugin picked once by the fallback below
				// is kept on later reads.
				if (!string.IsNullOrEmpty(_defaultPluginId))
				{
					return _defaultPluginId;
				}

                // Passive peripheral plugins are preferred. If none is loaded, the first plugin of
                // any kind is used.
                var defaultPlugin = PeripheralPluginManager.Instance.Plugins.OfType<IPassivePeripheralPlugin>().FirstOrDefault() ??
                                    PeripheralPluginManager.Instance.Plugins.FirstOrDefault();

			    // The chosen id is cached straight into the field, bypassing SetProperty, so this
			    // lazy pick raises no PropertyChanged. With no plugins loaded, the stored null or
			    // empty value is returned and the lookup repeats on the next read.
			    if (defaultPlugin != null) 
					_defaultPluginId = defaultPlugin.Id;

				return _defaultPluginId;
			}
			set { SetProperty(ref _defaultPluginId, value, () => DefaultPluginId); }
		}

		private ConnectionParameters _defaultDirectConnection;

		/// <summary>
		/// Параметры прямого соединения по умолчанию.
		/// </summary>
		public ConnectionParameters DefaultDirectConnection
		{
			get { return _defaultDirectConnection; }
			set { SetProperty(ref _defaultDirectConnection, value, () => DefaultDirectConnection); }
		}

		private int _defaultPeripheralNumber;
		/// <summary>
		/// Номер периферийного устройства по умолчанию
		/// </summary>
		public int DefaultPeripheralNumber
		{
			get { return _defaultPeripheralNumber; }
			set { SetProperty(ref _defaultPeripheralNumber, value, () => DefaultPeripheralNumber); }
		}

		private bool _isSynchronizationEnabled;

		/// <summary>
		/// Синхронизация задач планировщика с результатами анализа.
		/// </summary>
		public bool IsSynchronizationEnabled
		{
			get { return _isSynchronizationEnabled; }
			set { SetProperty(ref _isSynchronizationEnabled, value, () => IsSynchronizationEnabled); }
		}
		
		/// <summary>
		/// Defaults to true, unlike the other boolean options, which start false.
		/// </summary>
		private bool _runModeAgainIfInstrumentNotReady = true;

		public bool RunModeAgainIfInstrumentNotReady
		{
			get { return _runModeAgainIfInstrumentNotReady; }
			set { SetProperty(ref _runModeAgainIfInstrumentNotReady, value, () => RunModeAgainIfInstrumentNotReady); }
		}

		/// <summary>
		/// Instance fields, not constants, holding the names that the setters below pass to
		/// SetProperty. Each must match its property's name for the change notification to name the
		/// right property.
		/// </summary>
		public string SwitchOffChromatographPropertyName = "SwitchOffChromatograph";
		public string SwitchOffComputerPropertyName = "SwitchOffComputer";
        public string TimeEventPriorityPropertyName = "TimeEventPriority";
        public string RepeatDelayTimePropertyName = "RepeatDelayTime";
		public string UseInstrumentMethodPropertyName = "UseInstrumentMethod";

		/// <summary>
		/// A new settings object starts with an interval of 60.0.
		/// </summary>
		private double _runModeInterval = 60.0;

        public double RunModeInterval
        {
            get { return _runModeInterval; }
            // Values below the minimum are raised to it before storing. For example, assigning
            // 0.25 stores 1.0 and assigning 120 stores 120. The notification reports the clamped
            // value.
            set { SetProperty(ref _runModeInterval, Math.Max(value, RunModeIntervalMin), () => RunModeInterval); }
        }

		private bool _switchOffChromatograph;

		/// <summary>
		/// Выключить хроматограф по окончании работы планировщика.
		/// </summary>
		public bool SwitchOffChromatograph
		{
			get { return _switchOffChromatograph; }
			set { SetProperty(ref _switchOffChromatograph, value, SwitchOffChromatographPropertyName); }
		}

		private bool _switchOffComputer;

		/// <summary>
		/// Выключить компьютер по окончании работы планировщика.
		/// </summary>
		public bool SwitchOffComputer
		{
			get { return _switchOffComputer; }
			set { SetProperty(ref _switchOffComputer, value, SwitchOffComputerPropertyName); }
		}

        private bool _timeEventPriority;

        /// <summary>
        /// Основными событиями считаются периодические. Имеют приоритет перед циклическими.
        /// </summary>
        public bool TimeEventPriority
        {
            get { return _timeEventPriority; }
            set { SetProperty(ref _timeEventPriority, value, TimeEventPriorityPropertyName); }
        }

		public const string OrderedModePropertyName = "OrderedMode";
		/// <summary>
		/// Read by Scheduler when an event becomes active: only in ordered mode does the engine
		/// re-sort the events.
		/// </summary>
		private bool _orderedMode;

		public bool OrderedMode
		{
			get { return _orderedMode; }
			set { SetProperty(ref _orderedMode, value, OrderedModePropertyName); }
		}

        private double _repeatDelayTime;

        public double RepeatDelayTime
	    {
            get { return _repeatDelayTime; }
            set { SetProperty(ref _repeatDelayTime, value, RepeatDelayTimePropertyName); }
	    }

		/// <summary>
		/// Defaults to true, so the instrument method is used unless the option is switched off.
		/// </summary>
		private bool _useInstrumentMethod = true;

		public const string DisableSequenceEditingWhenProcessingPropertyName = "DisableSequenceEditingWhenProcessing";
		private bool _disableSequenceEditingWhenProcessing;

		public bool UseInstrumentMethod
		{
			get { return _useInstrumentMethod; }
			set { SetProperty(ref _useInstrumentMethod, value, UseInstrumentMethodPropertyName); }
		}

		public bool DisableSequenceEditingWhenProcessing
		{
			get { return _disableSequenceEditingWhenProcessing; }
			set { SetProperty(ref _disableSequenceEditingWhenProcessing, value, DisableSequenceEditingWhenProcessingPropertyName); }
		}

		private bool _restartSchedulerOnConnectionLost;
		/// <summary>
		/// A static field that is not readonly, unlike the const name fields in this class. The
		/// setter reads it on every assignment.
		/// </summary>
		public static string RestartSchedulerOnConnectionLostPropertyName = "RestartSchedulerOnConnectionLost";

		public bool RestartSchedulerOnConnectionLost
		{
			get { return _restartSchedulerOnConnectionLost; }
			set { SetProperty(ref _restartSchedulerOnConnectionLost, value, RestartSchedulerOnConnectionLostPropertyName); }
		}

		public const string DelayBeforeTaskStartPropertyName = "DelayBeforeTaskStart";
		/// <summary>
		/// An int with no range check, so any value, including a negative one, is stored as given.
		/// </summary>
		private int _delayBeforeTaskStart;

		public int DelayBeforeTaskStart
		{
			get { return _delayBeforeTaskStart; }
			set { SetProperty(ref _delayBeforeTaskStart, value, DelayBeforeTaskStartPropertyName); }
		}
	}
}
