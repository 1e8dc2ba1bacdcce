/*
 * Supplies the settings UI for the task identified as "RebootTask": GetControl returns a fresh
 * RebootTaskSettingsControl on each call, and GetTabs returns an empty array.
 */
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Scheduler.UI.Interfaces;
using System.Windows;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.Emergency.Reboot
{	
	public class RebootTaskPluginUi : ITaskUiPlugin
	{
		#region ITaskUIPlugin interface

		public string Id
		{
			get
			{
				return "RebootTask";
			}
		}

		public FrameworkElement GetControl()
		{
			return new RebootTaskSettingsControl();
		}
					
		public ITabControl[] GetTabs()
		{
		    return new ITabControl[]{};
		}

		#endregion
	}
}
