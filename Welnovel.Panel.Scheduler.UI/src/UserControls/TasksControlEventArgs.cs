/*
 * Event data carrying the peripheral plugins sent with a column update request.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Peripheral.Common;

namespace Welnovel.Panel.Scheduler.UI.UserControls;

internal class TasksControlEventArgs : EventArgs
{
	public IEnumerable<IPeripheralPlugin> Plugins { get; set; }
}
