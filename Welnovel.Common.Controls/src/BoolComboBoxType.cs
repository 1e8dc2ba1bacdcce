/*
 * Declares a two-value enum for a bool combo box mode, and an interface that wraps a framework
 * element according to a value.
 */
using System.Windows;

namespace Welnovel.Controls.Common
{
    public enum BoolComboBoxType
    {
        YesNo,
        Custom
    }

    public interface IBackgroundColorer
    {
        FrameworkElement Wrap(FrameworkElement element, object value);
    }
}
