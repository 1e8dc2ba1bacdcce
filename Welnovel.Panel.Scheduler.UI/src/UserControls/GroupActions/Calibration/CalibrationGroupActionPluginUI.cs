/*
 * UI plugin for the group action with id BuildCalibrationGroupAction, supplying one settings tab,
 * built anew on each GetTabs call.
 */
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.Scheduler.UI.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls.GroupActions.Calibration;

public class CalibrationGroupActionPluginUI : IGroupActionUIPlugin, IPluginMetadata
{
	public string Id => "BuildCalibrationGroupAction";

	public ITabControl[] GetTabs()
	{
		return new ITabControl[1]
		{
			new CalibrationGroupActionSettingsControl()
		};
	}
}
