/*
 * Picks a tree item template by wrapper type: class nodes, sequence nodes and leaf nodes each get
 * their own template.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties.Wrappers;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties.DataPanelControl
{
    public class TreeItemTemplateSelector:DataTemplateSelector
    {
        public DataTemplate PropertyTemplate { get; set; }
        public DataTemplate ClassTemplate { get; set; }
        public DataTemplate EnumerableTemplate { get; set; }

        /// <summary>
        /// Checks run in order and the first match wins. A ChromatogramWrapper is a ClassWrapper,
        /// so it gets ClassTemplate. Unknown types get null, which leaves the choice to WPF.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ClassWrapper) return ClassTemplate;
            if (item is EnumerableWrapper) return EnumerableTemplate;
            if (item is OtherEnumerableWrapper<double>) return EnumerableTemplate;
            if (item is PropertyWrapper) return PropertyTemplate;
            if (item is EnumerableItemWrapper<double>) return PropertyTemplate;
            return null;
        }
    }
}
