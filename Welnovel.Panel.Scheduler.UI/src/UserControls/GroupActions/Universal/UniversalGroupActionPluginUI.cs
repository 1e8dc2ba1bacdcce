/*
 * UI plugin for the group action with id UniversalGroupAction, returning one new
 * UniversalGroupActionUserControl tab per GetTabs call.
 */
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.Scheduler.UI.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls.GroupActions.Universal;

public class UniversalGroupActionPluginUI : IGroupActionUIPlugin, IPluginMetadata
{
	public string Id => "UniversalGroupAction";

	public ITabControl[] GetTabs()
	{
		return new ITabControl[1]
		{
			new UniversalGroupActionUserControl()
		};
	}
}
