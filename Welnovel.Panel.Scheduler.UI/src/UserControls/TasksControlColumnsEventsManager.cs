/*
 * Weak event manager for TasksControlEventEmitter.NeedUpdateColumns, so a listener added through
 * AddListener is not kept alive by the emitter. WeakEventManager calls StartListening when a
 * source gets its first listener and StopListening when it loses its last. These two methods
 * subscribe and unsubscribe OnNeedUpdateColumns, which passes each raised event to the registered
 * listeners through DeliverEvent.
 */
using System;
using System.Windows;

namespace Welnovel.Panel.Scheduler.UI.UserControls;

internal class TasksControlColumnsEventsManager : WeakEventManager
{
	/// <summary>
	/// WeakEventManager keeps one manager per type; the first access creates this one and registers
	/// it.
	/// </summary>
	private static TasksControlColumnsEventsManager CurrentManager
	{
		get
		{
			Type typeFromHandle = typeof(TasksControlColumnsEventsManager);
			TasksControlColumnsEventsManager tasksControlColumnsEventsManager = (TasksControlColumnsEventsManager)GetCurrentManager(typeFromHandle);
			if (tasksControlColumnsEventsManager == null)
			{
				tasksControlColumnsEventsManager = new TasksControlColumnsEventsManager();
				SetCurrentManager(typeFromHandle, tasksControlColumnsEventsManager);
			}
			return tasksControlColumnsEventsManager;
		}
	}

	public static void AddListener(TasksControlEventEmitter source, IWeakEventListener listener)
	{
		CurrentManager.ProtectedAddListener(source, listener);
	}

	public static void RemoveListener(TasksControlEventEmitter source, IWeakEventListener listener)
	{
		CurrentManager.ProtectedRemoveListener(source, listener);
	}

	private void OnNeedUpdateColumns(TasksControlEventEmitter tasksControlEventEmitter, TasksControlEventArgs tasksControlEventArgs)
	{
		DeliverEvent(tasksControlEventEmitter, tasksControlEventArgs);
	}

	protected override void StartListening(object source)
	{
		TasksControlEventEmitter obj = (TasksControlEventEmitter)source;
		obj.NeedUpdateColumns += new Action<TasksControlEventEmitter, TasksControlEventArgs>(OnNeedUpdateColumns);
	}

	protected override void StopListening(object source)
	{
		TasksControlEventEmitter obj = (TasksControlEventEmitter)source;
		// Removing a new delegate instance works because delegate removal matches on target and
		// method.
		obj.NeedUpdateColumns -= new Action<TasksControlEventEmitter, TasksControlEventArgs>(OnNeedUpdateColumns);
	}
}
