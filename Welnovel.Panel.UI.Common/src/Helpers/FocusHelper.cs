using System.Windows;
using System.Windows.Input;

namespace Welnovel.Panel.UI
{
    /// <summary>
    /// Moves keyboard focus to the window's dummy element, so that an edit in a grid cell is
    /// committed before the grid acts on it.
    /// </summary>
    public static class FocusHelper
    {
        private static UIElement _focusDummy;

        public static void SetFocusDummy(UIElement focusDummy)
        {
            _focusDummy = focusDummy;
        }

        public static void TakeFocus()
        {
            if (_focusDummy == null)
                return;
            Keyboard.Focus(_focusDummy);
        }
    }
}
