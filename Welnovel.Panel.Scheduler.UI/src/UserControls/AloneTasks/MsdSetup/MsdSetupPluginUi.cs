/*
 * Supplies the scheduler UI for the task with Id "MsdSetupTask": a new settings control on each
 * GetControl call and one tab built by MsdSetupTabControl.
 */
using System.Windows;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Scheduler.UI.Interfaces;
using Welnovel.Panel.Scheduler.Tasks.Events;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.MsdSetup
{
    public class MsdSetupPluginUi : ITaskUiPlugin
    {
        public string Id => "MsdSetupTask";

        public FrameworkElement GetControl()
        {
            return new MsdSetupSettingsControl();
        }

        public ITabControl[] GetTabs()
        {
            return new ITabControl[] { new MsdSetupTabControl() };
        }
    }
}
