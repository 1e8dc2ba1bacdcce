/*
 * Holds one process-wide DataTemplate that any code may read or replace.
 */
using System.Windows;

namespace Welnovel.Panel.ModBus.UI.Helpers
{
    public static class ModBusTemplateHelper
    {
        public static DataTemplate ParamSelectorTemplate { get; set; }
    }
}
