/*
 * Describes a column by its name and id, with separate WPF elements for viewing and for editing.
 */
using System.Windows;

namespace Welnovel.Panel.Peripheral.Common.UI
{
    public interface IColumnControl
    {        
        string Name { get; }
        FrameworkElement Control { get; }
        FrameworkElement EditingControl { get; }

        string Id { get; }
    }
}
