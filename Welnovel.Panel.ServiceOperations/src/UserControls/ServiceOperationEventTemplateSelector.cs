/*
 * Chooses the DataTemplate for a service operation event from its runtime type, returning one of
 * the templates assigned to its properties. The type checks run in a fixed order and the first
 * match wins, so an item that is an instance of more than one listed type gets the template of the
 * earliest check. An unknown item, or a matching property left unset, yields null.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Panel.ServiceOperations.UserControls
{
    class ServiceOperationEventTemplateSelector : DataTemplateSelector
    {
        // Properties
        public DataTemplate WaitValueEventTemplate { get; set; }

        public DataTemplate StageWaitEventTemplate { get; set; }

        public DataTemplate TimeWaitEventTemplate { get; set; }

        public DataTemplate SetParamEventTemplate { get; set; }

        public DataTemplate CommandEventTemplate { get; set; }

        public DataTemplate GetParamValueEventTemplate { get; set; }

        public DataTemplate WaitUserActivityTemplate { get; set; }

        public DataTemplate VariablesEventTemplate { get; set; }

        // Methods
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The order of these checks matters only where event types derive from one another; a
            // more specific type must be tested before its base type.
            if (item is WaitValueEvent)
            {
                return WaitValueEventTemplate;
            }

            if (item is StageWaitEvent)
            {
                return StageWaitEventTemplate;
            }

            if (item is TimeWaitEvent)
            {
                return TimeWaitEventTemplate;
            }

            if (item is SetParamEvent)
            {
                return SetParamEventTemplate;
            }

            if (item is CommandEvent)
            {
                return CommandEventTemplate;
            }

            if (item is GetParamValueEvent)
            {
                return GetParamValueEventTemplate;
            }

            if (item is WaitUserActivityEvent)
            {
                return WaitUserActivityTemplate;
            }

            if (item is VariablesEvent)
            {
                return VariablesEventTemplate;
            }

            // Returning null lets WPF fall back to its default presentation for the item.
            return null;
        }
    }
}
