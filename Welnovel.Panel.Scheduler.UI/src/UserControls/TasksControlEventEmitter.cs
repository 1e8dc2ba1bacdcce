/*
 * Debounces column update requests. Each call stores the plugins and restarts a one-shot timer.
 * When the timer fires, NeedUpdateColumns is raised through PanelThreadHelper.Invoke with the
 * plugins from the most recent call.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Peripheral.Common;

namespace Welnovel.Panel.Scheduler.UI.UserControls;

internal class TasksControlEventEmitter
{
	private readonly Timer _updateTimer;

	private IEnumerable<IPeripheralPlugin> _plugins;

	public event Action<TasksControlEventEmitter, TasksControlEventArgs> NeedUpdateColumns;

	public TasksControlEventEmitter()
	{
		_updateTimer = new Timer(delegate
		{
			PanelThreadHelper.Invoke(delegate
			{
				this.NeedUpdateColumns?.Invoke(this, new TasksControlEventArgs
				{
					Plugins = _plugins
				});
			});
		});
	}

	public void RaiseNeedUpdateColumns(IEnumerable<IPeripheralPlugin> plugins)
	{
		_plugins = plugins;
		// A 1000 ms due time with period 0 fires once. Calls at 0, 200 and 400 ms push it back and
		// raise one event near 1400 ms.
		_updateTimer.Change(1000, 0);
	}
}
