/*
 * Picks the tree item template by wrapper type. Class wrappers get ClassTemplate, both enumerable
 * wrappers get EnumerableTemplate, and property and list item wrappers get PropertyTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic.ModBus.ModBusParams.PropertyParam.Wrappers;

namespace Welnovel.Analytic.ModBus.UI.UserControls
{
    public class TreeItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PropertyTemplate { get; set; }

        public DataTemplate ClassTemplate { get; set; }

        public DataTemplate EnumerableTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Checks run in order and the first match wins; any other item gets null.
            if (item is ClassWrapper) return ClassTemplate;
            if (item is EnumerableWrapper) return EnumerableTemplate;
            if (item is OtherEnumerableWrapper<double>) return EnumerableTemplate;
            if (item is PropertyWrapper) return PropertyTemplate;
            if (item is EnumerableItemWrapper<double>) return PropertyTemplate;

            return null;
        }
    }
}
