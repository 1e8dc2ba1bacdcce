using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Panel.Scheduler.Tasks.Events.Model;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.TestVacuum
{
    /// <summary>
    /// Interaction logic for TestVacuumProcessingItemControl.xaml
    /// </summary>
    public partial class TestVacuumProcessingItemControl : UserControl
    {
        public TestVacuumProcessingItemControl()
        {
            InitializeComponent();
        }

        private void InitVariablesCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled while either pressure id is unset or either default variable "Pressure1" or
            // "Pressure2" is absent. With no item, it is disabled.
            e.CanExecute = Item != null
                        && (Item.Pressure1VariableId == null
                        || Item.Pressure2VariableId == null
                        || Item.Variables.All(i => i.Id != "Pressure1")
                        || Item.Variables.All(i => i.Id != "Pressure2"));
        }

        private void InitVariablesCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Item can be null here if the DataContext changed after CanExecute returned true.
            Item?.InitVariables();
        }

        TestVacuumProcessingItem Item => DataContext as TestVacuumProcessingItem;
    }
}
