/*
 * Chooses the data template per item: ReadyTemplate for a ReadySchedulerEvent or a subclass of it,
 * and TimeTemplate for every other item, null included.
 */
using Welnovel.Panel.Scheduler.Model;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    internal class EventTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ReadyTemplate { get; set; }

        public DataTemplate TimeTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!(item is ReadySchedulerEvent))
                return TimeTemplate;
            return ReadyTemplate;
        }
    }
}
