/*
 * Chooses a data template for list items: every Param gets TemperatureTemplate, and any other item
 * gets null.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.UI.Controls
{
    internal class GraphSelector : DataTemplateSelector
    {
        public DataTemplate TemperatureTemplate { get; set; }


        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!(item is Param)) return null;
            return TemperatureTemplate;
        }
    }
}
