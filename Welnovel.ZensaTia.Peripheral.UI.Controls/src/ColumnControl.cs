/*
 * Plain data holder for one column entry: a name, view and editing elements, and an Id, settable
 * only inside this assembly.
 */
using System.Windows;
using Welnovel.Panel.Peripheral.Common.UI;

namespace ZensaTia.Peripheral.UI.Controls
{
    internal class ColumnControl : IColumnControl
    {
        public string Name { get; internal set; }
        public FrameworkElement Control { get; internal set; }
        public FrameworkElement EditingControl { get; internal set; }
        public string Id { get; internal set; }
    }
}
