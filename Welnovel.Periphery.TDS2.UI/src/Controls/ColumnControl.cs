/*
 * Holds one grid column's definition: its header name, view control, editing control and
 * identifier; the internal setters keep it filled only from this assembly.
 */
using System.Windows;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.UI;

namespace Welnovel.Periphery.TDS2.UI.Controls
{
	public class ColumnControl : IColumnControl
	{
		public string Name { get; internal set; }
		public FrameworkElement Control { get; internal set; }
		public FrameworkElement EditingControl { get; internal set; }
		public string Id { get; internal set; }
	}
}
