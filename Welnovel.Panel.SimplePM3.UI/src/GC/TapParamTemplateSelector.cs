/*
 * Picks the grid cell template for a tap entry by its runtime type: both bool kinds share
 * BoolTemplate and ValveTypeTapParam gets ValveTypeTemplate. Anything else, including a plain
 * TapParam or null, falls back to IntTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    internal class TapParamTemplateSelector : DataTemplateSelector
    {
        public DataTemplate IntTemplate { get; set; }

        public DataTemplate BoolTemplate { get; set; }

        public DataTemplate ValveTypeTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is BoolTapParam || item is BoolBitTapParam)
                return BoolTemplate;
            if (item is ValveTypeTapParam)
                return ValveTypeTemplate;
            return IntTemplate;
        }
    }
}
