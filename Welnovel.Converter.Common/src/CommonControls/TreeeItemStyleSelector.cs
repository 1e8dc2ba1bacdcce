/*
 * Chooses Style1 whenever TreeFileSystem.ScreenIndex is not zero and Style otherwise, whatever the
 * item; TreeFileSystem must be set before any selection.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Converter.Common.CommonControls
{
	internal class TreeeItemStyleSelector : StyleSelector
	{
		public Style Style { get; set; }
		public Style Style1 { get; set; }
		public TreeFileSystem TreeFileSystem { get; set; }

		public override Style SelectStyle(object item, DependencyObject container)
		{
			return TreeFileSystem.ScreenIndex != 0 ? Style1 : Style;
		}
	}
}
