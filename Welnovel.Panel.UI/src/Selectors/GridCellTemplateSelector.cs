/*
 * Template selector for grid cells that returns TextTemplate for every item and container,
 * whatever the other template properties or ParamType hold.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.UI.Converters;

namespace Welnovel.Panel.UI.Selectors
{
    public class GridCellTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TextTemplate { get; set; }
        public DataTemplate BoolTemplate { get; set; }
        public DataTemplate EnumerableTemplate { get; set; }
        public DataTemplate ProgrammableTemplate { get; set; }
        public DataTemplate GroupTemplate { get; set; }
        public String ParamType { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {            
            return TextTemplate;
        }

        private DataTemplate TemplateByValue(Object values)
        {
            return null;
        }
    }
}
