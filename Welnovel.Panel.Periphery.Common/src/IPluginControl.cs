/*
 * UI panel that a plug-in exposes through Controls: a WPF element with a title, title colour,
 * commands and an active flag.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Welnovel.Panel.Periphery.Common
{
    public interface IPluginControl
    {
        IEnumerable<IPluginCommand> Commands { get; }
        FrameworkElement Control { get; }
        string Title { get; }
        Brush TitleForeground { get; }
        
        bool IsActive { get; set; }
    }
}
