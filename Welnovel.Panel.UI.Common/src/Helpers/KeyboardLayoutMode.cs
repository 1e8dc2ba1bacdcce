/*
 * Lists the keyboard layout choices: default, thumb layout and handwriting.
 */
using System.Windows;
using System.Windows.Controls;

using Welnovel.Panel.UI.Common.Controls;

namespace Welnovel.Panel.UI.Common.Helpers
{
    public enum KeyboardLayoutMode { Default, ThumbLayout, Handwriting }
}
