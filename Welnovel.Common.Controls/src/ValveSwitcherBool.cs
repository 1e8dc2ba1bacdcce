using System.Windows.Controls;

namespace Welnovel.Controls.Common
{
    /// <summary>
    /// A valve's switch in a program row: checked is open, unchecked is closed.
    /// </summary>
    public class ValveSwitcherBool : CheckBox
    {
    }
}
