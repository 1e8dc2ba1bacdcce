/*
 * Chooses the display template for each item in a list of processing steps by its runtime type.
 * The caller assigns one template per step kind through the properties, and SelectTemplate returns
 * the one for the matching type.
 */
using Welnovel.Panel.Scheduler.Tasks.Events.Model;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.TestVacuum
{
    class ProcessingItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SetParamDataTemplate { get; set; }
        public DataTemplate WaitForTimeDataTemplate { get; set; }
        public DataTemplate SetVariablesTemplate { get; set; }
        public DataTemplate GetParamValueTemplate { get; set; }
        public DataTemplate TestVacuumTemplate { get; set; }
        public DataTemplate TestVacuumSummaruzeDataTemplate { get; set; }
        public DataTemplate ChromatographCommandDataTemplate { get; set; }
        public DataTemplate WaitParamValueTemplate { get; set; }

        /// <summary>
        /// The type checks run in order and the first match wins, so an item that matches more than
        /// one listed type gets the earliest template. An item that matches none falls through to
        /// the base selector.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is WaitForTimeProcessingItem)
                return this.WaitForTimeDataTemplate;
            else if (item is SetParamProcessingItem)
                return this.SetParamDataTemplate;
            else if (item is SetVariablesProcessingItem)
                return this.SetVariablesTemplate;
            else if (item is GetParamValueProcessingItem)
                return this.GetParamValueTemplate;
            else if (item is TestVacuumProcessingItem)
                return this.TestVacuumTemplate;
            else if (item is TestVacuumSummarizingProcessingItem)
                return this.TestVacuumSummaruzeDataTemplate;
            else if (item is ChromatographCommandProcessingItem)
                return this.ChromatographCommandDataTemplate;
            else if (item is WaitForParamValueProcessingItem)
                return this.WaitParamValueTemplate;
            return base.SelectTemplate(item, container);
        }
    }
}
