/*
 * Supplies the vacuum test task's settings UI for the id "VacuumTestTask.ID", building a new
 * VacuumTestSettingsControl on each GetControl call and offering no extra tabs.
 */
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.Scheduler.UI.Interfaces;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.VacuumTest
{
    public class VacuumTestPluginUi : ITaskUiPlugin, IPluginMetadata
    {
        public string Id
        {
            get { return "VacuumTestTask.ID"; }
        }

        public System.Windows.FrameworkElement GetControl()
        {
            return new VacuumTestSettingsControl();
        }

        public ITabControl[] GetTabs()
        {
            return new ITabControl[0];
        }
    }
}
