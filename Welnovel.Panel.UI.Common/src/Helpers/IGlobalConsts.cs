#if !METRO
#endif
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.UI.Common.Controls;

namespace Welnovel.Panel.UI.Common.Helpers
{
    public interface IGlobalConsts { double ToolBarButtonSize { get; } }
}
