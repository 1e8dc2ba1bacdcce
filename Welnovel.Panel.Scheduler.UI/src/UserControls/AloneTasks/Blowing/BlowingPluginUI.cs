/*
 * Registers the settings UI for the task with the Id string below: each GetControl call builds a
 * new BlowingSettingsControl, and GetTabs adds no extra tabs.
 */
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Scheduler.UI.Interfaces;
using System.Windows;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.Blowing
{	
	public class BlowingPluginUI : ITaskUiPlugin
	{
		#region ITaskUIPlugin interface

		public string Id
		{
			get
			{
				return "Welnovel.Panel.Scheduler.Tasks.BlowingTask";
			}
		}

		public FrameworkElement GetControl()
		{
			return new BlowingSettingsControl();
		}
					
		public ITabControl[] GetTabs()
		{
		    return new ITabControl[]{};
		}

		#endregion
	}
}
