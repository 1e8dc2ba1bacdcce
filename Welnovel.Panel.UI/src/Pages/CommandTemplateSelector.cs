/*
 * Picks the item template for plugin commands: CommandTemplate for IPluginCommand items,
 * CustomTemplate for any other non-null item, and no template for null.
 */
namespace Welnovel.Panel.UI.Pages
{
    using System.Windows;
    using System.Windows.Controls;

    using Welnovel.Panel.Peripheral.Common.UI;

    /// <summary>
    /// Умный селектор команд плагинов
    /// </summary>
    internal class CommandTemplateSelector : DataTemplateSelector
    {
        public DataTemplate CommandTemplate { get; set; }

        public DataTemplate CustomTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // An item that is itself a FrameworkElement is made Visible before the template is
            // chosen.
            var isVisible = item as FrameworkElement;

            if (isVisible != null)
                isVisible.Visibility = Visibility.Visible;

            if (item == null)
                return null;

            return item is IPluginCommand ? CommandTemplate : CustomTemplate;
        }
    }
}
