/*
 * Models one scheduler event: a set of tasks, the sync lines and group actions that link them, its
 * trigger settings (type, time, days, calendar date, cycles) and its active and status state.
 * Collection-change handlers on the three collections keep the cross-links consistent. Adding a
 * task sets its parent, numbers it, joins it to group actions by id and subscribes to the task's
 * own group-action and sync-point lists. Removing a task undoes this, drops group actions left
 * empty and disposes the task. Sync points attach to lines by matching SyncLineId. After a task
 * list change, a 500 ms one-shot timer pushes the active analysis tasks' peripheral settings to
 * their parallel devices.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Welnovel.Converter.Logger;
using Welnovel.MoxaManagement;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Scheduler.Engines;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.Tasks.Analysis;

namespace Welnovel.Panel.Scheduler.Model
{
	public class SchedulerEvent:
		SchedulerElement
	{
		/// <summary>
		/// Handlers are attached before any item can be added, so every task, line and group action
		/// goes through them. The timer is created with no due time and does not fire until
		/// UpdateDevices() arms it.
		/// </summary>
		public SchedulerEvent()
		{
			_engine = new SchedulerEventEngine(this);
			_syncLines.CollectionChanged += SyncLinesCollectionChnaged;
			_tasks.CollectionChanged += TasksCollectionChanged;
			_groupActions.CollectionChanged += GroupActionsCollectionChanged;
			_updateTimer = new Timer(UpdateDevices);
		}

		/// <summary>
		/// Arms the timer for a single callback in 500 ms with no period. Each call restarts the
		/// countdown, so a burst of changes yields one device update after the last of them.
		/// </summary>
		public void UpdateDevices()
		{
			_updateTimer.Change(500, 0);
		}

		/// <summary>
		/// Runs on a thread-pool thread from the timer. It passes the event's position in the
		/// owning scheduler's Events to each device; an event with no Scheduler parent updates
		/// nothing.
		/// </summary>
		internal void UpdateDevices(object state)
		{
			var scheduler = this.GetParent<Scheduler>();
			if(scheduler == null)
			{
				return;
			}

			var index = scheduler.Events.IndexOf(this);

			var devices = new List<IParallelPeripheralDevice>();
			AnalysisTask[] analysisTasks;
			try
			{
				// Taking a snapshot means the loops below do not enumerate the live list.
				analysisTasks = _tasks.OfType<AnalysisTask>().ToArray();
			}
			catch(InvalidOperationException)
			{
				// The task list changed while it was being copied; try again after a short delay.
				UpdateDevices();
				return;
			}

			foreach(var task in analysisTasks)
			{
				var device = task.PeripheralDevice as IParallelPeripheralDevice;
				if(device == null || task.PeripheralSettings == null)
				{
					continue;
				}

				// Every analysis task that has a parallel device and settings is refreshed here,
				// active or not; only the filter below decides which settings are sent.
				task.PeripheralSettings.AnalysisTime = task.SampleInfos[0].AnalysisTime;

				// The first vial from Vial.Compile supplies VialNumber; if Compile yields nothing,
				// the previous VialNumber stays.
				var minVialNumber = Vial.Compile(task.Vials).FirstOrDefault();
				if(minVialNumber != null)
				{
					task.PeripheralSettings.VialNumber = minVialNumber.Number;
				}

				// Each device is listed once, even when several tasks share it.
				if(!devices.Contains(device))
				{
					devices.Add(device);
				}
			}

			foreach(var tmpDdevice in devices)
			{
				// Each device is sent only the settings of active tasks that use it. A device
				// whose tasks are all inactive still gets a call, with an empty sequence.
				var settings = analysisTasks.Where(t => t.IsActive).ToArray().Where(t => t.PeripheralDevice == tmpDdevice).ToArray();
				tmpDdevice.ProcessVials(settings.Select(t => t.PeripheralSettings), index);
			}
		}

		/// <summary>
		/// A task belongs to a group action when the task's GroupActions ids contain that action's
		/// Id.
		/// </summary>
		private void GroupActionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if( e.NewItems != null )
			{
				foreach(var groupAction in e.NewItems.OfType<SchedulerGroupAction>())
				{
					groupAction.Parent = this;
				}

				// Every task is rechecked against all group actions, including ones already
				// linked, so the Contains test keeps a task from being added twice.
				Tasks.ProcessAll(t => UpdateGroupActionsTasks(t, (tasks, task) =>
																		 {
																			 if( !tasks.Contains(task))
																			 {
																				 tasks.Add(task);
																			 }
																		 }));
			}

			// Removed group actions only lose their parent; their Tasks lists are left unchanged.
			if( e.OldItems != null )
			{
				foreach( var groupAction in e.OldItems.OfType<SchedulerGroupAction>() )
				{
					groupAction.Parent = null;
				}
			}
		}

		/// <summary>
		/// Move is skipped because it reports the same item in both NewItems and OldItems. Treating
		/// it as remove-then-add would detach and dispose a task that is still in the list.
		/// </summary>
		private void TasksCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if( e.Action != NotifyCollectionChangedAction.Move && e.NewItems != null )
			{
				foreach( var task in e.NewItems.OfType<SchedulerTask>() )
				{
					// _attachedTasks records what was attached, because a Reset reports no
					// OldItems.
					_attachedTasks.Add(task);
					task.Parent = this;
					// This uses a plain Add, unlike the Contains-checked add in
					// GroupActionsCollectionChanged.
					UpdateGroupActionsTasks(task, (tasks, t) => tasks.Add(t));
					task.GroupActions.CollectionChanged += TaskGroupActionsCollectionChanged;
					task.SyncPoints.CollectionChanged += SyncPointsColelctionChanged;

					// Initialize runs after the parent, group links and subscriptions are in
					// place.
					task.Initialize();
				}
			}

			// For Reset, the removed tasks are the attached ones no longer in _tasks; after
			// Clear() that is all of them. Otherwise OldItems is used, which is null for a plain
			// Add.
			var oldTasks = e.Action == NotifyCollectionChangedAction.Reset
				? _attachedTasks.Where(t => !_tasks.Contains(t)).ToArray()
				: e.OldItems?.OfType<SchedulerTask>().ToArray();
			if( e.Action != NotifyCollectionChangedAction.Move && oldTasks != null )
			{
				foreach( var task in oldTasks )
				{
					_attachedTasks.Remove(task);
					task.Parent = null;

					// A group action whose last task is removed is removed from the event as well.
					foreach (var groupAction in UpdateGroupActionsTasks(task, (tasks, t) => tasks.Remove(t)).Where(a => a.Tasks.Count == 0))
					{
						_groupActions.Remove(groupAction);
					}

					task.GroupActions.CollectionChanged -= TaskGroupActionsCollectionChanged;
					task.SyncPoints.CollectionChanged -= SyncPointsColelctionChanged;
					// Unsubscribing first means later changes to the disposed task's lists no
					// longer reach this event.
					task.Dispose();
				}
			}

			// Renumbers from 1 in list order after every change. For example, removing the second
			// of three tasks leaves the numbers 1 and 2.
			_tasks.ProcessAll((task, i) => task.Number = i + 1);

			UpdateDevices();
        }

		/// <summary>
		/// Keeps line membership in step with each task's own sync points. A point added to a task
		/// joins every line whose Id equals its SyncLineId, and a removed point leaves those lines.
		/// </summary>
		private void SyncPointsColelctionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if( e.NewItems != null )
			{
				foreach( var point in e.NewItems.OfType<SchedulerSyncPoint>().ToArray() )
				{
					UpdateSyncLine(point, (points, syncPoint) => points.Add(syncPoint));
				}
			}

			if( e.OldItems != null )
			{
				foreach( var point in e.OldItems.OfType<SchedulerSyncPoint>().ToArray() )
				{
					UpdateSyncLine(point, (points, syncPoint) => points.Remove(syncPoint));
				}
			}
		}

		/// <summary>
		/// Applies action to each sync line whose Id equals the point's SyncLineId; with no match,
		/// nothing happens.
		/// </summary>
		internal void UpdateSyncLine(SchedulerSyncPoint point, Action<ObservableCollection<SchedulerSyncPoint>, SchedulerSyncPoint> action)
		{
			_syncLines.Where(sl => sl.Id == point.SyncLineId).ProcessAll(sl =>
			{
				action.Invoke(sl.SyncPoints, point);
			});
		}

		/// <summary>
		/// Sender is a task's GroupActionIds list, and its Owner identifies the task; any other
		/// sender is ignored.
		/// </summary>
		private void TaskGroupActionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			var groupActionIds = sender as GroupActionIds;
			if(groupActionIds == null)
			{
				return;
			}

			var task = groupActionIds.Owner;

			if( e.NewItems != null )
			{
				foreach( var id in e.NewItems.OfType<string>() )
				{
					var id1 = id;
					// Only group actions with the new id are offered as candidates, so only that
					// id's link is added, even though UpdateGroupActionsTasks walks all of the
					// task's ids.
					UpdateGroupActionsTasks(task, (tasks, t) => tasks.Add(t), _groupActions.Where(ga => ga.Id == id1).ToArray());
				}
			}

			if( e.OldItems != null )
			{
				foreach( var id in e.OldItems.OfType<string>() )
				{
					var id1 = id;
					foreach( var item in _groupActions.Where(a => a.Id == id1).ToArray() )
					{
						item.Tasks.Remove(task);
						if( item.Tasks.Count == 0 )
						{
							GroupActions.Remove(item);
						}
					}
				}
			}
		}

		/// <summary>
		/// Resolves each id in the task's GroupActions to the first group action with that Id among
		/// groupActions (all of the event's by default) and skips ids with no match. It applies
		/// action to each found action's Tasks and returns the found actions. Example: ids ["a",
		/// "x"] with only "a" present returns [a]; a repeated id is resolved and acted on twice.
		/// </summary>
		private IEnumerable<SchedulerGroupAction> UpdateGroupActionsTasks(SchedulerTask task, Action<ObservableCollection<SchedulerTask>, SchedulerTask> action, IEnumerable<SchedulerGroupAction> groupActions = null)
		{
			groupActions = groupActions ?? _groupActions;
			var actions = task.GroupActions.Select(ga => groupActions.FirstOrDefault(g => g.Id == ga)).Where(g => g != null).ToArray();
			actions.ProcessAll(a => action(a.Tasks, task));

			return actions;
		}

		/// <summary>
		/// A new line collects every existing sync point of this event's tasks that already names
		/// its Id.
		/// </summary>
		private void SyncLinesCollectionChnaged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if( e.NewItems != null )
			{
				foreach( var line in e.NewItems.OfType<SchedulerSyncLine>())
				{
					var line1 = line;
					_tasks
						.SelectMany(t => t.SyncPoints)
						.Where(sp => sp.SyncLineId == line1.Id)
						.ToArray()
						.ProcessAll(line1.SyncPoints.Add);
				}
			}

			// A removed line releases its points by clearing SyncLine and SyncLineId on each, and
			// is then disposed.
			if( e.OldItems != null )
			{
				foreach( var line in e.OldItems.OfType<SchedulerSyncLine>() )
				{
					var line1 = line;
					_tasks
						.SelectMany(t => t.SyncPoints)
						.Where(sp => sp.SyncLineId == line1.Id)
						.ToArray()
						.ProcessAll
						(
							p =>
							{
								line1.SyncPoints.Remove(p);
								p.SyncLine = null;
								p.SyncLineId = null;
							}
						);
					line.Dispose();
				}
			}
		}

		public SchedulerEventEngine Engine
		{
			get
			{
				return _engine;
			}
		}

		public ObservableCollection<SchedulerGroupAction> GroupActions
		{
			get
			{
				return _groupActions;
			}
		}

		public ObservableCollection<SchedulerTask> Tasks
		{
			get
			{
				return _tasks;
			}
		}

		public ObservableCollection<SchedulerSyncLine> SyncLines
		{
			get
			{
				return _syncLines;
			}
		}

		public bool IsActive
		{
			get
			{
				return _isActive;
			}
			set
			{
				// Status is notified together with IsActive because the Status getter depends on
				// it. Only a real change is logged, and switching on resets the event to Waiting.
				if( SetProperty(ref _isActive, value, IsActivePropertyName, StatusPropertyName) )
				{
					EventsLogger.Info(this, $"Изменение активности события {Name}. Активность = {value}");
					if( value )
					{
						Reset();
					}
				}
			}
		}

		public string IsActivePropertyName = "IsActive";
		private bool _isActive = true;

		public bool RunOnce
		{
			get
			{
				return _runOnce;
			}
			set
			{
				SetProperty(ref _runOnce, value, RunOncePropertyName);
			}
		}

		public string RunOncePropertyName = "RunOnce";

		public SchedulerEventStatus Status
		{
			get
			{
				// An inactive event reads as Disabled, while its stored status is kept for when it
				// is reactivated.
				if( !IsActive )
				{
					return SchedulerEventStatus.Disabled;
				}

				return _status;
			}
			set
			{
				SetProperty(ref _status, value, StatusPropertyName);
			}
		}

		public string StatusPropertyName = "Status";

		public int Cycles
		{
			get
			{
				return _cycles;
			}
			set
			{
				// The value is clamped to at least 1, so setting 0 or -3 stores 1.
				SetProperty(ref _cycles, Math.Max(value, 1), "Cycles");
			}
		}

		private int _cycles = 1;

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				SetProperty(ref _name, value, "Name");
			}
		}

		public bool IsExpanded
		{
			get
			{
				return _isExpanded;
			}
			set
			{
				SetProperty(ref _isExpanded, value, "IsExpanded");
			}
		}

		[XmlIgnore]
		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				SetProperty(ref _isSelected, value, IsSelectedPropertyName);
			}
		}
		public const string IsSelectedPropertyName = "IsSelected";
		private bool _isSelected;

		public virtual void Reset()
		{
			Status = SchedulerEventStatus.Waiting;
			_tasks.ProcessAll(t => t.Reset());
		}

		/// <summary>
		/// Clones tasks into this event in order of Number: at the end when index is negative,
		/// otherwise starting at index.
		/// </summary>
		public void AddCloned(SchedulerTask[] tasks, int index = -1)
		{
			tasks = tasks.OrderBy(t => t.Number).ToArray();
			// Serializing and deserializing each task gives an independent deep copy.
			var newTasks = tasks
				.Select(t => SchedulerSerializer.Serialize(t))
				.ToArray()
				.Select(SchedulerSerializer.Deserialize<SchedulerTask>)
				.ToArray();
			newTasks.ProcessAll(i => i.IsNew = true);
			if( newTasks.Length == 0 )
			{
				return;
			}

			for( var i = 0; i < newTasks.Length; i++ )
			{
				var task = newTasks[i];
				// Connections and line ids are cleared before each clone is inserted; the ids are
				// restored only after all clones are in the list.
				task.SyncPointsConnections.Items.Clear();
				task.SyncPoints.ProcessAll(sp => sp.SyncLineId = null);

				if( index < 0 )
				{
					Tasks.Add(task);
				}
				else
				{
					Tasks.Insert(index + i, task);
				}
			}

			// Restores each clone's line ids from its original by position, but only when both
			// have the same number of sync points.
			for( var i = 0; i < newTasks.Length; i++ )
			{
				var original = tasks[i];
				var newTask = newTasks[i];
				if(original.SyncPoints.Count == newTask.SyncPoints.Count)
				{
					for( var j = 0; j < newTask.SyncPoints.Count; j++ )
					{
						newTask.SyncPoints[j].SyncLineId = original.SyncPoints[j].SyncLineId;
					}
				}
			}

			// Groups the restored points by their former line id; GroupBy is deferred and runs in
			// the foreach below.
			var lines = newTasks
				.SelectMany(ni => ni.SyncPoints)
				.Where(sp => !string.IsNullOrEmpty(sp.SyncLineId))
				.GroupBy(sp => sp.SyncLineId);

			// The clones' parent event is looked up here; with no parent, the sync lines are not
			// rebuilt.
			var parent = newTasks.FirstOrDefault().GetParent<SchedulerEvent>();
			if (parent == null)
			{
				return;
			}

			foreach( var line in lines )
			{
				// A line needs at least two points, so a lone point loses its id. Example: cloning
				// two tasks that share line L gives a group of two and a new line linking the
				// clones; cloning only one of them leaves its point unlinked.
				if( line.Count() < 2 )
				{
					line.ProcessAll(sp => sp.SyncLineId = null);
				}
				else
				{
					var syncLine = new SchedulerSyncLine();
					parent.SyncLines.Add(syncLine);
					line.ProcessAll(sp => syncLine.SyncPoints.Add(sp));
				}
			}
		}

		public DateTime CalendarDate
		{
			get
			{
				return _calendarDate;
			}
			set
			{
				SetProperty(ref _calendarDate, value, CalendarDatePropertyName);
			}
		}

		public const string CalendarDatePropertyName = "CalendarDate";

		[XmlIgnore]
		public TimeSpan TimeOfDay
		{
			get
			{
				return _timeOfDay;
			}
			set
			{
				if( SetProperty(ref _timeOfDay, value, "TimeOfDay") )
				{
					EventsLogger.Info(this, $"Изменение времени события {Name} на {value}");
				}
			}
		}

		/// <summary>
		/// TimeOfDay is stored in XML as ticks under the TimeOfDay element, so 1 h 30 min is
		/// 54,000,000,000 ticks. The setter goes through TimeOfDay, so loading also logs and
		/// notifies.
		/// </summary>
		[XmlElement("TimeOfDay")]
		[Browsable(false)]
		public long TimeOfDayLong
		{
			get
			{
				return TimeOfDay.Ticks;
			}
			set
			{
				TimeOfDay = new TimeSpan(value);
			}
		}

		public SchedulerDayOfWeek DayOfWeek
		{
			get
			{
				return _dayOfWeek;
			}
			set
			{
				SetProperty(ref _dayOfWeek, value, "DayOfWeek");
			}
		}

		private SchedulerDayOfWeek _dayOfWeek = (SchedulerDayOfWeek.Monday |
                                                 SchedulerDayOfWeek.Tuesday |
                                                 SchedulerDayOfWeek.Wednesday |
                                                 SchedulerDayOfWeek.Thursday |
                                                 SchedulerDayOfWeek.Friday |
                                                 SchedulerDayOfWeek.Saturday |
                                                 SchedulerDayOfWeek.Sunday);

		/// <summary>
		/// Not serialized, and raises no change notification.
		/// </summary>
		[XmlIgnore]
		internal DateTime LastExecutingDate
		{
			get
			{
				return _lastExecutingDate;
			}
			set
			{
				_lastExecutingDate = value;
			}
		}

		public SchedulerEventType EventType
		{
			get
			{
				return _eventType;
			}
			set
			{
				SetProperty(ref _eventType, value, EventTypePropertyName);
				// A one-time event always allows every day, so its day flags cannot block it.
				if( value == SchedulerEventType.OnceTime )
				{
					DayOfWeek = SchedulerDayOfWeek.Monday |
                                SchedulerDayOfWeek.Tuesday |
                                SchedulerDayOfWeek.Wednesday |
                                SchedulerDayOfWeek.Thursday |
                                SchedulerDayOfWeek.Friday |
                                SchedulerDayOfWeek.Saturday |
                                SchedulerDayOfWeek.Sunday;
				}
			}
		}

		public string EventTypePropertyName = "EventType";

		[XmlIgnore]
		public int Index
		{
			get
			{
				return _index;
			}
			set
			{
				SetProperty(ref _index, value, IndexPropertyName);
			}

		}

		public const string IndexPropertyName = "Index";

		public bool IsTimeEvent
		{
			get
			{
				return EventType == SchedulerEventType.Time || EventType == SchedulerEventType.OnceTime;
			}
		}

		public bool IsReadyEvent
		{
			get
			{
				return EventType == SchedulerEventType.OnceReady || EventType == SchedulerEventType.Ready;
			}
		}

		public bool IsCalendarEvent
		{
			get
			{
				return EventType == SchedulerEventType.Calendar;
			}
		}

		public bool IsRunOnce
		{
			get
			{
				return EventType == SchedulerEventType.OnceReady || EventType == SchedulerEventType.OnceTime;
			}
		}

		private bool _runOnce;

		private SchedulerEventStatus _status;

		private string _name;

		private bool _isExpanded = true;

		private readonly SchedulerEventEngine _engine;

		private DateTime _calendarDate = DateTime.Now;

		private TimeSpan _timeOfDay;
		private DateTime _lastExecutingDate;
		private SchedulerEventType _eventType;
		private int _index;

		private readonly ObservableCollection<SchedulerTask> _tasks = new ObservableCollection<SchedulerTask>();
		private readonly List<SchedulerTask> _attachedTasks = new List<SchedulerTask>();
		private readonly ObservableCollection<SchedulerSyncLine> _syncLines = new ObservableCollection<SchedulerSyncLine>();
		private readonly ObservableCollection<SchedulerGroupAction> _groupActions = new ObservableCollection<SchedulerGroupAction>();
		private readonly Timer _updateTimer;
	}

	/// <summary>
	/// Presets the event type for time-triggered events; ReadySchedulerEvent below does the same
	/// for Ready.
	/// </summary>
	[Serializable]
	public class TimeSchedulerEvent : SchedulerEvent
	{
		public TimeSchedulerEvent()
		{
			EventType = SchedulerEventType.Time;
		}
	}

	[Serializable]
	public class ReadySchedulerEvent : SchedulerEvent
	{
		public ReadySchedulerEvent()
		{
			EventType = SchedulerEventType.Ready;
		}
	}
}
