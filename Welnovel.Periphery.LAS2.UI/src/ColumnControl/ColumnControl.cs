/*
 * Bundles a column's name, identifier, display control and editing control; the setters are
 * internal, so only this assembly assigns them.
 */
using System.Windows;
using Welnovel.Panel.Peripheral.Common.UI;

namespace Welnovel.Periphery.LAS2.UI.ColumnControl
{
  public class ColumnControl : IColumnControl
  {
    public string Name { get; internal set; }

    public FrameworkElement Control { get; internal set; }

    public FrameworkElement EditingControl { get; internal set; }

    public string Id { get; internal set; }
  }
}
