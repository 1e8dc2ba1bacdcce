using System.Windows.Controls;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.VacuumTest
{
    /// <summary>
    /// Settings of the vacuum test (VacuumTestPluginUi): the sections of a VacuumTest with their parameter sets.
    /// </summary>
    public partial class VacuumTestSettingsControl : UserControl
    {
        public VacuumTestSettingsControl()
        {
            InitializeComponent();
        }
    }
}
