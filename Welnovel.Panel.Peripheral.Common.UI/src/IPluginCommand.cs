/*
 * A WPF command that also carries its display data: a name, a tooltip, brushes for the enabled and
 * disabled icons, and an input gesture.
 */
using System.Windows.Input;

namespace Welnovel.Panel.Peripheral.Common.UI
{
    public interface IPluginCommand : ICommand
    {
        string Name { get; set; }
        object Tooltip { get; set; }

        System.Windows.Media.Brush Icon { get; set; }
        System.Windows.Media.Brush DisabledIcon { get; set; }

        InputGesture Gesture { get; set; }
    }
}
