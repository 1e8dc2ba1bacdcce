/*
 * Registers the retention-time-lock single action's UI under a fixed Id and supplies its one
 * settings tab.
 */
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.Scheduler.UI.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls.SingleActions.RetentionTimeLock;

/// <summary>
/// Supplies a single settings tab for the retention-time-lock action.
/// </summary>
public class RetentionTimeLockSingleActionPluginUI : ISingleActionUIPlugin, IPluginMetadata
{
	public string Id => "Welnovel.Panel.Scheduler.SingleActions.RetentionTimeLock";

	public ITabControl[] GetTabs()
	{
		// Each call builds a new control, so callers never share a tab instance.
		ITabControl[] result = new ITabControl[1]
		{
			new RetentionTimeLockSingleActionSettingsControl()
		};
		return result;
	}
}
