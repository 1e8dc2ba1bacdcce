/*
 * Chooses a tab's data template by the runtime type of its item: components data get
 * ComponentsTemplate and extra-table data get ExTableTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Reference.Dialog
{
    class TabTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ComponentsTemplate { get; set; }
        public DataTemplate ExTableTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Any other item, null included, gets null from this selector.
            if (item is Helpers.ComponentsTabData)
                return ComponentsTemplate;
            else if (item is Helpers.ExTableTabData)
                return ExTableTemplate;
            else
                return null;
        }
    }
}
