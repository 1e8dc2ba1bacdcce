/*
 * Picks a text-cell template from the runtime type of the bound item itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Panel.UI.Selectors
{
    internal class TextTemplateSelector : DataTemplateSelector
    {
        public DataTemplate StringTemplate { get; set; }
        public DataTemplate FloatTemplate { get; set; }
        public DataTemplate IntTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // double and float go to FloatTemplate, and int, uint and short go to IntTemplate.
            // Anything else, such as a long 3L, a decimal, a string or null, falls through to
            // StringTemplate.
            if (item is Double || item is float)
            {
                return FloatTemplate;
            }

            if ((item is int) || item is uint || item is Int16)
            {
                return IntTemplate;
            }
            return StringTemplate;
        }
    }
}
