/*
 * Holds one settable, process-wide reference to a WPF Window.
 */
using System.Windows;

namespace Welnovel.Panel.UI.Common.Helpers
{
	public static class PanelMainWindowHelper
	{
		public static Window MainWindow { get; set; }
	}
}
