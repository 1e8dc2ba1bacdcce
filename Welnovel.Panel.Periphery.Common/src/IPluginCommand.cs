/*
 * Command with text, a hint, and icons for its enabled and disabled looks.
 */
using System.Windows.Input;
using System.Windows.Media;

namespace Welnovel.Panel.Periphery.Common
{
    public interface IPluginCommand : ICommand
    {
        string Text { get; }
        string Hint { get; }
        Brush Icon { get; }

        Brush DisabledIcon { get; }
    }
}
