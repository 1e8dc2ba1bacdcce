/*
 * Code-behind for the TestVacuum summarize view; it only loads its XAML and holds no logic of its
 * own.
 */
using System.Windows.Controls;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.TestVacuum
{
    /// <summary>
    /// Interaction logic for TestVacuumSummarizeControl.xaml
    /// </summary>
    public partial class TestVacuumSummarizeControl : UserControl
    {
        public TestVacuumSummarizeControl()
        {
            InitializeComponent();
        }
    }
}
